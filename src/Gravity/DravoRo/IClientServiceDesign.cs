/*
 * Declares the callbacks that deliver outcomes to a client. Most Reply methods answer the
 * IServerService request of matching name with a result enum, and some also pass an echoed key or
 * a reply message. Push methods hand over raw NetBuffer data, and Notify methods carry event and
 * error reports. Every member returns void, so an outcome exists only in the arguments an
 * implementation receives.
 */
using System;
using Lidgren.Network;

namespace Gravity.DravoRo
{
    public interface IClientServiceDesign
    {
        void NotifyError(ServerError error);

        /// <summary>
        /// Account replies (create, username, icon) use AccountResult, while login and logout use
        /// LoginResult, so one handler cannot switch over both enums.
        /// </summary>
        void ReplyCreateAccount(AccountResult result, string uid);
        void ReplyLogin(LoginResult result, string sessionId);
        void ReplyLogout(LoginResult result);
        void ReplySetUsername(AccountResult result);
        void ReplySetUserIcon(AccountResult result);

        /// <summary>
        /// id echoes the int given to BuyShopItem, which is the same key CancelBuyShopItem and
        /// ClaimPackageShopItem take. error is free text alongside the InventoryResult, which has
        /// PurchaseFailed (17) and PurchaseCanceled (18).
        /// </summary>
        void ReplyBuyShopItem(InventoryResult result, int id, string error);

        void ReplyUsePowerUpItem(InventoryResult result);

        /// <summary>
        /// The three Push methods answer GetPlayerData, GetInventoryData and GetStateData without a
        /// result code. A Lidgren NetBuffer is read sequentially, so the reader must take fields in
        /// exactly the order and types they were written.
        /// </summary>
        void PushPlayerData(NetBuffer buffer);
        void PushInventoryData(NetBuffer buffer);
        void PushStateData(NetBuffer buffer);

        void ReplyUpgradePickUpItem(InventoryResult result);

        void ReplyBuyHeart(HeartResult result);
        void ReplyBuyHeartContainer(HeartResult result);
        void ReplyUseHeart(HeartResult result);
        /// <summary>
        /// Carries a bool and a TimeSpan instead of a HeartResult, and NotifyHeartRefillDone takes
        /// no arguments at all.
        /// </summary>
        void ReplyHeartRefillCountdown(bool result, TimeSpan timeSpan);
        void NotifyHeartRefillDone();

        void ReplyUpgradeItemLevel(InventoryResult result);
        void ReplyUpgradeItemStarLevel(InventoryResult result);
        void ReplyUpgradeWeaponStarLevel(InventoryResult result);
        void ReplyBuyItem(InventoryResult result);
        void ReplySellItem(InventoryResult result);

        /// <summary>
        /// SelectCharacter sends a bool isSecondCharacter, yet both character replies report the
        /// slot as a SelectPetPosition, the same enum DischargePet takes.
        /// </summary>
        void ReplySelectCharacter(SelectionResult result, SelectPetPosition slot);
        void ReplyUnselectCharacter(SelectionResult result, SelectPetPosition slot);
        void ReplySelectPet(SelectionResult result);
        void ReplyDisChargePet(SelectionResult result);
        void ReplyUpgradePet(InventoryResult result);
        void ReplySelectWeapon(SelectionResult result);
        void ReplySelectEquipment(SelectionResult result);
        void ReplyExchangeItem(InventoryResult result);

        void ReplyOpenGachabox(GachaboxResult result, GachaboxReplyMessage reply);
        void ReplyOpenSequenceGachaBox(GachaboxResult result, SequenceGachaBoxReplyMessage reply);
        void ReplyGetFreeGachaboxCountdown(GachaboxResult result, FreeGachaboxCountdownMessage reply);

        void ReplyClaimDailyMission(MissionResult result);
        void ReplyClaimAllDailyMission(MissionResult result, RewardReplyMessage reply);
        void ReplyClaimAllAchievementMission(MissionResult result, RewardReplyMessage reply);
        void ReplyClaimArrestMission(MissionResult result);
        void ReplyClaimStarMission(MissionResult result);
        void ReplyClaimActivityMission(MissionResult result);
        void ReplayClaimAchievementActivityMission(MissionResult result);
        void ReplyClaimVipReward(MissionResult result);
        void ReplyClaimLevelChapterStarTreasure(MissionResult result, int treasureID);

        void ReplyStartStoryLevel(LevelResult result);
        void ReplyEndStoryLevel(LevelResult result, LevelEndReplyMessage reply);
        void ReplyCrushStoryLevel(LevelResult result, CrushLevelReplyMessage reply);
        void ReplyResetLevelChallengeCount(LevelResult result);

        void ReplyStartEndlessLevel(LevelResult result);
        void ReplyEndEndlessLevel(LevelResult result, LevelEndReplyMessage reply);

        void ReplyClaimDailyReward(DailyRewardResult result, RewardReplyMessage reply);

        void ReplySetTutorialState(TutorialResult result, int state);
        void ReplyGetTutorialState(TutorialResult result, int state);

        void NotifyPaymentError(CurrencyType currency, int amount);
        void NotifyUseFragmentError(string fragmentID, int amount);

        void ReplyReviveCharacter(ReviveResult result);

        /// <summary>
        /// Receives the previous and the current group. LadderTournamentGroup climbs by one per
        /// step from Bronze5 (0) to Ace (30), so comparing the two as numbers gives the direction;
        /// for example, last Silver1 (9) and current Gold5 (10) is one step up.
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
        /// The free-slot and normal-slot countdown replies carry no result enum, only a bool and
        /// the remaining TimeSpan.
        /// </summary>
        void ReplyGetFreeSlotGachaboxCountDown(bool isCountDown, TimeSpan remainTime);
        void ReplyGetNormalSlotGachaboxCountDown(bool isCountDown, TimeSpan remainTime);
        void ReplyClaimTimeGachabox(GachaboxResult result, TimeGachaboxReplyMessage replyMsg);
        void ReplyPayTimeGachabox(GachaboxResult result, int itemID);
        void ReplyUnlockLevelChapter(LevelResult result, int chapterID);
        void ReplyCancelBuyShopItem(InventoryResult result, int id);

        //新手引导相关
        void NotifyTutorialMissionState(int missionID, MissionState state);
        void NotifyBeginGame();

        //触发式新手引导相关
        void ReplySetTriggerTutorialState(TutorialResult result, uint triggerState);
        void ReplyGetTriggerTutorialState(uint triggerState);

        void ReplyViewAd(ViewAdResult result, ViewAdReplyMessage replyMsg);

        void ReplyRedeemGift(GiftResult result, RewardReplyMessage reply);

        void ReplyGetQuestionItem(PutQuestionResult result, QuestionRewardReplyMessage reply);
        void ReplyClaimQuestionReward(PutQuestionResult result, QuestionRewardReplyMessage reply);

        void ReplyGetQuestionOtherRewards(PutQuestionResult result, QuestionRewardReplyMessage reply);

        void ReplySelectAccessory(SelectionResult result);
        void ReplyDischargeAccessory(SelectionResult result);

        void ReplySetLevelTutorialState(TutorialResult result, int state);
        void ReplyGetLevelTutorialState(TutorialResult result, int state);

        void ReplyViewAdTimeGachabox(GachaboxResult result);
        void ReplyGetViewAdCountDown(bool result);
    }
}
