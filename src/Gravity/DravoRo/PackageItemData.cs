/*
 * Groups the game's data rows into per-feature containers, each made only of public lists or
 * dictionaries. List fields keep rows in their given order and allow repeated IDs. Dictionary
 * fields hold at most one row per key, so lookup by string, int, enum value or trigger is direct.
 * Several row types are reused across features: GachaboxEntry for daily rewards, HintTextItemData
 * for result messages and name parts, AccessoryItemData for every accessory slot, and
 * UpgradeProductData for characters and pets.
 */
using System.Collections.Generic;
using ExcelSerializer;

namespace Gravity.DravoRo
{
    public class CurrencyItemContainer
    {
        public List<CurrencyItemData> CurrencyItems;
    }

    public class PackageItemContainer
    {
        public List<PackageItemData> PackageItems;
    }

    public class PowerUpItemContainer
    {
        public List<PowerUpItemData> PowerUpItems;
    }

    public class PickUpItemContainer
    {
        public List<PickUpItemData> PickUpItems;

        public List<PickUpItemUpgradeData> PickUpUpgradeItems;
    }

    public class CharacterItemContainer
    {
        /// <summary>
        /// Base rows, upgrade rows and upgrade product rows sit in separate lists, and nothing in
        /// this class links the three.
        /// </summary>
        public List<CharacterItemData> CharacterItems;

        public List<CharacterItemUpgradeData> CharacterUpgradeItems;

        public List<UpgradeProductData> CharacterProductItems;
    }

    public class HeartItemContainer
    {
        public List<HeartItemData> HeartItems;
    }

    public class SkillItemContainer
    {
        public List<ActiveSkillItemData> ActiveSkillItems;

        public List<PassivitySkillItemData> PassivitySkillItems;

        public List<PetSkillData> PetSkillItems;
    }

    public class SkillInfoItemContainer
    {
        public List<ActiveSkillInfoItemData> ActiveSkillInfoItems;

        public List<AbilitySkillInfoItemData> AbilitySkillInfoItems;
    }

    public class FragmentItemContainer
    {
        public List<FragmentItemData> FragmentItems;

        public List<CollectWayItemData> CollectWayItems;
    }

    /// <summary>
    /// Weapon products use their own WeaponProductData type rather than UpgradeProductData.
    /// </summary>
    public class WeaponItemContainer
    {
        public List<WeaponItemData> WeaponItems;

        public List<WeaponItemUpgradeData> WeaponUpgradeItems;

        public List<WeaponEvolveUpgradeData> WeaponEvolveUpgradeItems;

        public List<WeaponProductData> WeaponProductItems;
    }

    public class PetItemContainer
    {
        /// <summary>
        /// Same shape as CharacterItemContainer plus a star upgrade list. Product rows share the
        /// UpgradeProductData type with characters.
        /// </summary>
        public List<PetItemData> PetItems;

        public List<PetItemUpgradeData> PetUpgradeItems;

        public List<PetItemStarUpgradeData> PetStarUpgradeItems;

        public List<UpgradeProductData> PetProductItems;
    }

    public class MissionContainer
    {
        public List<DailyMissionData> DailyMissions;

        public List<StarMissionData> StarMissions;

        public List<ActivityMissionData> ActivityMissions;

        public List<AchievementActivityMissionData> AchievementActivityMissions;

        public List<AchievementMissionData> AchievementMissions;

        public List<AchievementRewardData> AchievementMissionRewards;
    }

    public class KPIContainer
    {
        public List<KPIConfig> Configs;
    }

    public class LevelContainer
    {
        public List<LevelConfig> LevelConfigData;

        public List<LevelChapterData> LevelChapters;

        public List<LevelData> Levels;

        public List<LevelChapterStarItemData> LevelChapterStarItems;
    }

    public class DailyRewardContainer
    {
        public List<DailyRewardData> DailyRewards;

        /// <summary>
        /// These reward rows reuse GachaboxEntry, so each carries a Weight, ItemType, ItemID and
        /// Amount. The list can serve as a Gachabox pool, whose constructor would write running
        /// sums into these rows.
        /// </summary>
        public List<GachaboxEntry> DailyRewardTypeB;
    }

    public class PaymentMissionContainer
    {
        public List<VipData> VipConfigs;
    }

    public class FeatureUnlockContainer
    {
        public List<FeatureUnlockMissionData> UnlockMissions;
    }

    public class SpecialItemContainer
    {
        public List<SpecialItemData> SpecialItems;
    }

    public class ReviveItemContainer
    {
        public List<ReviveItemData> StoryLevelReviveItems;
    }

    public class HintTextItemContainer
    {
        /// <summary>
        /// HintTextItems is keyed by string. Each dictionary after it maps one result enum value to
        /// at most one hint row.
        /// </summary>
        public Dictionary<string, HintTextItemData> HintTextItems;

        public Dictionary<InventoryResult, HintTextItemData> InventoryResultHintItems;

        public Dictionary<PurchaseResult, HintTextItemData> PurchaseResultHintItems;

        public Dictionary<DailyRewardResult, HintTextItemData> DailyRewardResultHintItems;

        public Dictionary<GachaboxResult, HintTextItemData> GachaboxResultHintItems;

        public Dictionary<HeartResult, HintTextItemData> HeartResultHintItems;

        public Dictionary<SelectionResult, HintTextItemData> SelectionResultHintItems;

        public Dictionary<MissionResult, HintTextItemData> MissionResultHintItems;

        public Dictionary<LevelResult, HintTextItemData> LevelResultHintItems;

        public Dictionary<RankResult, HintTextItemData> RankResultHintItems;

        public Dictionary<AccountResult, HintTextItemData> AccountResultHintItems;

        public Dictionary<FriendResult, HintTextItemData> FriendResultItems;

        /// <summary>
        /// Keyed by the Platform platform type rather than by a result enum.
        /// </summary>
        public Dictionary<Platform.PlatformType, HintTextItemData> PlatformTypeItems;
    }

    public class SceneLoadTipsItemContainer
    {
        /// <summary>
        /// Tips are keyed by int rather than held in order, so each key maps to one tip.
        /// </summary>
        public Dictionary<int, SceneLoadTipsItemData> SceneLoadTipsItems;
    }

    public class TutorialItemContainer
    {
        /// <summary>
        /// Tutorial rows are looked up by the TutorialManager trigger enum, and level tutorials by
        /// a string key.
        /// </summary>
        public Dictionary<TutorialManager.TutorialTrigger, TutorialItemData> TutorialItems;
        public Dictionary<string, LevelTutorialData> LevelTutorialItems;
    }

    public class ProductContainer
    {
        public List<ProductData> Products;
    }

    public class PlayerAvaterItemContainer
    {
        public List<PlayerAvaterItemData> AvaterItems;
    }

    public class LadderTournamentContainer
    {
        public List<LadderGroupData> Groups;

        public List<LadderRewardData> Rewards;
        public List<LadderMissionData> Missions;
    }

    public class PopupContainer
    {
        public List<PopupData> PopupConfigs;
        public List<MenuConfig> MenuConfigs;
    }

    public class PlayerNameItemContainer
    {
        /// <summary>
        /// Name parts reuse HintTextItemData, with one list of adjectives and one of nouns.
        /// </summary>
        public List<HintTextItemData> AdjectiveItems;
        public List<HintTextItemData> NounItems;
    }

    public class TutorialMissionContainer
    {
        public List<TutorialMissionData> MissionItems;
    }

    public class AttackDataContainer
    {
        public Dictionary<string, AttackData> AttackDataItems;
    }

    public class AdvertisementContainer
    {
        /// <summary>
        /// Ad reward rows and ad-removal payment targets are kept in two separate lists.
        /// </summary>
        public List<AdvertisementItem> AdvertisementItems;
        public List<RemoveAdsItem> RemoveAdsItems;
    }

    public class QuestionContainer
    {
        /// <summary>
        /// Five question lists of one row type, told apart only by field name.
        /// </summary>
        public List<QuestionItemData> QuestionItemA;
        public List<QuestionItemData> QuestionItemB;
        public List<QuestionItemData> QuestionItemC;
        public List<QuestionItemData> QuestionItemD;
        public List<QuestionItemData> QuestionItemE;
    }

    public class AccessoryContainer
    {
        /// <summary>
        /// All four slot lists share AccessoryItemData, so in this container the list a row sits in
        /// is what tells the slots apart.
        /// </summary>
        public List<AccessoryItemData> FashionItems;

        public List<AccessoryItemData> HeadItems;

        public List<AccessoryItemData> BackItems;

        public List<AccessoryItemData> ShoesItems;
    }

    public class PhraseContainer
    {
        /// <summary>
        /// Five phrase lists of one row type, and each row also carries its own CharacterType.
        /// Building a CharacterPhraseItem over one of these lists writes running weight sums into
        /// its rows.
        /// </summary>
        public List<CharacterPhraseItemData> ZGLPhraseItems;

        public List<CharacterPhraseItemData> ZWJPhraseItems;

        public List<CharacterPhraseItemData> STPhraseItems;

        public List<CharacterPhraseItemData> YQHPhraseItems;

        public List<CharacterPhraseItemData> SXBPhraseItems;
    }

    public class FpsSpawnConfigContainer
    {
        public List<FpsSpawnConfigData> ConfigData;
    }
}
