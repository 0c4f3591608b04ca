// The bosses' attacks, in the boss levels as shipped, the bosses attacking half a second after
// the last attack: an attack hurts the player on its lane, and the barbarian rolling in to hack opens the
// player's counter, whose taps hit it.
using System;
using UnityEngine;
using Xunit;

public class BossTests : CombatTest, IDisposable
{
    private readonly float coolDown = LevelScenes.BossAttackCoolDown;

    public BossTests()
    {
        LevelScenes.BossAttackCoolDown = 0.5f;
    }

    public new void Dispose()
    {
        LevelScenes.BossAttackCoolDown = coolDown;
        base.Dispose();
    }

    [Theory]
    [InlineData(3)]
    [InlineData(6)]
    public void BossAttackHurtsThePlayerOnItsLane(int level)
    {
        // Level 3's water boss shoots down each lane in turn, level 6's samurai drops a spear on each.
        EnterLevel(null, level);
        var hp = Player.attributeConfig.HP;
        for (int i = 0; i < 450 && Player.attributeConfig.HP == hp; i++) RunFrames(1);
        Assert.Equal(hp - 1, Player.attributeConfig.HP);
        Assert.True(BossBattleController.Instance.HpFillAmount > 0f);
        AssertNoErrors();
    }

    [Fact]
    public void BarbarianRollingInToHackIsCounteredByTapsThatHitIt()
    {
        EnterLevel(null, 7);
        var hint = CounterHintController.Instance;
        for (int i = 0; i < 300 && !hint.renderRoot.activeSelf; i++) RunFrames(1);
        Assert.True(Player.Hsm.In("BossCounterState"));
        var boss = UnityEngine.Object.FindObjectOfType<BossBarbarian>();
        var hp = boss.HP;
        var gold = GameData.Instance.GoldNumber;

        for (int i = 0; i < boss.CounterMaxCount; i++) Swipe(new Vector2(300, 300), new Vector2(300, 300));
        Assert.True(hint.perfectHint.activeSelf);
        Assert.True(Player.Hsm.In("BossCounterExitState"));
        Assert.True(boss.HP <= hp - Player.attributeConfig.AttackPoint);
        // The counter's blow bursts coins from the boss, which fly to the player's gold.
        RunFrames(30);
        Assert.True(Player.Hsm.In("IdleState"));
        Assert.True(GameData.Instance.GoldNumber > gold);
        AssertNoErrors();
    }
}
