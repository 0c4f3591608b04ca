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
        EnterLevel(() => LevelScenes.AddEnemySpawnPoint(Chunk.gameObject, Lanes[1], 30f, EnemySpawner.EnemyType.BigDashEnemy));
        try { AssertNoErrors(); } catch (System.Exception e) { output.WriteLine(e.Message); }
        var enemy = Object.FindObjectOfType<CounterEnemy>();
        var hint = CounterHintController.Instance;
        for (int i = 0; i < 120; i++)
        {
            RunFrames(1);
            output.WriteLine($"{i} p={Player.transform.position} e={enemy?.transform.position} act={enemy?.gameObject.activeInHierarchy} ctr={enemy?.IsCountered} st={Player.Hsm.CurrentStateName} hint={hint.renderRoot.activeSelf} hp={Player.attributeConfig.HP}");
        }
        try { AssertNoErrors(); } catch (System.Exception e) { output.WriteLine(e.Message); }
    }
}
