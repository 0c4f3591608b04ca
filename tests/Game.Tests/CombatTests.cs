// Combat in a story level, through the level's own parts and the player's input: the auto
// attack on an enemy ahead, every placed enemy appearing, a counter answered as its hint shows, a pet
// following the run, the pet's power-up on coins, a boss fight from its zone to its death, the shipped
// boss's attack, and a bow round from its trigger and back, its taps shooting.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CombatTests : CombatTest
{
    [Fact]
    public void PlayersAttackKillsTheEnemyAheadCountingScoreAndKill()
    {
        // lanes[1] is the middle of the three lanes the level passes in, and 40f is the distance
        // along it.
        EnterLevel((chunk, lanes) => LevelScenes.AddEnemySpawnPoint(chunk, lanes[1], 40f));
        var enemy = Object.FindObjectOfType<AttackEnemy>();
        Assert.NotNull(enemy);
        var score = GameData.Instance.Score;
        // The wait is bounded, so an enemy that never dies fails the assert below instead of
        // hanging the test.
        for (int i = 0; i < 120 && !enemy.IsDead; i++) RunFrames(1);
        Assert.True(enemy.IsDead);
        Assert.True(GameData.Instance.Score > score);
        // Level 1's goal counts the kills.
        Assert.Equal(1f, TaskViewModel.Instance.FirstTaskModel.CurrentDoneProgress);
        AssertNoErrors();
    }

    [Fact]
    public void EveryEnemyPlacedWithinReachAppears()
    {
        EnterLevel((chunk, lanes) =>
        {
            // Lane index 2 * (i % 2) alternates the outer lanes: i = 0 gives lane 0 at 30, i = 1
            // gives lane 2 at 35, and i = 2 gives lane 0 at 40.
            for (int i = 0; i < 3; i++) LevelScenes.AddEnemySpawnPoint(chunk, lanes[2 * (i % 2)], 30f + 5f * i);
        });
        Assert.Equal(3, Object.FindObjectOfType<Chunk>().GetComponentsInChildren<AttackEnemy>().Length);
        AssertNoErrors();
    }

    [Fact]
    public void CounterAnsweredWithTheHintedSwipeBringsTheEnemyDown()
    {
        // A BigDashEnemy spawn point brings in the CounterEnemy that the test looks up next.
        EnterLevel((chunk, lanes) => LevelScenes.AddEnemySpawnPoint(chunk, lanes[1], 30f, EnemySpawner.EnemyType.BigDashEnemy));
        var enemy = Object.FindObjectOfType<CounterEnemy>();
        var hint = CounterHintController.Instance;
        for (int i = 0; i < 150 && !hint.renderRoot.activeSelf; i++) RunFrames(1);
        Assert.True(Player.Hsm.In("CounterState"));
        Assert.True(enemy.IsCountered);

        // The arrow the hint shows: up as drawn, turned a quarter left for Right, right for Left.
        var arrow = hint.GetComponentInChildren<CounterHintItem>().rotationItem.rotation.eulerAngles.z;
        // The ±1 degree windows absorb float error in eulerAngles. For example, z = 90 gives (100,
        // 300), a swipe 200 px left. Any angle outside the three windows, such as 270, gives a
        // swipe right.
        var to = arrow < 1f ? new Vector2(300, 500) : arrow > 179f && arrow < 181f ? new Vector2(300, 100)
            : arrow > 89f && arrow < 91f ? new Vector2(100, 300) : new Vector2(500, 300);
        Swipe(new Vector2(300, 300), to);
        Assert.True(hint.perfectHint.activeSelf);
        RunFrames(100);
        Assert.False(enemy.gameObject.activeInHierarchy);
        Assert.True(Player.Hsm.In("IdleState"));
        // Checks that the camera's field of view is back at 60 once the counter is over.
        Assert.Equal(60f, Camera.main.fieldOfView);
        AssertNoErrors();
    }

    [Fact]
    public void PetFollowsThePlayerAlongTheRunAndAcrossALane()
    {
        // The game must be running for the shop calls in EquipPet; EnterLevel then skips its own
        // StartGame because a GameDataManager already exists.
        StartGame();
        EquipPet("Pet_1");
        EnterLevel();
        var pet = Object.FindObjectOfType<PetMoveController>();
        Assert.NotNull(pet.GetComponentInChildren<ParticleSystem>(true));
        RunFrames(60);
        var gap = Player.transform.position - pet.transform.position;
        // The pet must trail the player by up to 3 units along the run.
        Assert.InRange(gap.z, 0f, 3f);

        // A 300 px swipe to the right moves the player one lane over.
        Swipe(new Vector2(100, 300), new Vector2(400, 300));
        RunFrames(30);
        // Precision 1 compares the sideways offsets to one decimal place, so the pet must keep the
        // same offset after the lane change.
        Assert.Equal(gap.x, (Player.transform.position - pet.transform.position).x, 1);
        Assert.InRange((Player.transform.position - pet.transform.position).z, 0f, 3f);
        AssertNoErrors();
    }

    [Fact]
    public void PetsPowerUpDoublesACoinForItsDurationThenStops()
    {
        StartGame();
        EquipPet("Pet_1");
        // The fox's skill, every 20 s for 20 s, doubles the coins it meets: one at 30 s, one at 45 s.
        LevelScenes.TrackLength = 500f;
        EnterLevel((chunk, lanes) =>
        {
            LevelScenes.AddCoinPoint(chunk, lanes[1], 300f);
            LevelScenes.AddCoinPoint(chunk, lanes[1], 450f);
        });
        var effects = ItemEffectManager.Instance;
        double gold = 0;
        var gains = new List<double>();
        var active = new List<bool>();
        // Each frame whose gold differs from the last seen total records the gain and whether the
        // effect was active. The loop stops after two gains or 1500 frames.
        for (int i = 0; i < 1500 && gains.Count < 2; i++)
        {
            RunFrames(1);
            if (GameData.Instance.GoldNumber == gold) continue;
            gains.Add(GameData.Instance.GoldNumber - gold);
            active.Add(effects.HasEffect("DoubleCoinEffect"));
            gold = GameData.Instance.GoldNumber;
        }
        // The first coin must be met while the effect runs and the second after it has ended.
        Assert.Equal(new[] { true, false }, active);
        // The doubled first coin gives twice the second coin's gain.
        Assert.Equal(2 * gains[1], gains[0]);
        AssertNoErrors();
    }

    [Theory]
    [InlineData(3, typeof(BossEnemy))]
    [InlineData(6, typeof(BossSamurai))]
    [InlineData(7, typeof(BossBarbarian))]
    public void BossZoneBringsTheChaptersBossWhoseBattleRunsFromItsStartToItsDeath(int level, System.Type type)
    {
        // Levels 3, 6 and 7 are the boss levels of chapters 1 to 3: the boss zone brings in the
        // chapter's boss, and its death ends the level.
        EnterLevel(null, level);
        var battle = BossBattleController.Instance;
        MonoBehaviour boss = null;
        // RunFrames runs in the loop's step, so the first search happens before any frame runs.
        // The result is kept as a MonoBehaviour so that !boss uses the engine's null check.
        for (int i = 0; i < 150 && !boss; i++, RunFrames(1)) boss = (MonoBehaviour)Object.FindObjectOfType(type);
        Assert.NotNull(boss);
        // The boss must be present before its battle begins.
        Assert.False(battle.BossBattleStart);

        for (int i = 0; i < 120 && !battle.BossBattleStart; i++) RunFrames(1);
        Assert.True(battle.BossBattleStart);
        Assert.True(Player.Hsm.In("TauntState"));
        for (int i = 0; i < 120 && !battle.EnableBossHP; i++) RunFrames(1);
        Assert.True(Player.Hsm.In("IdleState"));

        // The cast reads IsDead the same way for each of the three boss classes.
        var enemy = (IEnemy)boss;
        for (int i = 0; i < 300 && !enemy.IsDead; i++) RunFrames(1);
        Assert.True(enemy.IsDead);
        Assert.Equal(0f, battle.HpFillAmount);
        for (int i = 0; i < 120 && boss.gameObject.activeInHierarchy; i++) RunFrames(1);
        Assert.False(boss.gameObject.activeInHierarchy);
        Assert.Equal(1f, TaskViewModel.Instance.FirstTaskModel.CurrentDoneProgress);
        // 90 frames after the boss is gone, the battle must have ended.
        RunFrames(90);
        Assert.False(battle.BossBattleStart);
        AssertNoErrors();
    }

    [Fact]
    public void ShippedWaterBossAttacksDuringItsFightAndMeetsThePlayersCounter()
    {
        EnterLevel(null, 3);
        var hp = Player.attributeConfig.HP;
        BossEnemy boss = null;
        // The first boss found is kept while the loop waits, for up to 450 frames, for the
        // player's first loss of HP.
        for (int i = 0; i < 450 && Player.attributeConfig.HP == hp; i++, RunFrames(1)) boss = boss ? boss : Object.FindObjectOfType<BossEnemy>();
        Assert.Equal(hp - 1, Player.attributeConfig.HP);
        // The boss lands its hit while still alive, and the player's counter is expected
        // afterwards.
        Assert.False(boss.IsDead);
        for (int i = 0; i < 150 && !Player.Hsm.In("BossCounterState"); i++) RunFrames(1);
        Assert.True(Player.Hsm.In("BossCounterState"));
        AssertNoErrors();
    }

    [Fact]
    public void FpsTriggerTurnsTheRunIntoABowRoundAndBack()
    {
        // A bow-round trigger 15 units down the middle lane.
        EnterLevel((chunk, lanes) => LevelScenes.AddFpsTrigger(chunk, lanes[1], 15f));
        var fps = FPSModeController.Instance;
        for (int i = 0; i < 90 && !fps.EnableFpsMode; i++) RunFrames(1);
        Assert.True(fps.EnableFpsMode);
        Assert.True(Player.Hsm.In("BowAttackState"));
        RunFrames(30);
        // The player's place is recorded once the round has paused to attack; the round must keep
        // it within 0.5, and the run must move on more than 3 after the round.
        var z = Player.transform.position.z;
        Assert.True(fps.Hsm.In("PauseAttackState"));
        Assert.NotNull(Object.FindObjectOfType<FpsEnemy>());

        for (int i = 0; i < 300 && fps.EnableFpsMode; i++) RunFrames(1);
        Assert.False(fps.EnableFpsMode);
        Assert.InRange(Player.transform.position.z, z, z + 0.5f);
        RunFrames(30);
        Assert.True(Player.Hsm.In("IdleState"));
        Assert.True(Player.transform.position.z > z + 3f);
        Assert.Equal(60f, Camera.main.fieldOfView);
        AssertNoErrors();
    }

    [Fact]
    public void ABowRoundWithoutKillsGivesNoRewardAfterOneWithKills()
    {
        // Two triggers, at 15 and 70, give two bow rounds in one run.
        EnterLevel((chunk, lanes) => { LevelScenes.AddFpsTrigger(chunk, lanes[1], 15f); LevelScenes.AddFpsTrigger(chunk, lanes[1], 70f); });
        var fps = FPSModeController.Instance;
        for (int i = 0; i < 90 && !fps.EnableFpsMode; i++) RunFrames(1);
        // Calling OnKillEnemy FirstTarget times counts the kills directly, without shooting, so
        // the first round earns its reward.
        for (int k = 0; k < fps.FirstTarget; k++) fps.OnKillEnemy();
        for (int i = 0; i < 300 && fps.EnableFpsMode; i++) RunFrames(1);
        Assert.Single(fps.RewardModelList);

        // Waits up to 600 frames to reach the second trigger, then up to 300 more for that round
        // to end.
        for (int i = 0; i < 600 && !fps.EnableFpsMode; i++) RunFrames(1);
        for (int i = 0; i < 300 && fps.EnableFpsMode; i++) RunFrames(1);
        Assert.False(fps.EnableFpsMode);
        // The round without kills leaves no rewards, even though the previous round left one.
        Assert.Empty(fps.RewardModelList);
    }

    [Fact]
    public void BowRoundTapShootsAnArrowThatHitsTheTargetAndATapWhileReloadingShowsTheToast()
    {
        EnterLevel((chunk, lanes) => LevelScenes.AddFpsTrigger(chunk, lanes[1], 15f));
        FpsEnemy enemy = null;
        for (int i = 0; i < 150 && !enemy; i++, RunFrames(1)) enemy = Object.FindObjectOfType<FpsEnemy>();
        // Aims at the screen point of the enemy's raycaster.
        var aim = Camera.main.WorldToScreenPoint(enemy.raycaster.transform.position);

        // A swipe that starts and ends at the same point is a tap.
        Swipe(aim, aim);
        Assert.NotNull(Object.FindObjectOfType<Arrow>());
        // A second tap while the bow reloads shows the reloading toast instead of shooting.
        Swipe(aim, aim);
        Assert.Equal(FPSModeController.ReloadingDesc, InstanceManager.Instance.toast.GeneralText);
        for (int i = 0; i < 60 && !enemy.IsDead; i++) RunFrames(1);
        Assert.True(enemy.IsDead);
        AssertNoErrors();
    }
}
