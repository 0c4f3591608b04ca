/*
 * Receives replies and notifications from the game server over Lidgren and turns each one into a
 * typed C# event. The private constructor registers one handler method per numeric message type in
 * a NetworkMessageHandlers table. Each handler reads its fields from the NetIncomingMessage in a
 * fixed order, casts them to the expected enums or reply types, and raises the matching event if
 * anyone subscribed. Other code reaches everything through the lazily created singleton Instance
 * and can fire the same events without network traffic through the public Raise methods. Field
 * order and message type numbers must match what the server writes.
 */
namespace Gravity.DravoRo
{
    using System;
    using System.Reflection;

    using Lidgren.Network;

    /// <summary>
    /// Singleton event hub. The constructor is private, so Instance is the only way to obtain an
    /// object, and all subscribers share the same event lists.
    /// </summary>
    public class ClientService
    {
        /// <summary>
        /// Starts as null and stays null until a caller assigns ServerService. Nothing else in this
        /// class reads or writes it, so its lifetime is controlled entirely by whoever sets the
        /// property.
        /// </summary>
        private IServerService serverService = null;
        /// <summary>
        /// Maps a numeric message type to the method that decodes it. It is filled once, during
        /// construction. It is internal, so code elsewhere in the same assembly can reach the table
        /// that RegisterHandlers builds.
        /// </summary>
        internal NetworkMessageHandlers handlers;

        #region NotifyEvent

        /// <summary>
        /// 错误通知, 服务器报告错误时触发
        /// </summary>
        public event Action<ServerError> NotifyErrorEvent;

        /// <summary>
        /// 推送player的状态数据至客户端, 在该消息发送之前, 前一个消息流程的处理工作均已完成
        /// </summary>
        public event Action<NetBuffer> PushPlayerDataEvent;

        /// <summary>
        /// 推送inventory的状态数据至客户端, 在该消息发送之前, 前一个消息流程的处理工作均已完成
        /// </summary>
        public event Action<NetBuffer> PushInventoryDataEvent;

        /// <summary>
        /// 推送state的状态数据至客户端, 在该消息发送之前, 前一个消息流程的处理工作均已完成
        /// </summary>
        public event Action<NetBuffer> PushStateDataEvent;

        /// <summary>
        /// 每心恢复的倒计时
        /// true: 正在倒计时 timespan是剩余倒计时
        /// false: 心满了, 表示不在倒计时 timespan无用
        /// </summary>
        public event Action<bool/* isCountDown */, TimeSpan/* remainTime */> ReplyHeartRefillCountdownEvent;

        /// <summary>
        /// 心恢复倒计时完成事件, 需要重拉倒计时
        /// </summary>
        public event Action NotifyHeartRefillDoneEvent;

        /// <summary>
        /// 新手任务状态通知
        /// </summary>
        public event Action<int/* missionID */, MissionState/* state */> NotifyTutorialMissionStateEvent;

        /// <summary>
        /// 游戏开始的通知（教程用）
        /// </summary>
        public event Action NotifyBeginGameEvent;

        /// <summary>
        /// 推送阶位排行赛分组ID
        /// </summary>
        public event Action<LadderTournamentGroup, LadderTournamentGroup> ReplyGetLadderGroupUpStateEvent;

        #endregion

        /// <summary>
        /// Plain pass-through over serverService with no validation. Null can be assigned, and a
        /// new assignment simply replaces the previous reference.
        /// </summary>
        public IServerService ServerService
        {
            get { return this.serverService; }
            set { this.serverService = value; }
        }

        /// <summary>
        /// The first read of this property touches Nested.instance, which runs the Nested type
        /// initializer and therefore the private constructor. The CLR runs a type initializer only
        /// once, even when several threads reach it at the same moment, so every caller gets the
        /// same object.
        /// </summary>
        public static ClientService Instance
        {
            get { return Nested.instance; }
        }

        /// <summary>
        /// The order matters. The handlers table has to exist before RegisterHandlers runs, because
        /// every RegisterHandler call dereferences it and would throw a NullReferenceException if
        /// the field were still null.
        /// </summary>
        private ClientService()
        {
            this.handlers = new NetworkMessageHandlers();
            this.RegisterHandlers();
        }

        /// <summary>
        /// Holds the singleton in a separate nested type. Touching ClientService's own static
        /// members, such as logger, therefore does not construct the instance; only reading
        /// Instance does.
        /// </summary>
        private class Nested
        {
            /// <summary>
            /// The empty explicit static constructor stops the type from being marked
            /// beforefieldinit. Without it, the runtime could create the instance earlier than the
            /// first access to Instance.
            /// </summary>
            static Nested() { }
            /// <summary>
            /// Assigned once by the type initializer and readonly afterwards, so the instance can
            /// never be swapped.
            /// </summary>
            internal static readonly ClientService instance = new ClientService();
        }

        /// <summary>
        /// The logger for this class.
        /// </summary>
        private static readonly ILogger logger = new UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Thin forwarding wrapper over the handlers table. What happens when the same msgType is
        /// registered twice is decided by NetworkMessageHandlers.RegisterHandler, not here.
        /// </summary>
        private void RegisterHandler(ushort msgType, NetworkMessageDelegate handler)
        {
            handlers.RegisterHandler(msgType, handler);
        }

        /// <summary>
        /// Binds every numeric message type to the private method that decodes it. Each number must
        /// equal the type code the server puts on the matching message; if one side changes, that
        /// message no longer reaches the right decoder. To add a message you need a handler method,
        /// an event with its Raise method, and a line here.
        /// </summary>
        private void RegisterHandlers()
        {
            // Server errors carry a single Int32 that NotifyError converts to ServerError.
            this.RegisterHandler(12565, this.NotifyError);
            this.RegisterHandler(39017, this.ReplyCreateAccount);
            this.RegisterHandler(60295, this.ReplyLogin);
            this.RegisterHandler(46145, this.ReplyLogout);
            this.RegisterHandler(38905, this.ReplySetUsername);
            this.RegisterHandler(17426, this.ReplySetUserIcon);
            this.RegisterHandler(39359, this.ReplyBuyShopItem);
            this.RegisterHandler(49504, this.ReplyUsePowerUpItem);
            // The three push messages are registered like replies, but their handlers pass the
            // message through undecoded so subscribers can parse it themselves.
            this.RegisterHandler(10033, this.PushPlayerData);
            this.RegisterHandler(65508, this.PushInventoryData);
            this.RegisterHandler(27345, this.PushStateData);
            this.RegisterHandler(46635, this.ReplyUpgradePickUpItem);
            this.RegisterHandler(20492, this.ReplyBuyHeart);
            this.RegisterHandler(59868, this.ReplyBuyHeartContainer);
            this.RegisterHandler(58920, this.ReplyUseHeart);
            // The heart refill countdown reply and the NotifyHeartRefillDone notification below it
            // are separate message types. The notification carries no payload.
            this.RegisterHandler(39808, this.ReplyHeartRefillCountdown);
            this.RegisterHandler(61312, this.NotifyHeartRefillDone);
            this.RegisterHandler(23871, this.ReplyUpgradeItemLevel);
            this.RegisterHandler(48352, this.ReplyUpgradeItemStarLevel);
            this.RegisterHandler(62693, this.ReplyUpgradeWeaponStarLevel);
            this.RegisterHandler(64934, this.ReplyBuyItem);
            this.RegisterHandler(64888, this.ReplySellItem);
            this.RegisterHandler(18235, this.ReplySelectCharacter);
            this.RegisterHandler(27054, this.ReplyUnselectCharacter);
            this.RegisterHandler(38131, this.ReplySelectPet);
            this.RegisterHandler(14658, this.ReplyDisChargePet);
            this.RegisterHandler(60467, this.ReplyUpgradePet);
            this.RegisterHandler(36662, this.ReplySelectWeapon);
            this.RegisterHandler(47023, this.ReplySelectEquipment);
            this.RegisterHandler(40137, this.ReplyExchangeItem);
            // The three gachabox replies registered here each decode a result code followed by a
            // serialized reply object, and each uses a different reply type.
            this.RegisterHandler(10062, this.ReplyOpenGachabox);
            this.RegisterHandler(64946, this.ReplyOpenSequenceGachaBox);
            this.RegisterHandler(15089, this.ReplyGetFreeGachaboxCountdown);
            this.RegisterHandler(13159, this.ReplyClaimDailyMission);
            this.RegisterHandler(55797, this.ReplyClaimAllDailyMission);
            this.RegisterHandler(26229, this.ReplyClaimAllAchievementMission);
            this.RegisterHandler(23718, this.ReplyClaimArrestMission);
            this.RegisterHandler(21595, this.ReplyClaimStarMission);
            this.RegisterHandler(54867, this.ReplyClaimActivityMission);
            // This handler and its event are both spelled with "Replay"; anyone subscribing has to
            // use that exact name.
            this.RegisterHandler(966, this.ReplayClaimAchievementActivityMission);
            this.RegisterHandler(31668, this.ReplyClaimVipReward);
            this.RegisterHandler(54814, this.ReplyClaimLevelChapterStarTreasure);
            this.RegisterHandler(110, this.ReplyStartStoryLevel);
            this.RegisterHandler(6836, this.ReplyEndStoryLevel);
            this.RegisterHandler(19934, this.ReplyCrushStoryLevel);
            this.RegisterHandler(30084, this.ReplyResetLevelChallengeCount);
            this.RegisterHandler(55678, this.ReplyStartEndlessLevel);
            this.RegisterHandler(29348, this.ReplyEndEndlessLevel);
            this.RegisterHandler(3026, this.ReplyClaimDailyReward);
            this.RegisterHandler(19462, this.ReplySetTutorialState);
            this.RegisterHandler(17161, this.ReplyGetTutorialState);
            // These two notifications carry no result code, only the failing currency or fragment
            // and an amount.
            this.RegisterHandler(62368, this.NotifyPaymentError);
            this.RegisterHandler(21389, this.NotifyUseFragmentError);
            this.RegisterHandler(37337, this.ReplyReviveCharacter);
            // The ladder group message decodes into two LadderTournamentGroup values, previous
            // then current.
            this.RegisterHandler(8331, this.ReplyGetLadderGroupUpState);
            this.RegisterHandler(8244, this.ReplyClaimMailReward);
            this.RegisterHandler(56302, this.ReplyClaimLadderGroupUpReward);
            this.RegisterHandler(37837, this.ReplyRemoveItemNewFlag);
            this.RegisterHandler(58734, this.ReplyPopup);
            this.RegisterHandler(53099, this.ReplyVerifyPopupItem);
            this.RegisterHandler(42442, this.ReplyClaimPackageShopItem);
            this.RegisterHandler(19318, this.ReplyStartTimeGachaboxCountdown);
            // The free-slot and normal-slot countdown messages share the same layout, a boolean
            // followed by a TimeSpan, but have separate type codes and events.
            this.RegisterHandler(27211, this.ReplyGetFreeSlotGachaboxCountDown);
            this.RegisterHandler(58289, this.ReplyGetNormalSlotGachaboxCountDown);
            this.RegisterHandler(44889, this.ReplyClaimTimeGachabox);
            this.RegisterHandler(21579, this.ReplyPayTimeGachabox);
            this.RegisterHandler(2552, this.ReplyUnlockLevelChapter);
            this.RegisterHandler(33382, this.ReplyCancelBuyShopItem);
            this.RegisterHandler(1745, this.NotifyTutorialMissionState);
            // NotifyBeginGame has no payload, so receiving the message type alone raises the
            // event.
            this.RegisterHandler(44303, this.NotifyBeginGame);
            this.RegisterHandler(13777, this.ReplySetTriggerTutorialState);
            this.RegisterHandler(51758, this.ReplyGetTriggerTutorialState);
            this.RegisterHandler(15709, this.ReplyViewAd);
            this.RegisterHandler(45648, this.ReplyRedeemGift);
            this.RegisterHandler(50023, this.ReplyGetQuestionItem);
            this.RegisterHandler(43080, this.ReplyClaimQuestionReward);
            this.RegisterHandler(62614, this.ReplyGetQuestionOtherRewards);
            this.RegisterHandler(32961, this.ReplySelectAccessory);
            this.RegisterHandler(41303, this.ReplyDischargeAccessory);
            this.RegisterHandler(12443, this.ReplySetLevelTutorialState);
            this.RegisterHandler(9676, this.ReplyGetLevelTutorialState);
            this.RegisterHandler(33219, this.ReplyViewAdTimeGachabox);
            // Last registration. The table is complete once the constructor returns, and nothing
            // in this class registers handlers afterwards.
            this.RegisterHandler(25252, this.ReplyGetViewAdCountDown);
        }

        #region NetworkHandle
        /// <summary>
        /// Reads one Int32 and casts it to ServerError. An enum cast does not check the value, so a
        /// number the enum does not define reaches subscribers unchanged; for example, 999 arrives
        /// as (ServerError)999.
        /// </summary>
        private void NotifyError(NetIncomingMessage im)
        {
            // Read
            ServerError error = (ServerError)im.ReadInt32();
            // Event

            if (this.NotifyErrorEvent != null)
                this.NotifyErrorEvent(error);
        }

        /// <summary>
        /// Reads the result Int32 first and then a string. The server must write them in the same
        /// order, because each read advances the message position: swapping them would interpret
        /// string bytes as the result.
        /// </summary>
        private void ReplyCreateAccount(NetIncomingMessage im)
        {
            // Read
            AccountResult result = (AccountResult)im.ReadInt32();
            // The uid string is handed to subscribers exactly as read, with no check on its
            // content.
            string uid = im.ReadString();
            // Event

            if (this.ReplyCreateAccountEvent != null)
                this.ReplyCreateAccountEvent(result, uid);
        }

        /// <summary>
        /// Same layout as account creation, an Int32 result followed by a string, but the string is
        /// forwarded as the session id in ReplyLoginEvent.
        /// </summary>
        private void ReplyLogin(NetIncomingMessage im)
        {
            // Read
            LoginResult result = (LoginResult)im.ReadInt32();
            // The sessionId is read after the result, so the string always comes second on the
            // wire.
            string sessionId = im.ReadString();
            // Event

            if (this.ReplyLoginEvent != null)
                this.ReplyLoginEvent(result, sessionId);
        }

        /// <summary>
        /// Logout reuses the LoginResult enum for its single Int32 field.
        /// </summary>
        private void ReplyLogout(NetIncomingMessage im)
        {
            // Read
            LoginResult result = (LoginResult)im.ReadInt32();
            // Event

            if (this.ReplyLogoutEvent != null)
                this.ReplyLogoutEvent(result);
        }

        /// <summary>
        /// Carries only an AccountResult. The requested name is not echoed back, so a subscriber
        /// that needs it has to remember what it sent.
        /// </summary>
        private void ReplySetUsername(NetIncomingMessage im)
        {
            // Read
            AccountResult result = (AccountResult)im.ReadInt32();
            // Event

            if (this.ReplySetUsernameEvent != null)
                this.ReplySetUsernameEvent(result);
        }

        /// <summary>
        /// Like the username reply, carries only an AccountResult and no echo of the chosen icon.
        /// </summary>
        private void ReplySetUserIcon(NetIncomingMessage im)
        {
            // Read
            AccountResult result = (AccountResult)im.ReadInt32();
            // Event

            if (this.ReplySetUserIconEvent != null)
                this.ReplySetUserIconEvent(result);
        }

        /// <summary>
        /// Reads three fields in order: an Int32 result, an Int32 item id and a string. If the
        /// server writes 2, 1001 and "stock", subscribers receive (InventoryResult)2, 1001 and
        /// "stock".
        /// </summary>
        private void ReplyBuyShopItem(NetIncomingMessage im)
        {
            // Read
            InventoryResult result = (InventoryResult)im.ReadInt32();
            // The id is the second Int32 in the message; the first one was already consumed as the
            // result.
            int id = im.ReadInt32();
            // The error text is read last, so it may only be appended after the two integers.
            string error = im.ReadString();
            // Event

            if (this.ReplyBuyShopItemEvent != null)
                this.ReplyBuyShopItemEvent(result, id, error);
        }

        /// <summary>
        /// Single Int32 result cast to InventoryResult; the item that was used is not echoed back.
        /// </summary>
        private void ReplyUsePowerUpItem(NetIncomingMessage im)
        {
            // Read
            InventoryResult result = (InventoryResult)im.ReadInt32();
            // Event

            if (this.ReplyUsePowerUpItemEvent != null)
                this.ReplyUsePowerUpItemEvent(result);
        }

        /// <summary>
        /// Hands the message object itself to subscribers as a NetBuffer, without reading anything.
        /// Subscribers parse the remaining payload from the current read position and share one
        /// read cursor, so a second subscriber starts where the first one stopped.
        /// </summary>
        private void PushPlayerData(NetIncomingMessage im)
        {
            // Read
            NetBuffer data = im;
            // Event

            if (this.PushPlayerDataEvent != null)
                this.PushPlayerDataEvent(data);
        }

        /// <summary>
        /// Same pass-through as PushPlayerData, for inventory data. No field is consumed here, so
        /// all parsing happens in subscribers.
        /// </summary>
        private void PushInventoryData(NetIncomingMessage im)
        {
            // Read
            NetBuffer data = im;
            // Event

            if (this.PushInventoryDataEvent != null)
                this.PushInventoryDataEvent(data);
        }

        /// <summary>
        /// Same pass-through, for state data. Several subscribers reading the same buffer advance
        /// one shared cursor.
        /// </summary>
        private void PushStateData(NetIncomingMessage im)
        {
            // Read
            NetBuffer data = im;
            // Event

            if (this.PushStateDataEvent != null)
                this.PushStateDataEvent(data);
        }

        /// <summary>
        /// Single InventoryResult, read as an Int32.
        /// </summary>
        private void ReplyUpgradePickUpItem(NetIncomingMessage im)
        {
            // Read
            InventoryResult result = (InventoryResult)im.ReadInt32();
            // Event

            if (this.ReplyUpgradePickUpItemEvent != null)
                this.ReplyUpgradePickUpItemEvent(result);
        }

        /// <summary>
        /// Reads one Int32 as HeartResult. The three heart replies share this layout but raise
        /// different events.
        /// </summary>
        private void ReplyBuyHeart(NetIncomingMessage im)
        {
            // Read
            HeartResult result = (HeartResult)im.ReadInt32();
            // Event

            if (this.ReplyBuyHeartEvent != null)
                this.ReplyBuyHeartEvent(result);
        }

        /// <summary>
        /// Same one-field HeartResult layout as ReplyBuyHeart, raising the heart container event.
        /// </summary>
        private void ReplyBuyHeartContainer(NetIncomingMessage im)
        {
            // Read
            HeartResult result = (HeartResult)im.ReadInt32();
            // Event

            if (this.ReplyBuyHeartContainerEvent != null)
                this.ReplyBuyHeartContainerEvent(result);
        }

        /// <summary>
        /// Same one-field HeartResult layout, raising ReplyUseHeartEvent.
        /// </summary>
        private void ReplyUseHeart(NetIncomingMessage im)
        {
            // Read
            HeartResult result = (HeartResult)im.ReadInt32();
            // Event

            if (this.ReplyUseHeartEvent != null)
                this.ReplyUseHeartEvent(result);
        }

        /// <summary>
        /// Reads a boolean and then a TimeSpan. In Lidgren a boolean takes a single bit, so the
        /// TimeSpan read starts mid-byte, and the server must write exactly a bool followed by a
        /// TimeSpan with the matching calls. When the flag is false, the TimeSpan is still read so
        /// that the positions stay aligned.
        /// </summary>
        private void ReplyHeartRefillCountdown(NetIncomingMessage im)
        {
            // Read
            bool result = im.ReadBoolean();
            // The TimeSpan is read even when result is false, keeping the layout fixed at two
            // fields.
            TimeSpan timeSpan = im.ReadTimeSpan();
            // Event

            if (this.ReplyHeartRefillCountdownEvent != null)
                this.ReplyHeartRefillCountdownEvent(result, timeSpan);
        }

        /// <summary>
        /// Has no payload and never reads from im. Only the arrival of the message type matters,
        /// and subscribers are expected to ask for a fresh countdown.
        /// </summary>
        private void NotifyHeartRefillDone(NetIncomingMessage im)
        {
            // Event

            if (this.NotifyHeartRefillDoneEvent != null)
                this.NotifyHeartRefillDoneEvent();
        }

        /// <summary>
        /// Single InventoryResult. The item and its new level are not part of the reply.
        /// </summary>
        private void ReplyUpgradeItemLevel(NetIncomingMessage im)
        {
            // Read
            InventoryResult result = (InventoryResult)im.ReadInt32();
            // Event

            if (this.ReplyUpgradeItemLevelEvent != null)
                this.ReplyUpgradeItemLevelEvent(result);
        }

        /// <summary>
        /// Same one-field InventoryResult layout, for star level upgrades.
        /// </summary>
        private void ReplyUpgradeItemStarLevel(NetIncomingMessage im)
        {
            // Read
            InventoryResult result = (InventoryResult)im.ReadInt32();
            // Event

            if (this.ReplyUpgradeItemStarLevelEvent != null)
                this.ReplyUpgradeItemStarLevelEvent(result);
        }

        /// <summary>
        /// Same one-field InventoryResult layout, for weapon star upgrades.
        /// </summary>
        private void ReplyUpgradeWeaponStarLevel(NetIncomingMessage im)
        {
            // Read
            InventoryResult result = (InventoryResult)im.ReadInt32();
            // Event

            if (this.ReplyUpgradeWeaponStarLevelEvent != null)
                this.ReplyUpgradeWeaponStarLevelEvent(result);
        }

        /// <summary>
        /// Single InventoryResult for buying an item.
        /// </summary>
        private void ReplyBuyItem(NetIncomingMessage im)
        {
            // Read
            InventoryResult result = (InventoryResult)im.ReadInt32();
            // Event

            if (this.ReplyBuyItemEvent != null)
                this.ReplyBuyItemEvent(result);
        }

        /// <summary>
        /// Single InventoryResult for selling an item.
        /// </summary>
        private void ReplySellItem(NetIncomingMessage im)
        {
            // Read
            InventoryResult result = (InventoryResult)im.ReadInt32();
            // Event

            if (this.ReplySellItemEvent != null)
                this.ReplySellItemEvent(result);
        }

        /// <summary>
        /// Reads two Int32 values: a SelectionResult and then a SelectPetPosition slot. For
        /// example, 0 and 1 arrive as (SelectionResult)0 and (SelectPetPosition)1.
        /// </summary>
        private void ReplySelectCharacter(NetIncomingMessage im)
        {
            // Read
            SelectionResult result = (SelectionResult)im.ReadInt32();
            // The slot is the second Int32, and its enum cast does not check the value either.
            SelectPetPosition slot = (SelectPetPosition)im.ReadInt32();
            // Event

            if (this.ReplySelectCharacterEvent != null)
                this.ReplySelectCharacterEvent(result, slot);
        }

        /// <summary>
        /// Same two-field layout as ReplySelectCharacter, raising the unselect event.
        /// </summary>
        private void ReplyUnselectCharacter(NetIncomingMessage im)
        {
            // Read
            SelectionResult result = (SelectionResult)im.ReadInt32();
            // Slot read second, as in the select reply.
            SelectPetPosition slot = (SelectPetPosition)im.ReadInt32();
            // Event

            if (this.ReplyUnselectCharacterEvent != null)
                this.ReplyUnselectCharacterEvent(result, slot);
        }

        /// <summary>
        /// Single SelectionResult. Selecting and discharging a pet use the same enum but different
        /// events.
        /// </summary>
        private void ReplySelectPet(NetIncomingMessage im)
        {
            // Read
            SelectionResult result = (SelectionResult)im.ReadInt32();
            // Event

            if (this.ReplySelectPetEvent != null)
                this.ReplySelectPetEvent(result);
        }

        /// <summary>
        /// Single SelectionResult, raising the event spelled ReplyDisChargePetEvent.
        /// </summary>
        private void ReplyDisChargePet(NetIncomingMessage im)
        {
            // Read
            SelectionResult result = (SelectionResult)im.ReadInt32();
            // Event

            if (this.ReplyDisChargePetEvent != null)
                this.ReplyDisChargePetEvent(result);
        }

        /// <summary>
        /// Pet upgrades report through InventoryResult rather than SelectionResult.
        /// </summary>
        private void ReplyUpgradePet(NetIncomingMessage im)
        {
            // Read
            InventoryResult result = (InventoryResult)im.ReadInt32();
            // Event

            if (this.ReplyUpgradePetEvent != null)
                this.ReplyUpgradePetEvent(result);
        }

        /// <summary>
        /// Single SelectionResult for weapon selection.
        /// </summary>
        private void ReplySelectWeapon(NetIncomingMessage im)
        {
            // Read
            SelectionResult result = (SelectionResult)im.ReadInt32();
            // Event

            if (this.ReplySelectWeaponEvent != null)
                this.ReplySelectWeaponEvent(result);
        }

        /// <summary>
        /// Single SelectionResult for equipment selection.
        /// </summary>
        private void ReplySelectEquipment(NetIncomingMessage im)
        {
            // Read
            SelectionResult result = (SelectionResult)im.ReadInt32();
            // Event

            if (this.ReplySelectEquipmentEvent != null)
                this.ReplySelectEquipmentEvent(result);
        }

        /// <summary>
        /// Single InventoryResult for item exchange.
        /// </summary>
        private void ReplyExchangeItem(NetIncomingMessage im)
        {
            // Read
            InventoryResult result = (InventoryResult)im.ReadInt32();
            // Event

            if (this.ReplyExchangeItemEvent != null)
                this.ReplyExchangeItemEvent(result);
        }

        /// <summary>
        /// Reads the Int32 result and then a GachaboxReplyMessage through ReadObject. The explicit
        /// cast throws InvalidCastException if ReadObject returns an object of another type, and
        /// lets a null reply through as null.
        /// </summary>
        private void ReplyOpenGachabox(NetIncomingMessage im)
        {
            // Read
            GachaboxResult result = (GachaboxResult)im.ReadInt32();
            // ReadObject is given the target type so it knows what to build; the object comes
            // after the result on the wire.
            GachaboxReplyMessage reply = (GachaboxReplyMessage)im.ReadObject(typeof(GachaboxReplyMessage));
            // Event

            if (this.ReplyOpenGachaboxEvent != null)
                this.ReplyOpenGachaboxEvent(result, reply);
        }

        /// <summary>
        /// Same result-then-object layout as ReplyOpenGachabox, but the object is a
        /// SequenceGachaBoxReplyMessage, so the server must serialize that type.
        /// </summary>
        private void ReplyOpenSequenceGachaBox(NetIncomingMessage im)
        {
            // Read
            GachaboxResult result = (GachaboxResult)im.ReadInt32();
            // The cast to SequenceGachaBoxReplyMessage throws InvalidCastException on any other
            // non-null type.
            SequenceGachaBoxReplyMessage reply = (SequenceGachaBoxReplyMessage)im.ReadObject(typeof(SequenceGachaBoxReplyMessage));
            // Event

            if (this.ReplyOpenSequenceGachaBoxEvent != null)
                this.ReplyOpenSequenceGachaBoxEvent(result, reply);
        }

        /// <summary>
        /// Result followed by a FreeGachaboxCountdownMessage object. Unlike the slot countdown
        /// replies, the countdown data arrives as an object, not as a bool and TimeSpan.
        /// </summary>
        private void ReplyGetFreeGachaboxCountdown(NetIncomingMessage im)
        {
            // Read
            GachaboxResult result = (GachaboxResult)im.ReadInt32();
            // The returned object is cast to FreeGachaboxCountdownMessage; null passes through.
            FreeGachaboxCountdownMessage reply = (FreeGachaboxCountdownMessage)im.ReadObject(typeof(FreeGachaboxCountdownMessage));
            // Event

            if (this.ReplyGetFreeGachaboxCountdownEvent != null)
                this.ReplyGetFreeGachaboxCountdownEvent(result, reply);
        }

        /// <summary>
        /// Single MissionResult. Claiming one daily mission returns no reward object, unlike
        /// ReplyClaimAllDailyMission.
        /// </summary>
        private void ReplyClaimDailyMission(NetIncomingMessage im)
        {
            // Read
            MissionResult result = (MissionResult)im.ReadInt32();
            // Event

            if (this.ReplyClaimDailyMissionEvent != null)
                this.ReplyClaimDailyMissionEvent(result);
        }

        /// <summary>
        /// MissionResult followed by a RewardReplyMessage that is decoded with ReadObject.
        /// </summary>
        private void ReplyClaimAllDailyMission(NetIncomingMessage im)
        {
            // Read
            MissionResult result = (MissionResult)im.ReadInt32();
            // The reward object always follows the result. The server must write it even when the
            // result reports failure, or ReadObject reads past the end of the data.
            RewardReplyMessage reply = (RewardReplyMessage)im.ReadObject(typeof(RewardReplyMessage));
            // Event

            if (this.ReplyClaimAllDailyMissionEvent != null)
                this.ReplyClaimAllDailyMissionEvent(result, reply);
        }

        /// <summary>
        /// Same layout as the daily claim-all reply: a MissionResult and then a RewardReplyMessage.
        /// </summary>
        private void ReplyClaimAllAchievementMission(NetIncomingMessage im)
        {
            // Read
            MissionResult result = (MissionResult)im.ReadInt32();
            // RewardReplyMessage is shared by several replies in this class, including mail,
            // ladder, daily reward and gift.
            RewardReplyMessage reply = (RewardReplyMessage)im.ReadObject(typeof(RewardReplyMessage));
            // Event

            if (this.ReplyClaimAllAchievementMissionEvent != null)
                this.ReplyClaimAllAchievementMissionEvent(result, reply);
        }

        /// <summary>
        /// Single MissionResult for the arrest mission claim.
        /// </summary>
        private void ReplyClaimArrestMission(NetIncomingMessage im)
        {
            // Read
            MissionResult result = (MissionResult)im.ReadInt32();
            // Event

            if (this.ReplyClaimArrestMissionEvent != null)
                this.ReplyClaimArrestMissionEvent(result);
        }

        /// <summary>
        /// Single MissionResult for the star mission claim.
        /// </summary>
        private void ReplyClaimStarMission(NetIncomingMessage im)
        {
            // Read
            MissionResult result = (MissionResult)im.ReadInt32();
            // Event

            if (this.ReplyClaimStarMissionEvent != null)
                this.ReplyClaimStarMissionEvent(result);
        }

        /// <summary>
        /// Single MissionResult for the activity mission claim.
        /// </summary>
        private void ReplyClaimActivityMission(NetIncomingMessage im)
        {
            // Read
            MissionResult result = (MissionResult)im.ReadInt32();
            // Event

            if (this.ReplyClaimActivityMissionEvent != null)
                this.ReplyClaimActivityMissionEvent(result);
        }

        /// <summary>
        /// Single MissionResult. The method name and its event both keep the "Replay" spelling used
        /// in the registration.
        /// </summary>
        private void ReplayClaimAchievementActivityMission(NetIncomingMessage im)
        {
            // Read
            MissionResult result = (MissionResult)im.ReadInt32();
            // Event

            if (this.ReplayClaimAchievementActivityMissionEvent != null)
                this.ReplayClaimAchievementActivityMissionEvent(result);
        }

        /// <summary>
        /// Single MissionResult for the VIP reward claim.
        /// </summary>
        private void ReplyClaimVipReward(NetIncomingMessage im)
        {
            // Read
            MissionResult result = (MissionResult)im.ReadInt32();
            // Event

            if (this.ReplyClaimVipRewardEvent != null)
                this.ReplyClaimVipRewardEvent(result);
        }

        /// <summary>
        /// A MissionResult and then an Int32 treasure id. The id lets subscribers tell which
        /// treasure the reply is about; for example, 0 and 3 arrive as (MissionResult)0 and
        /// treasure 3.
        /// </summary>
        private void ReplyClaimLevelChapterStarTreasure(NetIncomingMessage im)
        {
            // Read
            MissionResult result = (MissionResult)im.ReadInt32();
            // The treasure id is the second Int32.
            int treasureID = im.ReadInt32();
            // Event

            if (this.ReplyClaimLevelChapterStarTreasureEvent != null)
                this.ReplyClaimLevelChapterStarTreasureEvent(result, treasureID);
        }

        /// <summary>
        /// Single LevelResult for starting a story level.
        /// </summary>
        private void ReplyStartStoryLevel(NetIncomingMessage im)
        {
            // Read
            LevelResult result = (LevelResult)im.ReadInt32();
            // Event

            if (this.ReplyStartStoryLevelEvent != null)
                this.ReplyStartStoryLevelEvent(result);
        }

        /// <summary>
        /// LevelResult followed by a LevelEndReplyMessage object. The story and endless end replies
        /// share this layout and reply type.
        /// </summary>
        private void ReplyEndStoryLevel(NetIncomingMessage im)
        {
            // Read
            LevelResult result = (LevelResult)im.ReadInt32();
            // The cast throws InvalidCastException if ReadObject returns another type.
            LevelEndReplyMessage reply = (LevelEndReplyMessage)im.ReadObject(typeof(LevelEndReplyMessage));
            // Event

            if (this.ReplyEndStoryLevelEvent != null)
                this.ReplyEndStoryLevelEvent(result, reply);
        }

        /// <summary>
        /// LevelResult followed by a CrushLevelReplyMessage object.
        /// </summary>
        private void ReplyCrushStoryLevel(NetIncomingMessage im)
        {
            // Read
            LevelResult result = (LevelResult)im.ReadInt32();
            // ReadObject is asked for CrushLevelReplyMessage, and the cast must agree with that
            // request.
            CrushLevelReplyMessage reply = (CrushLevelReplyMessage)im.ReadObject(typeof(CrushLevelReplyMessage));
            // Event

            if (this.ReplyCrushStoryLevelEvent != null)
                this.ReplyCrushStoryLevelEvent(result, reply);
        }

        /// <summary>
        /// Single LevelResult for resetting a level's challenge count.
        /// </summary>
        private void ReplyResetLevelChallengeCount(NetIncomingMessage im)
        {
            // Read
            LevelResult result = (LevelResult)im.ReadInt32();
            // Event

            if (this.ReplyResetLevelChallengeCountEvent != null)
                this.ReplyResetLevelChallengeCountEvent(result);
        }

        /// <summary>
        /// Single LevelResult for starting an endless level.
        /// </summary>
        private void ReplyStartEndlessLevel(NetIncomingMessage im)
        {
            // Read
            LevelResult result = (LevelResult)im.ReadInt32();
            // Event

            if (this.ReplyStartEndlessLevelEvent != null)
                this.ReplyStartEndlessLevelEvent(result);
        }

        /// <summary>
        /// Same layout as ReplyEndStoryLevel, a LevelResult then a LevelEndReplyMessage, raising
        /// the endless variant of the event.
        /// </summary>
        private void ReplyEndEndlessLevel(NetIncomingMessage im)
        {
            // Read
            LevelResult result = (LevelResult)im.ReadInt32();
            // Reads the same reply type as the story end reply.
            LevelEndReplyMessage reply = (LevelEndReplyMessage)im.ReadObject(typeof(LevelEndReplyMessage));
            // Event

            if (this.ReplyEndEndlessLevelEvent != null)
                this.ReplyEndEndlessLevelEvent(result, reply);
        }

        /// <summary>
        /// DailyRewardResult followed by a RewardReplyMessage.
        /// </summary>
        private void ReplyClaimDailyReward(NetIncomingMessage im)
        {
            // Read
            DailyRewardResult result = (DailyRewardResult)im.ReadInt32();
            // The reward object is read after the result.
            RewardReplyMessage reply = (RewardReplyMessage)im.ReadObject(typeof(RewardReplyMessage));
            // Event

            if (this.ReplyClaimDailyRewardEvent != null)
                this.ReplyClaimDailyRewardEvent(result, reply);
        }

        /// <summary>
        /// A TutorialResult and then an Int32 state. The state is forwarded as a raw int without
        /// mapping to an enum.
        /// </summary>
        private void ReplySetTutorialState(NetIncomingMessage im)
        {
            // Read
            TutorialResult result = (TutorialResult)im.ReadInt32();
            // The state is the second Int32; it is passed on as read.
            int state = im.ReadInt32();
            // Event

            if (this.ReplySetTutorialStateEvent != null)
                this.ReplySetTutorialStateEvent(result, state);
        }

        /// <summary>
        /// Same result-then-state layout as the set reply.
        /// </summary>
        private void ReplyGetTutorialState(NetIncomingMessage im)
        {
            // Read
            TutorialResult result = (TutorialResult)im.ReadInt32();
            // The returned state is forwarded as a plain int.
            int state = im.ReadInt32();
            // Event

            if (this.ReplyGetTutorialStateEvent != null)
                this.ReplyGetTutorialStateEvent(result, state);
        }

        /// <summary>
        /// Reads a CurrencyType and then an Int32 amount. For example, 1 and 50 arrive as
        /// (CurrencyType)1 and 50.
        /// </summary>
        private void NotifyPaymentError(NetIncomingMessage im)
        {
            // Read
            CurrencyType currency = (CurrencyType)im.ReadInt32();
            // The amount is not range checked, so negative or zero values reach subscribers
            // unchanged.
            int amount = im.ReadInt32();
            // Event

            if (this.NotifyPaymentErrorEvent != null)
                this.NotifyPaymentErrorEvent(currency, amount);
        }

        /// <summary>
        /// Reads a string fragment id first and then an Int32 amount. This is the only handler
        /// whose first field is a string.
        /// </summary>
        private void NotifyUseFragmentError(NetIncomingMessage im)
        {
            // Read
            string fragmentID = im.ReadString();
            // The amount follows the string, so the string's length determines where this read
            // begins.
            int amount = im.ReadInt32();
            // Event

            if (this.NotifyUseFragmentErrorEvent != null)
                this.NotifyUseFragmentErrorEvent(fragmentID, amount);
        }

        /// <summary>
        /// Single ReviveResult read as an Int32.
        /// </summary>
        private void ReplyReviveCharacter(NetIncomingMessage im)
        {
            // Read
            ReviveResult result = (ReviveResult)im.ReadInt32();
            // Event

            if (this.ReplyReviveCharacterEvent != null)
                this.ReplyReviveCharacterEvent(result);
        }

        /// <summary>
        /// Reads two LadderTournamentGroup values, previous and then current. If the server sends 2
        /// and 3, subscribers receive last as (LadderTournamentGroup)2 and current as
        /// (LadderTournamentGroup)3.
        /// </summary>
        private void ReplyGetLadderGroupUpState(NetIncomingMessage im)
        {
            // Read
            LadderTournamentGroup last = (LadderTournamentGroup)im.ReadInt32();
            // The current group is the second Int32; swapping the order on either side would swap
            // the meaning of the two values.
            LadderTournamentGroup current = (LadderTournamentGroup)im.ReadInt32();
            // Event

            if (this.ReplyGetLadderGroupUpStateEvent != null)
                this.ReplyGetLadderGroupUpStateEvent(last, current);
        }

        /// <summary>
        /// MailResult followed by a RewardReplyMessage.
        /// </summary>
        private void ReplyClaimMailReward(NetIncomingMessage im)
        {
            // Read
            MailResult result = (MailResult)im.ReadInt32();
            // Same RewardReplyMessage type as the other reward claims.
            RewardReplyMessage reply = (RewardReplyMessage)im.ReadObject(typeof(RewardReplyMessage));
            // Event

            if (this.ReplyClaimMailRewardEvent != null)
                this.ReplyClaimMailRewardEvent(result, reply);
        }

        /// <summary>
        /// LadderGroupUpResult followed by a RewardReplyMessage.
        /// </summary>
        private void ReplyClaimLadderGroupUpReward(NetIncomingMessage im)
        {
            // Read
            LadderGroupUpResult result = (LadderGroupUpResult)im.ReadInt32();
            // The reward object is read after the result.
            RewardReplyMessage reply = (RewardReplyMessage)im.ReadObject(typeof(RewardReplyMessage));
            // Event

            if (this.ReplyClaimLadderGroupUpRewardEvent != null)
                this.ReplyClaimLadderGroupUpRewardEvent(result, reply);
        }

        /// <summary>
        /// A RemoveItemNewFlagResult and then a string item id.
        /// </summary>
        private void ReplyRemoveItemNewFlag(NetIncomingMessage im)
        {
            // Read
            RemoveItemNewFlagResult result = (RemoveItemNewFlagResult)im.ReadInt32();
            // The item id is a string here, while the shop and gachabox replies use Int32 ids.
            string itemID = im.ReadString();
            // Event

            if (this.ReplyRemoveItemNewFlagEvent != null)
                this.ReplyRemoveItemNewFlagEvent(result, itemID);
        }

        /// <summary>
        /// ReplyPopupResult followed by a PopupReplyMessage object.
        /// </summary>
        private void ReplyPopup(NetIncomingMessage im)
        {
            // Read
            ReplyPopupResult result = (ReplyPopupResult)im.ReadInt32();
            // The popup reply type is shared with ReplyVerifyPopupItem.
            PopupReplyMessage reply = (PopupReplyMessage)im.ReadObject(typeof(PopupReplyMessage));
            // Event

            if (this.ReplyPopupEvent != null)
                this.ReplyPopupEvent(result, reply);
        }

        /// <summary>
        /// Same layout and types as ReplyPopup, raising the verify event instead.
        /// </summary>
        private void ReplyVerifyPopupItem(NetIncomingMessage im)
        {
            // Read
            ReplyPopupResult result = (ReplyPopupResult)im.ReadInt32();
            // Cast to PopupReplyMessage; a non-null object of another type throws.
            PopupReplyMessage reply = (PopupReplyMessage)im.ReadObject(typeof(PopupReplyMessage));
            // Event

            if (this.ReplyVerifyPopupItemEvent != null)
                this.ReplyVerifyPopupItemEvent(result, reply);
        }

        /// <summary>
        /// InventoryResult followed by an Int32 package id.
        /// </summary>
        private void ReplyClaimPackageShopItem(NetIncomingMessage im)
        {
            // Read
            InventoryResult result = (InventoryResult)im.ReadInt32();
            // The id is read second, as in ReplyCancelBuyShopItem.
            int id = im.ReadInt32();
            // Event

            if (this.ReplyClaimPackageShopItemEvent != null)
                this.ReplyClaimPackageShopItemEvent(result, id);
        }

        /// <summary>
        /// GachaboxResult followed by an Int32 item id.
        /// </summary>
        private void ReplyStartTimeGachaboxCountdown(NetIncomingMessage im)
        {
            // Read
            GachaboxResult result = (GachaboxResult)im.ReadInt32();
            // The item id is the second Int32.
            int itemID = im.ReadInt32();
            // Event

            if (this.ReplyStartTimeGachaboxCountdownEvent != null)
                this.ReplyStartTimeGachaboxCountdownEvent(result, itemID);
        }

        /// <summary>
        /// Reads a one-bit boolean and then a TimeSpan, the same layout as the heart refill
        /// countdown. The TimeSpan is read regardless of the flag.
        /// </summary>
        private void ReplyGetFreeSlotGachaboxCountDown(NetIncomingMessage im)
        {
            // Read
            bool isCountDown = im.ReadBoolean();
            // The TimeSpan read follows the boolean bit.
            TimeSpan remainTime = im.ReadTimeSpan();
            // Event

            if (this.ReplyGetFreeSlotGachaboxCountDownEvent != null)
                this.ReplyGetFreeSlotGachaboxCountDownEvent(isCountDown, remainTime);
        }

        /// <summary>
        /// Identical layout to the free-slot countdown reply, but it has its own message type and
        /// event.
        /// </summary>
        private void ReplyGetNormalSlotGachaboxCountDown(NetIncomingMessage im)
        {
            // Read
            bool isCountDown = im.ReadBoolean();
            // Read after the boolean, as in the other countdown replies.
            TimeSpan remainTime = im.ReadTimeSpan();
            // Event

            if (this.ReplyGetNormalSlotGachaboxCountDownEvent != null)
                this.ReplyGetNormalSlotGachaboxCountDownEvent(isCountDown, remainTime);
        }

        /// <summary>
        /// GachaboxResult followed by a TimeGachaboxReplyMessage object.
        /// </summary>
        private void ReplyClaimTimeGachabox(NetIncomingMessage im)
        {
            // Read
            GachaboxResult result = (GachaboxResult)im.ReadInt32();
            // Cast to TimeGachaboxReplyMessage; null passes through.
            TimeGachaboxReplyMessage replyMsg = (TimeGachaboxReplyMessage)im.ReadObject(typeof(TimeGachaboxReplyMessage));
            // Event

            if (this.ReplyClaimTimeGachaboxEvent != null)
                this.ReplyClaimTimeGachaboxEvent(result, replyMsg);
        }

        /// <summary>
        /// GachaboxResult followed by an Int32 item id, the same layout as
        /// ReplyStartTimeGachaboxCountdown.
        /// </summary>
        private void ReplyPayTimeGachabox(NetIncomingMessage im)
        {
            // Read
            GachaboxResult result = (GachaboxResult)im.ReadInt32();
            // The item id is read second.
            int itemID = im.ReadInt32();
            // Event

            if (this.ReplyPayTimeGachaboxEvent != null)
                this.ReplyPayTimeGachaboxEvent(result, itemID);
        }

        /// <summary>
        /// LevelResult followed by an Int32 chapter id.
        /// </summary>
        private void ReplyUnlockLevelChapter(NetIncomingMessage im)
        {
            // Read
            LevelResult result = (LevelResult)im.ReadInt32();
            // The chapter id is the second Int32.
            int chapterID = im.ReadInt32();
            // Event

            if (this.ReplyUnlockLevelChapterEvent != null)
                this.ReplyUnlockLevelChapterEvent(result, chapterID);
        }

        /// <summary>
        /// InventoryResult followed by an Int32 id, the same layout as ReplyClaimPackageShopItem.
        /// </summary>
        private void ReplyCancelBuyShopItem(NetIncomingMessage im)
        {
            // Read
            InventoryResult result = (InventoryResult)im.ReadInt32();
            // The id comes after the result.
            int id = im.ReadInt32();
            // Event

            if (this.ReplyCancelBuyShopItemEvent != null)
                this.ReplyCancelBuyShopItemEvent(result, id);
        }

        /// <summary>
        /// The field order is reversed compared with the result replies: the Int32 mission id comes
        /// first and the MissionState second. For example, 7 and 2 arrive as mission 7 with state
        /// (MissionState)2.
        /// </summary>
        private void NotifyTutorialMissionState(NetIncomingMessage im)
        {
            // Read
            int missionID = im.ReadInt32();
            // The state is the second Int32 and is not checked against the defined enum values.
            MissionState state = (MissionState)im.ReadInt32();
            // Event

            if (this.NotifyTutorialMissionStateEvent != null)
                this.NotifyTutorialMissionStateEvent(missionID, state);
        }

        /// <summary>
        /// Has no payload and never reads from im; the message type alone triggers
        /// NotifyBeginGameEvent.
        /// </summary>
        private void NotifyBeginGame(NetIncomingMessage im)
        {
            // Event

            if (this.NotifyBeginGameEvent != null)
                this.NotifyBeginGameEvent();
        }

        /// <summary>
        /// Reads a TutorialResult and then a UInt32 trigger state. The state is unsigned, unlike
        /// the int state of the other tutorial replies.
        /// </summary>
        private void ReplySetTriggerTutorialState(NetIncomingMessage im)
        {
            // Read
            TutorialResult result = (TutorialResult)im.ReadInt32();
            // ReadUInt32 must match an unsigned 32-bit write on the server.
            uint triggerState = im.ReadUInt32();
            // Event

            if (this.ReplySetTriggerTutorialStateEvent != null)
                this.ReplySetTriggerTutorialStateEvent(result, triggerState);
        }

        /// <summary>
        /// Reads only a UInt32, with no result code in front.
        /// </summary>
        private void ReplyGetTriggerTutorialState(NetIncomingMessage im)
        {
            // Read
            uint triggerState = im.ReadUInt32();
            // Event

            if (this.ReplyGetTriggerTutorialStateEvent != null)
                this.ReplyGetTriggerTutorialStateEvent(triggerState);
        }

        /// <summary>
        /// ViewAdResult followed by a ViewAdReplyMessage object.
        /// </summary>
        private void ReplyViewAd(NetIncomingMessage im)
        {
            // Read
            ViewAdResult result = (ViewAdResult)im.ReadInt32();
            // Cast to ViewAdReplyMessage; a non-null object of another type throws.
            ViewAdReplyMessage replyMsg = (ViewAdReplyMessage)im.ReadObject(typeof(ViewAdReplyMessage));
            // Event

            if (this.ReplyViewAdEvent != null)
                this.ReplyViewAdEvent(result, replyMsg);
        }

        /// <summary>
        /// GiftResult followed by a RewardReplyMessage.
        /// </summary>
        private void ReplyRedeemGift(NetIncomingMessage im)
        {
            // Read
            GiftResult result = (GiftResult)im.ReadInt32();
            // The reward object is read after the result.
            RewardReplyMessage reply = (RewardReplyMessage)im.ReadObject(typeof(RewardReplyMessage));
            // Event

            if (this.ReplyRedeemGiftEvent != null)
                this.ReplyRedeemGiftEvent(result, reply);
        }

        /// <summary>
        /// PutQuestionResult followed by a QuestionRewardReplyMessage. The three question replies
        /// share this layout and differ only in the event they raise.
        /// </summary>
        private void ReplyGetQuestionItem(NetIncomingMessage im)
        {
            // Read
            PutQuestionResult result = (PutQuestionResult)im.ReadInt32();
            // The object is read after the result.
            QuestionRewardReplyMessage reply = (QuestionRewardReplyMessage)im.ReadObject(typeof(QuestionRewardReplyMessage));
            // Event

            if (this.ReplyGetQuestionItemEvent != null)
                this.ReplyGetQuestionItemEvent(result, reply);
        }

        /// <summary>
        /// Same layout as ReplyGetQuestionItem, raising ReplyClaimQuestionRewardEvent.
        /// </summary>
        private void ReplyClaimQuestionReward(NetIncomingMessage im)
        {
            // Read
            PutQuestionResult result = (PutQuestionResult)im.ReadInt32();
            // Cast to QuestionRewardReplyMessage; null passes through.
            QuestionRewardReplyMessage reply = (QuestionRewardReplyMessage)im.ReadObject(typeof(QuestionRewardReplyMessage));
            // Event

            if (this.ReplyClaimQuestionRewardEvent != null)
                this.ReplyClaimQuestionRewardEvent(result, reply);
        }

        /// <summary>
        /// Same layout again, raising ReplyGetQuestionOtherRewardsEvent.
        /// </summary>
        private void ReplyGetQuestionOtherRewards(NetIncomingMessage im)
        {
            // Read
            PutQuestionResult result = (PutQuestionResult)im.ReadInt32();
            // The object follows the result.
            QuestionRewardReplyMessage reply = (QuestionRewardReplyMessage)im.ReadObject(typeof(QuestionRewardReplyMessage));
            // Event

            if (this.ReplyGetQuestionOtherRewardsEvent != null)
                this.ReplyGetQuestionOtherRewardsEvent(result, reply);
        }

        /// <summary>
        /// Single SelectionResult for selecting an accessory.
        /// </summary>
        private void ReplySelectAccessory(NetIncomingMessage im)
        {
            // Read
            SelectionResult result = (SelectionResult)im.ReadInt32();
            // Event

            if (this.ReplySelectAccessoryEvent != null)
                this.ReplySelectAccessoryEvent(result);
        }

        /// <summary>
        /// Single SelectionResult for discharging an accessory.
        /// </summary>
        private void ReplyDischargeAccessory(NetIncomingMessage im)
        {
            // Read
            SelectionResult result = (SelectionResult)im.ReadInt32();
            // Event

            if (this.ReplyDischargeAccessoryEvent != null)
                this.ReplyDischargeAccessoryEvent(result);
        }

        /// <summary>
        /// TutorialResult followed by an Int32 state, the same layout as ReplySetTutorialState but
        /// with a separate event.
        /// </summary>
        private void ReplySetLevelTutorialState(NetIncomingMessage im)
        {
            // Read
            TutorialResult result = (TutorialResult)im.ReadInt32();
            // The state is read second and forwarded as an int.
            int state = im.ReadInt32();
            // Event

            if (this.ReplySetLevelTutorialStateEvent != null)
                this.ReplySetLevelTutorialStateEvent(result, state);
        }

        /// <summary>
        /// Same result-then-state layout.
        /// </summary>
        private void ReplyGetLevelTutorialState(NetIncomingMessage im)
        {
            // Read
            TutorialResult result = (TutorialResult)im.ReadInt32();
            // The state is forwarded unchanged.
            int state = im.ReadInt32();
            // Event

            if (this.ReplyGetLevelTutorialStateEvent != null)
                this.ReplyGetLevelTutorialStateEvent(result, state);
        }

        /// <summary>
        /// Single GachaboxResult for viewing an ad to get a time gachabox.
        /// </summary>
        private void ReplyViewAdTimeGachabox(NetIncomingMessage im)
        {
            // Read
            GachaboxResult result = (GachaboxResult)im.ReadInt32();
            // Event

            if (this.ReplyViewAdTimeGachaboxEvent != null)
                this.ReplyViewAdTimeGachaboxEvent(result);
        }

        /// <summary>
        /// Reads only a one-bit boolean. Unlike the other countdown replies, it carries no
        /// TimeSpan.
        /// </summary>
        private void ReplyGetViewAdCountDown(NetIncomingMessage im)
        {
            // Read
            bool result = im.ReadBoolean();
            // Event

            if (this.ReplyGetViewAdCountDownEvent != null)
                this.ReplyGetViewAdCountDownEvent(result);
        }

        #endregion

        #region RaiseEvent
        /// <summary>
        /// 错误通知
        /// </summary>
        /// <param name="error"></param>
        public void RaiseNotifyErrorEvent(ServerError error)
        {
            // The Raise methods let other code fire the same events a server message would,
            // without building a network message. Subscribers cannot tell the two sources apart.
            if (this.NotifyErrorEvent != null)
                this.NotifyErrorEvent(error);
        }

        /// <summary>
        /// 创建账户
        /// </summary>
        /// <param name="result"></param>
        /// <param name="uid"></param>
        public event Action<AccountResult, string> ReplyCreateAccountEvent;
        /// <summary>
        /// Raises the same event as ReplyCreateAccount, with caller-supplied values instead of
        /// decoded ones.
        /// </summary>
        public void RaiseReplyCreateAccountEvent(AccountResult result, string uid)
        {
            // With no subscribers the event is null, so the check turns the call into a no-op
            // instead of throwing.
            if (this.ReplyCreateAccountEvent != null)
                this.ReplyCreateAccountEvent(result, uid);
        }

        /// <summary>
        /// 登录游戏
        /// </summary>
        /// <param name="result"></param>
        /// <param name="sessionId"></param>
        public event Action<LoginResult, string> ReplyLoginEvent;
        /// <summary>
        /// Raises ReplyLoginEvent with caller-supplied values.
        /// </summary>
        public void RaiseReplyLoginEvent(LoginResult result, string sessionId)
        {
            if (this.ReplyLoginEvent != null)
                this.ReplyLoginEvent(result, sessionId);
        }

        /// <summary>
        /// 登出游戏
        /// </summary>
        /// <param name="result"></param>
        public event Action<LoginResult> ReplyLogoutEvent;
        /// <summary>
        /// Raises ReplyLogoutEvent directly.
        /// </summary>
        public void RaiseReplyLogoutEvent(LoginResult result)
        {
            if (this.ReplyLogoutEvent != null)
                this.ReplyLogoutEvent(result);
        }

        /// <summary>
        /// 设置用户昵称
        /// </summary>
        /// <param name="result"></param>
        public event Action<AccountResult> ReplySetUsernameEvent;
        /// <summary>
        /// Raises ReplySetUsernameEvent directly.
        /// </summary>
        public void RaiseReplySetUsernameEvent(AccountResult result)
        {
            if (this.ReplySetUsernameEvent != null)
                this.ReplySetUsernameEvent(result);
        }

        /// <summary>
        /// 请求设置用户图标
        /// </summary>
        /// <param name="result"></param>
        public event Action<AccountResult> ReplySetUserIconEvent;
        /// <summary>
        /// Raises ReplySetUserIconEvent directly.
        /// </summary>
        public void RaiseReplySetUserIconEvent(AccountResult result)
        {
            if (this.ReplySetUserIconEvent != null)
                this.ReplySetUserIconEvent(result);
        }

        /// <summary>
        /// 购买商城物品
        /// </summary>
        /// <param name="result"></param>
        /// <param name="id"></param>
        /// <param name="error"></param>
        public event Action<InventoryResult, int, string> ReplyBuyShopItemEvent;
        /// <summary>
        /// Takes the same three values ReplyBuyShopItem decodes, in the same order.
        /// </summary>
        public void RaiseReplyBuyShopItemEvent(InventoryResult result, int id, string error)
        {
            if (this.ReplyBuyShopItemEvent != null)
                this.ReplyBuyShopItemEvent(result, id, error);
        }

        /// <summary>
        /// 使用道具
        /// </summary>
        /// <param name="result"></param>
        public event Action<InventoryResult> ReplyUsePowerUpItemEvent;
        /// <summary>
        /// Raises ReplyUsePowerUpItemEvent directly.
        /// </summary>
        public void RaiseReplyUsePowerUpItemEvent(InventoryResult result)
        {
            if (this.ReplyUsePowerUpItemEvent != null)
                this.ReplyUsePowerUpItemEvent(result);
        }

        /// <summary>
        /// 推送玩家数据
        /// </summary>
        /// <param name="buffer"></param>
        public void RaisePushPlayerDataEvent(NetBuffer buffer)
        {
            // The buffer passed here goes to subscribers as is. They read from its current
            // position, so the caller has to position it at the start of the payload.
            if (this.PushPlayerDataEvent != null)
                this.PushPlayerDataEvent(buffer);
        }

        /// <summary>
        /// 推送背包数据
        /// </summary>
        /// <param name="buffer"></param>
        public void RaisePushInventoryDataEvent(NetBuffer buffer)
        {
            // Subscribers parse the buffer from its current position, as with player data.
            if (this.PushInventoryDataEvent != null)
                this.PushInventoryDataEvent(buffer);
        }

        /// <summary>
        /// 推送状态数据
        /// </summary>
        /// <param name="buffer"></param>
        public void RaisePushStateDataEvent(NetBuffer buffer)
        {
            // Same buffer rule as the other push events.
            if (this.PushStateDataEvent != null)
                this.PushStateDataEvent(buffer);
        }

        /// <summary>
        /// 升级拾取物
        /// </summary>
        /// <param name="result"></param>
        public event Action<InventoryResult> ReplyUpgradePickUpItemEvent;
        /// <summary>
        /// Raises ReplyUpgradePickUpItemEvent directly.
        /// </summary>
        public void RaiseReplyUpgradePickUpItemEvent(InventoryResult result)
        {
            if (this.ReplyUpgradePickUpItemEvent != null)
                this.ReplyUpgradePickUpItemEvent(result);
        }

        /// <summary>
        /// 购买心
        /// </summary>
        /// <param name="result"></param>
        public event Action<HeartResult> ReplyBuyHeartEvent;
        /// <summary>
        /// Raises ReplyBuyHeartEvent directly.
        /// </summary>
        public void RaiseReplyBuyHeartEvent(HeartResult result)
        {
            if (this.ReplyBuyHeartEvent != null)
                this.ReplyBuyHeartEvent(result);
        }

        /// <summary>
        /// 购买心容器
        /// </summary>
        /// <param name="result"></param>
        public event Action<HeartResult> ReplyBuyHeartContainerEvent;
        /// <summary>
        /// Raises ReplyBuyHeartContainerEvent directly.
        /// </summary>
        public void RaiseReplyBuyHeartContainerEvent(HeartResult result)
        {
            if (this.ReplyBuyHeartContainerEvent != null)
                this.ReplyBuyHeartContainerEvent(result);
        }

        /// <summary>
        /// 使用心
        /// </summary>
        /// <param name="result"></param>
        public event Action<HeartResult> ReplyUseHeartEvent;
        /// <summary>
        /// Raises ReplyUseHeartEvent directly.
        /// </summary>
        public void RaiseReplyUseHeartEvent(HeartResult result)
        {
            if (this.ReplyUseHeartEvent != null)
                this.ReplyUseHeartEvent(result);
        }

        /// <summary>
        /// 每心恢复的倒计时
        /// true: 正在倒计时 timespan是剩余倒计时
        /// false: 心满了, 表示不在倒计时 timespan无用
        /// </summary>
        /// <param name="result"></param>
        /// <param name="timeSpan"></param>
        public void RaiseReplyHeartRefillCountdownEvent(bool result, TimeSpan timeSpan)
        {
            // The caller supplies a TimeSpan even when the flag is false, because the event always
            // takes both arguments.
            if (this.ReplyHeartRefillCountdownEvent != null)
                this.ReplyHeartRefillCountdownEvent(result, timeSpan);
        }

        /// <summary>
        /// 回复完成的事件
        /// </summary>
        public void RaiseNotifyHeartRefillDoneEvent()
        {
            // Raises NotifyHeartRefillDoneEvent with no arguments.
            if (this.NotifyHeartRefillDoneEvent != null)
                this.NotifyHeartRefillDoneEvent();
        }

        /// <summary>
        /// 升级物品等级
        /// </summary>
        /// <param name="result"></param>
        public event Action<InventoryResult> ReplyUpgradeItemLevelEvent;
        /// <summary>
        /// Raises ReplyUpgradeItemLevelEvent directly.
        /// </summary>
        public void RaiseReplyUpgradeItemLevelEvent(InventoryResult result)
        {
            if (this.ReplyUpgradeItemLevelEvent != null)
                this.ReplyUpgradeItemLevelEvent(result);
        }

        /// <summary>
        /// 升级物品星级
        /// </summary>
        /// <param name="result"></param>
        public event Action<InventoryResult> ReplyUpgradeItemStarLevelEvent;
        /// <summary>
        /// Raises ReplyUpgradeItemStarLevelEvent directly.
        /// </summary>
        public void RaiseReplyUpgradeItemStarLevelEvent(InventoryResult result)
        {
            if (this.ReplyUpgradeItemStarLevelEvent != null)
                this.ReplyUpgradeItemStarLevelEvent(result);
        }

        /// <summary>
        /// 升级武器星级
        /// </summary>
        /// <param name="result"></param>
        public event Action<InventoryResult> ReplyUpgradeWeaponStarLevelEvent;
        /// <summary>
        /// Raises ReplyUpgradeWeaponStarLevelEvent directly.
        /// </summary>
        public void RaiseReplyUpgradeWeaponStarLevelEvent(InventoryResult result)
        {
            if (this.ReplyUpgradeWeaponStarLevelEvent != null)
                this.ReplyUpgradeWeaponStarLevelEvent(result);
        }

        /// <summary>
        /// 购买物品
        /// </summary>
        /// <param name="result"></param>
        public event Action<InventoryResult> ReplyBuyItemEvent;
        /// <summary>
        /// Raises ReplyBuyItemEvent directly.
        /// </summary>
        public void RaiseReplyBuyItemEvent(InventoryResult result)
        {
            if (this.ReplyBuyItemEvent != null)
                this.ReplyBuyItemEvent(result);
        }

        /// <summary>
        /// 出售物品
        /// </summary>
        /// <param name="result"></param>
        public event Action<InventoryResult> ReplySellItemEvent;
        /// <summary>
        /// Raises ReplySellItemEvent directly.
        /// </summary>
        public void RaiseReplySellItemEvent(InventoryResult result)
        {
            if (this.ReplySellItemEvent != null)
                this.ReplySellItemEvent(result);
        }

        /// <summary>
        /// 为Pet选择Character
        /// </summary>
        /// <param name="result"></param>
        /// <param name="slot"></param>
        public event Action<SelectionResult, SelectPetPosition> ReplySelectCharacterEvent;
        /// <summary>
        /// Raises ReplySelectCharacterEvent with a result and a slot.
        /// </summary>
        public void RaiseReplySelectCharacterEvent(SelectionResult result, SelectPetPosition slot)
        {
            if (this.ReplySelectCharacterEvent != null)
                this.ReplySelectCharacterEvent(result, slot);
        }


        /// <summary>
        /// 为Pet取消Character
        /// </summary>
        /// <param name="result"></param>
        /// <param name="slot"></param>
        public event Action<SelectionResult, SelectPetPosition> ReplyUnselectCharacterEvent;
        /// <summary>
        /// Raises ReplyUnselectCharacterEvent with a result and a slot.
        /// </summary>
        public void RaiseReplyUnselectCharacterEvent(SelectionResult result, SelectPetPosition slot)
        {
            if (this.ReplyUnselectCharacterEvent != null)
                this.ReplyUnselectCharacterEvent(result, slot);
        }

        /// <summary>
        /// 为玩家选择Pet
        /// </summary>
        /// <param name="result"></param>
        public event Action<SelectionResult> ReplySelectPetEvent;
        /// <summary>
        /// Raises ReplySelectPetEvent directly.
        /// </summary>
        public void RaiseReplySelectPetEvent(SelectionResult result)
        {
            if (this.ReplySelectPetEvent != null)
                this.ReplySelectPetEvent(result);
        }

        /// <summary>
        /// 为玩家卸载Pet
        /// </summary>
        /// <param name="result"></param>
        public event Action<SelectionResult> ReplyDisChargePetEvent;
        /// <summary>
        /// Raises ReplyDisChargePetEvent directly.
        /// </summary>
        public void RaiseReplyDisChargePetEvent(SelectionResult result)
        {
            if (this.ReplyDisChargePetEvent != null)
                this.ReplyDisChargePetEvent(result);
        }

        /// <summary>
        /// 升级宠物
        /// </summary>
        /// <param name="result"></param>
        public event Action<InventoryResult> ReplyUpgradePetEvent;
        /// <summary>
        /// Raises ReplyUpgradePetEvent directly.
        /// </summary>
        public void RaiseReplyUpgradePetEvent(InventoryResult result)
        {
            if (this.ReplyUpgradePetEvent != null)
                this.ReplyUpgradePetEvent(result);
        }

        /// <summary>
        /// 为玩家选择武器
        /// </summary>
        /// <param name="result"></param>
        public event Action<SelectionResult> ReplySelectWeaponEvent;
        /// <summary>
        /// Raises ReplySelectWeaponEvent directly.
        /// </summary>
        public void RaiseReplySelectWeaponEvent(SelectionResult result)
        {
            if (this.ReplySelectWeaponEvent != null)
                this.ReplySelectWeaponEvent(result);
        }

        /// <summary>
        /// 选择饰物
        /// </summary>
        /// <param name="result"></param>
        public event Action<SelectionResult> ReplySelectEquipmentEvent;
        /// <summary>
        /// Raises ReplySelectEquipmentEvent directly.
        /// </summary>
        public void RaiseReplySelectEquipmentEvent(SelectionResult result)
        {
            if (this.ReplySelectEquipmentEvent != null)
                this.ReplySelectEquipmentEvent(result);
        }

        /// <summary>
        /// 批量兑换物品
        /// </summary>
        /// <param name="result"></param>
        public event Action<InventoryResult> ReplyExchangeItemEvent;
        /// <summary>
        /// Raises ReplyExchangeItemEvent directly.
        /// </summary>
        public void RaiseReplyExchangeItemEvent(InventoryResult result)
        {
            if (this.ReplyExchangeItemEvent != null)
                this.ReplyExchangeItemEvent(result);
        }

        /// <summary>
        /// 开启宝箱
        /// </summary>
        /// <param name="result"></param>
        /// <param name="reply"></param>
        public event Action<GachaboxResult, GachaboxReplyMessage> ReplyOpenGachaboxEvent;
        /// <summary>
        /// The reply object is passed by reference, so subscribers that modify it affect later
        /// subscribers.
        /// </summary>
        public void RaiseReplyOpenGachaboxEvent(GachaboxResult result, GachaboxReplyMessage reply)
        {
            if (this.ReplyOpenGachaboxEvent != null)
                this.ReplyOpenGachaboxEvent(result, reply);
        }

        /// <summary>
        /// 开启宝箱
        /// </summary>
        /// <param name="result"></param>
        /// <param name="reply"></param>
        public event Action<GachaboxResult, SequenceGachaBoxReplyMessage> ReplyOpenSequenceGachaBoxEvent;
        /// <summary>
        /// Raises the sequence gachabox event with a caller-built reply.
        /// </summary>
        public void RaiseReplyOpenSequenceGachaBoxEvent(GachaboxResult result, SequenceGachaBoxReplyMessage reply)
        {
            if (this.ReplyOpenSequenceGachaBoxEvent != null)
                this.ReplyOpenSequenceGachaBoxEvent(result, reply);
        }

        /// <summary>
        /// 获取免费武器宝箱 倒计时
        /// </summary>
        /// <param name="result"></param>
        /// <param name="reply"></param>
        public event Action<GachaboxResult, FreeGachaboxCountdownMessage> ReplyGetFreeGachaboxCountdownEvent;
        /// <summary>
        /// Raises the free gachabox countdown event directly.
        /// </summary>
        public void RaiseReplyGetFreeGachaboxCountdownEvent(GachaboxResult result, FreeGachaboxCountdownMessage reply)
        {
            if (this.ReplyGetFreeGachaboxCountdownEvent != null)
                this.ReplyGetFreeGachaboxCountdownEvent(result, reply);
        }

        /// <summary>
        /// 领取每日任务进度奖励
        /// </summary>
        /// <param name="result"></param>
        public event Action<MissionResult> ReplyClaimDailyMissionEvent;
        /// <summary>
        /// Raises ReplyClaimDailyMissionEvent directly.
        /// </summary>
        public void RaiseReplyClaimDailyMissionEvent(MissionResult result)
        {
            if (this.ReplyClaimDailyMissionEvent != null)
                this.ReplyClaimDailyMissionEvent(result);
        }

        /// <summary>
        /// 领取全部每日任务奖励
        /// </summary>
        /// <param name="result"></param>
        public event Action<MissionResult, RewardReplyMessage> ReplyClaimAllDailyMissionEvent;
        /// <summary>
        /// Raises the claim-all daily event with a caller-built reward.
        /// </summary>
        public void RaiseReplyClaimAllDailyMissionEvent(MissionResult result, RewardReplyMessage reply)
        {
            if (this.ReplyClaimAllDailyMissionEvent != null)
                this.ReplyClaimAllDailyMissionEvent(result, reply);
        }

        /// <summary>
        /// 领取全部成就任务奖励
        /// </summary>
        /// <param name="result"></param>
        public event Action<MissionResult, RewardReplyMessage> ReplyClaimAllAchievementMissionEvent;
        /// <summary>
        /// Raises the claim-all achievement event directly.
        /// </summary>
        public void RaiseReplyClaimAllAchievementMissionEvent(MissionResult result, RewardReplyMessage reply)
        {
            if (this.ReplyClaimAllAchievementMissionEvent != null)
                this.ReplyClaimAllAchievementMissionEvent(result, reply);
        }

        /// <summary>
        /// 领取恶魔通缉奖励
        /// </summary>
        /// <param name="result"></param>
        public event Action<MissionResult> ReplyClaimArrestMissionEvent;
        /// <summary>
        /// Raises ReplyClaimArrestMissionEvent directly.
        /// </summary>
        public void RaiseReplyClaimArrestMissionEvent(MissionResult result)
        {
            if (this.ReplyClaimArrestMissionEvent != null)
                this.ReplyClaimArrestMissionEvent(result);
        }

        /// <summary>
        /// 领取每日任务星级奖励
        /// </summary>
        /// <param name="result"></param>
        public event Action<MissionResult> ReplyClaimStarMissionEvent;
        /// <summary>
        /// Raises ReplyClaimStarMissionEvent directly.
        /// </summary>
        public void RaiseReplyClaimStarMissionEvent(MissionResult result)
        {
            if (this.ReplyClaimStarMissionEvent != null)
                this.ReplyClaimStarMissionEvent(result);
        }

        /// <summary>
        /// 领取活动任务进度奖励
        /// </summary>
        /// <param name="result"></param>
        public event Action<MissionResult> ReplyClaimActivityMissionEvent;
        /// <summary>
        /// Raises ReplyClaimActivityMissionEvent directly.
        /// </summary>
        public void RaiseReplyClaimActivityMissionEvent(MissionResult result)
        {
            if (this.ReplyClaimActivityMissionEvent != null)
                this.ReplyClaimActivityMissionEvent(result);
        }

        /// <summary>
        /// 领取成就活动任务进度奖励
        /// </summary>
        /// <param name="result"></param>
        public event Action<MissionResult> ReplayClaimAchievementActivityMissionEvent;
        /// <summary>
        /// Raises the "Replay"-spelled achievement activity event.
        /// </summary>
        public void RaiseReplayClaimAchievementActivityMissionEvent(MissionResult result)
        {
            if (this.ReplayClaimAchievementActivityMissionEvent != null)
                this.ReplayClaimAchievementActivityMissionEvent(result);
        }

        /// <summary>
        /// 领取活动累充积分等级奖励
        /// </summary>
        /// <param name="result"></param>
        public event Action<MissionResult> ReplyClaimVipRewardEvent;
        /// <summary>
        /// Raises ReplyClaimVipRewardEvent directly.
        /// </summary>
        public void RaiseReplyClaimVipRewardEvent(MissionResult result)
        {
            if (this.ReplyClaimVipRewardEvent != null)
                this.ReplyClaimVipRewardEvent(result);
        }

        /// <summary>
        /// 领取关卡章节的星级宝箱奖励
        /// </summary>
        /// <param name="result"></param>
        public event Action<MissionResult, int> ReplyClaimLevelChapterStarTreasureEvent;
        /// <summary>
        /// Raises the chapter star treasure event with a result and a treasure id.
        /// </summary>
        public void RaiseReplyClaimLevelChapterStarTreasureEvent(MissionResult result, int treasureID)
        {
            if (this.ReplyClaimLevelChapterStarTreasureEvent != null)
                this.ReplyClaimLevelChapterStarTreasureEvent(result, treasureID);
        }

        /// <summary>
        /// 开始故事关卡
        /// </summary>
        /// <param name="result"></param>
        public event Action<LevelResult> ReplyStartStoryLevelEvent;
        /// <summary>
        /// Raises ReplyStartStoryLevelEvent directly.
        /// </summary>
        public void RaiseReplyStartStoryLevelEvent(LevelResult result)
        {
            if (this.ReplyStartStoryLevelEvent != null)
                this.ReplyStartStoryLevelEvent(result);
        }

        /// <summary>
        /// 结束故事关卡
        /// </summary>
        /// <param name="result"></param>
        public event Action<LevelResult, LevelEndReplyMessage> ReplyEndStoryLevelEvent;
        /// <summary>
        /// Raises ReplyEndStoryLevelEvent with a caller-built reply.
        /// </summary>
        public void RaiseReplyEndStoryLevelEvent(LevelResult result, LevelEndReplyMessage reply)
        {
            if (this.ReplyEndStoryLevelEvent != null)
                this.ReplyEndStoryLevelEvent(result, reply);
        }

        /// <summary>
        /// 粉碎星级宝石
        /// </summary>
        /// <param name="result"></param>
        public event Action<LevelResult, CrushLevelReplyMessage> ReplyCrushStoryLevelEvent;
        /// <summary>
        /// Raises ReplyCrushStoryLevelEvent directly.
        /// </summary>
        public void RaiseReplyCrushStoryLevelEvent(LevelResult result, CrushLevelReplyMessage reply)
        {
            if (this.ReplyCrushStoryLevelEvent != null)
                this.ReplyCrushStoryLevelEvent(result, reply);
        }

        /// <summary>
        /// 故事关卡重置挑战次数
        /// </summary>
        /// <param name="result"></param>
        public event Action<LevelResult> ReplyResetLevelChallengeCountEvent;
        /// <summary>
        /// Raises ReplyResetLevelChallengeCountEvent directly.
        /// </summary>
        public void RaiseReplyResetLevelChallengeCountEvent(LevelResult result)
        {
            if (this.ReplyResetLevelChallengeCountEvent != null)
                this.ReplyResetLevelChallengeCountEvent(result);
        }

        /// <summary>
        /// 开始无限关卡
        /// </summary>
        /// <param name="result"></param>
        public event Action<LevelResult> ReplyStartEndlessLevelEvent;
        /// <summary>
        /// Raises ReplyStartEndlessLevelEvent directly.
        /// </summary>
        public void RaiseReplyStartEndlessLevelEvent(LevelResult result)
        {
            if (this.ReplyStartEndlessLevelEvent != null)
                this.ReplyStartEndlessLevelEvent(result);
        }

        /// <summary>
        /// 结束无限关卡
        /// </summary>
        /// <param name="result"></param>
        public event Action<LevelResult, LevelEndReplyMessage> ReplyEndEndlessLevelEvent;
        /// <summary>
        /// Raises ReplyEndEndlessLevelEvent directly.
        /// </summary>
        public void RaiseReplyEndEndlessLevelEvent(LevelResult result, LevelEndReplyMessage reply)
        {
            if (this.ReplyEndEndlessLevelEvent != null)
                this.ReplyEndEndlessLevelEvent(result, reply);
        }

        /// <summary>
        /// 领取每日登陆奖励.
        /// </summary>
        /// <param name="result"></param>
        public event Action<DailyRewardResult, RewardReplyMessage> ReplyClaimDailyRewardEvent;
        /// <summary>
        /// Raises ReplyClaimDailyRewardEvent directly.
        /// </summary>
        public void RaiseReplyClaimDailyRewardEvent(DailyRewardResult result, RewardReplyMessage reply)
        {
            if (this.ReplyClaimDailyRewardEvent != null)
                this.ReplyClaimDailyRewardEvent(result, reply);
        }

        /// <summary>
        /// 设置玩家的新手指引状态.
        /// </summary>
        /// <param name="result"></param>
        /// <param name="state"></param>
        public event Action<TutorialResult, int> ReplySetTutorialStateEvent;
        /// <summary>
        /// Raises ReplySetTutorialStateEvent with a result and a state.
        /// </summary>
        public void RaiseReplySetTutorialStateEvent(TutorialResult result, int state)
        {
            if (this.ReplySetTutorialStateEvent != null)
                this.ReplySetTutorialStateEvent(result, state);
        }

        /// <summary>
        /// 获取玩家的新手指引状态.
        /// </summary>
        /// <param name="result"></param>
        /// <param name="state"></param>
        public event Action<TutorialResult, int> ReplyGetTutorialStateEvent;
        /// <summary>
        /// Raises ReplyGetTutorialStateEvent with a result and a state.
        /// </summary>
        public void RaiseReplyGetTutorialStateEvent(TutorialResult result, int state)
        {
            if (this.ReplyGetTutorialStateEvent != null)
                this.ReplyGetTutorialStateEvent(result, state);
        }

        /// <summary>
        /// 推送支付失败的消息
        /// </summary>
        /// <param name="currency"></param>
        /// <param name="amount"></param>
        public event Action<CurrencyType, int> NotifyPaymentErrorEvent;
        /// <summary>
        /// Raises NotifyPaymentErrorEvent with a currency and an amount.
        /// </summary>
        public void RaiseNotifyPaymentErrorEvent(CurrencyType currency, int amount)
        {
            if (this.NotifyPaymentErrorEvent != null)
                this.NotifyPaymentErrorEvent(currency, amount);
        }

        /// <summary>
        /// 使用碎片失败的消息
        /// </summary>
        /// <param name="fragmentID"></param>
        /// <param name="amount"></param>
        public event Action<string, int> NotifyUseFragmentErrorEvent;
        /// <summary>
        /// Raises NotifyUseFragmentErrorEvent with a fragment id and an amount.
        /// </summary>
        public void RaiseNotifyUseFragmentErrorEvent(string fragmentID, int amount)
        {
            if (this.NotifyUseFragmentErrorEvent != null)
                this.NotifyUseFragmentErrorEvent(fragmentID, amount);
        }

        /// <summary>
        /// 复活玩家的战斗精灵
        /// </summary>
        /// <param name="result"></param>
        public event Action<ReviveResult> ReplyReviveCharacterEvent;
        /// <summary>
        /// Raises ReplyReviveCharacterEvent directly.
        /// </summary>
        public void RaiseReplyReviveCharacterEvent(ReviveResult result)
        {
            if (this.ReplyReviveCharacterEvent != null)
                this.ReplyReviveCharacterEvent(result);
        }

        /// <summary>
        /// 推送阶位排行赛分组ID
        /// </summary>
        /// <param name="last"></param>
        /// <param name="current"></param>
        public void RaiseReplyGetLadderGroupUpStateEvent(LadderTournamentGroup last, LadderTournamentGroup current)
        {
            // The argument order is previous group first and current second, matching the decode
            // order in ReplyGetLadderGroupUpState.
            if (this.ReplyGetLadderGroupUpStateEvent != null)
                this.ReplyGetLadderGroupUpStateEvent(last, current);
        }

        /// <summary>
        /// 领取邮箱奖励
        /// </summary>
        /// <param name="result"></param>
        /// <param name="reply"></param>
        public event Action<MailResult, RewardReplyMessage> ReplyClaimMailRewardEvent;
        /// <summary>
        /// Raises ReplyClaimMailRewardEvent directly.
        /// </summary>
        public void RaiseReplyClaimMailRewardEvent(MailResult result, RewardReplyMessage reply)
        {
            if (this.ReplyClaimMailRewardEvent != null)
                this.ReplyClaimMailRewardEvent(result, reply);
        }

        /// <summary>
        /// 领取晋级排行赛奖励
        /// </summary>
        /// <param name="result"></param>
        /// <param name="reply"></param>
        public event Action<LadderGroupUpResult, RewardReplyMessage> ReplyClaimLadderGroupUpRewardEvent;
        /// <summary>
        /// Raises the ladder group-up reward event directly.
        /// </summary>
        public void RaiseReplyClaimLadderGroupUpRewardEvent(LadderGroupUpResult result, RewardReplyMessage reply)
        {
            if (this.ReplyClaimLadderGroupUpRewardEvent != null)
                this.ReplyClaimLadderGroupUpRewardEvent(result, reply);
        }

        /// <summary>
        /// 请求移除物品NEW标记
        /// </summary>
        /// <param name="result"></param>
        /// <param name="itemID"></param>
        public event Action<RemoveItemNewFlagResult, string> ReplyRemoveItemNewFlagEvent;
        /// <summary>
        /// Raises ReplyRemoveItemNewFlagEvent with a string item id.
        /// </summary>
        public void RaiseReplyRemoveItemNewFlagEvent(RemoveItemNewFlagResult result, string itemID)
        {
            if (this.ReplyRemoveItemNewFlagEvent != null)
                this.ReplyRemoveItemNewFlagEvent(result, itemID);
        }

        /// <summary>
        /// 请求弹窗奖励
        /// </summary>
        /// <param name="result"></param>
        /// <param name="reply"></param>
        public event Action<ReplyPopupResult, PopupReplyMessage> ReplyPopupEvent;
        /// <summary>
        /// Raises ReplyPopupEvent directly.
        /// </summary>
        public void RaiseReplyPopupEvent(ReplyPopupResult result, PopupReplyMessage reply)
        {
            if (this.ReplyPopupEvent != null)
                this.ReplyPopupEvent(result, reply);
        }

        /// <summary>
        /// 校验弹窗道具
        /// </summary>
        /// <param name="result"></param>
        /// <param name="reply"></param>
        public event Action<ReplyPopupResult, PopupReplyMessage> ReplyVerifyPopupItemEvent;
        /// <summary>
        /// Raises ReplyVerifyPopupItemEvent directly.
        /// </summary>
        public void RaiseReplyVerifyPopupItemEvent(ReplyPopupResult result, PopupReplyMessage reply)
        {
            if (this.ReplyVerifyPopupItemEvent != null)
                this.ReplyVerifyPopupItemEvent(result, reply);
        }

        /// <summary>
        /// 领取礼包商品
        /// </summary>
        /// <param name="result"></param>
        /// <param name="id"></param>
        public event Action<InventoryResult, int> ReplyClaimPackageShopItemEvent;
        /// <summary>
        /// Raises ReplyClaimPackageShopItemEvent directly.
        /// </summary>
        public void RaiseReplyClaimPackageShopItemEvent(InventoryResult result, int id)
        {
            if (this.ReplyClaimPackageShopItemEvent != null)
                this.ReplyClaimPackageShopItemEvent(result, id);
        }

        /// <summary>
        ///  请求开始免费限时宝箱倒计时结果.
        /// </summary>
        /// <param name="result"></param>
        /// <param name="itemID"></param>
        public event Action<GachaboxResult, int> ReplyStartTimeGachaboxCountdownEvent;
        /// <summary>
        /// Raises the time gachabox countdown start event directly.
        /// </summary>
        public void RaiseReplyStartTimeGachaboxCountdownEvent(GachaboxResult result, int itemID)
        {
            if (this.ReplyStartTimeGachaboxCountdownEvent != null)
                this.ReplyStartTimeGachaboxCountdownEvent(result, itemID);
        }

        /// <summary>
        ///  请求免费有限时宝箱箱体倒计时结果
        /// </summary>
        /// <param name="isCountDown"></param>
        /// <param name="remainTime"></param>
        public event Action<bool /* isCountDown */, TimeSpan /* remainTime */> ReplyGetFreeSlotGachaboxCountDownEvent;
        /// <summary>
        /// Raises the free-slot countdown event with a flag and a remaining time.
        /// </summary>
        public void RaiseReplyGetFreeSlotGachaboxCountDownEvent(bool isCountDown, TimeSpan remainTime)
        {
            if (this.ReplyGetFreeSlotGachaboxCountDownEvent != null)
                this.ReplyGetFreeSlotGachaboxCountDownEvent(isCountDown, remainTime);
        }

        /// <summary>
        ///  请求开免费限时宝箱箱体倒计时结果
        /// </summary>
        /// <param name="isCountDown"></param>
        /// <param name="remainTime"></param>
        public event Action<bool /* isCountDown */, TimeSpan /* remainTime */> ReplyGetNormalSlotGachaboxCountDownEvent;
        /// <summary>
        /// Raises the normal-slot countdown event with a flag and a remaining time.
        /// </summary>
        public void RaiseReplyGetNormalSlotGachaboxCountDownEvent(bool isCountDown, TimeSpan remainTime)
        {
            if (this.ReplyGetNormalSlotGachaboxCountDownEvent != null)
                this.ReplyGetNormalSlotGachaboxCountDownEvent(isCountDown, remainTime);
        }

        /// <summary>
        ///  请求领取限时宝箱结果
        /// </summary>
        /// <param name="result"></param>
        /// <param name="replyMsg"></param>
        public event Action<GachaboxResult, TimeGachaboxReplyMessage> ReplyClaimTimeGachaboxEvent;
        /// <summary>
        /// Raises ReplyClaimTimeGachaboxEvent directly.
        /// </summary>
        public void RaiseReplyClaimTimeGachaboxEvent(GachaboxResult result, TimeGachaboxReplyMessage replyMsg)
        {
            if (this.ReplyClaimTimeGachaboxEvent != null)
                this.ReplyClaimTimeGachaboxEvent(result, replyMsg);
        }

        /// <summary>
        ///  请求花钱购买限时宝箱结果
        /// </summary>
        /// <param name="result"></param>
        /// <param name="itemID"></param>
        public event Action<GachaboxResult, int> ReplyPayTimeGachaboxEvent;
        /// <summary>
        /// Raises ReplyPayTimeGachaboxEvent directly.
        /// </summary>
        public void RaiseReplyPayTimeGachaboxEvent(GachaboxResult result, int itemID)
        {
            if (this.ReplyPayTimeGachaboxEvent != null)
                this.ReplyPayTimeGachaboxEvent(result, itemID);
        }

        /// <summary>
        ///  请求解锁指定的关卡章节
        /// </summary>
        /// <param name="result"></param>
        /// <param name="chapterID"></param>
        public event Action<LevelResult, int> ReplyUnlockLevelChapterEvent;
        /// <summary>
        /// Raises ReplyUnlockLevelChapterEvent directly.
        /// </summary>
        public void RaiseReplyUnlockLevelChapterEvent(LevelResult result, int chapterID)
        {
            if (this.ReplyUnlockLevelChapterEvent != null)
                this.ReplyUnlockLevelChapterEvent(result, chapterID);
        }

        /// <summary>
        ///  请求取消购买商城物品
        /// </summary>
        /// <param name="result"></param>
        /// <param name="id"></param>
        public event Action<InventoryResult, int> ReplyCancelBuyShopItemEvent;
        /// <summary>
        /// Raises ReplyCancelBuyShopItemEvent directly.
        /// </summary>
        public void RaiseReplyCancelBuyShopItemEvent(InventoryResult result, int id)
        {
            if (this.ReplyCancelBuyShopItemEvent != null)
                this.ReplyCancelBuyShopItemEvent(result, id);
        }

        /// <summary>
        /// 新手任务状态通知
        /// </summary>
        /// <param name="missionID"></param>
        /// <param name="state"></param>
        public void RaiseNotifyTutorialMissionStateEvent(int missionID, MissionState state)
        {
            // Raises the tutorial mission state event with the mission id first, as decoded.
            if (this.NotifyTutorialMissionStateEvent != null)
                this.NotifyTutorialMissionStateEvent(missionID, state);
        }

        /// <summary>
        /// 游戏开始通知
        /// </summary>
        public void RaiseNotifyBeginGameEvent()
        {
            // Raises NotifyBeginGameEvent with no arguments.
            if (this.NotifyBeginGameEvent != null)
                this.NotifyBeginGameEvent();
        }

        /// <summary>
        /// 设置玩家的触发器新手指引状态
        /// </summary>
        /// <param name="result"></param>
        /// <param name="triggerState"></param>
        public event Action<TutorialResult, uint> ReplySetTriggerTutorialStateEvent;
        /// <summary>
        /// Raises the trigger tutorial set event with an unsigned state.
        /// </summary>
        public void RaiseReplySetTriggerTutorialStateEvent(TutorialResult result, uint triggerState)
        {
            if (this.ReplySetTriggerTutorialStateEvent != null)
                this.ReplySetTriggerTutorialStateEvent(result, triggerState);
        }

        /// <summary>
        /// 获取玩家的触发器新手指引状态
        /// </summary>
        /// <param name="triggerState"></param>
        public event Action<uint> ReplyGetTriggerTutorialStateEvent;
        /// <summary>
        /// Raises the trigger tutorial get event with only the state.
        /// </summary>
        public void RaiseReplyGetTriggerTutorialStateEvent(uint triggerState)
        {
            if (this.ReplyGetTriggerTutorialStateEvent != null)
                this.ReplyGetTriggerTutorialStateEvent(triggerState);
        }

        /// <summary>
        /// 请求看广告的结果.
        /// </summary>
        /// <param name="result"></param>
        public event Action<ViewAdResult, ViewAdReplyMessage> ReplyViewAdEvent;
        public void RaiseReplyViewAdEvent(ViewAdResult result, ViewAdReplyMessage replyMsg)
        {
            // Raises ReplyViewAdEvent with a result and a reply object.
            if (this.ReplyViewAdEvent != null)
                this.ReplyViewAdEvent(result, replyMsg);
        }

        /// <summary>
        /// 兑换礼品 返回结果
        /// </summary>
        /// <param name="result"></param>
        /// <param name="reply"></param>
        public event Action<GiftResult, RewardReplyMessage> ReplyRedeemGiftEvent;
        public void RaiseReplyRedeemGiftEvent(GiftResult result, RewardReplyMessage reply)
        {
            // Raises ReplyRedeemGiftEvent directly.
            if (this.ReplyRedeemGiftEvent != null)
                this.ReplyRedeemGiftEvent(result, reply);
        }

        /// <summary>
        /// 领取问答题目的消息结果
        /// </summary>
        /// <param name="result"></param>
        /// <param name="reply"></param>
        public event Action<PutQuestionResult, QuestionRewardReplyMessage> ReplyGetQuestionItemEvent;
        public void RaiseReplyGetQuestionItemEvent(PutQuestionResult result, QuestionRewardReplyMessage reply)
        {
            // Raises ReplyGetQuestionItemEvent directly.
            if (this.ReplyGetQuestionItemEvent != null)
                this.ReplyGetQuestionItemEvent(result, reply);
        }

        /// <summary>
        /// 领取问答题扣除精灵石的消息结果
        /// </summary>
        /// <param name="result"></param>
        /// <param name="reply"></param>
        public event Action<PutQuestionResult, QuestionRewardReplyMessage> ReplyClaimQuestionRewardEvent;
        public void RaiseReplyClaimQuestionRewardEvent(PutQuestionResult result, QuestionRewardReplyMessage reply)
        {
            // Raises ReplyClaimQuestionRewardEvent directly.
            if (this.ReplyClaimQuestionRewardEvent != null)
                this.ReplyClaimQuestionRewardEvent(result, reply);
        }

        /// <summary>
        /// 领取问答剩余奖励的消息结果
        /// </summary>
        /// <param name="result"></param>
        /// <param name="reply"></param>
        public event Action<PutQuestionResult, QuestionRewardReplyMessage> ReplyGetQuestionOtherRewardsEvent;
        public void RaiseReplyGetQuestionOtherRewardsEvent(PutQuestionResult result, QuestionRewardReplyMessage reply)
        {
            // Raises ReplyGetQuestionOtherRewardsEvent directly.
            if (this.ReplyGetQuestionOtherRewardsEvent != null)
                this.ReplyGetQuestionOtherRewardsEvent(result, reply);
        }

        /// <summary>
        /// 为玩家选择饰品的消息结果
        /// </summary>
        public event Action<SelectionResult> ReplySelectAccessoryEvent;
        public void RaiseReplySelectAccessoryEvent(SelectionResult result)
        {
            // Raises ReplySelectAccessoryEvent directly.
            if (this.ReplySelectAccessoryEvent != null)
                this.ReplySelectAccessoryEvent(result);
        }

        /// <summary>
        /// 为玩家卸载饰品的消息结果
        /// </summary>
        public event Action<SelectionResult> ReplyDischargeAccessoryEvent;
        public void RaiseReplyDischargeAccessoryEvent(SelectionResult result)
        {
            // Raises ReplyDischargeAccessoryEvent directly.
            if (this.ReplyDischargeAccessoryEvent != null)
                this.ReplyDischargeAccessoryEvent(result);
        }

        /// <summary>
        /// 设置玩家的关卡内新手指引状态
        /// </summary>
        /// <param name="result"></param>
        /// <param name="state"></param>
        public event Action<TutorialResult, int> ReplySetLevelTutorialStateEvent;
        public void RaiseReplySetLevelTutorialStateEvent(TutorialResult result, int state)
        {
            // Raises the level tutorial set event with a result and a state.
            if (this.ReplySetLevelTutorialStateEvent != null)
                this.ReplySetLevelTutorialStateEvent(result, state);
        }

        /// <summary>
        /// 获取玩家的关卡内新手指引状态
        /// </summary>
        /// <param name="result"></param>
        /// <param name="state"></param>
        public event Action<TutorialResult, int> ReplyGetLevelTutorialStateEvent;
        public void RaiseReplyGetLevelTutorialStateEvent(TutorialResult result, int state)
        {
            // Raises the level tutorial get event with a result and a state.
            if (this.ReplyGetLevelTutorialStateEvent != null)
                this.ReplyGetLevelTutorialStateEvent(result, state);
        }

        /// <summary>
        ///  请求看广告领取限时宝箱的结果.
        /// </summary>
        /// <param name="result"></param>
        public event Action<GachaboxResult> ReplyViewAdTimeGachaboxEvent;
        public void RaiseReplyViewAdTimeGachaboxEvent(GachaboxResult result)
        {
            // Raises ReplyViewAdTimeGachaboxEvent directly.
            if (this.ReplyViewAdTimeGachaboxEvent != null)
                this.ReplyViewAdTimeGachaboxEvent(result);
        }

        /// <summary>
        ///  获取看广告的倒计时结果
        /// </summary>
        /// <param name="result"></param>
        public event Action<bool> ReplyGetViewAdCountDownEvent;
        public void RaiseReplyGetViewAdCountDownEvent(bool result)
        {
            // Raises ReplyGetViewAdCountDownEvent with only the boolean flag.
            if (this.ReplyGetViewAdCountDownEvent != null)
                this.ReplyGetViewAdCountDownEvent(result);
        }

        #endregion
    }
}
