/*
 * Handles game-server requests for ads, the daily reset, timed gachabox slots, paid and free
 * gachabox draws, and heart refills. Each request reads or changes the shared player, inventory
 * and state objects, checked against gameData config. On success it usually calls the Save
 * methods, then the Sync methods, and finally raises a reply event on clientService; most failures
 * raise that reply with an error result and change nothing. Time checks compare TimeUtility.Now()
 * with stored start times, and timeService runs the scheduled daily-reset task and the
 * heart-refill task. Gachabox draws share one System.Random and the player's pity counters.
 */
using UnityEngine;

using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using Gravity.DravoRo.Network;
using QuestionGroup = Gravity.DravoRo.Network.Question.Group;

namespace Gravity.DravoRo
{
    public partial class LocalServerService : IServerService
    {
        #region Member
        /// <summary>
        /// Set to true when the FreeAdvancedGachabox ad reward is granted in HandleRewarded;
        /// PayTimeGachabox clears it to open one PurchaseGachaboxB slot without charging.
        /// BeginInitAd and a FreeAdvancedGachabox ViewAd also reset it to false.
        /// </summary>
        private bool freePurchaseGachaboxB = false;

        // DailyReset time
        private IEnumerator dailyResetTask;

        // HeartRefill task
        private IEnumerator heartRefillTask;

        private TimeSpan endlessLevelElapseTime = TimeSpan.Zero;

        public const int StaminaDCCount = 10;
        PopupExMessage popupExMessage;
        // Login id
        string questionID;
        //Record QuestionGroup
        QuestionGroup questionGroup;
        // login giving item
        RewardItemModel rewardItem;
        // network lisener : googleService or local
        NetworkMode networkMode;
        // Leaderboard cache
        string ladderTournamentToken;

        #region Message
        /// <summary>
        /// Player record: currencies, hearts, pity counters and free-gachabox timestamps are read
        /// and written here; SavePlayer and SyncPlayer are called after it changes.
        /// </summary>
        Player player;
        /// <summary>
        /// Owned items; ExchangeEntry scans its PetItems to decide whether a drawn fragment is
        /// still needed.
        /// </summary>
        Inventory inventory;
        /// <summary>
        /// Per-item ad states and timed gachabox slot states, keyed by item ID; most methods below
        /// change entries in place and then call SaveState and SyncState.
        /// </summary>
        State state;
        GameStateMessage gameStateMessage;
        AccountMessage accountMessage;
        MailboxMessage mailboxMessage;
        SocialMessage socialMessage;
        Dictionary<PopupCondition, PopupData> popupMessageDic;
        #endregion

        /// <summary>
        /// Every request reply in this code is raised through this object, on success or failure.
        /// </summary>
        internal ClientService clientService;

        internal IServerNetworkService remoteServerService;

        #region Service
        /// <summary>
        /// Runs the scheduled daily-reset task and heart-refill task; the IEnumerator fields hold
        /// the running tasks so they can be stopped.
        /// </summary>
        TimeService timeService;

        DatabaseService database;
        #endregion

        #region GameData

        /// <summary>
        /// Config lookups for ad items, gachaboxes, timed gachabox settings and pet and fragment
        /// data.
        /// </summary>
        GameDataSet gameData;

        /// <summary>
        /// Receives KPI events such as draw counts posted during gachabox openings.
        /// </summary>
        ObjectiveManager objectiveManager;

        #endregion

        #region GameLogic
        /// <summary>
        /// One shared generator for every gachabox draw, so draw results depend on the order of
        /// earlier draws.
        /// </summary>
        System.Random random;
        #endregion

        #region Combat
        int startedStoryLevelID;
        bool storyLevelStarted = false;
        bool endlessLevelStarted = false;
        LadderTournamentGroup lastLadderGroup;

        DateTime startEndlessLevelTime = DateTime.MinValue;
        #endregion

        bool isAnalyticsManagerRegisterUser;

        #endregion

        #region Constructor
        public LocalServerService()
        {

        }
        #endregion

        /// <summary>
        /// Prepares ad state: adds a default entry for each configured ad item that has no state
        /// yet, starting it as CountDownComplete so it can be watched at once. Then any item still
        /// in CountDown whose cooldown (CDTime) has passed since StartTime moves to
        /// CountDownComplete. Items with EnableInterval off are left as they are.
        /// </summary>
        private void BeginInitAd()
        {
            freePurchaseGachaboxB = false;
            DateTime now = TimeUtility.Now();

            AdvertisementItem advertisementItem = null;


            // Existing entries are skipped, so saved view counts and cooldowns are kept and only
            // newly configured ad items get fresh entries.
            foreach (var kv in gameData.advertisementItemDictionary)
            {
                if (state.AdItemStates.ContainsKey(kv.Key))
                    continue;
                state.AdItemStates.Add(kv.Key, new AdvertisementItemState()
                {
                    ItemID = kv.Key,
                    ViewCount = 0,
                    StartTime = new DateTime(),
                    ItemState = AdsItemSate.CountDownComplete
                });
            }

            foreach (var itemState in state.AdItemStates.Values)
            {
                if (itemState.ItemState != AdsItemSate.CountDown)
                    continue;

                advertisementItem = gameData.GetAdvertisementItemData(itemState.ItemID);
                if (!advertisementItem.EnableInterval)
                    continue;

                // Example: StartTime 10:00, CDTime 30 minutes, now 10:45 gives dif 45 minutes,
                // which is at least 30, so the cooldown is finished.
                var dif = now - itemState.StartTime;
                if (dif >= advertisementItem.CDTime)
                    itemState.ItemState = AdsItemSate.CountDownComplete;

            }

        }

        /// <summary>
        /// Updates every ad item in CountDown with interval enabled. An item that has reached its
        /// DailyCount becomes Finish; otherwise it becomes CountDownComplete once CDTime has
        /// passed. SaveState and SyncState are called only if some state changed, and the reply is
        /// always true.
        /// </summary>
        public void GetViewAdCountDown()
        {
            bool change = false;
            DateTime now = TimeUtility.Now();

            AdvertisementItem advertisementItem = null;

            foreach (var itemState in state.AdItemStates.Values)
            {
                if (itemState.ItemState != AdsItemSate.CountDown)
                    continue;

                advertisementItem = gameData.GetAdvertisementItemData(itemState.ItemID);
                if (!advertisementItem.EnableInterval)
                    continue;

                // The daily cap is checked before the cooldown. This check does not look at
                // EnableDailyCount, unlike ViewAd, so a capped item becomes Finish even when its
                // cooldown has also run out.
                if (itemState.ViewCount >= advertisementItem.DailyCount)
                {
                    change = true;
                    itemState.ItemState = AdsItemSate.Finish;
                    continue;
                }

                var dif = now - itemState.StartTime;
                if (dif >= advertisementItem.CDTime)
                {
                    change = true;
                    itemState.ItemState = AdsItemSate.CountDownComplete;
                }


            }
            if(change)
            {
                SaveState();
                SyncState();
            }

            clientService.RaiseReplyGetViewAdCountDownEvent(true);
        }

        /// <summary>
        /// Checks whether the ad for this category may be watched and replies Failed, NotReady or
        /// AlreadyMaxViewCount when it may not. Missing state entries are created here, so
        /// HandleRewarded later finds one. The passing branches only set rewarded; NewPlayer and
        /// BackGame pass no checks and leave rewarded false.
        /// </summary>
        public void ViewAd(AdCategory category)
        {
            AdvertisementItem advertisementItem = gameData.GetAdvertisementItemData(category);
            ViewAdReplyMessage message = new ViewAdReplyMessage();
            message.Category = category;
            if (advertisementItem == null)
            {
                clientService.RaiseReplyViewAdEvent(ViewAdResult.Failed, message);
                return;
            }

            AdvertisementItemState adItemState = null;
            // Adding a default entry here keeps the later ItemState checks from failing on an item
            // that BeginInitAd has not seen.
            if (!state.AdItemStates.TryGetValue(advertisementItem.ItemID, out adItemState))
            {
                adItemState = new AdvertisementItemState();
                state.AdItemStates.Add(advertisementItem.ItemID, adItemState);
            }

            bool rewarded = false;
            switch (category)
            {
                case AdCategory.ClearLevelFailed:
                    if (adItemState.ItemState != AdsItemSate.CountDownComplete)
                    {
                        // ad is countdown, can't watch video ad,plz wait
                        clientService.RaiseReplyViewAdEvent(ViewAdResult.NotReady, message);
                        return;
                    }
                    // Players with the RemoveAds payment state get Failed for the ClearLevelFailed
                    // ad, even when its cooldown has finished.
                    if(player.PaymentState.RemoveAds)
                    {
                        clientService.RaiseReplyViewAdEvent(ViewAdResult.Failed, message);
                        return;
                    }
                    rewarded = true;
                    break;
                case AdCategory.FreeAdvancedGachabox:
                    if (adItemState.ItemState != AdsItemSate.CountDownComplete)
                    {
                        // ad is countdown, can't watch video ad,plz wait
                        clientService.RaiseReplyViewAdEvent(ViewAdResult.NotReady, message);
                        return;
                    }
                    freePurchaseGachaboxB = false;
                    rewarded = true;
                    break;
                // FreeHeart and FreeGold are limited twice: first by the daily view count (only
                // when EnableDailyCount is set), then by the cooldown.
                case AdCategory.FreeHeart:
                case AdCategory.FreeGold:
                    //先確認是否能看廣告
                    if (advertisementItem.EnableDailyCount && adItemState.ViewCount >= advertisementItem.DailyCount)
                    {
                        //今天已經看過廣告無法再看
                        clientService.RaiseReplyViewAdEvent(ViewAdResult.AlreadyMaxViewCount, message);
                        return;
                    }
                    if (adItemState.ItemState != AdsItemSate.CountDownComplete)
                    {
                        // ad is countdown, can't watch video ad,plz wait
                        clientService.RaiseReplyViewAdEvent(ViewAdResult.NotReady, message);
                        return;
                    }
                    rewarded = true;
                    break;
                case AdCategory.NewPlayer:
                case AdCategory.BackGame:
                    rewarded = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Applies an ad reward. It restarts the category's cooldown by setting StartTime to now
        /// and ItemState to CountDown, grants the configured RewardItems and lists them in the
        /// reply. It needs an existing state entry and replies Failed without one. Player, state
        /// and inventory are then each saved and synced before the Finished reply is raised.
        /// </summary>
        private void HandleRewarded(AdCategory category)
        {
            AdvertisementItem advertisementItem = gameData.GetAdvertisementItemData(category);
            ViewAdReplyMessage message = new ViewAdReplyMessage() { Category = category };

            if (advertisementItem == null)
            {
                clientService.RaiseReplyViewAdEvent(ViewAdResult.Failed, message);
                return;
            }

            AdvertisementItemState adItemState = null;
            if(!state.AdItemStates.TryGetValue(advertisementItem.ItemID,out adItemState))
            {
                clientService.RaiseReplyViewAdEvent(ViewAdResult.Failed, message);
                return;
            }


            switch (category)
            {
                case AdCategory.ClearLevelFailed:
                    adItemState.StartTime = TimeUtility.Now();
                    adItemState.ItemState = AdsItemSate.CountDown;

                    break;
                case AdCategory.FreeAdvancedGachabox:
                    adItemState.StartTime = TimeUtility.Now();
                    adItemState.ItemState = AdsItemSate.CountDown;
                    // Gives the next PurchaseGachaboxB payment in PayTimeGachabox for free, once.
                    freePurchaseGachaboxB = true;

                    break;
                case AdCategory.FreeHeart:
                case AdCategory.FreeGold:
                    // Only FreeHeart and FreeGold count toward the daily view limit; DailyReset is
                    // the likely place where ViewCount is cleared.
                    adItemState.ViewCount++;
                    adItemState.StartTime = TimeUtility.Now();
                    adItemState.ItemState = AdsItemSate.CountDown;

                    break;
                default:
                    break;
            }

            // A null RewardItems list still leads to a Finished reply, with an empty entry list
            // and no items granted.
            if (advertisementItem.RewardItems != null)
            {
                foreach (var reward in advertisementItem.RewardItems)
                {
                    AddItem(reward.GetItemRef(), reward.Amount);
                }

                message.EntryList.AddRange(advertisementItem.RewardItems);
            }

            SavePlayer();
            SaveState();
            SaveInventory();
            SyncPlayer();
            SyncState();
            SyncInventory();
            clientService.RaiseReplyViewAdEvent(ViewAdResult.Finished, message);
        }

        /// <summary>
        /// Schedules OnDailyReset for the next local midnight. The null check keeps only one
        /// pending task; a second call while one is scheduled does nothing.
        /// </summary>
        private void DailyResetCountdownTask()
        {
            if (dailyResetTask != null)
                return;
            var now = TimeUtility.Now();
            var tomorrow = now.AddDays(1);
            // Midnight at the start of tomorrow's date. Example: now 22:30 gives setTime 00:00 the
            // next day and resetPeriod 1 hour 30 minutes.
            var setTime = new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day, 0, 0, 0);
            var resetPeriod = setTime - now;
            dailyResetTask = timeService.CreateScheduledAction(OnDailyReset, resetPeriod);
            timeService.StartTask(dailyResetTask);
        }

        /// <summary>
        /// Runs the reset, saves and syncs all three records, then schedules the next midnight. The
        /// task field must be cleared before DailyResetCountdownTask is called again, or its null
        /// guard would skip rescheduling and no further resets would run.
        /// </summary>
        private void OnDailyReset()
        {
            DailyReset();
            timeService.StopTask(dailyResetTask);
            dailyResetTask = null;
            SaveInventory();
            SavePlayer();
            SaveState();
            SyncInventory();
            SyncPlayer();
            SyncState();
            DailyResetCountdownTask();
        }

        /// <summary>
        /// On startup, moves every occupied slot in Countdown whose configured countDown has passed
        /// since StartTime to Complete. It does not call SaveState; callers decide when to save.
        /// </summary>
        private void BeginTimeGachabox()
        {
            var now = TimeUtility.Now();

            foreach (var itemState in state.GachaboxSlotStates.Values)
            {
                if (!itemState.IsOccupy || itemState.State != GachaboxOpenState.Countdown)
                    continue;

                var config = gameData.GetTimeGachaboxConfig(itemState.GachaboxType);
                TimeSpan duration = now - itemState.StartTime;
                if (duration < config.countDown)
                {
                    continue;
                }
                else
                {
                    itemState.State = GachaboxOpenState.Complete;
                }
            }
        }

        /// <summary>
        /// Fills up to amount empty slots with CollectGachabox boxes, in dictionary order. If there
        /// are fewer empty slots than amount, the rest is dropped. Example: amount 3 with 2 empty
        /// slots fills both and discards 1. Slot State and StartTime are not set here, and nothing
        /// is saved or synced.
        /// </summary>
        private void CollectTimeGachbox(int amount)
        {
            if (amount <= 0)
                return;
            foreach (var itemState in state.GachaboxSlotStates.Values)
            {
                if (itemState.IsOccupy)
                    continue;
                itemState.IsOccupy = true;
                itemState.GachaboxType = TimeGachaboxType.CollectGachabox;
                amount--;
                if (amount <= 0)
                    break;
            }
        }

        #region Time Gachabox
        /// <summary>
        /// Starts the timer on one occupied, non-purchase slot that is still Pending. Only one slot
        /// with a box type may be past Pending at a time. The checks run in order, so the first
        /// failing one picks the reply.
        /// </summary>
        public void StartTimeGachaboxCountdown(int itemID)
        {
            GachaboxSlotState gachaboxSlotState = null;
            if(!state.GachaboxSlotStates.TryGetValue(itemID,out gachaboxSlotState))
            {
                clientService.RaiseReplyStartTimeGachaboxCountdownEvent(GachaboxResult.InvalidItemID, itemID);
                return;
            }
            if(gachaboxSlotState.GachaboxType != default(TimeGachaboxType))
            {
                //開始倒數其他寶箱, 要確認目前沒有倒數其他寶箱
                foreach (var itemState in state.GachaboxSlotStates.Values)
                {
                    // Any slot with a type that is not Pending blocks the start, including
                    // Complete slots that have not been claimed. Because this loop also sees the
                    // requested slot, a slot that is already counting down gets OtherItemCountdown
                    // here rather than AlreadyCountdown below.
                    if (itemState.State != GachaboxOpenState.Pending && itemState.GachaboxType != default(TimeGachaboxType))
                    {
                        //目前有其他倒數中的寶箱
                        clientService.RaiseReplyStartTimeGachaboxCountdownEvent(GachaboxResult.OtherItemCountdown, itemID);
                        return;
                    }
                }
            }


            if (!gachaboxSlotState.IsOccupy)
            {
                clientService.RaiseReplyStartTimeGachaboxCountdownEvent(GachaboxResult.InvalidItemID, itemID);
                return;
            }

            // Purchase slots are opened only by paying in PayTimeGachabox, never by a timer.
            if(gachaboxSlotState.Slot == TimeGachaboxSlot.PurchaseASlot || gachaboxSlotState.Slot == TimeGachaboxSlot.PurchaseBSlot)
            {
                clientService.RaiseReplyStartTimeGachaboxCountdownEvent(GachaboxResult.InvalidItemType, itemID);
                return;
            }

            // 計時寶箱必須為尚未開始狀態
            if (gachaboxSlotState.State != GachaboxOpenState.Pending)
            {
                clientService.RaiseReplyStartTimeGachaboxCountdownEvent(GachaboxResult.AlreadyCountdown, itemID);
                return;
            }

            // IsViewAd is cleared so ViewAdTimeGachabox accepts one ad for this new countdown.
            gachaboxSlotState.State = GachaboxOpenState.Countdown;
            gachaboxSlotState.StartTime = TimeUtility.Now();
            gachaboxSlotState.IsViewAd = false;

            SaveState();
            SyncState();
            clientService.RaiseReplyStartTimeGachaboxCountdownEvent(GachaboxResult.Success, itemID);
        }

        /// <summary>
        /// Replies with the time left for an occupied FreeSlot that is counting down. Any failed
        /// check replies false with zero.
        /// </summary>
        public void GetFreeSlotGachaboxCountDown(int itemID)
        {
            GachaboxSlotState gachaboxSlotState = null;
            if (!state.GachaboxSlotStates.TryGetValue(itemID, out gachaboxSlotState))
            {
                clientService.RaiseReplyGetFreeSlotGachaboxCountDownEvent(false, TimeSpan.Zero);
                return;
            }

            if (!gachaboxSlotState.IsOccupy)
            {
                clientService.RaiseReplyGetFreeSlotGachaboxCountDownEvent(false, TimeSpan.Zero);
                return;
            }

            if (gachaboxSlotState.Slot != TimeGachaboxSlot.FreeSlot)
            {
                clientService.RaiseReplyGetFreeSlotGachaboxCountDownEvent(false, TimeSpan.Zero);
                return;
            }

            if (gachaboxSlotState.State != GachaboxOpenState.Countdown)
            {
                clientService.RaiseReplyGetFreeSlotGachaboxCountDownEvent(false, TimeSpan.Zero);
                return;
            }

            TimeGachaboxConfig config = gameData.GetTimeGachaboxConfig(gachaboxSlotState.GachaboxType);
            TimeSpan duration = TimeUtility.Now() - gachaboxSlotState.StartTime;
            // A finished timer is moved to Complete here, saved and synced, and reported as false
            // with zero, the same as no countdown at all.
            if (duration >= config.countDown)
            {
                gachaboxSlotState.State = GachaboxOpenState.Complete;
                SaveState();
                SyncState();
                clientService.RaiseReplyGetFreeSlotGachaboxCountDownEvent(false, TimeSpan.Zero);
                return;
            }

            // Example: countDown 3 hours and StartTime 1 hour ago give 2 hours left.
            TimeSpan time = config.countDown - duration;

            clientService.RaiseReplyGetFreeSlotGachaboxCountDownEvent(true, time);
        }

        /// <summary>
        /// Same as the free-slot query, but only for slots that are not FreeSlot, PurchaseASlot or
        /// PurchaseBSlot.
        /// </summary>
        public void GetNormalSlotGachaboxCountDown(int itemID)
        {
            GachaboxSlotState gachaboxSlotState = null;
            if (!state.GachaboxSlotStates.TryGetValue(itemID, out gachaboxSlotState))
            {
                clientService.RaiseReplyGetNormalSlotGachaboxCountDownEvent(false, TimeSpan.Zero);
                return;
            }

            if (!gachaboxSlotState.IsOccupy)
            {
                clientService.RaiseReplyGetNormalSlotGachaboxCountDownEvent(false, TimeSpan.Zero);
                return;
            }

            if (gachaboxSlotState.Slot == TimeGachaboxSlot.FreeSlot ||
                gachaboxSlotState.Slot == TimeGachaboxSlot.PurchaseASlot ||
                gachaboxSlotState.Slot == TimeGachaboxSlot.PurchaseBSlot)
            {
                clientService.RaiseReplyGetNormalSlotGachaboxCountDownEvent(false, TimeSpan.Zero);
                return;
            }

            if (gachaboxSlotState.State != GachaboxOpenState.Countdown)
            {
                clientService.RaiseReplyGetNormalSlotGachaboxCountDownEvent(false, TimeSpan.Zero);
                return;
            }

            TimeGachaboxConfig config = gameData.GetTimeGachaboxConfig(gachaboxSlotState.GachaboxType);
            TimeSpan duration = TimeUtility.Now() - gachaboxSlotState.StartTime;
            if (duration >= config.countDown)
            {
                gachaboxSlotState.State = GachaboxOpenState.Complete;
                SaveState();
                SyncState();
                clientService.RaiseReplyGetNormalSlotGachaboxCountDownEvent(false, TimeSpan.Zero);
                return;
            }

            TimeSpan time = config.countDown - duration;

            clientService.RaiseReplyGetNormalSlotGachaboxCountDownEvent(true, time);
        }
        /// <summary>
        /// Opens a Complete slot: draws its rewards, adds them to inventory and returns the slot to
        /// Pending. CollectGachabox slots are also emptied, so CollectTimeGachbox can fill them
        /// again.
        /// </summary>
        public void ClaimTimeGachabox(int itemID)
        {
            GachaboxSlotState gachaboxSlotState = null;
            if (!state.GachaboxSlotStates.TryGetValue(itemID, out gachaboxSlotState))
            {
                clientService.RaiseReplyClaimTimeGachaboxEvent(GachaboxResult.InvalidItemID, null);
                return;
            }

            if (!gachaboxSlotState.IsOccupy)
            {
                clientService.RaiseReplyClaimTimeGachaboxEvent(GachaboxResult.InvalidItemID, null);
                return;
            }

            // 計時寶箱必須為倒數完成狀態
            if (gachaboxSlotState.State != GachaboxOpenState.Complete)
            {
                clientService.RaiseReplyClaimTimeGachaboxEvent(GachaboxResult.InvalidItemID, null);
                return;
            }
            // The slot's box type picks the config, and the config's own type picks the reward
            // table.
            var timeGachaboxConfig = gameData.GetTimeGachaboxConfig(gachaboxSlotState.GachaboxType); 
            var timeGachabox = gameData.GetTimeGachabox(timeGachaboxConfig.type);

            TimeGachaboxReplyMessage message = new TimeGachaboxReplyMessage();

            // 取得普通 + 特殊總抽取籤數
            var totalRandomAmount = timeGachabox.Config.normalRandom + timeGachabox.Config.specialRandom;

            // The first normalRandom draws use the normal weights and the rest use the special
            // weights. Example: normalRandom 2 and specialRandom 1 make i 0 and 1 normal draws and
            // i 2 a special draw. With a total of zero, the slot is still reset and no rewards are
            // given.
            for (int i = 0; i < totalRandomAmount; ++i)
            {
                bool isNormalRandom = (i < timeGachabox.Config.normalRandom);
                int randomValue = 0;
                if (isNormalRandom)
                    randomValue = random.Next(0, timeGachabox.TotalWeight);
                else
                    randomValue = random.Next(0, timeGachabox.SpecialTotalWeight);

                var drawItem = timeGachabox.DrawItem(randomValue, !isNormalRandom);

                Reward reward = new Reward(drawItem.ItemType, drawItem.ItemID, drawItem.Amount);

                // Set on each pass with the same value; message.Type stays unset only when there
                // are no draws.
                message.Type = gachaboxSlotState.GachaboxType;
                message.EntryList.Add(reward);

                AddItem(drawItem.ItemType, drawItem.ItemID, drawItem.Amount);
            }

            gachaboxSlotState.State = GachaboxOpenState.Pending;

            if (gachaboxSlotState.GachaboxType == TimeGachaboxType.CollectGachabox)
            {
                gachaboxSlotState.IsOccupy = false;
            }

            SaveState();
            SavePlayer();
            SaveInventory();
            SyncState();
            SyncPlayer();
            SyncInventory();
            clientService.RaiseReplyClaimTimeGachaboxEvent(GachaboxResult.Success, message);
        }

        /// <summary>
        /// Checks whether a CollectGachabox slot may take an ad to shorten its timer. The slot must
        /// be occupied and counting down, with no ad used yet this countdown, and the
        /// CutdownEndlessBoxCountdown ad must be configured. Each failed check replies with its
        /// result.
        /// </summary>
        public void ViewAdTimeGachabox(int itemID)
        {
            GachaboxSlotState gachaboxSlotState = null;
            if (!state.GachaboxSlotStates.TryGetValue(itemID, out gachaboxSlotState))
            {
                clientService.RaiseReplyViewAdTimeGachaboxEvent(GachaboxResult.InvalidItemID);
                return;
            }

            if (gachaboxSlotState.GachaboxType != TimeGachaboxType.CollectGachabox)
            {
                clientService.RaiseReplyViewAdTimeGachaboxEvent(GachaboxResult.InvalidGachaboxType);
                return;
            }

            if (!gachaboxSlotState.IsOccupy)
            {
                clientService.RaiseReplyViewAdTimeGachaboxEvent(GachaboxResult.InvalidItemID);
                return;
            }

            if (gachaboxSlotState.State != GachaboxOpenState.Countdown)
            {
                clientService.RaiseReplyViewAdTimeGachaboxEvent(GachaboxResult.AlreadyCountdownComplete);
                return;
            }

            if (gachaboxSlotState.IsViewAd)
            {
                clientService.RaiseReplyViewAdTimeGachaboxEvent(GachaboxResult.InvalidItemID);
                return;
            }

            AdvertisementItem advertisementItem = gameData.GetAdvertisementItemData(AdCategory.CutdownEndlessBoxCountdown);
            if (advertisementItem == null)
            {
                clientService.RaiseReplyViewAdTimeGachaboxEvent(GachaboxResult.InvalidItemID);
                return;
            }
        }

        /// <summary>
        /// Completes a slot at once by paying. Purchase box types pay the fixed config price,
        /// unless the free-B flag from an ad is set. Other types pay per minute left. The slot
        /// becomes Complete and is then claimed with ClaimTimeGachabox.
        /// </summary>
        public void PayTimeGachabox(int itemID)
        {
            GachaboxSlotState gachaboxSlotState = null;
            if (!state.GachaboxSlotStates.TryGetValue(itemID, out gachaboxSlotState))
            {
                clientService.RaiseReplyPayTimeGachaboxEvent(GachaboxResult.InvalidItemID, itemID);
                return;
            }

            if (!gachaboxSlotState.IsOccupy)
            {
                clientService.RaiseReplyPayTimeGachaboxEvent(GachaboxResult.InvalidItemID, itemID);
                return;
            }

            // Pending and Countdown slots can both be paid for; only slots that are already
            // Complete are turned away.
            if (gachaboxSlotState.State == GachaboxOpenState.Complete)
            {
                clientService.RaiseReplyPayTimeGachaboxEvent(GachaboxResult.AlreadyCountdownComplete, itemID);
                return;
            }

            TimeGachaboxConfig config = gameData.GetTimeGachaboxConfig(gachaboxSlotState.GachaboxType);

            //取得目前錢之前的數量
            Int64 beforeGold = player.Gold;
            Int64 beforeDiam = player.Diamond;

            if (gachaboxSlotState.GachaboxType == TimeGachaboxType.PurchaseGachaboxA ||
                    gachaboxSlotState.GachaboxType == TimeGachaboxType.PurchaseGachaboxB)
            {
                // The free flag applies only to box type PurchaseGachaboxB and is used up by one
                // payment.
                if (freePurchaseGachaboxB && gachaboxSlotState.GachaboxType == TimeGachaboxType.PurchaseGachaboxB)
                {
                    freePurchaseGachaboxB = false;
                }
                else
                {
                    if (!CanAfford(config.payment.Currency, config.payment.Price))
                    {
                        GachaboxResult payResult = GetGachaboxOutOfMoneyError(config.payment.Currency, config.payment.Price);
                        clientService.RaiseReplyPayTimeGachaboxEvent(payResult, itemID);
                        return;
                    }
                    if (gachaboxSlotState.GachaboxType == TimeGachaboxType.PurchaseGachaboxB)
                    {
                        // The daily diamond-draw KPI is counted only for a paid B box, not for one
                        // opened through the ad flag.
                        objectiveManager.PostEvent(KPIType.DailyDiamonDrawTimes, 1);
                    }
                    Spend(config.payment.Currency, config.payment.Price);
                }
            }
            else
            {
                // For any state other than Countdown or Pending, remainTime stays 0 and the cost
                // is 0.
                float remainTime = 0f;
                // 快速開啟當前剩餘時間寶箱
                if (gachaboxSlotState.State == GachaboxOpenState.Countdown)
                {
                    TimeSpan duration = TimeUtility.Now() - gachaboxSlotState.StartTime;
                    double remainMinutes = (config.countDown - duration).TotalMinutes;

                    remainTime = (float)remainMinutes;
                }
                // 快速開啟等待寶箱
                else if (gachaboxSlotState.State == GachaboxOpenState.Pending)
                {
                    remainTime = (float)config.countDown.TotalMinutes;
                }

                FloatPayment unitPayment = config.unitPayment;
                // The cost is rounded up to a whole unit. Example: Price 0.5 per minute with 12.3
                // minutes left gives 6.15, so 7 is charged. A Pending box pays for its whole
                // countDown.
                int totalCost = Mathf.CeilToInt(unitPayment.Price * remainTime);

                if (!CanAfford(unitPayment.Currency, totalCost))
                {
                    GachaboxResult payResult = GetGachaboxOutOfMoneyError(unitPayment.Currency, totalCost);
                    clientService.RaiseReplyPayTimeGachaboxEvent(payResult, itemID);
                    return;
                }

                Spend(unitPayment.Currency, totalCost);
            }

            // These records run only when a balance rose between the snapshot and now; a payment
            // that only lowered a balance records nothing here.
            Int64 diff = player.Gold - beforeGold;
            if (diff > 0)
            {
                AnalyticsManager.Instance.CurrencyRecord("Gold", diff, player.Gold, false);
            }
            diff = player.Diamond - beforeDiam;
            if (diff > 0)
            {
                AnalyticsManager.Instance.SetCurrencyReward("PayTimeGachabox", diff, "PayTimeGachaboxCost", player.Diamond);
                AnalyticsManager.Instance.CurrencyRecord("Diamond", diff, player.Diamond, false);
            }
            gachaboxSlotState.State = GachaboxOpenState.Complete;

            SaveState();
            SavePlayer();
            SaveInventory();
            SyncState();
            SyncPlayer();
            SyncInventory();
            clientService.RaiseReplyPayTimeGachaboxEvent(GachaboxResult.Success, itemID);
            return;
        }
        #endregion


        #region Gachabox
        public void GetFreeGachaboxCountdown(GachaboxType gachaboxType)
        {
            LocalGetFreeGachaboxCountdown(gachaboxType);
        }

        /// <summary>
        /// Draws one item from a gachabox. A free draw is used when the type's FreeInterval has
        /// passed; otherwise OncePrice is charged. It then adds the drawn item and the fixed
        /// reward, computes any duplicate exchange, posts KPIs and records currency analytics.
        /// Player, state and inventory are saved and synced before the Success reply.
        /// </summary>
        public void OpenGachabox(GachaboxType gachaboxType)
        {
            //取得目前錢之前的數量
            Int64 beforeGold = player.Gold;
            Int64 beforeDiam = player.Diamond;

            Gachabox gachabox = gameData.GetGachabox(gachaboxType);
            // Pity is read before any spending, from the counter left by earlier draws.
            bool hasSpecial = CheckGachaboxSpecialCount(gachaboxType, gachabox);

            // determine spend amount
            CurrencyType currencyType = gachabox.Config.OncePrice.Currency;
            int price = gachabox.Config.OncePrice.Price;

            // This call also stamps the free timestamp when it returns true, which uses up the
            // free draw. It must therefore run once per open and before the affordability check.
            bool freeToggle = CheckUpdateGachaboxFree(gachaboxType, gachabox);
            if (!freeToggle && !CanAfford(currencyType, price))
            {
                clientService.RaiseReplyOpenGachaboxEvent(GetGachaboxOutOfMoneyError(currencyType, price), null);
                return;
            }

            if (!freeToggle)
            {
                Spend(currencyType, price);
            }

            GachaboxEntry get = null;

            // The first NormalPet open always draws from the TutorialPet table instead, once per
            // player. The pity counter is still updated below with the hasSpecial read from the
            // normal box.
            if (gachaboxType == GachaboxType.NormalPet && !player.OpenTutorialPetGachabox)
            {
                Gachabox tutorialGachabox = gameData.GetGachabox(GachaboxType.TutorialPet);
                int randomValue = random.Next(0, tutorialGachabox.TotalWeight);
                get = tutorialGachabox.DrawItem(randomValue, false);

                player.OpenTutorialPetGachabox = true;
            }
            else
            {
                int randomValue = 0;
                if (hasSpecial)
                {
                    randomValue = random.Next(0, gachabox.SpecialTotalWeight);
                }
                else
                {
                    randomValue = random.Next(0, gachabox.TotalWeight);
                }
                get = gachabox.DrawItem(randomValue, hasSpecial);
            }

            UpdateGachaboxSpecialCount(gachaboxType, hasSpecial);

            // Must be read before AddItem, because once the item is in inventory it would no
            // longer be new; the exchange below depends on it.
            bool isNewItem = IsNewItem(get.ItemType, get.ItemID);
            AddItem(get.ItemType, get.ItemID, get.Amount);

            // push fiexd reward
            Reward fix = gachabox.Config.FixedReward;
            // The fixed reward is added on every open, free or paid.
            AddItem(fix.ItemType, fix.ItemID, fix.Amount);

            GachaboxEntry exchange = ExchangeEntry(get, isNewItem);

            if (get.ItemType == ItemType.Pet)
            {
                objectiveManager.PostEvent(KPIType.LotteryOnePet, 1);
            }
            objectiveManager.PostEvent(KPIType.OpenAnyLottery, 1);

            GachaboxReplyMessage message = new GachaboxReplyMessage()
            {
                Type = gachaboxType,
                ItemType = get.ItemType,
                ItemID = get.ItemID,
                Amount = get.Amount,
                IsNewItem = isNewItem
            };

            if (exchange != null)
            {
                message.ExchangeAmount = exchange.Amount;
                message.ExchangeItemID = exchange.ItemID;
                message.ExchangeItemType = exchange.ItemType;
            }

            if (gachaboxType == GachaboxType.AdvancePet)
            {
                objectiveManager.PostEvent(KPIType.DailyDiamonDrawTimes, 1);
            }

            Int64 diff = player.Gold - beforeGold;
            if (diff > 0)
            {
                AnalyticsManager.Instance.CurrencyRecord("Gold", diff, player.Gold, false);
            }
            diff = player.Diamond - beforeDiam;
            if (diff > 0)
            {
                AnalyticsManager.Instance.SetCurrencyReward("OpenTimeGachabox", diff, "OpenTimeGachaboxCost", player.Diamond);
                AnalyticsManager.Instance.CurrencyRecord("Diamond", diff, player.Diamond, false);
            }

            SaveInventory();
            SavePlayer();
            SaveState();
            SyncInventory();
            SyncPlayer();
            SyncState();
            clientService.RaiseReplyOpenGachaboxEvent(GachaboxResult.Success, message);
        }

        /// <summary>
        /// Charges MultiplePrice once and then runs MultipleCount single draws. Each draw adds its
        /// item and the fixed reward and adds one reply entry. The free-draw and tutorial rules of
        /// OpenGachabox do not apply here.
        /// </summary>
        public void OpenSequenceGachaBox(GachaboxType gachaboxType)
        {
            //取得目前錢之前的數量
            Int64 beforeGold = player.Gold;
            Int64 beforeDiam = player.Diamond;

            Gachabox gachabox = gameData.GetGachabox(gachaboxType);
            GachaboxConfig config = gachabox.Config;
            Payment multiplePrice = config.MultiplePrice;
            if (!CanAfford(multiplePrice.Currency, multiplePrice.Price))
            {
                GachaboxResult res = GetGachaboxOutOfMoneyError(multiplePrice.Currency, multiplePrice.Price);
                clientService.RaiseReplyOpenSequenceGachaBoxEvent(res, null);
                return;
            }

            // spend money for total price
            Spend(multiplePrice.Currency, multiplePrice.Price);

            bool hasSpecial = CheckGachaboxSpecialCount(gachaboxType, gachabox);

            SequenceGachaBoxReplyMessage seqMessage = new SequenceGachaBoxReplyMessage();
            seqMessage.Type = gachaboxType;

            for (int i = 0; i < config.MultipleCount; i++)
            {
                GachaboxEntry get = null;
                int randomValue = 0;
                // Pity is checked again before every draw, so it can trigger partway through a
                // sequence. Example: SpecialCount 10, counter 8, MultipleCount 5: the draws run at
                // counter 8 and 9 as normal, the third is special and resets the counter to 0, and
                // the last two leave it at 2.
                hasSpecial = CheckGachaboxSpecialCount(gachaboxType, gachabox);
                if (hasSpecial)
                {
                    randomValue = random.Next(0, gachabox.SpecialTotalWeight);
                }
                else
                {
                    randomValue = random.Next(0, gachabox.TotalWeight);
                }

                get = gachabox.DrawItem(randomValue, hasSpecial);

                UpdateGachaboxSpecialCount(gachaboxType, hasSpecial);

                bool isNewItem = IsNewItem(get.ItemType, get.ItemID);
                AddItem(get.ItemType, get.ItemID, get.Amount);

                // push fiexd reward
                Reward fix = gachabox.Config.FixedReward;
                AddItem(fix.ItemType, fix.ItemID, fix.Amount);

                GachaboxEntry exchange = ExchangeEntry(get, isNewItem);

                if (get.ItemType == ItemType.Weapon)
                {
                    objectiveManager.PostEvent(KPIType.LotteryOneEquipment, 1);
                }
                else if (get.ItemType == ItemType.Pet)
                {
                    objectiveManager.PostEvent(KPIType.LotteryOnePet, 1);
                }
                objectiveManager.PostEvent(KPIType.OpenAnyLottery, 1);

                GachaboxReplyMessage message = new GachaboxReplyMessage()
                {
                    Type = gachaboxType,
                    ItemType = get.ItemType,
                    ItemID = get.ItemID,
                    Amount = get.Amount,
                    IsNewItem = isNewItem
                };

                if (exchange != null)
                {
                    message.ExchangeAmount = exchange.Amount;
                    message.ExchangeItemID = exchange.ItemID;
                    message.ExchangeItemType = exchange.ItemType;
                }

                seqMessage.RewardList.Add(message);
            }

            if (gachaboxType == GachaboxType.AdvancePet)
            {
                // The KPI counts every draw in the sequence, not the single purchase.
                objectiveManager.PostEvent(KPIType.DailyDiamonDrawTimes, config.MultipleCount);
            }

            Int64 diff = player.Gold - beforeGold;
            if (diff > 0)
            {
                AnalyticsManager.Instance.CurrencyRecord("Gold", diff, player.Gold, false);
            }
            diff = player.Diamond - beforeDiam;
            if (diff > 0)
            {
                AnalyticsManager.Instance.SetCurrencyReward("OpenSequenceGachabox", diff, "OpenSequenceGachaboxCost", player.Diamond);
                AnalyticsManager.Instance.CurrencyRecord("Diamond", diff, player.Diamond, false);
            }

            SaveInventory();
            SavePlayer();
            SaveState();
            SyncInventory();
            SyncPlayer();
            SyncState();
            clientService.RaiseReplyOpenSequenceGachaBoxEvent(GachaboxResult.Success, seqMessage);
        }

        /// <summary>
        /// Pity check: only NormalPet and AdvancePet have counters, and a counter at or above
        /// SpecialCount makes the next draw use the special table. Every other type always returns
        /// false.
        /// </summary>
        private bool CheckGachaboxSpecialCount(GachaboxType gachaboxType, Gachabox gachabox)
        {
            bool hasSpecial = false;
            switch (gachaboxType)
            {
                case GachaboxType.NormalPet:
                    hasSpecial = (player.SpecialNormalPetCounter >= gachabox.Config.SpecialCount);
                    break;
                case GachaboxType.AdvancePet:
                    hasSpecial = (player.SpecialAdvancePetCounter >= gachabox.Config.SpecialCount);
                    break;
            }
            return hasSpecial;
        }

        /// <summary>
        /// Resets the type's counter to 0 after a special draw and adds 1 after a normal one; other
        /// types are ignored.
        /// </summary>
        private void UpdateGachaboxSpecialCount(GachaboxType gachaboxType, bool isSpecial)
        {
            switch (gachaboxType)
            {
                case GachaboxType.NormalPet:
                    if (isSpecial)
                        player.SpecialNormalPetCounter = 0;
                    else
                        player.SpecialNormalPetCounter++;
                    break;
                case GachaboxType.AdvancePet:
                    if (isSpecial)
                        player.SpecialAdvancePetCounter = 0;
                    else
                        player.SpecialAdvancePetCounter++;
                    break;
            }
        }
        /// <summary>
        /// Returns true when at least FreeInterval has passed since the type's last free draw, and
        /// moves that timestamp to now as it does so. Only AdvancePet and NormalPet can be free.
        /// </summary>
        private bool CheckUpdateGachaboxFree(GachaboxType gachaboxType, Gachabox gachabox)
        {
            GachaboxConfig config = gachabox.Config;
            bool freeToggle = false;
            var now = TimeUtility.Now();
            switch (gachaboxType)
            {
                case GachaboxType.AdvancePet:
                    freeToggle = now - player.FreeAdvancePetDateTime >= config.FreeInterval;
                    if (freeToggle)
                    {
                        player.FreeAdvancePetDateTime = TimeUtility.Now();
                    }
                    break;
                case GachaboxType.NormalPet:
                    freeToggle = now - player.FreeNormalPetDateTime >= config.FreeInterval;
                    if (freeToggle)
                    {
                        player.FreeNormalPetDateTime = TimeUtility.Now();
                    }
                    break;
            }
            return freeToggle;
        }

        /// <summary>
        /// Converts duplicates into fragments. A pet the player already owns becomes its
        /// ConvertFragmentAmount of ConvertFragmentID. Returns null when no exchange applies.
        /// </summary>
        private GachaboxEntry ExchangeEntry(GachaboxEntry entry, bool isNewItem)
        {
            GachaboxEntry exchange = null;
            if (entry.ItemType == ItemType.Pet && !isNewItem)
            {
                PetItemData petItemData = gameData.GetPetItemData(entry.ItemID);
                exchange = new GachaboxEntry();
                exchange.ItemType = ItemType.Fragment;
                exchange.ItemID = petItemData.ConvertFragmentID;
                exchange.Amount = petItemData.ConvertFragmentAmount;
            }
            else if (entry.ItemType == ItemType.Fragment)
            {
                // for pet or equipment has completed
                PetItemData petItemData = null;
                Exchange payment;
                bool unlock = true;
                // A drawn fragment is exchanged when some owned pet's FragmentPayment uses that
                // fragment ID, because that pet no longer needs it.
                foreach (var petItem in inventory.PetItems.Values)
                {
                    petItemData = gameData.GetPetItemData(petItem.ItemID);
                    payment = petItemData.FragmentPayment;
                    if (payment.ItemID == entry.ItemID)
                    {
                        unlock = false;
                        break;
                    }
                }
                if (!unlock)
                {
                    FragmentItemData data = gameData.GetFragmentItemData(entry.ItemID);
                    var rate = data.FragmentExchangeRate;
                    if (rate == null)
                    {
                        // A fragment with no exchange rate is kept as drawn, with no conversion.
                        return null;
                    }
                    exchange = new GachaboxEntry();
                    exchange.ItemType = ItemType.Fragment;
                    exchange.ItemID = rate.FragmentID;
                    // Truncated toward zero. Example: Rate 0.5 times Amount 3 gives 1.5, stored as
                    // 1.
                    exchange.Amount = (int)(rate.Rate * entry.Amount);
                }
            }
            return exchange;
        }

        /// <summary>
        /// Replies with the time until the next free draw, or HasCountdown false when one is
        /// available now. Any type other than NormalPet uses the AdvancePet timestamp. Unlike
        /// CheckUpdateGachaboxFree, this does not change the timestamp.
        /// </summary>
        private void LocalGetFreeGachaboxCountdown(GachaboxType gachaboxType)
        {
            Gachabox gachabox = gameData.GetGachabox(gachaboxType);
            TimeSpan duration;
            if (gachaboxType == GachaboxType.NormalPet)
            {
                duration = TimeUtility.Now() - player.FreeNormalPetDateTime;
            }
            else
            {
                duration = TimeUtility.Now() - player.FreeAdvancePetDateTime;
            }

            if (duration >= gachabox.Config.FreeInterval)
            {
                var countDownMsg = new FreeGachaboxCountdownMessage() { HasCountdown = false };
                countDownMsg.FreeType = gachaboxType;
                clientService.RaiseReplyGetFreeGachaboxCountdownEvent(GachaboxResult.Success, countDownMsg);
            }
            else
            {
                // Example: FreeInterval 24 hours and a last free draw 20 hours ago give a 4-hour
                // countdown.
                var margin = gachabox.Config.FreeInterval - duration;
                var countDownMsg = new FreeGachaboxCountdownMessage() { HasCountdown = true, Countdown = margin };
                countDownMsg.FreeType = gachaboxType;
                clientService.RaiseReplyGetFreeGachaboxCountdownEvent(GachaboxResult.Success, countDownMsg);
            }
        }

        #endregion

        #region Heart

        bool IsHeartFull => player.Heart.Amount >= player.Heart.Capacity;

        /// <summary>
        /// Restores hearts earned while no refill task was running: one per full HeartRefillTime
        /// since RefillStartTime, up to Capacity. If hearts are still below Capacity afterwards, a
        /// refill task is started.
        /// </summary>
        void BeginHeart()
        {
            if (player.Heart.Amount >= player.Heart.Capacity)
                return;
            TimeSpan duration = TimeUtility.Now() - player.Heart.RefillStartTime;
            // Example: refill time 30 minutes and 100 minutes elapsed give recover 3, since 3.33
            // is truncated.
            int recover = (int)(duration.TotalSeconds / Config.HeartRefillTime.TotalSeconds);
            // The clamp keeps a long absence from going past Capacity. When it cuts recover,
            // hearts reach Capacity, so the remainder below is used only when the recover count
            // was not cut.
            recover = Mathf.Clamp(recover, 0, player.Heart.Capacity - player.Heart.Amount);
            logger.Debug("Restore Heart {0}", recover);
            AddHeart(recover);
            if (player.Heart.Amount < player.Heart.Capacity)
            {
                // Seconds already spent in the unfinished interval. In the 100-minute example that
                // is 10 minutes, passed to StartRefillHeartTask.
                var timeSpan = (int)(duration.TotalSeconds % Config.HeartRefillTime.TotalSeconds);
                var remaining = TimeSpan.FromSeconds(timeSpan);
                StartRefillHeartTask(remaining);
            }
        }

        /// <summary>
        /// Stops and clears the refill task, so a later CheckHeartAmount can start a new one.
        /// </summary>
        void EndHeart()
        {
            if (heartRefillTask != null)
            {
                timeService.StopTask(heartRefillTask);
                heartRefillTask = null;
            }
        }

        /// <summary>
        /// Adds the hearts from item data and then follows its Extra reference. Because it calls
        /// itself on the bonus data, a chain of Extra entries is added link by link until one is
        /// null or fails CheckItemData.
        /// </summary>
        private void AddHeart(HeartItemData heartItemData)
        {
            if (!CheckItemData(heartItemData, ItemType.Heart))
                return;
            var amount = heartItemData.Amount;
            AddHeart(amount);
            if (heartItemData.Extra == null)
                return;
            //Record second mail heart
            HeartItemData bonusHeartItemData = GameDataSet.Instance.GetHeartItemData(heartItemData.Extra);
            if (!CheckItemData(bonusHeartItemData, ItemType.Heart))
                return;
            var bonusAmount = bonusHeartItemData.Amount;
            AddHeart(bonusHeartItemData);
        }

        /// <summary>
        /// Changes hearts by amount, with a floor of 0 and no cap, so rewards can push Amount above
        /// Capacity. Example: 3 hearts plus -5 gives 0.
        /// </summary>
        public void AddHeart(int amount)
        {
            int updatedAmount = Mathf.Max(player.Heart.Amount + amount, 0);
            player.Heart.Amount = updatedAmount;
        }

        /// <summary>
        /// Removes hearts, with a floor of 0, then starts a refill if the total fell below
        /// Capacity.
        /// </summary>
        void DoUseHeart(int amount)
        {
            int updatedAmount = Mathf.Max(player.Heart.Amount - amount, 0);
            player.Heart.Amount = updatedAmount;
            CheckHeartAmount();
        }

        /// <summary>
        /// Starts a refill only when hearts are below Capacity and no refill task is running. The
        /// null check keeps a second timer from starting while one is active.
        /// </summary>
        void CheckHeartAmount()
        {
            if (player.Heart.Amount >= player.Heart.Capacity)
                return;

            if (heartRefillTask != null)
                return;

            StartRefillHeartTask();
        }
        #endregion
    }
}
