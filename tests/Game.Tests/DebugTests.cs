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
        EnterLevel(() => LevelScenes.AddEnemySpawnPoint(Chunk.gameObject, Lanes[1], 40f));
        var enemy = Object.FindObjectOfType<AttackEnemy>();
        try { AssertNoErrors(); } catch (System.Exception e) { output.WriteLine(e.Message); }
        Player.attackController.targetSensor.TriggerEnter += c => output.WriteLine("ENTER " + c.name + " " + c.tag);
        var ccb = enemy.GetComponent<CharacterController>();
        Probe.Log = output.WriteLine;
        Player.attackController.targetSensor.gameObject.AddComponent<Probe>();
        for (int i = 0; i < 120; i++)
        {
            RunFrames(1);
            var bl = Object.FindObjectOfType<Bullet>(); var bullets = bl ? new[]{bl} : new Bullet[0];
            var ac = Player.attackController; var vl = (System.Collections.IList)typeof(AttackController).GetField("validTargetList", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(ac);
            var sc = ac.targetSensor.GetComponent<BoxCollider>();
            var hits = Physics.OverlapSphere(enemy.transform.position + Vector3.up, 0.4f);
            output.WriteLine("  hits " + string.Join(",", System.Linq.Enumerable.Select(hits, h => h.name)));
            output.WriteLine($"  vl={vl.Count} sensorPos={sc.transform.position} sensorActive={sc.gameObject.activeInHierarchy} ecc={enemy.GetComponent<CharacterController>().enabled} tag={enemy.tag}");
            output.WriteLine($"{i} p={Player.transform.position} e={enemy.transform.position} act={enemy.gameObject.activeInHierarchy} dead={enemy.IsDead} hp={enemy.HP} valid={Player.attackController.IsAttackValid} bullets={bullets.Length} {(bullets.Length>0?bullets[0].transform.position.ToString():"")} state={Player.Hsm.CurrentStateName}");
        }
    }
}
public class Probe : MonoBehaviour
{
    public static System.Action<string> Log;
    void OnTriggerEnter(Collider c) { Log?.Invoke("PROBE " + name + " <- " + c.name); }
}
