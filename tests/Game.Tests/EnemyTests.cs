// The level's other enemy kinds, brought in by the spawn points the level puts on its lanes: a shoot
// enemy's bullet, a dash enemy's rush and a flying enemy stepping into the player's lane.
using UnityEngine;
using Xunit;

public class EnemyTests : CombatTest
{
    [Fact]
    public void ShootEnemysBulletFliesDownTheLaneAndHurtsThePlayerBeforeItReachesTheEnemy()
    {
        // A ShootAttack enemy 40 units down the player's lane.
        EnterLevel((chunk, lanes) => LevelScenes.AddEnemySpawnPoint(chunk, lanes[1], 40f, EnemySpawner.EnemyType.ShootAttack, 100f));
        var enemy = Object.FindObjectOfType<AttackEnemy>();
        var hp = Player.attributeConfig.HP;
        BulletEx bullet = null;
        // The first bullet seen is kept, while the loop waits up to 200 frames for the player's HP
        // to drop.
        for (int i = 0; i < 200 && Player.attributeConfig.HP == hp; i++, RunFrames(1))
            bullet = bullet ?? Object.FindObjectOfType<BulletEx>();
        Assert.NotNull(bullet);
        Assert.True(Player.attributeConfig.HP < hp);
        // The player is hurt while still more than 2 units short of the enemy, so the bullet must
        // have travelled down the lane.
        Assert.True(Player.transform.position.z < enemy.transform.position.z - 2f);
        // Back in its enemy's keeping.
        Assert.False(bullet.gameObject.activeSelf);
        AssertNoErrors();
    }

    [Fact]
    public void DashEnemyRushesAtThePlayerAndItsAttackHitsIt()
    {
        EnterLevel((chunk, lanes) => LevelScenes.AddEnemySpawnPoint(chunk, lanes[1], 40f, EnemySpawner.EnemyType.DashEnemy, 100f));
        var enemy = Object.FindObjectOfType<AttackEnemy>();
        var start = enemy.transform.position.z;
        var hp = Player.attributeConfig.HP;
        GameObject hit = null;
        // Records whatever the enemy's attack box damages, so the test can check the player was
        // the target.
        enemy.attackBox.DamageEvent += target => hit = target;
        for (int i = 0; i < 200 && !hit; i++) RunFrames(1);
        Assert.Same(Player.gameObject, hit);
        Assert.True(Player.attributeConfig.HP < hp);
        // The enemy must have moved more than 5 units toward the player from where it started.
        Assert.True(enemy.transform.position.z < start - 5f);
        AssertNoErrors();
    }

    [Fact]
    public void FlyingEnemyStepsIntoThePlayersLaneAndDropsItsBombTillThePlayersAttackKillsIt()
    {
        // The spawn point goes on lane 0 with its switchLane set to Right.
        EnterLevel((chunk, lanes) => LevelScenes.AddEnemySpawnPoint(chunk, lanes[0], 40f, EnemySpawner.EnemyType.FlyingEnemy).switchLane = EenemySwitchDirection.Right);
        var enemy = Object.FindObjectOfType<FlyingEnemy>();
        var x = enemy.transform.position.x;
        var bombed = false;
        // A UnityEngine.Object converts to bool, so bombed becomes true once any TargetLockBullet
        // exists and stays true after that.
        for (int i = 0; i < 200 && !enemy.IsDead; i++, RunFrames(1)) bombed |= Object.FindObjectOfType<TargetLockBullet>();
        Assert.True(enemy.IsDead);
        Assert.True(bombed);
        // To one decimal place, the enemy ends on the player's x, more than 1 unit right of where
        // it started.
        Assert.Equal(Player.transform.position.x, enemy.transform.position.x, 1);
        Assert.True(enemy.transform.position.x > x + 1f);
        AssertNoErrors();
    }
}
