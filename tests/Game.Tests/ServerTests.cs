// The offline server as the screens use it: a request goes into ClientService's queue, runs on the
// next LocalServer.Update, and is answered through ClientService's events and the pushed player,
// inventory and state data, which the tests read back as the screens' copies do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gravity.DravoRo;
using Gravity.Platform;
using Lidgren.Network;
using Newtonsoft.Json.Converters;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test gets a new instance. Its constructor starts a fresh offline server, and its Dispose
/// shuts that server down before the inherited Dispose runs.
/// </summary>
public class ServerTests : EngineTest, IDisposable
{
    /// <summary>
    /// Replaced on every Start, so any second start must shut the old one down first, as Restart
    /// and the daily gachabox test do.
    /// </summary>
    private LocalServer server;
    // Pushed buffers are read only when a test looks at its copies, so the handlers that earlier
    // tests left on ClientService's events never read a buffer before these do.
    private readonly List<NetBuffer> playerPushes = new List<NetBuffer>();
    private readonly List<NetBuffer> inventoryPushes = new List<NetBuffer>();
    private readonly List<NetBuffer> statePushes = new List<NetBuffer>();
    /// <summary>
    /// The copies the getters below fill. Start renews them, so after a restart they hold only what
    /// the new server pushes.
    /// </summary>
    private PlayerMessage player;
    private InventoryMessage inventory;
    private StateMessage state;

    public ServerTests()
    {
        // Subscribed before Start so the pushes the server sends while the game begins are kept
        // too.
        Client.PushPlayerDataEvent += playerPushes.Add;
        Client.PushInventoryDataEvent += inventoryPushes.Add;
        Client.PushStateDataEvent += statePushes.Add;
        Start();
    }

    /// <summary>
    /// Starts the server as a fresh process does.
    /// </summary>
    private void Start()
    {
        // The start makes sure the payment manager exists before the server starts.
        new GameObject("ServiceProviderManager").AddComponent<ServiceProviderManager>();
        ForgetNetworkHandlers();
        player = new PlayerMessage();
        inventory = new InventoryMessage();
        state = new StateMessage();
        // Otherwise buffers left from before a restart would be applied to the new, blank copies.
        playerPushes.Clear();
        inventoryPushes.Clear();
        statePushes.Clear();
        // The server is made and initialised before the service begins the game, the order a fresh
        // process uses.
        server = new LocalServer();
        server.Init();
        Service.BeginGame();
    }

    /// <summary>
    /// Quits the game and starts it again, in a fresh engine, on the same save.
    /// </summary>
    private void Restart()
    {
        // Shutting down first saves the state, which ShutdownSavesWhatTheNextStartLoads relies on;
        // the engine reset then makes Start load it from the save files.
        server.Shutdown();
        EngineHost.Reset();
        Start();
    }

    void IDisposable.Dispose()
    {
        server.Shutdown();
        Dispose();
    }

    private static ClientService Client { get { return ClientService.Instance; } }
    private static LocalServerService Service { get { return LocalServerService.Instance; } }
    /// <summary>
    /// Reading through these getters is what applies the pushes; the raw fields hold only what was
    /// applied last.
    /// </summary>
    private PlayerMessage Player { get { return Read(playerPushes, player); } }
    private InventoryMessage Inventory { get { return Read(inventoryPushes, inventory); } }
    private StateMessage State { get { return Read(statePushes, state); } }

    /// <summary>
    /// Applies every pending buffer in arrival order onto the kept copy, then clears the list so a
    /// later read applies nothing twice. Order matters because a buffer may carry only changed
    /// fields.
    /// </summary>
    private static T Read<T>(List<NetBuffer> pushes, T message) where T : Gravity.IMessage
    {
        foreach (var buffer in pushes) message.Deserialize(buffer);
        pushes.Clear();
        return message;
    }

    private void Run(Action<IServerService> request)
    {
        // ClientService queues the request and the single Update runs it, raising its reply events
        // before Run returns, so the assertions right after see the answer.
        request(Client.ServerService);
        server.Update();
    }

    private void AddFragments(string itemID, int count)
    {
        // The stack grows by one per call, so count calls give a stack of count.
        var data = GameDataSet.Instance.GetFragmentItemData(itemID);
        for (int i = 0; i < count; i++) Service.AddItem(data);
    }

    private LevelEndReplyMessage PlayStoryLevel(int levelID, bool clear = true)
    {
        LevelEndReplyMessage reply = null;
        // The reply is caught only while this handler is attached; removing it afterwards keeps
        // handlers from piling up across plays.
        Action<LevelResult, LevelEndReplyMessage> onEnd = (result, message) => reply = message;
        Client.ReplyEndStoryLevelEvent += onEnd;
        Run(s => s.StartStoryLevel(levelID));
        // Every play reports the same KPIs. A cleared play scores three stars, and its 300 coins
        // become 300 gold, as the story level tests count.
        var end = new StoryLevelEndMessage() { isClearLevel = clear };
        end.valueDictionary[KPIType.KillEnemy] = 30;
        end.valueDictionary[KPIType.Coin] = 300;
        end.valueDictionary[KPIType.Distance] = 1000;
        end.valueDictionary[KPIType.CollectCoin] = 500;
        Run(s => s.EndStoryLevel(end));
        Client.ReplyEndStoryLevelEvent -= onEnd;
        return reply;
    }

    [Fact]
    public void ShopItemIsPaidForAndRefusedWithoutTheGold()
    {
        var results = new List<InventoryResult>();
        int missing = 0;
        Client.ReplyBuyShopItemEvent += (result, id, error) => results.Add(result);
        Client.NotifyPaymentErrorEvent += (currency, amount) => missing = amount;

        // Item 2 costs 500 gold. The first try with none fails and reports 500 missing; the
        // second, after AddGold(500), leaves 0 gold and raises hearts from the new player's 30 to
        // 35.
        Run(s => s.BuyShopItem(2));
        Service.AddGold(500);
        Run(s => s.BuyShopItem(2));

        Assert.Equal(new[] { InventoryResult.NotEnoughGold, InventoryResult.Success }, results);
        Assert.Equal(500, missing);
        Assert.Equal(0, Player.Gold);
        Assert.Equal(35, Player.PlayerHeart.Amount);
    }

    [Fact]
    public void ItemsAreBoughtSoldAndExchanged()
    {
        var results = new List<InventoryResult>();
        Client.ReplyBuyItemEvent += results.Add;
        Client.ReplySellItemEvent += results.Add;
        Client.ReplyExchangeItemEvent += results.Add;
        Service.AddGold(5000);
        AddFragments("Fragment_Pet_1", 12);

        // The character costs all 5000 gold, as the restart test's 350 shows, so the 20 left is
        // what selling two fragments paid. The exchange uses the other 10 fragments, leaving none
        // for Pet_2 and removing the fragment's entry.
        Run(s => s.BuyItem(ItemType.Character, "MC_ZWJ", 0));
        Run(s => s.SellItem(ItemType.Fragment, "Fragment_Pet_1", 2));
        Run(s => s.ExchangeItem(ItemType.Pet, "Pet_1"));
        Run(s => s.ExchangeItem(ItemType.Pet, "Pet_2"));

        Assert.Equal(new[] { InventoryResult.Success, InventoryResult.Success, InventoryResult.Success, InventoryResult.NotEnoughFragment }, results);
        Assert.Equal(20, Player.Gold);
        // MC_ZGL is the character a new player starts with.
        Assert.Equal(new[] { "MC_ZGL", "MC_ZWJ" }, Inventory.CharacterItems.Keys.OrderBy(x => x));
        Assert.Equal(new[] { "Pet_1" }, Inventory.PetItems.Keys);
        Assert.False(Inventory.FragmentItems.ContainsKey("Fragment_Pet_1"));
    }

    [Fact]
    public void CharacterLevelAndPetStarAreUpgradedForTheirPrice()
    {
        var results = new List<InventoryResult>();
        Client.ReplyUpgradeItemLevelEvent += results.Add;
        Client.ReplyUpgradeItemStarLevelEvent += results.Add;
        // The first level-up and the star-up spend all 1200 gold, so the second level-up is
        // refused and MC_ZGL stops at level 2.
        Service.AddGold(200 + 1000);
        Service.AddItem(GameDataSet.Instance.GetPetItemData("Pet_1"));
        AddFragments("Fragment_Pet_1", 10);

        Run(s => s.UpgradeItemLevel(ItemType.Character, "MC_ZGL", false));
        Run(s => s.UpgradeItemStarLevel(ItemType.Pet, "Pet_1"));
        Run(s => s.UpgradeItemLevel(ItemType.Character, "MC_ZGL", false));

        Assert.Equal(new[] { InventoryResult.Success, InventoryResult.Success, InventoryResult.NotEnoughGold }, results);
        Assert.Equal(2, Inventory.CharacterItems["MC_ZGL"].Level);
        Assert.Equal(2, Inventory.PetItems["Pet_1"].StarLevel);
        Assert.Equal(0, Player.Gold);
    }

    [Fact]
    public void OwnedCharacterAndPetAreSelected()
    {
        var results = new List<SelectionResult>();
        Client.ReplySelectCharacterEvent += (result, slot) => results.Add(result);
        Client.ReplySelectPetEvent += results.Add;
        Service.AddItem(GameDataSet.Instance.GetCharacterItemData("MC_ZWJ"));
        Service.AddItem(GameDataSet.Instance.GetPetItemData("Pet_1"));

        Run(s => s.SelectCharacter("MC_ZWJ", false));
        Run(s => s.SelectPet("Pet_1", false));
        // Pet_2 was never given, so selecting it is refused and Pet_1 stays selected.
        Run(s => s.SelectPet("Pet_2", true));

        Assert.Equal(new[] { SelectionResult.Success, SelectionResult.Success, SelectionResult.InvalidInstanceID }, results);
        Assert.Equal("MC_ZWJ", Player.SelectedCharacter);
        Assert.Equal("Pet_1", Player.SelectedPet);
    }

    [Fact]
    public void FirstPetGachaboxIsFreeAndTheNextIsPaid()
    {
        var replies = new List<Tuple<GachaboxResult, GachaboxReplyMessage>>();
        Client.ReplyOpenGachaboxEvent += (result, message) => replies.Add(Tuple.Create(result, message));

        // The first open is free and yields Pet_1 as a new item plus one PetFood_Small; with no
        // gold the second open is refused.
        Run(s => s.OpenGachabox(GachaboxType.NormalPet));
        Run(s => s.OpenGachabox(GachaboxType.NormalPet));

        Assert.Equal(GachaboxResult.Success, replies[0].Item1);
        Assert.Equal("Pet_1", replies[0].Item2.ItemID);
        Assert.True(replies[0].Item2.IsNewItem);
        Assert.Equal(GachaboxResult.NotEnoughGold, replies[1].Item1);
        Assert.True(Inventory.PetItems.ContainsKey("Pet_1"));
        Assert.Equal(1, Inventory.FragmentItems["PetFood_Small"].Count);
    }

    [Fact]
    public void StoryLevelsSpendHeartsKeepStarsAndRewardsAndOpenTheNextChapter()
    {
        var starts = new List<LevelResult>();
        Client.ReplyStartStoryLevelEvent += starts.Add;

        // Levels 1 to 3 are cleared with three stars each, filling chapter 1's 9 stars and
        // unlocking chapter 2 up to level 4, so level 5 is refused. Three starts cost three of 30
        // hearts. Gold is three plays' 300 coins plus the first-clear gold of 50, 100 and 150.
        var first = PlayStoryLevel(1);
        PlayStoryLevel(2);
        PlayStoryLevel(3);
        Run(s => s.StartStoryLevel(5));

        Assert.Equal(new[] { LevelResult.Success, LevelResult.Success, LevelResult.Success, LevelResult.LockedLevel }, starts);
        Assert.Contains(first.FixedRewards, x => x.ItemID == "GoldOne" && x.Amount == 50);
        Assert.Contains(first.FixedRewards, x => x.ItemID == "DiamondOne" && x.Amount == 5);
        Assert.Equal(27, Player.PlayerHeart.Amount);
        Assert.Equal(3 * 300 + 50 + 100 + 150, Player.Gold);
        Assert.Equal(5 + 10, Player.Diamond);
        Assert.Equal(LevelStarNumber.Three, State.LevelStates[2].BestStarLevel);
        Assert.Equal(4, State.LevelStates[1].ChallengeCount);
        Assert.Equal(9, State.LevelChapterStates[1].LevelChapterStarNumber);
        Assert.Equal(2, State.UnlockedLevelChapters);
        Assert.Equal(4, State.UnlockedLevels);
    }

    [Fact]
    public void ReplayedStoryLevelCountsItsBestStarsOnceAndItsFirstClearRewardOnce()
    {
        // A one-star replay with only 5 kills doesn't lower the best, and a third three-star play
        // doesn't add to it, so the chapter keeps 3 stars. The diamond reward came with the first
        // clear only, so diamonds stay at 5.
        PlayStoryLevel(1);
        Run(s => s.StartStoryLevel(1));
        var oneStar = new StoryLevelEndMessage() { isClearLevel = true };
        oneStar.valueDictionary[KPIType.KillEnemy] = 5;
        Run(s => s.EndStoryLevel(oneStar));
        var again = PlayStoryLevel(1);

        Assert.Equal(3, State.LevelChapterStates[1].LevelChapterStarNumber);
        Assert.DoesNotContain(again.FixedRewards, x => x.ItemID == "DiamondOne");
        Assert.Equal(5, Player.Diamond);
    }

    [Fact]
    public void EndlessLevelCostsThirtyHeartsAndKeepsTheBestScore()
    {
        var results = new List<LevelResult>();
        Client.ReplyStartEndlessLevelEvent += results.Add;
        Client.ReplyEndEndlessLevelEvent += (result, message) => results.Add(result);
        var end = new EndlessLevelEndMessage();
        end.valueDictionary[KPIType.Score] = 500;
        end.valueDictionary[KPIType.Coin] = 50;

        // The start takes all 30 hearts, so a second start is refused. The 500 score is kept as
        // the best, and the 50 coins become gold.
        Run(s => s.StartEndlessLevel());
        Run(s => s.EndEndlessLevel(end));
        Run(s => s.StartEndlessLevel());

        Assert.Equal(new[] { LevelResult.Success, LevelResult.Success, LevelResult.NotEnoughHeart }, results);
        Assert.Equal(0, Player.PlayerHeart.Amount);
        Assert.Equal(500, Player.EndlessScore);
        Assert.Equal(50, Player.Gold);
    }

    [Fact]
    public void DailyMissionsCompletedByTheirEventsAreClaimedTogether()
    {
        RewardReplyMessage reply = null;
        Client.ReplyClaimAllDailyMissionEvent += (result, message) => reply = message;

        // Two plays give 650 gold, enough for item 2's 500, and together these complete every
        // daily mission. Claiming all merges their gold into one GoldOne reward of 500, and the
        // activity they give completes every activity mission.
        PlayStoryLevel(1);
        PlayStoryLevel(1);
        Run(s => s.BuyShopItem(2));
        Assert.All(State.DailyMissions.Values, x => Assert.Equal(MissionState.Completed, x.State));
        Run(s => s.ClaimAllDailyMission());

        Assert.Equal("GoldOne", reply.Rewards.Single().ItemID);
        Assert.Equal(5 * 100, reply.Rewards.Single().Amount);
        Assert.All(State.DailyMissions.Values, x => Assert.Equal(MissionState.Claimed, x.State));
        Assert.Equal(5 * 20, Player.ActivityValue);
        Assert.All(State.ActivityMissions.Values, x => Assert.Equal(MissionState.Completed, x.State));
    }

    [Fact]
    public void ClaimingAllAchievementsPaysTheLastLevelsReward()
    {
        RewardReplyMessage reply = null;
        Client.ReplyClaimAllAchievementMissionEvent += (result, message) => reply = message;
        PlayStoryLevel(1);
        // The first claim comes after one play. The reply kept is from the second claim, after
        // five plays in all, and it holds the 5 diamonds.
        Run(s => s.ClaimAllAchievementMission());
        for (int i = 0; i < 4; i++) PlayStoryLevel(1);
        Run(s => s.ClaimAllAchievementMission());

        Assert.Contains(reply.Rewards, x => x.ItemID == "DiamondOne" && x.Amount == 5);
    }

    [Fact]
    public void DailyRewardIsClaimedOnceADay()
    {
        var replies = new List<Tuple<DailyRewardResult, RewardReplyMessage>>();
        Client.ReplyClaimDailyRewardEvent += (result, message) => replies.Add(Tuple.Create(result, message));

        Run(s => s.ClaimDailyReward());
        // A second claim on the same day is refused and gives nothing more.
        Run(s => s.ClaimDailyReward());

        Assert.Equal(DailyRewardResult.Success, replies[0].Item1);
        Assert.Equal(100, replies[0].Item2.Rewards.Single().Amount);
        Assert.Equal(DailyRewardResult.AlreadyClaimed, replies[1].Item1);
        Assert.Equal(100, Player.Gold);
        Assert.Equal(1, Player.SignDays);
    }

    [Fact]
    public void SeventhDayOfTheSecondWeekDrawsFromTheDailyGachabox()
    {
        // The server is stopped and the engine reset so the save can be edited. Stage B with 6
        // days signed, the last one yesterday, makes this claim the seventh day of that stage. The
        // save is written back with the same encryption and converter before Start loads it.
        server.Shutdown();
        EngineHost.Reset();
        string path = Path.Combine(DataDir, "player.dat");
        var saved = SaveHelper.Load<Player>(path, new EncryptionService());
        saved.SignStage = DailyRewardType.DailyReward_B;
        saved.SignDays = 6;
        saved.LastSignTime = DateTime.Now.AddDays(-1);
        SaveHelper.Save(saved, path, new EncryptionService(), new StringEnumConverter());
        Start();
        var replies = new List<Tuple<DailyRewardResult, RewardReplyMessage>>();
        Client.ReplyClaimDailyRewardEvent += (result, message) => replies.Add(Tuple.Create(result, message));

        Run(s => s.ClaimDailyReward());

        Assert.Equal(DailyRewardResult.TypeBSuccess, replies.Single().Item1);
        var reward = replies.Single().Item2.Rewards.Single();
        Assert.Contains(reward.ItemID, new[] { "DiamondOne", "Fragment_Pet_2" });
        // The drawn reward is also given.
        Assert.Equal(reward.Amount, reward.ItemID == "DiamondOne" ? Player.Diamond : Inventory.FragmentItems["Fragment_Pet_2"].Count);
    }

    [Fact]
    public void BuyingDiamondsRaisesTheVipLevelWhoseRewardIsClaimedOnce()
    {
        var results = new List<MissionResult>();
        Client.ReplyClaimVipRewardEvent += results.Add;
        Service.AddRuble(60);

        // VIP level 1 isn't reached before the purchase, so its claim is refused. Shop item 8,
        // bought after 60 rubles are added, raises the player to VIP 1, whose 100 gold reward is
        // then claimed only once and whose factor of 2 is set.
        Run(s => s.ClaimVipReward(1));
        Run(s => s.BuyShopItem(8));
        Run(s => s.ClaimVipReward(1));
        Run(s => s.ClaimVipReward(1));

        Assert.Equal(new[] { MissionResult.UncompletedMission, MissionResult.Success, MissionResult.AlreadyClaimed }, results);
        Assert.Equal(1, Player.VipLevel);
        Assert.Equal(2, Player.PaymentState.DailyRewardFactor);
        Assert.Equal(100, Player.Gold);
        Assert.Equal(MissionState.Claimed, State.VipMissions[1].State);
        Assert.Equal(MissionState.Uncompleted, State.VipMissions[2].State);
    }

    [Fact]
    public void UsernameNeedsTheOnlineServer()
    {
        var result = AccountResult.Success;
        Client.ReplySetUsernameEvent += x => result = x;

        // Offline, the name can't be set; the reply says the online server is needed.
        Run(s => s.SetUsername("hero"));

        Assert.Equal(AccountResult.NeedOnline, result);
    }

    [Fact]
    public void UsedHeartRefillsAfterItsCountdown()
    {
        var result = HeartResult.InvalidAmount;
        var countdown = TimeSpan.Zero;
        bool refilled = false;
        Client.ReplyUseHeartEvent += x => result = x;
        Client.ReplyHeartRefillCountdownEvent += (counting, remain) => countdown = remain;
        Client.NotifyHeartRefillDoneEvent += () => refilled = true;

        // One heart of 30 is used, starting a countdown between 5.9 minutes and the full refill
        // time. At 30 frames a second, two extra frames let the refill land after the countdown
        // ends, bringing hearts back to 30.
        Run(s => s.UseHeart(1));
        Run(s => s.GetHeartRefillCountdown());

        Assert.Equal(HeartResult.Success, result);
        Assert.Equal(29, Player.PlayerHeart.Amount);
        Assert.InRange(countdown, TimeSpan.FromMinutes(5.9), Config.HeartRefillTime);
        RunFrames((int)(Config.HeartRefillTime.TotalSeconds * 30) + 2);
        Assert.True(refilled);
        Assert.Equal(30, Player.PlayerHeart.Amount);
    }

    [Fact]
    public void ReviveIsFreeInTheFirstLevelsAndPaidWithDiamondsElsewhere()
    {
        var results = new List<ReviveResult>();
        Client.ReplyReviveCharacterEvent += results.Add;

        // The first revive, in a running level 1, costs nothing. After the failed play, a revive
        // with no rubles is refused, and one after 10 rubles are added succeeds while diamonds
        // stay 0. The failed play gives no rewards or stars and unlocks nothing.
        Run(s => s.StartStoryLevel(1));
        Run(s => s.ReviveCharacter());
        var failed = PlayStoryLevel(1, clear: false);
        Run(s => s.ReviveCharacter());
        Service.AddRuble(10);
        Run(s => s.ReviveCharacter());

        Assert.Equal(new[] { ReviveResult.Success, ReviveResult.NotEnoughRuble, ReviveResult.Success }, results);
        Assert.Equal(0, Player.Diamond);
        Assert.Empty(failed.FixedRewards);
        Assert.Equal(LevelStarNumber.None, State.LevelStates[1].BestStarLevel);
        Assert.Equal(1, State.UnlockedLevels);
    }

    [Fact]
    public void ShutdownSavesWhatTheNextStartLoads()
    {
        // All 5000 gold buys MC_ZWJ, so after one cleared play gold is its 300 coins plus the 50
        // first-clear gold. The restart must bring that back, along with the 29 hearts, the
        // character, the level's stars and unlock, and mission 102 completed by the play.
        Service.AddGold(5000);
        Run(s => s.BuyItem(ItemType.Character, "MC_ZWJ", 0));
        PlayStoryLevel(1);

        Restart();

        Assert.Equal(300 + 50, Player.Gold);
        Assert.Equal(29, Player.PlayerHeart.Amount);
        Assert.True(Inventory.CharacterItems.ContainsKey("MC_ZWJ"));
        Assert.Equal(LevelStarNumber.Three, State.LevelStates[1].BestStarLevel);
        Assert.Equal(2, State.UnlockedLevels);
        Assert.Equal(MissionState.Completed, State.DailyMissions.Values.Single(x => x.MissionID == 102).State);
    }
}
