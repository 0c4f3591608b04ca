/*
 * Declares the same requests as IServerService, member for member, in the same order and with
 * identical parameter lists. Every method returns void, and answers arrive through the matching
 * IClientServiceDesign Reply or Push method. A signature changed in one of the two interfaces has
 * to change in the other to keep them matching.
 */
using Lidgren.Network;
using Gravity.ExcelSerializer;

namespace Gravity.DravoRo
{
    public interface IServerServiceDesign
    {
        void CreateAccount(string username, string password);
        void Login(string username, string password);
        void Logout();

        void SetUsername(string username);
        void SetUserIcon(string icon);

        void GetPlayerData();
        void GetInventoryData();
        void GetStateData();

        /// <summary>
        /// The int id comes back in ReplyBuyShopItem, and CancelBuyShopItem and
        /// ClaimPackageShopItem take the same kind of int key.
        /// </summary>
        void BuyShopItem(int id);

        void UsePowerUpItem(string itemID, int amount);

        void UpgradePickUpItem(string itemID);

        void BuyHeart();
        void BuyHeartContainer();
        void UseHeart(int amount);
        void SendHeart(string uid);
        void GetHeartRefillCountdown();

        /// <summary>
        /// itemType picks among ItemType's members, from None (0) to Accessory (13), so a default
        /// ItemType passed here is None.
        /// </summary>
        void SellItem(ItemType itemType, string itemID, int amount);

        void UpgradeItemLevel(ItemType itemType, string itemID, bool finalUpgrade);

        void UpgradeItemStarLevel(ItemType itemType, string itemID);

        void UpgradeWeaponStarLevel(string itemID, bool isFinalUpgrade);

        /// <summary>
        /// payment is a plain int. InventoryResult has InvalidPayment (5), NotEnoughGold (8) and
        /// NotEnoughRuble (9) among the codes ReplyBuyItem can carry.
        /// </summary>
        void BuyItem(ItemType itemType, string itemID, int payment);

        void SelectCharacter(string itemID, bool isSecondCharacter);

        void UnselectCharacter(string itemID, SelectPetPosition slot);

        void SelectPet(string itemID, bool isSecondPet);

        void DischargePet(SelectPetPosition petPosition);

        void UpgradePetLevel(string itemID, PetFoodMessage message, bool finalUpgrade);

        void SelectEquipment(string itemID, WeaponSlot slot);

        void SelectWeapon(string id);

        void ExchangeItem(ItemType itemType, string itemID);

        void OpenGachabox(GachaboxType gachaboxType);

        void OpenSequenceGachaBox(GachaboxType gachaboxType);
        void GetFreeGachaboxCountdown(GachaboxType gachaboxType);
        void ClaimDailyMission(int missionID);

        void ClaimAllDailyMission();
        void ClaimAllAchievementMission();
        void ClaimArrestMission(int missionID);
        void ClaimStarMission(int missionID);
        void ClaimActivityMission(int missionID);
        void ClaimAchievementActivityMission(int missionID);
        void ClaimVipReward(int vipLevel);
        void ClaimLevelChapterStarTreasure(int treasureID);

        /// <summary>
        /// StartStoryLevel and FreeStartStoryLevel both take a level ID, while EndStoryLevel takes
        /// a StoryLevelEndMessage instead of an ID.
        /// </summary>
        void StartStoryLevel(int levelID);
        void EndStoryLevel(StoryLevelEndMessage message);
        void CrushStoryLevel(int levelID, int count);
        void ResetLevelChallengeCount(int levelID);

        void StartEndlessLevel();
        void EndEndlessLevel(EndlessLevelEndMessage message);

        void ClaimDailyReward();

        void ReviveCharacter();

        void GetLadderGroupUpState();

        void ClaimMailReward(int mailID);
        void ClaimLadderGroupUpReward();

        /// <summary>
        /// The itemID string is echoed in ReplyRemoveItemNewFlag, but the ItemType is not.
        /// </summary>
        void RemoveItemNewFlag(ItemType itemType, string itemID);

        void Popup(PopupCondition condition, PackageCategoryFlag packageType);

        void VerifyPopupItem(PackageCategoryFlag popUpItem);

        void ClaimPackageShopItem(int id);

        void StartTimeGachaboxCountdown(int itemID);

        void GetFreeSlotGachaboxCountDown(int itemID);
        void GetNormalSlotGachaboxCountDown(int itemID);

        void ClaimTimeGachabox(int itemID);

        void PayTimeGachabox(int itemID);

        /// <summary>
        /// The chapterID is echoed in ReplyUnlockLevelChapter together with a LevelResult. That
        /// enum includes LockedLevelChapter (3), ALreadyUnlockChapter (12), InvalidChapterID (13)
        /// and NotUsePayForUnlock (16).
        /// </summary>
        void UnlockLevelChapter(int chapterID);

        void CancelBuyShopItem(int id);

        void SetTutorialState(int state);
        void GetTutorialState();

        //触发式新手引导
        void SetTriggerTutorialState(uint triggerState);
        void GetTriggerTutorialState();

        void ViewAd(AdCategory category);

        void RedeemGift(string code);

        void FreeStartStoryLevel(int levelID);

        void GetQuestionItem();
        void ClaimQuestionReward(RewardItemModel itemModel);

        void GetQuestionOtherRewards();

        void SelectAccessory(string itemID);
        void DischargeAccessory(AccessoryType accessoryType);

        void GetLevelTutorialState();
        void SetLevelTutorialState(int state);

        void ViewAdFreeReviveCharacter();

        void ViewAdTimeGachabox(int itemID);

        void GetViewAdCountDown();
    }
}
