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
}
