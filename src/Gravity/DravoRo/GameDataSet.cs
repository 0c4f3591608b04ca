// The game's tables: loads one JSON file per container through DataManager and indexes the rows for
// the shop, upgrade, mission, level and reward rules of the server and the menus.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gravity.DravoRo
{
    /// <summary>
    /// A single shared table set: the constructor loads nothing, so each field stays null until
    /// Init has run, and a getter called before then throws a NullReferenceException rather than
    /// returning null. After Init, the lookups built on Find return null for an unknown key. The
    /// public fields are also read directly, without a getter; CreateNewUser, for example, walks
    /// pickUpItemDataDictionary and powerUpItemDataDictionary and reads levelConfigData.Count.
    /// </summary>
    public class GameDataSet
    {
        /// <summary>
        /// The instance is made on the first read of this property, not when GameDataSet is first
        /// touched. The nested class's explicit static constructor keeps the runtime from running
        /// its initializer early, and the runtime runs a static constructor only once, even when
        /// several threads read Instance at the same time.
        /// </summary>
        public static GameDataSet Instance
        {
            get { return Nested.instance; }
        }

        private class Nested
        {
            internal static readonly GameDataSet instance;

            static Nested()
            {
                // Only the empty object is built here; the tables wait for the first Init call.
                instance = new GameDataSet();
            }
        }

        #region Tables

        /// <summary>
        /// The ItemID-keyed tables hold the row objects of the loaded containers themselves, with
        /// ItemType already stamped by Index or AddAccessories. Private tables are reached only
        /// through the Get methods below.
        /// </summary>
        private Dictionary<string, CurrencyItemData> currencyItemDataDictionary;
        private Dictionary<string, PackageItemData> packageItemDataDictionary;
        public Dictionary<string, PowerUpItemData> powerUpItemDataDictionary;
        public Dictionary<string, PickUpItemData> pickUpItemDataDictionary;
        private Dictionary<string, PickUpItemUpgradeData> pickUpItemUpgradeDataDictionary;
        public Dictionary<string, CharacterItemData> characterItemDataDictionary;
        private Dictionary<string, CharacterItemUpgradeData> characterItemUpgradeDataDictionary;
        private Dictionary<string, HeartItemData> heartItemDataDictionary;
        public Dictionary<string, FragmentItemData> fragmentItemDataDictionary;
        private Dictionary<string, CollectWayItemData> collectWayItemDataDictionary;
        public Dictionary<string, WeaponItemData> WeaponItemDataDictionary;
        private Dictionary<string, WeaponItemUpgradeData> weaponItemUpgradeDataDictionary;
        private Dictionary<string, WeaponEvolveUpgradeData> weaponEvolveUpgradeDataDictionary;
        public Dictionary<string, PetItemData> petItemDataDictionary;
        private Dictionary<string, PetItemUpgradeData> petItemUpgradeDataDictionary;
        private Dictionary<string, PetItemStarUpgradeData> petItemStarUpgradeDataDictionary;
        public Dictionary<string, AccessoryItemData> accessoryDictionary;
        private Dictionary<string, SpecialItemData> specialItemDataDictionary;
        private Dictionary<string, ActiveSkillItemData> activeSkillItemDataDictionary;
        private Dictionary<string, PetSkillData> petSkillDataDictionary;
        /// <summary>
        /// These two are keyed by the row's own type value, so each SkillType or ModifyDataType has
        /// at most one row. A second row of the same type makes ToDictionary throw during Init.
        /// </summary>
        private Dictionary<SkillType, ActiveSkillInfoItemData> activeSkillInfoItemDataDictionary;
        private Dictionary<ModifyDataType, AbilitySkillInfoItemData> abilitySkillInfoItemDataDictionary;
        private Dictionary<string, AttackData> attackDataDictionary;

        /// <summary>
        /// Keyed by the integer shop ID and taken as the container delivers it; Init does not
        /// re-key or stamp these rows.
        /// </summary>
        public Dictionary<int, ShopItemData> shopItemDataDictionary;
        public Dictionary<string, ProductData> productDataDictionary;
        public Dictionary<string, AdvertisementItem> advertisementItemDictionary;
        /// <summary>
        /// Holds the first row of RemoveAdsItems, or null when that sheet has no rows.
        /// </summary>
        public RemoveAdsItem removeAdsTargetItem;
        public Dictionary<int, ReviveItemData> reviveItemDataDictionary;

        /// <summary>
        /// Maps each daily mission type to its rows, in sheet order. dailyMissionDataDictionary
        /// holds the same row objects keyed by MissionID.
        /// </summary>
        public Dictionary<DailyMissionType, List<DailyMissionData>> dailyMissionGroupDictionary;
        private Dictionary<int, DailyMissionData> dailyMissionDataDictionary;
        public Dictionary<int, StarMissionData> starMissionDataDictionary;
        public Dictionary<int, ActivityMissionData> activityMissionDataDictionary;
        public Dictionary<int, AchievementActivityMissionData> achievementActivityMissionDataDictionary;
        public Dictionary<int, AchievementMissionData> achievementMissionDataDictionary;
        private Dictionary<string, AchievementRewardData> achievementRewardDataDictionary;
        public Dictionary<int, TutorialMissionData> tutorialMissionDic;
        private Dictionary<int, VipData> vipDataDictionary;
        public Dictionary<KPIType, KPIConfig> kpiConfigDictionary;

        /// <summary>
        /// Kept as a list. Its Count becomes a new user's LevelChallengeResetMax, so adding a row
        /// raises that value for users created afterwards.
        /// </summary>
        public List<LevelConfig> levelConfigData;
        public Dictionary<int, LevelChapterData> levelChapterDataDictionary;
        public Dictionary<int, LevelData> levelDataDictionary;
        public Dictionary<int, LevelChapterStarItemData> levelChapterStarItemDataDictionary;
        public Dictionary<int, FpsSpawnConfigData> fpsSpawnConfigDictionary;

        public Dictionary<int, DailyRewardData> dailyRewardDataDictionary;
        /// <summary>
        /// A box built from the DailyRewardTypeB rows, with an empty special list and no config.
        /// </summary>
        public Gachabox dailyRewardGachaBox;
        private Dictionary<GachaboxType, Gachabox> gachaboxDictionary;
        private Dictionary<TimeGachaboxType, TimeGachaboxConfig> timeGachaboxConfigDictionary;
        private Dictionary<TimeGachaboxType, TimeGachabox> timeGachaboxDictionary;
        private Dictionary<QuestionGroup, QuestionGachabox> questionGachaboxDictionary;
        private Dictionary<CharacterEnum, CharacterPhraseItem> phraseItemDictionary;

        public Dictionary<LadderTournamentGroup, LadderGroupData> ladderGroupDataDictionary;
        public Dictionary<int, LadderMissionData> ladderMissionDataDictionary;
        private Dictionary<string, LadderRewardData> ladderRewardDataDictionary;

        public Dictionary<TutorialManager.TutorialTrigger, TutorialItemData> tutorialItemDictionary;
        public Dictionary<string, LevelTutorialData> levelTutorialDictionary;
        public List<PlayerAvaterItemData> playerAvaterItemList;
        private HintTextItemContainer hintTextItems;
        private List<WeaponProductData> weaponProductItems;
        private List<UpgradeProductData> generalUpgradeProductItems;
        /// <summary>
        /// Set only as the last step of Init, after every table has been built.
        /// </summary>
        private bool loaded;

        #endregion

        /// <summary>
        /// Loads and indexes every table once; later calls keep what the first one built.
        /// </summary>
        public void Init()
        {
            // Returns at once after a completed load. Because loaded turns true only at the very
            // end, a load that throws partway leaves it false, and the next call starts again from
            // the first sheet and rebuilds every field.
            if (loaded)
            {
                return;
            }

            DataManager data = DataManager.Instance;

            // Each Index call writes the sheet's item type into every row before keying it,
            // whatever the JSON held. For example, a row from PowerUpItemData always ends up with
            // ItemType.PowerUpItem. A repeated ItemID throws and stops Init with loaded still
            // false.
            currencyItemDataDictionary = Index(data.Load<CurrencyItemContainer>("CurrencyItemData").CurrencyItems, x => x.ItemType = ItemType.Currency);
            packageItemDataDictionary = Index(data.Load<PackageItemContainer>("PackageItemData").PackageItems, x => x.ItemType = ItemType.Package);
            powerUpItemDataDictionary = Index(data.Load<PowerUpItemContainer>("PowerUpItemData").PowerUpItems, x => x.ItemType = ItemType.PowerUpItem);

            var pickUp = data.Load<PickUpItemContainer>("PickUpItemData");
            pickUpItemDataDictionary = Index(pickUp.PickUpItems, x => x.ItemType = ItemType.PickUpItem);
            // Item rows and upgrade rows come from one container. Only the item rows are stamped.
            // The two go into separate dictionaries, so an upgrade row may share its item's
            // ItemID.
            pickUpItemUpgradeDataDictionary = pickUp.PickUpUpgradeItems.ToDictionary(x => x.ItemID);

            var character = data.Load<CharacterItemContainer>("CharacterItemData");
            characterItemDataDictionary = Index(character.CharacterItems, x => x.ItemType = ItemType.Character);
            characterItemUpgradeDataDictionary = character.CharacterUpgradeItems.ToDictionary(x => x.ItemID);

            heartItemDataDictionary = Index(data.Load<HeartItemContainer>("HeartItemData").HeartItems, x => x.ItemType = ItemType.Heart);

            var fragment = data.Load<FragmentItemContainer>("FragmentItemData");
            fragmentItemDataDictionary = Index(fragment.FragmentItems, x => x.ItemType = ItemType.Fragment);
            collectWayItemDataDictionary = fragment.CollectWayItems.ToDictionary(x => x.ItemID);

            var weapon = data.Load<WeaponItemContainer>("WeaponItemData");
            WeaponItemDataDictionary = Index(weapon.WeaponItems, x => x.ItemType = ItemType.Weapon);
            weaponItemUpgradeDataDictionary = weapon.WeaponUpgradeItems.ToDictionary(x => x.ItemID);
            weaponEvolveUpgradeDataDictionary = weapon.WeaponEvolveUpgradeItems.ToDictionary(x => x.ItemID);
            // Kept as a list; both GetWeaponProductData overloads search it row by row.
            weaponProductItems = weapon.WeaponProductItems;

            var pet = data.Load<PetItemContainer>("PetItemData");
            petItemDataDictionary = Index(pet.PetItems, x => x.ItemType = ItemType.Pet);
            petItemUpgradeDataDictionary = pet.PetUpgradeItems.ToDictionary(x => x.ItemID);
            petItemStarUpgradeDataDictionary = pet.PetStarUpgradeItems.ToDictionary(x => x.ItemID);
            // Reuses the character container loaded above, so this line must stay after both the
            // character and the pet loads. Character rows come first, so a lookup that matches a
            // character product and a pet product returns the character's.
            generalUpgradeProductItems = character.CharacterProductItems.Concat(pet.PetProductItems).ToList();

            // The four sheets are the four slots; a row knows its slot only from its sheet.
            var accessory = data.Load<AccessoryContainer>("AccessoryData");
            // A fresh dictionary on each load, filled by the four AddAccessories calls. Its Add
            // throws on an ItemID that repeats, within a sheet or across the four sheets.
            accessoryDictionary = new Dictionary<string, AccessoryItemData>();
            AddAccessories(accessory.FashionItems, AccessoryType.Fashion);
            AddAccessories(accessory.HeadItems, AccessoryType.Head);
            AddAccessories(accessory.BackItems, AccessoryType.Back);
            AddAccessories(accessory.ShoesItems, AccessoryType.Shoes);

            specialItemDataDictionary = Index(data.Load<SpecialItemContainer>("SpecialItemData").SpecialItems, x => x.ItemType = ItemType.SpecialItem);

            var skill = data.Load<SkillItemContainer>("SkillItemData");
            activeSkillItemDataDictionary = skill.ActiveSkillItems.ToDictionary(x => x.ItemID);
            // Pet skills are keyed by SkillID, while active skills use ItemID.
            petSkillDataDictionary = skill.PetSkillItems.ToDictionary(x => x.SkillID);
            var skillInfo = data.Load<SkillInfoItemContainer>("SkillInfoItemData");
            activeSkillInfoItemDataDictionary = skillInfo.ActiveSkillInfoItems.ToDictionary(x => x.SkillType);
            abilitySkillInfoItemDataDictionary = skillInfo.AbilitySkillInfoItems.ToDictionary(x => x.SkillType);
            // Used as the container gives it, keyed as loaded, with no stamp.
            attackDataDictionary = data.Load<AttackDataContainer>("AttackData").AttackDataItems;

            shopItemDataDictionary = data.Load<ShopItemContainer>("ShopItemData").ShopItems;
            productDataDictionary = data.Load<ProductContainer>("ProductData").Products.ToDictionary(x => x.productID);
            var advertisement = data.Load<AdvertisementContainer>("AdvertisementData");
            advertisementItemDictionary = advertisement.AdvertisementItems.ToDictionary(x => x.ItemID);
            removeAdsTargetItem = advertisement.RemoveAdsItems.FirstOrDefault();
            // Only the StoryLevelReviveItems sheet is indexed, keyed by its integer ItemID.
            reviveItemDataDictionary = data.Load<ReviveItemContainer>("ReviveItemData").StoryLevelReviveItems.ToDictionary(x => x.ItemID);

            var mission = data.Load<MissionContainer>("MissionData");
            dailyMissionDataDictionary = mission.DailyMissions.ToDictionary(x => x.MissionID);
            // LINQ's GroupBy keeps the sheet order inside each group, and lists the types in the
            // order they first appear.
            dailyMissionGroupDictionary = mission.DailyMissions.GroupBy(x => x.MissionType).ToDictionary(x => x.Key, x => x.ToList());
            starMissionDataDictionary = mission.StarMissions.ToDictionary(x => x.MissionID);
            activityMissionDataDictionary = mission.ActivityMissions.ToDictionary(x => x.MissionID);
            achievementActivityMissionDataDictionary = mission.AchievementActivityMissions.ToDictionary(x => x.MissionID);
            achievementMissionDataDictionary = mission.AchievementMissions.ToDictionary(x => x.MissionID);
            achievementRewardDataDictionary = mission.AchievementMissionRewards.ToDictionary(x => x.RewardID);
            tutorialMissionDic = data.Load<TutorialMissionContainer>("TutorialMissionData").MissionItems.ToDictionary(x => x.MissionID);
            vipDataDictionary = data.Load<PaymentMissionContainer>("PaymentMissionData").VipConfigs.ToDictionary(x => x.VipLevel);

            var level = data.Load<LevelContainer>("LevelData");
            levelConfigData = level.LevelConfigData;
            levelChapterDataDictionary = level.LevelChapters.ToDictionary(x => x.ChapterID);
            levelDataDictionary = level.Levels.ToDictionary(x => x.LevelID);
            levelChapterStarItemDataDictionary = level.LevelChapterStarItems.ToDictionary(x => x.MissionID);
            // Keyed by LevelID, so each level has at most one spawn config.
            fpsSpawnConfigDictionary = data.Load<FpsSpawnConfigContainer>("Client/FpsSpawnData").ConfigData.ToDictionary(x => x.LevelID);

            var dailyReward = data.Load<DailyRewardContainer>("DailyRewardData");
            dailyRewardDataDictionary = dailyReward.DailyRewards.ToDictionary(x => x.Day);
            dailyRewardGachaBox = new Gachabox(dailyReward.DailyRewardTypeB, new List<GachaboxEntry>(), null);

            var gachabox = data.Load<GachaboxContainer>("GachaboxData");
            // Configs are keyed by type. Each indexer below throws KeyNotFoundException when a
            // type has no config row, which stops Init. The tutorial box gets an empty special
            // list.
            var gachaboxConfigs = gachabox.Configs.ToDictionary(x => x.Type);
            gachaboxDictionary = new Dictionary<GachaboxType, Gachabox>
            {
                { GachaboxType.NormalPet, new Gachabox(gachabox.NormalPet, gachabox.SpecialNormalPet, gachaboxConfigs[GachaboxType.NormalPet]) },
                { GachaboxType.AdvancePet, new Gachabox(gachabox.AdvancePet, gachabox.SpecialAdvancePet, gachaboxConfigs[GachaboxType.AdvancePet]) },
                { GachaboxType.TutorialPet, new Gachabox(gachabox.TutorialPet, new List<GachaboxEntry>(), gachaboxConfigs[GachaboxType.TutorialPet]) },
            };

            var timeGachabox = data.Load<TimeGachaboxContainer>("TimeGachaboxData");
            // The container's config dictionary is kept as it is, and each box is built from its
            // entry. GetTimeGachaboxConfig and GetTimeGachabox therefore share one config object
            // per type, and a type with no config row makes its indexer throw here.
            timeGachaboxConfigDictionary = timeGachabox.TimeGachaboxConfig;
            timeGachaboxDictionary = new Dictionary<TimeGachaboxType, TimeGachabox>
            {
                { TimeGachaboxType.FreeGachabox, new TimeGachabox(timeGachabox.FreeGachabox, timeGachabox.SpecialFreeGachabox, timeGachaboxConfigDictionary[TimeGachaboxType.FreeGachabox]) },
                { TimeGachaboxType.CollectGachabox, new TimeGachabox(timeGachabox.CollectGachabox, timeGachabox.SpecialCollectGachabox, timeGachaboxConfigDictionary[TimeGachaboxType.CollectGachabox]) },
                { TimeGachaboxType.PurchaseGachaboxA, new TimeGachabox(timeGachabox.PurchaseGachaboxA, timeGachabox.SpecialPurchaseGachaboxA, timeGachaboxConfigDictionary[TimeGachaboxType.PurchaseGachaboxA]) },
                { TimeGachaboxType.PurchaseGachaboxB, new TimeGachabox(timeGachabox.PurchaseGachaboxB, timeGachabox.SpecialPurchaseGachaboxB, timeGachaboxConfigDictionary[TimeGachaboxType.PurchaseGachaboxB]) },
            };

            var question = data.Load<QuestionContainer>("QuestionData");
            // One box per question group, from that group's list. GetQuestionItemData searches
            // these entry lists.
            questionGachaboxDictionary = new Dictionary<QuestionGroup, QuestionGachabox>
            {
                { QuestionGroup.GroupA, new QuestionGachabox(question.QuestionItemA) },
                { QuestionGroup.GroupB, new QuestionGachabox(question.QuestionItemB) },
                { QuestionGroup.GroupC, new QuestionGachabox(question.QuestionItemC) },
                { QuestionGroup.GroupD, new QuestionGachabox(question.QuestionItemD) },
                { QuestionGroup.GroupE, new QuestionGachabox(question.QuestionItemE) },
            };

            var phrase = data.Load<PhraseContainer>("PhraseData");
            // Only these five characters get phrases; GetPhraseItem returns null for any other
            // CharacterEnum value.
            phraseItemDictionary = new Dictionary<CharacterEnum, CharacterPhraseItem>
            {
                { CharacterEnum.MC_ZGL, new CharacterPhraseItem(phrase.ZGLPhraseItems, CharacterEnum.MC_ZGL) },
                { CharacterEnum.MC_ZWJ, new CharacterPhraseItem(phrase.ZWJPhraseItems, CharacterEnum.MC_ZWJ) },
                { CharacterEnum.MC_ST, new CharacterPhraseItem(phrase.STPhraseItems, CharacterEnum.MC_ST) },
                { CharacterEnum.MC_YQH, new CharacterPhraseItem(phrase.YQHPhraseItems, CharacterEnum.MC_YQH) },
                { CharacterEnum.MC_SXB, new CharacterPhraseItem(phrase.SXBPhraseItems, CharacterEnum.MC_SXB) },
            };

            var ladder = data.Load<LadderTournamentContainer>("LadderTournamentData");
            ladderGroupDataDictionary = ladder.Groups.ToDictionary(x => x.Group);
            ladderMissionDataDictionary = ladder.Missions.ToDictionary(x => x.MissionID);
            // Rewards are keyed by RewardName, and missions by their integer MissionID.
            ladderRewardDataDictionary = ladder.Rewards.ToDictionary(x => x.RewardName);

            var tutorial = data.Load<TutorialItemContainer>("TutorialItemData");
            // Both tutorial dictionaries are used as the container gives them, keyed by trigger
            // and by name.
            tutorialItemDictionary = tutorial.TutorialItems;
            levelTutorialDictionary = tutorial.LevelTutorialItems;
            playerAvaterItemList = data.Load<PlayerAvaterItemContainer>("PlayerAvaterItemData").AvaterItems;
            hintTextItems = data.Load<HintTextItemContainer>("HintTextItemData");

            kpiConfigDictionary = data.Load<KPIContainer>("KPIData").Configs.ToDictionary(x => x.Type);
            // Set only after every table above has been built, so an earlier throw leaves the data
            // marked as not loaded.
            loaded = true;
        }

        /// <summary>
        /// Rows carry their ItemID; the item type is the one of the sheet they sit in.
        /// </summary>
        private static Dictionary<string, T> Index<T>(List<T> rows, Action<T> stamp) where T : IItemData
        {
            // The stamp runs on every row before keying, so the dictionary and the container's
            // list share the same stamped objects.
            rows.ForEach(stamp);
            // ToDictionary throws ArgumentException on a repeated ItemID and ArgumentNullException
            // on a null one.
            return rows.ToDictionary(x => x.ItemID);
        }

        private void AddAccessories(List<AccessoryItemData> rows, AccessoryType type)
        {
            foreach (var row in rows)
            {
                // Every accessory carries ItemType.Accessory. Type records its slot, which the row
                // gets only from the list it came from.
                row.ItemType = ItemType.Accessory;
                row.Type = type;
                accessoryDictionary.Add(row.ItemID, row);
            }
        }

        /// <summary>
        /// Null for an ID that names no row, the missing (null) one included, as the callers that
        /// look up an optional Extra expect.
        /// </summary>
        private static V Find<K, V>(Dictionary<K, V> dictionary, K key) where V : class
        {
            // For string keys, a null key returns null before TryGetValue, which would throw on
            // it. For int and enum keys the null test is always false, so the lookup always runs.
            // TryGetValue leaves value at null when the key is absent; for example,
            // Find(levelDataDictionary, 99) with no level 99 returns null.
            V value;
            if (key == null) return null;
            dictionary.TryGetValue(key, out value);
            return value;
        }

        #region Items

        public CurrencyItemData GetCurrencyItemData(string itemID) { return Find(currencyItemDataDictionary, itemID); }

        public PackageItemData GetPackageItemData(string itemID) { return Find(packageItemDataDictionary, itemID); }

        public PackageItemData GetPackageItemData(PackageCategoryFlag category)
        {
            // Scans all package rows and returns the first one with that category, in the
            // dictionary's enumeration order, or null.
            return packageItemDataDictionary.Values.FirstOrDefault(x => x.ItemCategory == category);
        }

        public PowerUpItemData GetPowerUpItemData(string itemID) { return Find(powerUpItemDataDictionary, itemID); }

        public PickUpItemData GetPickUpItemData(string itemID) { return Find(pickUpItemDataDictionary, itemID); }

        public PickUpItemUpgradeData GetPickUpItemUpgradeData(string itemID) { return Find(pickUpItemUpgradeDataDictionary, itemID); }

        public CharacterItemData GetCharacterItemData(string itemID) { return Find(characterItemDataDictionary, itemID); }

        public CharacterItemUpgradeData GetCharacterItemUpgradeData(string itemID) { return Find(characterItemUpgradeDataDictionary, itemID); }

        public HeartItemData GetHeartItemData(string itemID) { return Find(heartItemDataDictionary, itemID); }

        public FragmentItemData GetFragmentItemData(string itemID) { return Find(fragmentItemDataDictionary, itemID); }

        public CollectWayItemData GetCollectWayItemData(string itemID) { return Find(collectWayItemDataDictionary, itemID); }

        public WeaponItemData GetWeaponItemData(string itemID) { return Find(WeaponItemDataDictionary, itemID); }

        public WeaponItemUpgradeData GetWeaponItemUpgradeData(string itemID) { return Find(weaponItemUpgradeDataDictionary, itemID); }

        public WeaponEvolveUpgradeData GetWeaponEvolveUpgradeData(string itemID) { return Find(weaponEvolveUpgradeDataDictionary, itemID); }

        /// <summary>
        /// By the product's reference number (ProductData.itemRef.ItemID).
        /// </summary>
        public WeaponProductData GetWeaponProductData(int itemRefID)
        {
            // A linear search that returns the first product with that reference number, or null
            // when none matches.
            return weaponProductItems.FirstOrDefault(x => x.ItemRefID == itemRefID);
        }

        public WeaponProductData GetWeaponProductData(string itemID)
        {
            // The same linear search, matched by the product's own ItemID.
            return weaponProductItems.FirstOrDefault(x => x.ItemID == itemID);
        }

        public PetItemData GetPetItemData(string itemID) { return Find(petItemDataDictionary, itemID); }

        public PetItemUpgradeData GetPetItemUpgradeData(string itemID) { return Find(petItemUpgradeDataDictionary, itemID); }

        public PetItemStarUpgradeData GetPetItemStarUpgradeData(string itemID) { return Find(petItemStarUpgradeDataDictionary, itemID); }

        /// <summary>
        /// The one-click upgrade products of characters and pets, by reference number.
        /// </summary>
        public UpgradeProductData GetGeneralUpgradeProductData(int itemRefID)
        {
            // A linear search over character rows, then pet rows, so a character product wins when
            // both share a reference number.
            return generalUpgradeProductItems.FirstOrDefault(x => x.ItemRefID == itemRefID);
        }

        public UpgradeProductData GetGeneralUpgradeProductData(string itemID)
        {
            return generalUpgradeProductItems.FirstOrDefault(x => x.ItemID == itemID);
        }

        /// <summary>
        /// All four slots share one dictionary, so an ID finds its row whatever slot it belongs to.
        /// </summary>
        public AccessoryItemData GetAccessoryData(string itemID) { return Find(accessoryDictionary, itemID); }

        public SpecialItemData GetSpecialItemData(string itemID) { return Find(specialItemDataDictionary, itemID); }

        /// <summary>
        /// No sheet of the tables holds feature-unlock items, so there is none to find.
        /// </summary>
        public FeatureUnlockItemData GetFeatureUnlockItemData(string itemID) { return null; }

        /// <summary>
        /// No sheet of the tables holds in-app purchase rows, so there is none to find.
        /// </summary>
        public IAPData GetIAPData(string productID) { return null; }

        #endregion

        #region Skills

        public ActiveSkillItemData GetActiveSkillItemData(string skillID) { return Find(activeSkillItemDataDictionary, skillID); }

        public PetSkillData GetPetSkillData(string skillID) { return Find(petSkillDataDictionary, skillID); }

        public ActiveSkillInfoItemData GetActiveSkillInfoItemData(SkillType type) { return Find(activeSkillInfoItemDataDictionary, type); }

        public AbilitySkillInfoItemData GetAbilitySkillInfoItemData(ModifyDataType type) { return Find(abilitySkillInfoItemDataDictionary, type); }

        public AttackData GetAttackData(string attackID) { return Find(attackDataDictionary, attackID); }

        public CharacterPhraseItem GetPhraseItem(CharacterEnum character) { return Find(phraseItemDictionary, character); }

        #endregion

        #region Shop

        public ShopItemData GetShopItemData(int shopID) { return Find(shopItemDataDictionary, shopID); }

        public ProductData GetProductData(string productID) { return Find(productDataDictionary, productID); }

        public AdvertisementItem GetAdvertisementItemData(string itemID) { return Find(advertisementItemDictionary, itemID); }

        public AdvertisementItem GetAdvertisementItemData(AdCategory category)
        {
            // Returns the first advertisement row with that category, in the dictionary's
            // enumeration order, or null.
            return advertisementItemDictionary.Values.FirstOrDefault(x => x.Category == category);
        }

        public Gachabox GetGachabox(GachaboxType type) { return Find(gachaboxDictionary, type); }

        public TimeGachaboxConfig GetTimeGachaboxConfig(TimeGachaboxType type) { return Find(timeGachaboxConfigDictionary, type); }

        public TimeGachabox GetTimeGachabox(TimeGachaboxType type) { return Find(timeGachaboxDictionary, type); }

        public QuestionGachabox GetQuestionGachabox(QuestionGroup group) { return Find(questionGachaboxDictionary, group); }

        public QuestionItemData GetQuestionItemData(QuestionGroup group, string itemID)
        {
            // The group must be one of the five built in Init. For any other value
            // GetQuestionGachabox returns null, and reading EntryList throws. Otherwise this
            // returns the first entry with that ItemID, or null.
            return GetQuestionGachabox(group).EntryList.FirstOrDefault(x => x.ItemID == itemID);
        }

        public DailyRewardData GetDailyRewardData(int day) { return Find(dailyRewardDataDictionary, day); }

        #endregion

        #region Missions

        public KPIConfig GetKPIConfig(KPIType type) { return Find(kpiConfigDictionary, type); }

        /// <summary>
        /// Returns the same object as GetKPIConfig for the same type.
        /// </summary>
        public KPIConfig GetKPIConfigData(KPIType type) { return GetKPIConfig(type); }

        public DailyMissionData GetDailyMissionData(int missionID) { return Find(dailyMissionDataDictionary, missionID); }

        public StarMissionData GetStarMissionData(int missionID) { return Find(starMissionDataDictionary, missionID); }

        public ActivityMissionData GetActivityMissionData(int missionID) { return Find(activityMissionDataDictionary, missionID); }

        public AchievementActivityMissionData GetAchievementActivityMissionData(int missionID) { return Find(achievementActivityMissionDataDictionary, missionID); }

        public AchievementMissionData GetAchievementMissionData(int missionID) { return Find(achievementMissionDataDictionary, missionID); }

        public AchievementRewardData GetAchievementRewardData(string rewardID) { return Find(achievementRewardDataDictionary, rewardID); }

        public TutorialMissionData GetTutorialData(int missionID) { return Find(tutorialMissionDic, missionID); }

        /// <summary>
        /// A VIP level's mission has the level as its MissionID.
        /// </summary>
        public VipData GetVipData(int vipLevel) { return Find(vipDataDictionary, vipLevel); }

        #endregion

        #region Levels

        public LevelData GetLevelData(int levelID) { return Find(levelDataDictionary, levelID); }

        public LevelChapterData GetLevelChapterData(int chapterID) { return Find(levelChapterDataDictionary, chapterID); }

        public LevelChapterStarItemData GetLevelChapterStarItemData(int treasureID) { return Find(levelChapterStarItemDataDictionary, treasureID); }

        public FpsSpawnConfigData GetSpawnConfigData(int levelID) { return Find(fpsSpawnConfigDictionary, levelID); }

        public LadderGroupData GetLadderGroupData(LadderTournamentGroup group) { return Find(ladderGroupDataDictionary, group); }

        public LadderMissionData GetLadderMissionData(int missionID) { return Find(ladderMissionDataDictionary, missionID); }

        public LadderRewardData GetLadderRewardData(string rewardName) { return Find(ladderRewardDataDictionary, rewardName); }

        #endregion

        #region Hint texts

        /// <summary>
        /// Static, but it reads the shared instance, so Init must have run on it first; otherwise
        /// hintTextItems is null and this throws.
        /// </summary>
        public static string GetHintText(string key)
        {
            return Text(Instance.hintTextItems.HintTextItems, key);
        }

        /// <summary>
        /// Each result type has its own text table. A result value with no row gives null rather
        /// than an exception.
        /// </summary>
        public string GetInventoryResultHintText(InventoryResult result) { return Text(hintTextItems.InventoryResultHintItems, result); }

        public string GetMissionResultHintText(MissionResult result) { return Text(hintTextItems.MissionResultHintItems, result); }

        public string GetSelectionResultHintText(SelectionResult result) { return Text(hintTextItems.SelectionResultHintItems, result); }

        public string GetDailyRewardResultHintText(DailyRewardResult result) { return Text(hintTextItems.DailyRewardResultHintItems, result); }

        public string GetRankResultHintText(RankResult result) { return Text(hintTextItems.RankResultHintItems, result); }

        public string GetAccountResultHintItems(AccountResult result) { return Text(hintTextItems.AccountResultHintItems, result); }

        private static string Text<K>(Dictionary<K, HintTextItemData> texts, K key)
        {
            // Find returns null for a key with no row, so the null test below turns a missing text
            // into a null string.
            HintTextItemData text = Find(texts, key);
            return text == null ? null : text.ItemText;
        }

        #endregion
    }
}
