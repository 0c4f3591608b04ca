/*
 * Declares the requests a client issues for accounts, inventory, selection, gachaboxes, missions,
 * levels, tutorials, ads and questions. Every method returns void, and the outcome comes back
 * later through the IClientServiceDesign method of matching name. Several of those replies echo a
 * key argument, such as the shop id or chapter ID, so a reply can be tied to its request.
 */
using Lidgren.Network;
using Gravity.ExcelSerializer;

namespace Gravity.DravoRo
{
    public interface IServerService
    {
        /// <summary>
        /// Takes a username and password, whereas IServerNetworkService.CreateAccount takes only a
        /// deviceID.
        /// </summary>
        void CreateAccount(string username, string password);
        void Login(string username, string password);
        void Logout();

        void SetUsername(string username);
        void SetUserIcon(string icon);

        /// <summary>
        /// These three are answered by PushPlayerData, PushInventoryData and PushStateData with raw
        /// NetBuffer data, rather than by a Reply method with a result code.
        /// </summary>
        void GetPlayerData();
        void GetInventoryData();
        void GetStateData();

        void BuyShopItem(int id);
        void UsePowerUpItem(string itemID, int amount);

        void UpgradePickUpItem(string itemID);

        void BuyHeart();
        void BuyHeartContainer();
        void UseHeart(int amount);
        void SendHeart(string uid);
        void GetHeartRefillCountdown();

        void SellItem(ItemType itemType, string itemID, int amount);

        void UpgradeItemLevel(ItemType itemType, string itemID, bool finalUpgrade);

        void UpgradeItemStarLevel(ItemType itemType, string itemID);

        void UpgradeWeaponStarLevel(string itemID, bool isFinalUpgrade);

        void BuyItem(ItemType itemType, string itemID, int payment);

        /// <summary>
        /// SelectCharacter and SelectPet pick their slot with a bool. UnselectCharacter and
        /// DischargePet name it with a SelectPetPosition, the type the character replies also
        /// report.
        /// </summary>
        void SelectCharacter(string itemID, bool isSecondCharacter);

        void UnselectCharacter(string itemID, SelectPetPosition slot);

        void SelectPet(string itemID, bool isSecondPet);

        void DischargePet(SelectPetPosition petPosition);

        void UpgradePetLevel(string itemID, PetFoodMessage message, bool finalUpgrade);

        void SelectEquipment(string itemID, WeaponSlot slot);

        void SelectWeapon(string id);

        void ExchangeItem(ItemType itemType, string itemID);

        /// <summary>
        /// Regular and sequence gachaboxes are chosen by GachaboxType, while the time-gachabox
        /// requests further down are keyed by an int itemID instead.
        /// </summary>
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
        /// <summary>
        /// Keyed by VIP level rather than by a mission ID, though the reply still reports a
        /// MissionResult.
        /// </summary>
        void ClaimVipReward(int vipLevel);
        void ClaimLevelChapterStarTreasure(int treasureID);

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

        void RemoveItemNewFlag(ItemType itemType, string itemID);

        void Popup(PopupCondition condition, PackageCategoryFlag packageType);

        void VerifyPopupItem(PackageCategoryFlag popUpItem);

        void ClaimPackageShopItem(int id);

        /// <summary>
        /// The time-gachabox requests share one int itemID across start, the free-slot and
        /// normal-slot countdown queries, claim, pay and ViewAdTimeGachabox. Each countdown query
        /// has its own reply.
        /// </summary>
        void StartTimeGachaboxCountdown(int itemID);

        void GetFreeSlotGachaboxCountDown(int itemID);
        void GetNormalSlotGachaboxCountDown(int itemID);

        void ClaimTimeGachabox(int itemID);

        void PayTimeGachabox(int itemID);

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
