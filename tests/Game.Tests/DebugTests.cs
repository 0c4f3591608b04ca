using Gravity.DravoRo;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class DebugTests : CombatTest
{
    readonly ITestOutputHelper output;
    public DebugTests(ITestOutputHelper o) { output = o; }

    [Fact]
    public void Dbg()
    {
        EnterLevel(() => LevelScenes.AddFpsTrigger(Chunk.gameObject, Lanes[1], 15f));
        try { AssertNoErrors(); } catch (System.Exception e) { output.WriteLine(e.Message); }
        string last = "";
        for (int i = 0; i < 400; i++)
        {
            RunFrames(1);
            var fps = FPSModeController.Instance;
            var e = Object.FindObjectOfType<FpsEnemy>();
            var line = $"fps={fps?.Hsm.CurrentStateName} on={fps?.EnableFpsMode} player={Player.Hsm.CurrentStateName} enemy={(e ? e.Hsm.CurrentStateName : "-")}";
            if (line != last) output.WriteLine(i + " " + line + $" p={Player.transform.position} e={(e ? e.transform.position.ToString() : "")} t={fps?.RemainTime}");
            last = line; if (i % 50 == 0) output.WriteLine($"  {i} p={Player.transform.position} sp={Player.locomotion.Speed} mv={Player.MoveType}");
        }
        try { AssertNoErrors(); } catch (System.Exception e) { output.WriteLine(e.Message); }
    }
}
