using Gravity.DravoRo;
using UnityEngine;
using Xunit;

public class CombatTests : CombatTest
{
    [Fact]
    public void PlayersAttackKillsTheEnemyAheadCountingScoreAndKill()
    {
        EnterLevel(() => LevelScenes.AddEnemySpawnPoint(Chunk.gameObject, Lanes[1], 40f));
        var enemy = Object.FindObjectOfType<AttackEnemy>();
        Assert.NotNull(enemy);
        var score = GameData.Instance.Score;
        for (int i = 0; i < 120 && !enemy.IsDead; i++) RunFrames(1);
        Assert.True(enemy.IsDead);
        Assert.True(GameData.Instance.Score > score);
        Assert.Equal(1f, TaskViewModel.Instance.FirstTaskModel.CurrentDoneProgress);
        AssertNoErrors();
    }

    [Fact]
    public void CounterAnsweredWithTheHintedSwipeBringsTheEnemyDown()
    {
        EnterLevel(() => LevelScenes.AddEnemySpawnPoint(Chunk.gameObject, Lanes[1], 30f, EnemySpawner.EnemyType.BigDashEnemy));
        var enemy = Object.FindObjectOfType<CounterEnemy>();
        var hint = CounterHintController.Instance;
        for (int i = 0; i < 150 && !hint.renderRoot.activeSelf; i++) RunFrames(1);
        Assert.True(Player.Hsm.In("CounterState"));
        Assert.True(enemy.IsCountered);

        // The arrow the hint shows: up as drawn, turned a quarter left for Right, right for Left.
        var arrow = hint.GetComponentInChildren<CounterHintItem>().rotationItem.rotation.eulerAngles.z;
        var to = arrow < 1f ? new Vector2(300, 500) : arrow > 179f && arrow < 181f ? new Vector2(300, 100)
            : arrow > 89f && arrow < 91f ? new Vector2(100, 300) : new Vector2(500, 300);
        Swipe(new Vector2(300, 300), to);
        Assert.True(hint.perfectHint.activeSelf);
        RunFrames(100);
        Assert.False(enemy.gameObject.activeInHierarchy);
        Assert.True(Player.Hsm.In("IdleState"));
        AssertNoErrors();
    }
}
