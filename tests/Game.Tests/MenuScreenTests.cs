// The menu screens as the program joins them: the game starts on the main menu scene, a screen is
// reached through the main menu's command (or the view that the screen binds to), a command runs as
// its button runs it (CanExecute, then Execute), and the screen's bound properties show the server's
// answer. No screen job may log an exception.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gravity.DataBinding;
using Gravity.DravoRo;
using UnityEngine;
using Xunit;

public class MenuScreenTests : EngineTest, IDisposable
{
    /// <summary>
    /// The error writer in place before the test, which Dispose puts back.
    /// </summary>
    private readonly TextWriter console = Console.Error;
    private readonly StringWriter errors = new StringWriter();

    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own error capture and a
    /// freshly started game.
    /// </summary>
    public MenuScreenTests()
    {
        Console.SetError(errors);
        StartGame();
    }

    /// <summary>
    /// Quit runs while errors are still captured, so anything logged during shutdown counts too.
    /// The unqualified Dispose call reaches the inherited method, because an explicit interface
    /// implementation cannot be called by its simple name.
    /// </summary>
    void IDisposable.Dispose()
    {
        // The player closes the game, which shuts the server down.
        EngineHost.Quit();
        Console.SetError(console);
        Dispose();
        // Any logged text fails the test, and the failure message shows what was logged.
        Assert.True(errors.ToString() == "", errors.ToString());
    }

    private static LocalServerService Server { get { return LocalServerService.Instance; } }
    private static MainMenuViewModel MainMenu { get { return InstanceManager.Instance.mainMenu; } }

    /// <summary>The view model a view finds under its binding name.</summary>
    private static T Source<T>(string name)
    {
        // The cast throws if the source registered under the name is of another type.
        return (T)BindingManager.Instance.GetSource(name);
    }

    /// <summary>Runs a command as its button does, then the frames the server and the screen take to answer.</summary>
    private static void Press(ICommand command)
    {
        // A disabled command fails the test here instead of being executed anyway.
        Assert.True(command.CanExecute());
        command.Execute();
        RunFrames(3);
    }

    private static bool IsOpen(string box)
    {
        // Transform.Find returns null for an unknown child name, so a mistyped box name throws
        // instead of reading as closed.
        return MessageBoxManager.Instance.transform.Find(box).gameObject.activeSelf;
    }

    [Fact]
    public void BuyingACharacterInTheRoleScreenPutsItInTheBag()
    {
        // 5000 is the character's whole price: the gold ends at 0 after the purchase.
        Server.AddGold(5000);
        Press(MainMenu.RoleCommand);
        var role = Source<RoleViewModel>("RoleViewModel");
        var zhang = role.CharacterItemList.Single(x => x.ItemID == "MC_ZWJ");
        Press(zhang.SelectCommand);
        // An unowned character puts the screen's command in Buy, and after the purchase it moves
        // to Upgrade.
        Assert.Equal(RoleViewModel.SelectCommandState.Buy, role.CommandState);

        Press(role.BuyCommand);

        Assert.Contains(zhang, BagManager.Instance.OwnedCharacterItemList);
        Assert.Equal(0, PlayerCharacter.Instance.Gold);
        Assert.Equal(RoleViewModel.SelectCommandState.Upgrade, role.CommandState);
        Assert.True(IsOpen("CollectionMessageBox"));
    }

    [Fact]
    public void TheRoleScreensAttackPreviewShootsAnEnemyDownAndItsSkillPreviewRunsTheSelectedCharactersSkill()
    {
        Press(MainMenu.RoleCommand);
        var role = Source<RoleViewModel>("RoleViewModel");
        var preview = SkillPreviewController.Instance;

        // The fan sword shoots straight ahead: three hits down the middle enemy, which lies a second and goes.
        Press(role.AttackPreviewCommand);
        Assert.True(IsOpen("SkillPreviewMessageBox"));
        RunFrames(75);
        // After 75 frames, index 1, the middle enemy, is hidden while the two outer ones are still
        // active.
        Assert.Equal(new[] { true, false, true }, preview.previewEnemys.Select(e => e.gameObject.activeSelf));
        Press(MessageBoxManager.Instance.GetMessageBoxItem("SkillPreviewMessageBox").CancelCommand);
        // Cancelling returns the preview to Idle, turns its camera off and brings every enemy
        // back.
        Assert.Equal(SkillPreviewController.PreviewState.Idle, preview.State);
        Assert.False(preview.previewCamera.activeSelf);
        Assert.All(preview.previewEnemys, e => Assert.True(e.gameObject.activeSelf));

        // Zhang, not owned, shows his skill in his default look, which downs the whole row half a second in.
        Press(role.CharacterItemList.Single(x => x.ItemID == "MC_ZWJ").SelectCommand);
        Press(role.SkillPreviewCommand);
        // The skill's effect is spawned as a clone under the skill point.
        Assert.True(preview.skillPoint.Find("TornadoSkill(Clone)").gameObject.activeSelf);
        RunFrames(40);
        Assert.Equal(SkillPreviewController.PreviewState.Taking, preview.State);
        // Forty frames in, the preview is still in its Taking state and every enemy's sensor is
        // off.
        Assert.All(preview.previewEnemys, e => Assert.False(e.sensor.activeSelf));
    }

    [Fact]
    public void AMenuButtonPlaysItsClickSound()
    {
        var log = new StringWriter();
        var output = Console.Out;
        // Standard output is captured only around the press, and the finally block restores it
        // even if the press throws.
        Console.SetOut(log);
        try { Press(MainMenu.RoleCommand); }
        finally { Console.SetOut(output); }

        // This message would mean the click had no audio manager to play through.
        Assert.DoesNotContain("Can not find GameAudioManager instance", log.ToString());
        Assert.True(GameAudioManager.GetInstance().transform.Find("Confirm_Click").GetComponent<AudioSource>().enabled);
    }

    [Fact]
    public void EquippingABoughtHatPlaysItsEffectAndUpdatesThePickUpValues()
    {
        // 500 gold covers the hat.
        Server.AddGold(500);
        Press(MainMenu.AvatarCommand);
        var avatar = Source<CustomizationViewModel>("CustomizationViewModel");
        Press(avatar.HeadAccessoryCommand);
        Press(avatar.AccessoryItemList.Single(x => x.ItemID == "Head_1").SelectCommand);
        Press(avatar.BuyCommand);
        // The pick-ups' values, made stale here, are worked out again with the hat on.
        var pickUps = BagManager.Instance.ShopPickUpItemList;
        var values = pickUps.Select(x => x.CurrentValue).ToArray();
        // Setting every value to -1 makes the final equality prove that the values were worked out
        // again and not left over from before.
        foreach (var pickUp in pickUps) pickUp.CurrentValue = -1;

        Press(avatar.EquipCommand);

        Assert.True(BagManager.Instance.AccessoryItemDic["Head_1"].IsEquiped);
        Assert.True(EffectManager.Instance.effectItems.Single(x => x.name == EffectManager.Head).fx.activeSelf);
        Assert.Equal(values, pickUps.Select(x => x.CurrentValue));
    }

    [Fact]
    public void UpgradingTheWeaponRaisesItsLevel()
    {
        // The upgrade from level 1 to 2 costs 200 of the 1000 gold, leaving 800.
        Server.AddGold(1000);
        Press(MainMenu.ArmorCommand);
        var weapon = Source<WeaponViewModel>("WeaponViewModel");
        Assert.Equal("Weapon_ZGL", weapon.SelectItem.ItemID);

        Press(weapon.UpgradeCommand);

        Assert.Equal(2, weapon.Level);
        Assert.Equal(800, PlayerCharacter.Instance.Gold);
    }

    [Fact]
    public void EvolvingTheWeaponToItsTopStarShowsTheEvolveButtonsCost()
    {
        Server.AddGold(1500);
        Server.AddRuble(20);
        // Thirty-five fragments, together with 1500 gold and 20 ruble, pay for the three evolves
        // below.
        for (int i = 0; i < 35; i++) Server.AddItem(GameDataSet.Instance.GetFragmentItemData("Fragment_Weapon"));
        Press(MainMenu.ArmorCommand);
        Press(Source<WeaponViewModel>("WeaponViewModel").OpenEvolveCommand);
        var evolve = Source<WeaponEvolveViewModel>("WeaponEvolveViewModel");

        // Three evolves take the weapon to its top star.
        for (int i = 0; i < 3; i++) Press(evolve.EvolveCommand);

        Assert.True(evolve.IsMaxStarLevel);
        // The button text is the cost icon name, a space, then 20.
        Assert.Equal(evolve.EvolveBtnCostIconName + " 20", evolve.EvolveBtnDesc);
    }

    [Fact]
    public void ABoughtCharactersWeaponComesWithHimAndIsUpgraded()
    {
        // The character is bought and selected through the server service directly, without the
        // role screen. The two frames let both replies arrive before the weapon screen opens.
        Server.AddGold(5200);
        ClientService.Instance.ServerService.BuyItem(ItemType.Character, "MC_ZWJ", 0);
        ClientService.Instance.ServerService.SelectCharacter("MC_ZWJ", false);
        RunFrames(2);
        Press(MainMenu.ArmorCommand);
        var weapon = Source<WeaponViewModel>("WeaponViewModel");
        // The weapon screen opens on the selected character's weapon and not on the starting one.
        Assert.Equal("Weapon_ZWJ", weapon.SelectItem.ItemID);

        Press(weapon.UpgradeCommand);

        Assert.Equal(2, weapon.Level);
    }

    [Fact]
    public void FeedingThePetItsFoodRaisesItsLevel()
    {
        var data = GameDataSet.Instance;
        Server.AddItem(data.GetPetItemData("Pet_1"));
        // Five small foods go in, and the two upgrades use all of them, leaving a count of 0.
        for (int i = 0; i < 5; i++) Server.AddItem(data.GetFragmentItemData("PetFood_Small"));
        Server.AddGold(1000);
        Press(MainMenu.PetCommand);
        var pet = Source<ChoosePetViewModel>("PetViewModel");

        Press(pet.UpgradeCommond);
        Press(pet.UpgradeCommond);

        Assert.True(pet.Level > 1);
        Assert.Equal(0, BagManager.Instance.GetFragmentMessage("PetFood_Small").Count);
    }

    [Fact]
    public void AnUnpaidTopLevelForThePetIsToldInAToast()
    {
        Server.AddItem(GameDataSet.Instance.GetPetItemData("Pet_1"));
        // The inventory is fetched again so the bag holds the added pet when the screen opens.
        ClientService.Instance.ServerService.GetInventoryData();
        RunFrames(1);
        Press(MainMenu.PetCommand);

        // The payment plug-in answers unpaid.
        Press(Source<ChoosePetViewModel>("PetViewModel").FinalUpgradeCommand);

        Assert.Equal("The payment failed", InstanceManager.Instance.toast.GeneralText);
    }

    [Fact]
    public void OpeningTheFreePetGachaboxBringsThePet()
    {
        Press(MainMenu.PetCommand);
        Press(Source<ChoosePetViewModel>("PetViewModel").LuckGrawCommand);
        var box = Source<PetGachaboxModel>("NormalPetGachabox");
        // The normal pet box starts free and is no longer free after one claim.
        Assert.True(box.IsFree);

        Press(box.ClaimCommnad);

        Assert.Contains(BagManager.Instance.OwnedPetItemList, x => x.ItemID == "Pet_1");
        Assert.False(box.IsFree);
    }

    [Fact]
    public void TheFreeTimedChestOpensAndStartsTheNextCountdown()
    {
        Press(MainMenu.TimerDropsCommand);
        var free = Source<TimeGachaboxModel>("FreeSlot");

        Press(free.ClaimCommnad);

        // Its special draw is five diamonds.
        Assert.Equal(5, PlayerCharacter.Instance.Diamond);
        // After the claim, the free slot counts down to its next opening.
        Assert.True(free.IsCountdown);
    }

    [Fact]
    public void ClaimingAllDailyMissionsPaysTheirRewardsAndActivity()
    {
        // A cleared level that meets the run, enemy and coin missions.
        var end = new StoryLevelEndMessage { isClearLevel = true };
        // A distance of 1000, 30 kills and 500 coins meet all three daily missions.
        end.valueDictionary[KPIType.Distance] = 1000;
        end.valueDictionary[KPIType.KillEnemy] = 30;
        end.valueDictionary[KPIType.CollectCoin] = 500;
        // The level is started before it is ended, in the order a run takes.
        ClientService.Instance.ServerService.StartStoryLevel(1);
        ClientService.Instance.ServerService.EndStoryLevel(end);
        RunFrames(2);
        Press(MainMenu.MissionCommand);
        var missions = Source<MissionViewModel>("MissionViewModel");
        // Each mission's description contains its target value.
        Assert.All(missions.DailyMissionsItemList, x => Assert.Contains(x.ItemValue.ToString(), x.ItemDesc));
        long gold = PlayerCharacter.Instance.Gold;

        Press(missions.GetAllAwardCommand);

        // All three rows are claimed at once, paying 300 gold and 60 activity.
        Assert.Equal(3, missions.DailyMissionsItemList.Count(x => x.IsGetAward));
        Assert.Equal(gold + 300, PlayerCharacter.Instance.Gold);
        Assert.Equal(60, missions.TaskScore);
    }

    [Fact]
    public void SigningInPaysTheDaysReward()
    {
        Press(MainMenu.SignCommand);
        Assert.True(IsOpen("SignInPanel"));
        var signIn = Source<SignInViewModel>("SignInViewModel");

        Press(signIn.SignCommand);

        // The first sign-in counts 1 and pays 100 gold.
        Assert.Equal(1, signIn.SignDoneCount);
        Assert.Equal(100, PlayerCharacter.Instance.Gold);
    }

    [Fact]
    public void BuyingGoldInTheShopSpendsDiamondsAndShowsTheReward()
    {
        Server.AddRuble(10);
        Press(MainMenu.ShopCommand);
        var shop = Source<ShopViewModel>("ShopViewModel");

        Press(shop.ShopCoinItemList.Single().BuyCommand);

        // The coin item gives 1000 gold and leaves no diamonds.
        Assert.Equal(1000, PlayerCharacter.Instance.Gold);
        Assert.Equal(0, PlayerCharacter.Instance.Diamond);
        Assert.True(IsOpen("CollectRewardMessageBox"));
        // The reward box is open while the mask box is closed again.
        Assert.False(IsOpen("MaskMessageBox"));
    }

    [Fact]
    public void AClaimableStarTreasureShowsItsBadgesUntilItIsClaimed()
    {
        // Level 1 cleared with three stars, the target of chapter 1's first star treasure.
        var end = new StoryLevelEndMessage { isClearLevel = true };
        end.valueDictionary[KPIType.KillEnemy] = 15;
        ClientService.Instance.ServerService.StartStoryLevel(1);
        ClientService.Instance.ServerService.EndStoryLevel(end);
        RunFrames(2);
        Press(MainMenu.StoryNodeCommand);
        var levels = InstanceManager.Instance.levelNode;
        // Before the claim, both the story icon's badge and the level screen's badge show.
        Assert.True(RedPointManager.Instance.StoryLevelIcon);
        Assert.True(levels.ShowRedPoint);

        Press(levels.OpenDropsCommand);
        Press(Source<StarTreasureViewModel>("StarTreasureViewModel").StarTreasureItemList.First().ClaimRewardCommand);

        // Claiming clears the treasure's badge, and with it the icon's badge and the screen's
        // badge.
        Assert.False(RedPointManager.Instance.StoryLevelTreasureA);
        Assert.False(RedPointManager.Instance.StoryLevelIcon);
        Assert.False(levels.ShowRedPoint);
    }

    [Fact]
    public void AChestPaidOpenShowsEachRewardAsItOpensAndThenCloses()
    {
        // 20 ruble pays for the purchase slot.
        Server.AddRuble(20);
        Press(MainMenu.TimerDropsCommand);
        Press(Source<TimeGachaboxModel>("PurchaseASlot").ClaimCommnad);
        Assert.True(IsOpen("TimeGachaBoxMessageBox"));
        var chest = Source<TimeGachaboxViewModel>("TimeGachaboxViewModel");
        var reward = Source<RewardItemModel>("TimeGachaboxReward");

        // Each tap opens the chest on its next reward (three drawn and a special one); the tap after the last closes it.
        var shown = new List<string>();
        // Four taps, each given 90 frames for its opening, record the four rewards in order.
        for (int i = 0; i < 4; i++)
        {
            Press(chest.ClickOpenCommand);
            RunFrames(90);
            shown.Add(reward.ItemID);
        }
        // The fifth tap closes the box.
        Press(chest.ClickOpenCommand);

        Assert.Contains("DiamondOne", shown);
        Assert.All(shown, id => Assert.False(string.IsNullOrEmpty(id)));
        Assert.False(IsOpen("TimeGachaBoxMessageBox"));
    }

    [Fact]
    public void StartingAStoryLevelFromTheLevelBoxSpendsAHeartAndAsksForTheLevelsScene()
    {
        Press(MainMenu.StoryNodeCommand);
        // Clicking level 1's node opens the level box.
        Press(GameStateManager.Instance.LevelNodeDic[1].ClickLevelNode);
        Assert.True(IsOpen("StoryModeBeginMessageBox"));
        var begin = Source<LevelBeginViewModel>("LevelBeginViewModel");

        Press(begin.StartStoryLevelCommand);
        // Starting the level spends one heart, leaving 29.
        Assert.Equal(29, PlayerCharacter.Instance.Stamina);
        // The level is the run's: here its scene is only asked for, through the loading scene.
        var loads = new List<string>();
        // The builder is wrapped so it records each scene name. Only the loading scene is built,
        // so the level's scene is asked for but never made.
        var build = EngineHost.SceneBuilder;
        EngineHost.SceneBuilder = name => { loads.Add(name); if (name == "SceneLoader") build(name); };
        Press(begin.FlyCommand);
        RunFrames(40);

        // The loading scene is asked for first, then the forest scene it loads.
        Assert.Equal(new[] { "SceneLoader", "ForestScene" }, loads);
    }

    [Fact]
    public void ClaimingTheVipRewardPaysTheDailyReward()
    {
        // 60 ruble pays for shop item 8, and two frames let that purchase's reply arrive before
        // the VIP panel opens.
        Server.AddRuble(60);
        ClientService.Instance.ServerService.BuyShopItem(8);
        RunFrames(2);
        Press(MainMenu.VIPCommand);
        var vip = Source<VIPViewModel>("VIPViewModel");
        // The panel opens on the player's tier.
        Assert.Equal(1, vip.CurrentVIPLevel);
        Assert.True(vip.CanGetAward);
        long gold = PlayerCharacter.Instance.Gold;

        Press(vip.ClaimDailyCommand);

        // The daily VIP reward is 100 gold, and the tier-1 row at index 1 records it as taken.
        Assert.Equal(gold + 100, PlayerCharacter.Instance.Gold);
        Assert.True(vip.VipItemModelList[1].IsGetDialyAward);
        Assert.True(IsOpen("CollectRewardMessageBox"));
    }

    [Fact]
    public void TheAvatarScreenMarksThePlayersIconAsCurrent()
    {
        Press(MainMenu.AvatarCommand);

        // The first icon in the list is the one marked as selected.
        Assert.True(Source<PlayerChangeAvaterViewModel>("PlayerInfoViewModel").ItemModelList[0].IsSelect);
    }

    [Fact]
    public void AShortPurchaseOffersADiamondBundleWhoseRealMoneyPaymentFailsUnpaid()
    {
        Press(MainMenu.ShopCommand);
        Press(Source<ShopViewModel>("ShopViewModel").ShopCoinItemList.Single().BuyCommand);
        // Without the ruble the other shop tests add first, the gold purchase falls short and
        // opens the diamond bundle box instead.
        Assert.True(IsOpen("BigDiamondBundleMessageBox"));

        // The payment plug-in answers unpaid.
        Press(Source<BigDiamondBundleViewModel>("BigDiamondBundleViewModel").ClaimCommand);

        // The failed payment adds no diamonds, keeps the bundle box open and takes the mask down.
        Assert.Equal(0, PlayerCharacter.Instance.Diamond);
        Assert.True(IsOpen("BigDiamondBundleMessageBox"));
        Assert.False(IsOpen("MaskMessageBox"));
    }

    [Fact]
    public void TheStoryResultsScreenSendsTheLevelsEndAndShowsItsStarsAndRewards()
    {
        // Level 1 started from the level box and played to three stars, as the level leaves it.
        var node = GameStateManager.Instance.LevelNodeDic[1];
        // The level is selected and started on the server, so the results scene has a running
        // level to send the end of.
        GameStateManager.Instance.SelectedLevelNode = node;
        ClientService.Instance.ServerService.StartStoryLevel(1);
        RunFrames(2);
        var game = GameDataManager.GetInstance();
        game.statisticData.levelModel = GameLevelModeType.StoryMode;
        // The statistic data is filled in as a successful three-star story run leaves it.
        game.statisticData.isSuccess = true;
        game.statisticData.starLevel = 3;
        var task = new GameTaskModel(node.NestKPIConfig, node.NestLevelData.TargetValueC);
        // The task's progress is set to its C target value.
        task.CurrentDoneProgress = node.NestLevelData.TargetValueC;
        game.taskModelDataDic = new Dictionary<KPIType, GameTaskModel> { { node.NestKPIConfig.Type, task } };

        // The results scene as this test builds it: its screen manager starting on the results panel,
        // the dialogs, the star effects and the results view model.
        EngineHost.SceneBuilder = name =>
        {
            var screens = new GameObject("ScreenManagerEx");
            new GameObject("StatisticPanel").transform.SetParent(screens.transform);
            // The results panel is made a child of the screen manager before the manager is added,
            // and it is named as the manager's start state.
            screens.AddComponent<ScreenManagerEx>().startState = "StatisticPanel";
            new GameObject("MainMenuEffectManager").AddComponent<MainMenuEffectManager>();
            var boxes = new GameObject("MessageBoxManager");
            // The network message box is placed under the message box manager.
            new GameObject("NetworkMessageBox").transform.SetParent(boxes.transform);
            boxes.AddComponent<MessageBoxManager>();
            new GameObject("StatisticViewModel").AddComponent<StatisticViewModel>();
        };
        // Loading the scene runs the builder above in place of scene data.
        UnityEngine.SceneManagement.SceneManager.LoadScene("Statistic");
        // Sixty frames let the end reply arrive and the screen fill in.
        RunFrames(60);

        var results = Source<StatisticViewModel>("StatisticViewModel");
        Assert.Equal(3, results.StarNumber);
        Assert.Contains(results.FixedRewardItemList, x => x.ItemID == "GoldOne");
        // The server's state now records three stars as level 1's best.
        Assert.Equal(LevelStarNumber.Three, GameStateManager.Instance.StateMsg.LevelStates[1].BestStarLevel);
    }
}
