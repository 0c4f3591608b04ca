/*
 * Callbacks the game client receives for accounts, shop, inventory, hearts, selections, gacha
 * boxes, missions, levels, tutorials, ads, popups and gifts. Most replies take a result enum first
 * and then any payload, often a reply message object. Push methods deliver raw Lidgren NetBuffers,
 * and countdown queries deliver a bool with a TimeSpan. Each method name matches a
 * ClientServiceMsgType member.
 */
using System;
using Lidgren.Network;


namespace Gravity.DravoRo
{
    public interface IClientService
    {
        void NotifyError(ServerError error);

        void ReplyCreateAccount(AccountResult result, string uid);
        /// <summary>
        /// The login reply also returns a session id string next to the result.
        /// </summary>
        void ReplyLogin(LoginResult result, string sessionId);
        void ReplyLogout(LoginResult result);

        void ReplySetUsername(AccountResult result);
        void ReplySetUserIcon(AccountResult result);

        /// <summary>
        /// Besides the result, this reply gives the shop item id and an error string.
        /// </summary>
        void ReplyBuyShopItem(InventoryResult result, int id, string error);
        void ReplyUsePowerUpItem(InventoryResult result);

        /// <summary>
        /// These pass raw buffers for player, inventory and state data, and the implementer must
        /// read them.
        /// </summary>
        void PushPlayerData(NetBuffer buffer);
        void PushInventoryData(NetBuffer buffer);
        void PushStateData(NetBuffer buffer);

        void ReplyUpgradePickUpItem(InventoryResult result);

        void ReplyBuyHeart(HeartResult result);
        void ReplyBuyHeartContainer(HeartResult result);
        void ReplyUseHeart(HeartResult result);
        /// <summary>
        /// Unlike the other heart replies, this takes a bool and a TimeSpan rather than a
        /// HeartResult.
        /// </summary>
        void ReplyHeartRefillCountdown(bool result, TimeSpan timeSpan);
        void NotifyHeartRefillDone();


        void ReplyUpgradeItemLevel(InventoryResult result);


        void ReplyUpgradeItemStarLevel(InventoryResult result);

        void ReplyUpgradeWeaponStarLevel(InventoryResult result);


        void ReplyBuyItem(InventoryResult result);
        void ReplySellItem(InventoryResult result);

        /// <summary>
        /// Both replies report which SelectPetPosition slot the result applies to.
        /// </summary>
        void ReplySelectCharacter(SelectionResult result, SelectPetPosition slot);
        void ReplyUnselectCharacter(SelectionResult result, SelectPetPosition slot);

        void ReplySelectPet(SelectionResult result);
        void ReplyDisChargePet(SelectionResult result);
        void ReplyUpgradePet(InventoryResult result);

        void ReplySelectWeapon(SelectionResult result);
        void ReplySelectEquipment(SelectionResult result);

        void ReplyExchangeItem(InventoryResult result);

        // Gachabox
        void ReplyOpenGachabox(GachaboxResult result, GachaboxReplyMessage reply);

        void ReplyOpenSequenceGachaBox(GachaboxResult result, SequenceGachaBoxReplyMessage reply);

        void ReplyGetFreeGachaboxCountdown(GachaboxResult result, FreeGachaboxCountdownMessage reply);

        void ReplyClaimDailyMission(MissionResult result);
        /// <summary>
        /// The claim-all replies carry a RewardReplyMessage, while the single-claim replies return
        /// only the MissionResult.
        /// </summary>
        void ReplyClaimAllDailyMission(MissionResult result, RewardReplyMessage reply);

        void ReplyClaimAllAchievementMission(MissionResult result, RewardReplyMessage reply);

        void ReplyClaimArrestMission(MissionResult result);

        void ReplyClaimStarMission(MissionResult result);

        void ReplyClaimActivityMission(MissionResult result);
        void ReplayClaimAchievementActivityMission(MissionResult result);

        void ReplyClaimVipReward(MissionResult result);

        /// <summary>
        /// Returns a treasure id with the result.
        /// </summary>
        void ReplyClaimLevelChapterStarTreasure(MissionResult result, int treasureID);

        void ReplyStartStoryLevel(LevelResult result);

        /// <summary>
        /// End and crush replies add a reply message to the LevelResult; start and reset replies
        /// carry only the result.
        /// </summary>
        void ReplyEndStoryLevel(LevelResult result, LevelEndReplyMessage reply);

        void ReplyCrushStoryLevel(LevelResult result, CrushLevelReplyMessage reply);

        void ReplyResetLevelChallengeCount(LevelResult result);


        void ReplyStartEndlessLevel(LevelResult result);

        void ReplyEndEndlessLevel(LevelResult result, LevelEndReplyMessage reply);

        void ReplyClaimDailyReward(DailyRewardResult result, RewardReplyMessage reply);

        void ReplySetTutorialState(TutorialResult result, int state);
        void ReplyGetTutorialState(TutorialResult result, int state);

        /// <summary>
        /// Gives the currency and the int amount involved.
        /// </summary>
        void NotifyPaymentError(CurrencyType currency, int amount);

        /// <summary>
        /// Identifies the fragment by string id plus an amount.
        /// </summary>
        void NotifyUseFragmentError(string fragmentID, int amount);

        void ReplyReviveCharacter(ReviveResult result);

        /// <summary>
        /// Reports two ladder groups, the last and the current, with no result code.
        /// </summary>
        void ReplyGetLadderGroupUpState(LadderTournamentGroup last, LadderTournamentGroup current);

        void ReplyClaimMailReward(MailResult result, RewardReplyMessage reply);

        void ReplyClaimLadderGroupUpReward(LadderGroupUpResult result, RewardReplyMessage reply);

        void ReplyRemoveItemNewFlag(RemoveItemNewFlagResult result, string itemID);

        void ReplyPopup(ReplyPopupResult result, PopupReplyMessage reply);

        void ReplyVerifyPopupItem(ReplyPopupResult result, PopupReplyMessage reply);

        void ReplyClaimPackageShopItem(InventoryResult result, int id);

        void ReplyStartTimeGachaboxCountdown(GachaboxResult result, int itemID);

        /// <summary>
        /// These slot countdown replies return whether a countdown is running and the remaining
        /// TimeSpan.
        /// </summary>
        void ReplyGetFreeSlotGachaboxCountDown(bool isCountDown, TimeSpan remainTime);

        void ReplyGetNormalSlotGachaboxCountDown(bool isCountDown, TimeSpan remainTime);

        void ReplyClaimTimeGachabox(GachaboxResult result, TimeGachaboxReplyMessage replyMsg);

        void ReplyPayTimeGachabox(GachaboxResult result, int itemID);

        void ReplyUnlockLevelChapter(LevelResult result, int chapterID);

        void ReplyCancelBuyShopItem(InventoryResult result, int id);

        void NotifyTutorialMissionState(int missionID, MissionState state);

        void NotifyBeginGame();

        /// <summary>
        /// Trigger tutorial state is a uint, unlike the int used by the other tutorial state
        /// replies.
        /// </summary>
        void ReplySetTriggerTutorialState(TutorialResult result, uint triggerState);
        void ReplyGetTriggerTutorialState(uint triggerState);

        void ReplyViewAd(ViewAdResult result, ViewAdReplyMessage replyMsg);

        void ReplyRedeemGift(GiftResult result, RewardReplyMessage reply);

        void ReplyGetQuestionItem(PutQuestionResult result, QuestionRewardReplyMessage reply);

        void ReplyClaimQuestionReward(PutQuestionResult result, QuestionRewardReplyMessage reply);

        void ReplyGetQuestionOtherRewards(PutQuestionResult result, QuestionRewardReplyMessage  reply);

        void ReplySelectAccessory(SelectionResult result);
        void ReplyDischargeAccessory(SelectionResult result);

        void ReplySetLevelTutorialState(TutorialResult result, int state);
        void ReplyGetLevelTutorialState(TutorialResult result, int state);

        void ReplyViewAdTimeGachabox(GachaboxResult result);

        /// <summary>
        /// Answers with a bare bool and no result enum.
        /// </summary>
        void ReplyGetViewAdCountDown(bool result);
    }
}
