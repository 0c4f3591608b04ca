// The player's skills and boost in a story level, through the level's own parts: the character
// skill taken from its HUD button, whose attack sweeps the lanes ahead and then recharges, and a speed pad
// whose boost speeds the player up and breaks the enemy in its way; the weapon skill that kills charge and a
// single tap takes.
using System.Linq;
using UnityEngine;
using Xunit;

public class SkillTests : CombatTest
{
    [Fact]
    public void CharacterSkillSweepsTheEnemiesBesideTheRunThenRechargesInItsCoolDown()
    {
        // Two enemies on the side lanes, out of the auto attack's reach; their HP is their shield's one point.
        EnterLevel((chunk, lanes) =>
        {
            LevelScenes.AddEnemySpawnPoint(chunk, lanes[0], 20f, hp: 0f);
            LevelScenes.AddEnemySpawnPoint(chunk, lanes[2], 20f, hp: 0f);
        });
        var skill = (TornadoSkill)Player.skillManager.CharacterSkill;
        var button = Player.skillManager.CharacterSkillModel.TakeSkillCommand;
        var kills = TaskViewModel.Instance.FirstTaskModel;
        for (int i = 0; i < 60 && Player.transform.position.z < 14f; i++) RunFrames(1);
        Assert.Equal(0f, kills.CurrentDoneProgress);

        button.Execute();
        RunFrames(1);
        Assert.Equal(BaseCharacterSkill.SkillState.TakingState, skill.SkillStateProperty);
        Assert.True(skill.attackBox.gameObject.activeSelf);
        RunFrames(10);
        Assert.Equal(2f, kills.CurrentDoneProgress);
        Assert.False(button.CanExecute());

        for (int i = 0; i < 60 && skill.SkillStateProperty == BaseCharacterSkill.SkillState.TakingState; i++) RunFrames(1);
        Assert.Equal(BaseCharacterSkill.SkillState.CoolingState, skill.SkillStateProperty);
        Assert.False(skill.attackBox.gameObject.activeSelf);
        RunFrames(30);
        Assert.False(button.CanExecute());
        RunFrames(5);
        Assert.True(button.CanExecute());
        AssertNoErrors();
    }

    [Fact]
    public void SpeedPadBoostsThePlayerWhoseBoostBreaksTheEnemyOnItThenEnds()
    {
        // The pad starts before the enemy comes into the auto attack's reach, which a boost stops.
        EnterLevel((chunk, lanes) =>
        {
            LevelScenes.AddBoostGround(chunk, lanes[1], 2f, 40f, 20f);
            LevelScenes.AddEnemySpawnPoint(chunk, lanes[1], 38f, hp: 0f);
        });
        var enemy = Object.FindObjectOfType<AttackEnemy>();
        var box = Player.boostController.attackBox.gameObject;
        Assert.False(box.activeSelf);
        for (int i = 0; i < 30 && Player.MoveSpeed < 20f; i++) RunFrames(1);
        Assert.True(Player.Hsm.In("SpecialMoveState"));
        Assert.True(box.activeSelf);

        for (int i = 0; i < 90 && !enemy.IsDead; i++) RunFrames(1);
        Assert.True(enemy.IsDead);
        Assert.Equal(1f, TaskViewModel.Instance.FirstTaskModel.CurrentDoneProgress);
        Assert.Equal(20f, Player.MoveSpeed);

        for (int i = 0; i < 30 && !Player.Hsm.In("IdleState"); i++) RunFrames(1);
        Assert.False(box.activeSelf);
        RunFrames(10);
        Assert.InRange(Player.MoveSpeed, 10f, 17f);
        AssertNoErrors();
    }

    [Fact]
    public void KillsChargeTheWeaponSkillThatATapTakesMakingThePlayerInvincible()
    {
        // Zhuge's passive: two kills charge the weapon skill. Two enemies for the auto attack, then a
        // dash enemy whose rush hits the player.
        LevelScenes.TrackLength = 150f;
        GameObject level = null;
        EnterLevel((chunk, lanes) =>
        {
            level = chunk;
            LevelScenes.AddEnemySpawnPoint(chunk, lanes[1], 25f);
            LevelScenes.AddEnemySpawnPoint(chunk, lanes[1], 40f);
            LevelScenes.AddEnemySpawnPoint(chunk, lanes[1], 75f, EnemySpawner.EnemyType.DashEnemy, 100f);
        });
        var enemy = level.GetComponentsInChildren<AttackEnemy>().OrderBy(x => x.transform.position.z).Last();
        var creator = PowerUpItemCreator.Instance;
        var effects = ItemEffectManager.Instance;
        Assert.True(creator.EnableWeaponView);
        // A tap (a finger down and up in one place) takes nothing until kills charge the skill.
        Swipe(new Vector2(300, 300), new Vector2(300, 300));
        Assert.False(effects.HasEffect("InvinciblePlayerStateEffect"));
        for (int i = 0; i < 150 && creator.ConditionRatio > 0f; i++) RunFrames(1);
        Assert.Equal(2f, TaskViewModel.Instance.FirstTaskModel.CurrentDoneProgress);

        Swipe(new Vector2(300, 300), new Vector2(300, 300));
        Assert.True(effects.HasEffect("InvinciblePlayerStateEffect"));
        Assert.Equal(1f, creator.ConditionRatio);
        var hp = Player.attributeConfig.HP;
        GameObject hit = null;
        enemy.attackBox.DamageEvent += target => hit = target;
        for (int i = 0; i < 200 && !hit; i++) RunFrames(1);
        Assert.Same(Player.gameObject, hit);
        Assert.Equal(hp, Player.attributeConfig.HP);
        AssertNoErrors();
    }
}
