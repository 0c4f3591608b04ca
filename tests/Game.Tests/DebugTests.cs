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
        Program.Start();
        RunFrames(10);
        EquipPet("Pet_1");
        EnterLevel(() => { AddCoin(Lanes[1], 300f); AddCoin(Lanes[1], 450f); });
        try { AssertNoErrors(); } catch (System.Exception e) { output.WriteLine(e.Message); }
        for (int i = 0; i < 1500; i++)
        {
            RunFrames(1);
            if (i % 50 == 0 || (i > 200 && i < 215)) output.WriteLine($"{i} p={Player.transform.position} sp={Player.locomotion.Speed} tf={Player.locomotion.CurrentTF} wp={Player.locomotion.WorldPosition} sw={Player.locomotion.IsSwitching} dis={Player.Distance} st={Player.Hsm.CurrentStateName} gold={GameData.Instance.GoldNumber} eff={ItemEffectManager.Instance.HasEffect("DoubleCoinEffect")} coin={Object.FindObjectOfType<CoinItem>()?.transform.position} t={Time.time}");
        }
        try { AssertNoErrors(); } catch (System.Exception e) { output.WriteLine(e.Message); }
    }
}
