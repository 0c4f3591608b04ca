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
        TrackLength = 40f;
        EnterLevel(() => LevelScenes.AddBossZone(Chunk.gameObject, Lanes, 20f));
        string last = "";
        for (int i = 0; i < 400; i++)
        {
            RunFrames(1);
            var boss = Object.FindObjectOfType<BossEnemy>();
            var st = boss ? ((HierarchicalStateMachine)typeof(BossEnemy).GetField("hsm", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(boss)).CurrentStateName : "-";
            var line = $"boss={st} hp={boss?.HP} act={boss?.gameObject.activeInHierarchy} player={Player.Hsm.CurrentStateName} start={BossBattleController.Instance.BossBattleStart} hpbar={BossBattleController.Instance.EnableBossHP}";
            if (line != last) output.WriteLine(i + " " + line + $" p={Player.transform.position} b={boss?.transform.position}");
            last = line;
        }
        try { AssertNoErrors(); } catch (System.Exception e) { output.WriteLine(e.Message); }
    }
}
