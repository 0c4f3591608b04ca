#if UNITY_EDITOR
#define OPTIMIZE_OBJECTIVE_POST
#endif

#if UNITY_EDITOR || LOGTOCONSOLE
#define ENABLE_LOG
#endif

using Gravity.DravoRo;
using Gravity.DataBinding;
using Gravity.Platform;
using System;
using System.Collections.Generic;
using UnityEngine;
using DevTools;

namespace Gravity.DravoRo
{
    public partial class LocalServerService : IServerService
    {
        public event Action MessageCreated;

        public static LocalServerService Instance { get { return Nested.instance; } } 

        public void Init()
        {
            int seed = Utility.GenerateRandomInt32();
            random = new System.Random(seed);

            objectiveManager = new ObjectiveManager();
            objectiveManager.ObjectiveStateChanged += HandleObjectiveStateChanged;

            popupMessageDic = new Dictionary<PopupCondition, PopupData>();

            // setup system services
            database = DatabaseService.Instance;

            bool create = database.Load();
            isAnalyticsManagerRegisterUser = create;
            gameData = GameDataSet.Instance;
            gameData.Init();

            timeService = TimeService.Instance;

            player = database.FindPlayer();
            inventory = database.FindInventory();
            state = database.FindState();

            if (create)
            {
                ResetDailyMission();
            }

            state.EnableQuickPay = true;

            ConnectionController.Instance.SessionController.LoggedIn += SessionController_LoggedIn;
            ConnectionController.Instance.SessionController.LoggedOut += SessionController_LoggedOut;

            InitRemote();

            InitIAP();

        }

        public void Shutdown()
        {
            database.Shutdown();
        }

        public void CancelBuyShopItem(int id)
        {
            long goldCount = player.Gold;
            long rubleCount = player.Diamond;
            var data = gameData.GetShopItemData(id);
            if (data == null)
            {
                clientService.RaiseReplyCancelBuyShopItemEvent(InventoryResult.InvalidItemID, id);
                return;
            }

            if (data.Category != ShopCategory.PowerUp)
            {
                return;    
            }
            else
            {
                var powerUp = inventory.GetPowerUpItemByItemID(data.ItemRef.ItemID);
                if (powerUp == null)
                {
                    clientService.RaiseReplyCancelBuyShopItemEvent(InventoryResult.InvalidItemID, id);
                    return;
                }
                if (powerUp.Count <= 0)
                {
                    clientService.RaiseReplyCancelBuyShopItemEvent(InventoryResult.InvalidAmount, id);
                    return;
                }
                
                if (data.Currency == CurrencyType.Gold)
                {
                    AddGold(data.IntPrice);
                }
                else if (data.Currency == CurrencyType.Diamond)
                {
                    AddRuble(data.IntPrice);
                }

                powerUp.Count = Mathf.Max(0, powerUp.Count - 1);

                SavePlayer();
                SaveInventory();

                SyncPlayer();
                SyncInventory();

                clientService.RaiseReplyCancelBuyShopItemEvent(InventoryResult.Success, id);

                long gold = player.Gold - goldCount;
                if (gold > 0)
                {

                    AnalyticsManager.Instance.CurrencyRecord("Gold", gold, player.Gold, true);
                }

                long ruble = player.Diamond - rubleCount;
                if (ruble > 0)
                {
                    AnalyticsManager.Instance.SetCurrencyReward("CancelBuyShop", ruble, "CancelBuyShopSuccess", player.Diamond);
                    AnalyticsManager.Instance.CurrencyRecord("Diamond", ruble, player.Diamond, true);
                }
            }
        }

        public void BuyItem(ItemType itemType, string itemID, int paymentIndex)
        {
            long goldCount = player.Gold;
            long rubleCount = player.Diamond;

            Payment payment = null;

            if (itemType == ItemType.Character)
            {
                var data = gameData.GetCharacterItemData(itemID);
                if (data == null)
                {
                    clientService.RaiseReplyBuyItemEvent(InventoryResult.InvalidItemID);
                    return;
                }

                if (paymentIndex < 0 || paymentIndex >= data.Payments.Count)
                {
                    clientService.RaiseReplyBuyItemEvent(InventoryResult.InvalidPayment);
                    return;
                }

                var owned = inventory.GetCharacterItemByItemID(itemID);
                if (owned != null)
                {
                    clientService.RaiseReplyBuyItemEvent(InventoryResult.AlreadyBought);
                    return;
                }

                payment = data.Payments[paymentIndex];
            }
            else if (itemType == ItemType.Weapon)
            {
                var data = gameData.GetWeaponItemData(itemID);
                if (data == null)
                {
                    clientService.RaiseReplyBuyItemEvent(InventoryResult.InvalidItemID);
                    return;
                }

                if (paymentIndex < 0 || paymentIndex >= data.Payments.Count)
                {
                    clientService.RaiseReplyBuyItemEvent(InventoryResult.InvalidPayment);
                    return;
                }

                var owned = inventory.GetWeaponItemByItemID(itemID);
                if (owned != null)
                {
                    clientService.RaiseReplyBuyItemEvent(InventoryResult.AlreadyBought);
                    return;
                }

                payment = data.Payments[paymentIndex];
            }
            else if (itemType == ItemType.Pet)
            {
                var data = gameData.GetPetItemData(itemID);
                if (data == null)
                {
                    clientService.RaiseReplyBuyItemEvent(InventoryResult.InvalidItemID);
                    return;
                }

                if (paymentIndex < 0 || paymentIndex >= data.Payments.Count)
                {
                    clientService.RaiseReplyBuyItemEvent(InventoryResult.InvalidPayment);
                    return;
                }

                var owned = inventory.GetPetItemByItemID(itemID);
                if (owned != null)
                {
                    clientService.RaiseReplyBuyItemEvent(InventoryResult.AlreadyBought);
                    return;
                }

                payment = data.Payments[paymentIndex];
            }
            else if (itemType == ItemType.Accessory)
            {
                var data = gameData.GetAccessoryData(itemID);
                if (data == null)
                {
                    clientService.RaiseReplyBuyItemEvent(InventoryResult.InvalidItemID);
                    return;
                }

                if (data.Payment == null)
                {
                    clientService.RaiseReplyBuyItemEvent(InventoryResult.InvalidPayment);
                    return;
                }

                payment = data.Payment;
            }
            else
            {
                clientService.RaiseReplyBuyItemEvent(InventoryResult.InvalidItemType);
                return;
            }

            if (payment.Currency == CurrencyType.CNY)
            {
                clientService.RaiseReplyBuyItemEvent(InventoryResult.InvalidPayment);
                return;
            }

            LocalBuyItem(itemType, itemID, paymentIndex);

            long gold = player.Gold - goldCount;
            if (gold > 0)
            {
                AnalyticsManager.Instance.CurrencyRecord("Gold", gold, player.Gold,false);
            }

            long ruble = player.Diamond - rubleCount;
            if (ruble > 0)
            {
                AnalyticsManager.Instance.SetCurrencyReward("BuyItem", ruble, "BuyItemCost", player.Diamond);
                AnalyticsManager.Instance.CurrencyRecord("Diamond", ruble, player.Diamond,false);
            }
        }

        public void BuyShopItem(int id)
        {
            ShopItemData data = gameData.GetShopItemData(id);

            if (data == null)
            {
                clientService.RaiseReplyBuyShopItemEvent(InventoryResult.InvalidItemID, id, string.Empty);
                return;
            }

            int price = data.IntPrice;
            price = CalculateDiscount(data, price);

            if (!CanAfford(data.Currency, price))
            {
                clientService.RaiseReplyBuyShopItemEvent(GetInventoryOutOfMoneyError(data.Currency, data.IntPrice), id, string.Empty);
                return;
            }

            if (data.Category == ShopCategory.PowerUp)
            {
                var powerUp = inventory.GetPowerUpItemByItemID(data.ItemRef.ItemID);
                if (powerUp.Count >= 9999)
                {
                    clientService.RaiseReplyBuyShopItemEvent(InventoryResult.ReachItemMaxCount, id, string.Empty);
                    return;
                }
            }
            else if (data.Category == ShopCategory.Package)
            {
                var package = gameData.GetPackageItemData(data.ItemRef.ItemID);
                if (CheckPackageFlag(package.ItemCategory))
                {
                    clientService.RaiseReplyBuyShopItemEvent(InventoryResult.AlreadyBought, id, string.Empty);
                    return;
                }
            }

            if (data.Currency == CurrencyType.CNY)
            {
                PurchaseProductItem(data.ProductID);
                return;
            }

            LocalAddShopItem(id);
            clientService.RaiseReplyBuyShopItemEvent(InventoryResult.Success, id, string.Empty);
        }

        /// <summary>
        /// 领取特惠礼包
        /// </summary>
        /// <param name="id"></param>
        public void ClaimPackageShopItem(int id)
        {
            LocalAddShopItem(id);
            clientService.RaiseReplyClaimPackageShopItemEvent(InventoryResult.Success, id);
        }

        public void ClaimDailyReward()
        {
            long goldCount = player.Gold;
            long rubleCount = player.Diamond;
            LocalClaimDailyReward();
            long gold = player.Gold - goldCount;
            if (gold > 0)
            {
                AnalyticsManager.Instance.CurrencyRecord("Gold", gold, player.Gold,true);
            }
            long ruble = player.Diamond - rubleCount;
            if (ruble > 0)
            {
                AnalyticsManager.Instance.SetCurrencyReward("DailyReward", ruble, "DailySignIn", player.Diamond);
                AnalyticsManager.Instance.CurrencyRecord("Diamond", ruble, player.Diamond,true);
            }
        }

        public void ClaimVipReward(int vipLevel)
        {
            var mission = state.GetVipMission(vipLevel);
            if (mission == null)
            {
                clientService.RaiseReplyClaimVipRewardEvent(MissionResult.InvalidMissionID);
                return;
            }

            if (mission.State == MissionState.Uncompleted)
            {
                clientService.RaiseReplyClaimVipRewardEvent(MissionResult.UncompletedMission);
                return;
            }

            if (mission.State == MissionState.Claimed)
            {
                clientService.RaiseReplyClaimVipRewardEvent(MissionResult.AlreadyClaimed);
                return;
            }

            if (vipLevel != player.VipLevel)
            {
                clientService.RaiseReplyClaimVipRewardEvent(MissionResult.InvalidMissionID);
                return;
            }

            var data = gameData.GetVipData(vipLevel);
            if (data == null)
            {
                logger.Error("VipData is null");
                clientService.RaiseReplyClaimVipRewardEvent(MissionResult.InvalidMissionID);
                return;
            }

            mission.State = MissionState.Claimed;
            long goldCount = player.Gold;
            long rubleCount = player.Diamond;
            LocalClaimVipReward(vipLevel);
            long gold = player.Gold - goldCount;
            if (gold > 0)
            {
                AnalyticsManager.Instance.CurrencyRecord("Gold", gold, player.Gold,true);
            }
            long ruble = player.Diamond - rubleCount;
            if (ruble > 0)
            {
                AnalyticsManager.Instance.SetCurrencyReward("VipReward", ruble, "ClaimVipReward", player.Diamond);
                AnalyticsManager.Instance.CurrencyRecord("Diamond", ruble, player.Diamond,true);
            }
        }

        public void SetUsername(string name)
        {
            objectiveManager.PostEvent(KPIType.ChangeUserNameCount, 1);
            if (networkMode == NetworkMode.Offline)
            {
                clientService.RaiseReplySetUsernameEvent(AccountResult.NeedOnline);
                return;
            }

            remoteServerService.SetUsername(name);
        }

        public void SetUserIcon(string iconName)
        {
            if (networkMode == NetworkMode.Offline)
            {
                clientService.RaiseReplySetUserIconEvent(AccountResult.NeedOnline);
                return;
            }

            remoteServerService.SetUserIcon(iconName);
        }

        public void ClaimMailReward(int mailID)
        {
            if (networkMode == NetworkMode.Offline)
            {
                // offline mode should not receive this action
                return;
            }

            remoteServerService.ClaimMailReward(mailID);

        }

        private void LocalBuyItem(ItemType itemType, string itemID, int payment)
        {
            if (itemType == ItemType.Character)
            {
                BuyCharacter(itemID, payment);
            }
            else if (itemType == ItemType.Accessory)
            {
                BuyAccessory(itemID, payment);
            }
            else if (itemType == ItemType.Weapon)
            {
                BuyWeapon(itemID, payment);
            }
            else if (itemType == ItemType.Pet)
            {
                BuyPet(itemID, payment);
            }
            else
            {
                clientService.RaiseReplyBuyItemEvent(InventoryResult.InvalidItemType);
                return;
            }
        }

        private void LocalAddShopItem(int id)
        {
            var data = gameData.GetShopItemData(id);
            if (data.ItemRef.ItemType == ItemType.Currency)
            {
                var itemData = gameData.GetCurrencyItemData(data.ItemRef.ItemID);
                if (itemData.CurrencyType == CurrencyType.Diamond)
                {
                    objectiveManager.PostEvent(KPIType.BuyRubleTime, 1);
                    objectiveManager.PostEvent(KPIType.BuyRubleCount, itemData.Amount);
                }
            }
            else if (data.ItemRef.ItemType == ItemType.PowerUpItem)
            {
                var itemData = gameData.GetPowerUpItemData(data.ItemRef.ItemID);
                if (itemData.Category == PowerUpItemCategory.BoostItem)
                {
                    objectiveManager.PostEvent(KPIType.BuyBoostPowerUpItemCount, id);
                }

                objectiveManager.PostEvent(KPIType.BuyAnyShopConsumeProp, 1);
            }
            else if (data.Category == ShopCategory.Package)
            {
                PackageItemData package = gameData.GetPackageItemData(data.ItemRef.ItemID);
                objectiveManager.PostEvent(KPIType.BuySomeShopPackage, id);

                BuyDiamondPostEvent(package);

                if (package.IsRepeatBuy == false)
                {
                    if (CheckPackageFlag(package.ItemCategory))
                    {
                        return;
                    }

                    SetPackageFlag(package.ItemCategory);
                }

                var evt = new BuyItemEvent();
                evt.packageName = package.Name;
                AnalyticsManager.Instance.SendEvent(evt);

                objectiveManager.PostEvent(KPIType.BuyPackageCount, 1);
            }
            else if (data.Category == ShopCategory.Heart)
            {
                objectiveManager.PostEvent(KPIType.BuyHeartCount, 1);
            }
            objectiveManager.PostEvent(KPIType.GoToShopBuyAnyItem, 1);

            int price = data.IntPrice;
            price = CalculateDiscount(data, price);

            Spend(data.Currency, price);
            AddItem(data.ItemRef);

            SaveInventory();
            SavePlayer();
            SaveState();

            SyncInventory();
            SyncPlayer();
            SyncState();
        }

        private void BuyDiamondPostEvent(PackageItemData package)
        {
            switch (package.ItemCategory)
            {
                case PackageCategoryFlag.LitteDiamondBundle:
                case PackageCategoryFlag.BigDiamondBundle:
                case PackageCategoryFlag.HugeDiamondBundle:
                    break;
                default:
                    return;
            }

            Reward reward = null;
            CurrencyItemData data = null;
            for (int i = 0; i < package.Data.Count; i++)
            {
                if (package.GiveFlagIndexs.Contains(i))
                {
                    continue;
                }

                reward = package.Data[i];
                if (reward.ItemType != ItemType.Currency)
                {
                    continue;
                }

                data = gameData.GetCurrencyItemData(reward.ItemID);
                if (data != null && data.CurrencyType == CurrencyType.Diamond)
                {
                    objectiveManager.PostEvent(KPIType.BuyRubleCount, data.Amount * reward.Amount);
                }
            }
        }

        private bool CheckPackageFlag(PackageCategoryFlag flag)
        {
            return (player.PaymentState.PackageFlag & flag) != 0;
        }

        private void SetPackageFlag(PackageCategoryFlag flag)
        {
            player.PaymentState.PackageFlag |= flag;
        }

        private void LocalClaimDailyReward()
        {
            DateTime now = TimeUtility.Now();
            if (TimeUtility.IsSameDay(player.LastSignTime, now))
            {
                clientService.RaiseReplyClaimDailyRewardEvent(DailyRewardResult.AlreadyClaimed, null);
                return;
            }

            int curDays = player.SignDays + 1;
            if (curDays > 7)
            {
                player.SignStage = DailyRewardType.DailyReward_B;
            }
            if (player.SignStage == DailyRewardType.DailyReward_B && player.SignDays > 7)
            {
                curDays = 1;
            }
            player.SignDays = curDays;
            player.LastSignTime = now;

            

            List<Reward> rewards = new List<Reward>();

            long goldCount = player.Gold;
            long rubleCount = player.Diamond;

            bool isTypeBSpecial = false;
            if (player.SignStage == DailyRewardType.DailyReward_B && player.SignDays == 7)
            {
                Gachabox gachabox = gameData.dailyRewardGachaBox;

                int r = random.Next(0, gachabox.TotalWeight);
                GachaboxEntry entry = gachabox.DrawItem(r, false);
                ItemReferenceData itemRef = new ItemReferenceData(entry.ItemType, entry.ItemID);
                rewards.Add(new Reward(itemRef, entry.Amount));
                AddItem(entry.ItemType, entry.ItemID, entry.Amount);

                isTypeBSpecial = true;
            }
            else
            {
                var dailyReward = gameData.GetDailyRewardData(curDays);
                if (dailyReward == null)
                {
                    logger.Error("Invalid day");
                    clientService.RaiseReplyClaimDailyRewardEvent(DailyRewardResult.AlreadyClaimed, null);
                    return;
                }

                foreach (var reward in dailyReward.Rewards)
                {
                    int amount = (int)reward.Amount;
                    ItemReferenceData itemRef = reward.GetItemRef();
                    int factor = Mathf.Max(1, player.PaymentState.DailyRewardFactor);
                    factor *= amount;
                    rewards.Add(new Reward(itemRef, factor));
                    AddItem(itemRef.ItemType, itemRef.ItemID, factor);
                }
            }

            SavePlayer();
            SaveInventory();
            SaveState();

            SyncPlayer();
            SyncInventory();
            SyncState();

            RewardReplyMessage rewardMessage = new RewardReplyMessage
            {
                Rewards = rewards
            };

            if (isTypeBSpecial)
            {
                clientService.RaiseReplyClaimDailyRewardEvent(DailyRewardResult.TypeBSuccess, rewardMessage);
            }
            else
            {
                clientService.RaiseReplyClaimDailyRewardEvent(DailyRewardResult.Success, rewardMessage);
            }
        }

        private void LocalClaimVipReward(int vipLevel)
        {
            var data = gameData.GetVipData(vipLevel);
            if (data == null)
            {
                logger.Error("VipData is null");
                clientService.RaiseReplyClaimVipRewardEvent(MissionResult.InvalidMissionID);
                return;
            }

            long goldCount = player.Gold;
            long rubleCount = player.Diamond;

            foreach (var reward in data.DailyRewards)
            {
                ItemReferenceData itemRef = reward.GetItemRef();
                AddItem(itemRef.ItemType, itemRef.ItemID, reward.Amount);
            }

            SavePlayer();
            SaveInventory();
            SaveState();

            SyncPlayer();
            SyncInventory();
            SyncState();

            clientService.RaiseReplyClaimVipRewardEvent(MissionResult.Success);
        }

        private void HandleGameStateMessagePropertyChanged(object sender, string propertyName)
        {
            bool ret = true;
            switch (propertyName)
            {
                case "LadderGroup":
                    player.CurrentLadderGroup = gameStateMessage.LadderGroup;
                    break;
                case "LadderScore":
                    player.LadderScore = gameStateMessage.LadderScore;
                    break;
                default:
                    ret = false;
                    break;
            }

            if (ret)
            {
                SavePlayer();
                SyncPlayer();
            }
        }

        private void HandleAccountMessagePropertyChanged(object sender, string propertyName)
        {
            bool ret = true;
            switch (propertyName)
            {
                case "UserID":
                    player.UserID = accountMessage.UserID;
                    break;
                case "Username":
                    player.Username = accountMessage.Username;
                    break;
                case "Icon":
                    player.UserIcon = accountMessage.Icon;
                    break;
                default:
                    ret = false;
                    break;
            }

            if (ret)
            {
                SavePlayer();
                SyncPlayer();
            }
        }

        private void HandleFriendsCollectionChanged(object obj, NotifyCollectionChangedEventArgs args)
        {
            objectiveManager.PostEvent(KPIType.FriendCountTo, socialMessage.Friends.Count);
        }

        private int CalculateDiscount(ShopItemData data, int price)
        {
            if (data.ItemRef.ItemType == ItemType.Currency)
            {
                var itemData = gameData.GetCurrencyItemData(data.ItemRef.ItemID);
                if (itemData.CurrencyType == CurrencyType.Gold)
                {
                    price = Mathf.CeilToInt(price * player.PaymentState.CoinSaleDiscount);
                }
            }
            else if (data.ItemRef.ItemType == ItemType.Heart)
            {
                price = Mathf.CeilToInt(price * player.PaymentState.HeartSaleDiscount);
            }

            return price;
        }

        #region Items
        public GameStateMessage GameStateMessage { get { return gameStateMessage; } }
        public AccountMessage AccountMessage { get { return accountMessage; } }
        public MailboxMessage MailboxMessage { get { return mailboxMessage; } }
        public SocialMessage SocialMessage { get { return socialMessage; } }

        private void SessionController_LoggedIn()
        {
            gameStateMessage = new GameStateMessage();
            accountMessage = new AccountMessage();
            mailboxMessage = new MailboxMessage();
            socialMessage = new SocialMessage();

            popupMessageDic.Clear();

            if (MessageCreated != null)
            {
                MessageCreated();
            }

            gameStateMessage.PropertyChanged += HandleGameStateMessagePropertyChanged;
            accountMessage.PropertyChanged += HandleAccountMessagePropertyChanged;
            socialMessage.Friends.CollectionChanged += HandleFriendsCollectionChanged;

            ClientNetworkService.Instance.ServerService.GetGameStateData();
            ClientNetworkService.Instance.ServerService.GetAccountData();
            ClientNetworkService.Instance.ServerService.GetMailboxData();
            ClientNetworkService.Instance.ServerService.GetSocialData();


            string channelID = SystemUtility.Instance.GetChannelID();

            networkMode = NetworkMode.Online;
            if (NetworkModeChanged != null)
            {
                NetworkModeChanged();
            }
        }

        private void SessionController_LoggedOut()
        {
            networkMode = NetworkMode.Offline;

            popupMessageDic.Clear();

            state.EnableQuickPay = true;

            if (NetworkModeChanged != null)
            {
                NetworkModeChanged();
            }
        }

        public void BeginGame()
        {
            DateTime now = TimeUtility.Now();

            if (!TimeUtility.IsSameDay(player.LastLogin, now))
            {
                DailyReset();
            }
            if (player.LoginState == PlayerLoginState.FirstLogin)
            {
                player.LoginState = PlayerLoginState.NormalLogin;
            }
            if (player.LoginState == PlayerLoginState.None)
            {
                player.LoginState = PlayerLoginState.FirstLogin;
            }

            BeginHeart();
            BeginMission();
            BeginFeatureUnlockMission();
            BeginLevel();
            BeginInitAd();
            VerifyDailyReward();
            BeginTimeGachabox();
            CheckStarAmountLevelItems();
            DailyResetCountdownTask();

            String userId = SystemInfo.deviceUniqueIdentifier;

            AnalyticsManager analyticsManager = AnalyticsManager.Instance;

            if (isAnalyticsManagerRegisterUser)
            {
                analyticsManager.RegisterUser(userId);
            }

            analyticsManager.UserLogin(userId);

            player.LastLogin = now;

            lastLadderGroup = player.CurrentLadderGroup;

            if (player.GeneralUpgradeLevel <= 0)
            {
                player.GeneralUpgradeLevel = 1;
            }

            clientService.RaiseNotifyBeginGameEvent();

            SavePlayer();
            SaveState();
            SaveInventory();

            // The inventory goes first: the client equips the selected character's weapon from it
            // when the player's selection arrives.
            SyncInventory();
            SyncPlayer();
            SyncState();
        }

        public void EndGame()
        {
            EndMission();
            EndHeart();

            SavePlayer();
            SaveInventory();
            SaveState();
        }

        private void DailyReset()
        {
            player.DailyLevelChallengeResetCount = 0;

            foreach (var dataKeyValuePair in state.LevelStates)
            {
                var data = gameData.GetLevelData(dataKeyValuePair.Key);
                dataKeyValuePair.Value.ChallengeCount = data.ChallengeCount;
                dataKeyValuePair.Value.DailyResetCount = 0;
            }

            foreach (var kv in state.AdItemStates)
            {
                kv.Value.ViewCount = 0;
                if (kv.Value.ItemState == AdsItemSate.Finish)
                {
                    kv.Value.ItemState = AdsItemSate.CountDownComplete;
                }
            }

            ResetDailyMission();
            ResetActivityMissions();
            ResetVipMissions();

            foreach (var kv in state.PopupStates)
            {
                kv.Value.Count = 0;
            }

            foreach (var kv in state.PopupItemStates)
            {
                kv.Value.Count = 0;
            }
        }

        #endregion

        #region Sync methods

        public void SyncPlayer()
        {
            clientService.RaisePushPlayerDataEvent(player.GetMessageBuffer());

        }

        public void SyncInventory()
        {
            clientService.RaisePushInventoryDataEvent(inventory.GetMessageBuffer());
        }

        public void SyncState()
        {
            clientService.RaisePushStateDataEvent(state.GetMessageBuffer());
        }
        #endregion

        #region Save methods

        public void SavePlayer()
        {
            database.Update(player);
        }

        public void SaveInventory()
        {
            database.Update(inventory);
        }

        public void SaveState()
        {
            database.Update(state);
        }

        #endregion

        #region Player operators

        void AddExpValue(int amount)
        {
        }

        void AddLevelTicket(int amount)
        {
            if (amount <= 0)
            {
                logger.Warn("Invalid LevelTicket {0}", amount);
            }

            amount = Math.Max(0, amount);
            int len = Math.Max(player.LevelTicketCount + amount, 0);
            player.LevelTicketCount = len;
        }

        void AddActivityValue(int amount)
        {
            if (amount <= 0)
            {
                logger.Warn("Invalid ActivityValue {0}", amount);
            }

            amount = Math.Max(0, amount);
            int len = Math.Max(player.ActivityValue + amount, 0);
            player.ActivityValue = len;
            objectiveManager.PostEvent(KPIType.Activity, amount);
        }

        void AddAchievementValue(int amount)
        {
            if (amount <= 0)
            {
                logger.Warn("Invalid AchievementValue {0}", amount);
            }

            amount = Math.Max(0, amount);
            int len = Math.Max(player.AchievementValue + amount, 0);
            player.AchievementValue = len;
            objectiveManager.PostEvent(KPIType.AchievementActivity, amount);
        }

        public void AddGold(int amount)
        {
            int realAmount = CheckCurrencyAmount(amount);
            player.Gold = player.Gold + realAmount;
            objectiveManager.PostEvent(KPIType.PlayerCoinCount, amount);
        }

        public void AddRuble(int amount)
        {
            int realAmount = CheckCurrencyAmount(amount);
            player.Diamond = player.Diamond + realAmount;
            

        }

        public void SpendCoin(int amount)
        {
            int realAmount = CheckCurrencyAmount(amount);
            
            player.Gold = player.Gold - realAmount;
        }

        public void SpendRuble(int amount)
        {
            int realAmount = CheckCurrencyAmount(amount);
            
            player.Diamond = player.Diamond - realAmount;
        }

        public void Spend(CurrencyType currency, int amount)
        {
            if (currency == CurrencyType.Gold)
            {
                SpendCoin(amount);
            }
            else if (currency == CurrencyType.Diamond)
            {
                SpendRuble(amount);
            }
            else if (currency == CurrencyType.CNY)
            {
                // this payment is not handled by the server
            }
            else
            {
                logger.Error("Invalid currency type {0}", currency);
            }
        }

        public bool CanAfford(CurrencyType currency, int price)
        {
            if (currency == CurrencyType.Gold)
            {
                return player.Gold >= price;
            }
            else if (currency == CurrencyType.Diamond)
            {
                return player.Diamond >= price;
            }
            else if (currency == CurrencyType.CNY)
            {
                return true;
            }

            logger.Error("Invalid currency type {0}", currency);
            return false;
        }

        int CheckCurrencyAmount(int amount)
        {
            if (amount < 0)
            {
                logger.Warn("Value is negative");
            }

            return Math.Max(amount, 0);
        }
        #endregion

        #region Item operators

        bool CheckItemData(IItemData data, ItemType itemType)
        {
            if (data == null)
            {
                logger.Warn("ItemData is null");
                return false;
            }

            if (data.ItemType != itemType)
            {
                logger.Warn("Invalid ItemType {0}, required {1}", data.ItemType, itemType);
                return false;
            }

            return true;
        }
        #endregion

        #region Story level

        void UnlockStoryLevels(int count)
        {
            int fit = Mathf.Clamp(count, 0, gameData.levelDataDictionary.Count);
            state.UnlockedLevels = fit;
        }

        #endregion

        #region Common operations

        public void NotifyFragmentError(string fragmentID, int amount)
        {
            if (string.IsNullOrEmpty(fragmentID))
            {
                return;
            }

            clientService.RaiseNotifyUseFragmentErrorEvent(fragmentID, amount);
        }


        public void NotifyPaymenError(CurrencyType currency, int price)
        {
            if (currency == CurrencyType.Gold)
            {
                int leftPrice = (int)(price - player.Gold);
                clientService.RaiseNotifyPaymentErrorEvent(currency, leftPrice);
            }
            else if (currency == CurrencyType.Diamond)
            {
                int leftPrice = (int)(price - player.Diamond);
                clientService.RaiseNotifyPaymentErrorEvent(currency, leftPrice);
            }
            else if (currency == CurrencyType.CNY)
            {
                logger.Debug("Afford CNY(Test only)");
                clientService.RaiseNotifyPaymentErrorEvent(currency, price);
            }
            else
            {
                logger.Error("Invalid currency type {0}", currency);
            }
        }

        InventoryResult GetInventoryOutOfMoneyError(CurrencyType currency, int price)
        {
            NotifyPaymenError(currency, price);

            if (currency == CurrencyType.Diamond)
            {
                return InventoryResult.NotEnoughRuble;
            }
            else if (currency == CurrencyType.Gold)
            {
                return InventoryResult.NotEnoughGold;
            }

            logger.Error("Unsupported currency type {0}", currency);
            return InventoryResult.NotEnoughGold;
        }

        HeartResult GetHeartOutOfMoneyError(CurrencyType currency, int price)
        {
            NotifyPaymenError(currency, price);

            if (currency == CurrencyType.Diamond)
            {
                return HeartResult.NotEnoughRuble;
            }
            else if (currency == CurrencyType.Gold)
            {
                return HeartResult.NotEnoughGold;
            }

            logger.Error("Unsupported currency type {0}", currency);
            return HeartResult.NotEnoughGold;
        }

        GachaboxResult GetGachaboxOutOfMoneyError(CurrencyType currency, int price)
        {
            NotifyPaymenError(currency, price);

            if (currency == CurrencyType.Diamond)
            {
                return GachaboxResult.NotEnoughRuble;
            }
            else if (currency == CurrencyType.Gold)
            {
                return GachaboxResult.NotEnoughGold;
            }

            logger.Error("Unsupported currency type {0}", currency);
            return GachaboxResult.NotEnoughGold;
        }

        LevelResult GetLevelOutOfMoneyError(CurrencyType currency, int price)
        {
            NotifyPaymenError(currency, price);
            if (currency == CurrencyType.Diamond)
            {
                return LevelResult.NotEnoughRuble;
            }
            else if (currency == CurrencyType.Gold)
            {
                return LevelResult.NotEnoughGold;
            }

            logger.Error("Unsupported currency type {0}", currency);
            return LevelResult.NotEnoughGold;
        }

        ReviveResult GetReviveOutOfMoneyError(CurrencyType currency, int price)
        {
            NotifyPaymenError(currency, price);

            if (currency == CurrencyType.Diamond)
            {
                return ReviveResult.NotEnoughRuble;
            }
            else if (currency == CurrencyType.Gold)
            {
                return ReviveResult.NotEnoughGold;
            }

            logger.Error("Unsupported currency type {0}", currency);
            return ReviveResult.NotEnoughGold;
        }

        public bool CanAffordFragment(string itemID, int amount)
        {
            if (amount < 0)
            {
                logger.Warn("Invalid amount {0}", amount);
                return false;
            }

            var fragment = inventory.GetFragmentItemByItemID(itemID);
            if (fragment == null)
            {
                NotifyFragmentError(itemID, amount);
                return false;
            }

            bool afford = fragment.Count >= amount;
            if (!afford)
            {
                NotifyFragmentError(itemID, amount);
            }

            return afford;
        }

        public void SpendFragment(string itemID, int amount)
        {
            if (amount < 0)
            {
                logger.Error("Invalid amount {0}", amount);
                return;
            }

            var fragment = inventory.GetFragmentItemByItemID(itemID);
            if (fragment == null)
            {
                logger.Error("Invalid fragment itemID {0}", itemID);
                return;
            }

            int len = Math.Max(fragment.Count - amount, 0);
            fragment.Count = len;
            if (fragment.Count <= 0)
            {
                inventory.RemoveFragmentItem(fragment.ItemID);
            }
        }

        void AddItem(ItemReferenceData itemRef, int amount)
        {
            AddItem(itemRef.ItemType, itemRef.ItemID, amount);
        }
        #endregion
    }
}
