/*
 * Grants items to the local player and tracks story-level progress. A generic item request goes to
 * a per-type handler, which looks up the item's definition in gameData and writes to the
 * inventory, the player's currencies, payment state or feature flags. Most handlers also post KPI
 * events to objectiveManager. Packages, pet duplicates and currency extras lead back into other
 * handlers, so one grant can change several parts of the state. The level half keeps
 * state.LevelStates and state.LevelChapterStates in step with gameData, clamps end-of-level
 * reports, turns them into star ratings, and moves the UnlockedLevels and UnlockedLevelChapters
 * counters forward.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using ILogger = DevTools.Logger.ILogger;

namespace Gravity.DravoRo
{
    public partial class LocalServerService : IServerService
    {
        /// <summary>
        /// One static logger is shared by every instance, tagged with this class's type so its
        /// messages show where they came from.
        /// </summary>
        private static readonly ILogger logger = new UnityLogger(typeof(LocalServerService));

        /// <summary>
        /// Holds a single LocalServerService; the runtime runs the static constructor once, on the
        /// first access to Nested, so the instance is not built until then.
        /// </summary>
        private class Nested
        {
            internal static readonly LocalServerService instance;

            static Nested()
            {
                instance = new LocalServerService();
            }
        }

        public enum NetworkMode
        {
            Offline = 0,
            Online = 1
        }

        /// <summary>
        /// Grants a count of an item named by type and ID. Currency multiplies the definition's
        /// Amount by the count (Amount 50, amount 3 gives 150) and calls the typed AddCurrency
        /// overload, so Extra is not followed on this path. Fragments and special items pass the
        /// count straight through. Any other type is granted one at a time through the IItemData
        /// overload, so an amount of zero or less grants nothing.
        /// </summary>
        private void AddItem(ItemType itemType, string itemID, int amount)
        {
            if (itemType == ItemType.Currency)
            {
                var currencyItemData = gameData.GetCurrencyItemData(itemID);
                if (currencyItemData == null)
                {
                    logger.Error("Invalid currency item {0}", itemID);
                    return;
                }
                var currencyAmount = currencyItemData.Amount * amount;
                AddCurrency(currencyItemData.CurrencyType, currencyAmount);
            }
            else if (itemType == ItemType.Fragment)
            {
                var fragmentItemData = gameData.GetFragmentItemData(itemID);
                if (fragmentItemData == null)
                {
                    logger.Error("Invalid fragment item {0}", itemID);
                    return;
                }
                AddFragmentItem(fragmentItemData, amount);
            }
            else if (itemType == ItemType.SpecialItem)
            {
                var specialItemData = gameData.GetSpecialItemData(itemID);
                if (specialItemData == null)
                {
                    logger.Error("Invalid special item {0}", itemID);
                    return;
                }
                AddSpecialItem(specialItemData, amount);
            }
            else
            {
                var itemData = new ItemReferenceData(itemType, itemID);
                for (int i = 0; i < amount; ++i)
                {
                    AddItem(itemData);
                }
            }
        }

        /// <summary>
        /// Routes one item to its handler by ItemType after looking up the definition by ItemID.
        /// None and Gachabox do nothing, and an unknown type is logged as an error. Most handlers
        /// start with CheckItemData against the expected type, which keeps a bad lookup from
        /// reaching the inventory.
        /// </summary>
        public void AddItem(IItemData itemData)
        {
            if (itemData == null)
            {
                logger.Warn("ItemData is null");
                return;
            }

            switch (itemData.ItemType)
            {
                case ItemType.None:
                    break;
                case ItemType.Heart:
                    {
                        var heartItemData = gameData.GetHeartItemData(itemData.ItemID);
                        AddHeart(heartItemData);
                    }
                    break;
                case ItemType.Currency:
                    {
                        var currencyItemData = gameData.GetCurrencyItemData(itemData.ItemID);
                        AddCurrency(currencyItemData);
                    }
                    break;
                case ItemType.Character:
                    {
                        var characterItemData = gameData.GetCharacterItemData(itemData.ItemID);
                        AddCharacterItem(characterItemData);
                    }
                    break;
                case ItemType.PowerUpItem:
                    {
                        var itemDataPowerUp = gameData.GetPowerUpItemData(itemData.ItemID);
                        AddPowerUpItem(itemDataPowerUp);
                    }
                    break;
                case ItemType.PickUpItem:
                    {
                        var itemDataPickUp = gameData.GetPickUpItemData(itemData.ItemID);
                        AddPickUpItem(itemDataPickUp);
                    }
                    break;
                case ItemType.Fragment:
                    {
                        var itemDataFragment = gameData.GetFragmentItemData(itemData.ItemID);
                        AddFragmentItem(itemDataFragment);
                    }
                    break;
                case ItemType.Pet:
                    {
                        var petItem = gameData.GetPetItemData(itemData.ItemID);
                        AddPetItem(petItem);
                    }
                    break;
                case ItemType.Accessory:
                    {
                        var accessoryData = gameData.GetAccessoryData(itemData.ItemID);
                        AddAccessoryData(accessoryData);
                    }
                    break;
                case ItemType.Gachabox:
                    break;
                case ItemType.Package:
                    {
                        var packageData = gameData.GetPackageItemData(itemData.ItemID);
                        AddPackage(packageData);
                    }
                    break;
                case ItemType.FeatureUnlock:
                    {
                        var featureUnlockItemData = gameData.GetFeatureUnlockItemData(itemData.ItemID);
                        AddFeatureUnlockItem(featureUnlockItemData);
                    }
                    break;
                case ItemType.SpecialItem:
                    {
                        var specialItemData = gameData.GetSpecialItemData(itemData.ItemID);
                        AddSpecialItem(specialItemData);
                    }
                    break;
                default:
                    logger.Error("Unhandled item type {0}", itemData.ItemType);
                    break;
            }

        }


        /// <summary>
        /// Power-up and pick-up items go to the inventory with no KPI event.
        /// </summary>
        private void AddPowerUpItem(PowerUpItemData data)
        {
            if (!CheckItemData(data, ItemType.PowerUpItem))
            {
                return;
            }

            inventory.AddPowerUpItem(data);
        }

        private void AddPickUpItem(PickUpItemData data)
        {
            if (!CheckItemData(data, ItemType.PickUpItem))
            {
                return;
            }

            inventory.AddPickUpItem(data);

        }

        /// <summary>
        /// Diamonds go to AddRuble. Gold goes to AddGold and also posts a Coin KPI event with the
        /// same amount. If Extra names another currency item, that item is looked up and granted by
        /// calling this method again, so a chain of extras is paid out link by link. The extra is
        /// still granted when this item's own currency type was rejected.
        /// </summary>
        private void AddCurrency(CurrencyItemData currencyItemData)
        {
            if (!CheckItemData(currencyItemData, ItemType.Currency))
            {
                return;
            }


            if (currencyItemData.CurrencyType == CurrencyType.Diamond)
            {
                AddRuble(currencyItemData.Amount);
            }
            else if (currencyItemData.CurrencyType == CurrencyType.Gold)
            {
                AddGold(currencyItemData.Amount);
                objectiveManager.PostEvent(KPIType.Coin, currencyItemData.Amount);
            }
            else
            {
                logger.Warn("Invalid currency type {0}", currencyItemData.CurrencyType);
            }

            if (currencyItemData.Extra != null)
            {
                var extraCurrencyData = gameData.GetCurrencyItemData(currencyItemData.Extra);
                AddCurrency(extraCurrencyData);
            }
        }

        /// <summary>
        /// Same split by currency as the overload above, but the caller gives the amount, and there
        /// is no type check and no Extra lookup.
        /// </summary>
        private void AddCurrency(CurrencyType currencyType, int amount)
        {
            if (currencyType == CurrencyType.Diamond)
            {
                AddRuble(amount);
            }
            else if (currencyType == CurrencyType.Gold)
            {
                AddGold(amount);
                objectiveManager.PostEvent(KPIType.Coin, amount);
            }
            else
            {
                logger.Warn("Invalid currency type {0}", currencyType);
                return;
            }
        }

        /// <summary>
        /// Each entry in the package goes through the three-argument AddItem with its own amount,
        /// so a package can hold currency stacks, fragment counts, or other types that are granted
        /// one at a time, including further packages.
        /// </summary>
        public void AddPackage(PackageItemData packageItemData)
        {
            if (!CheckItemData(packageItemData, ItemType.Package))
            {
                return;
            }

            foreach (var item in packageItemData.Data)
            {
                AddItem(item.GetItemRef(), item.Amount);
            }
        }

        /// <summary>
        /// Sets the item's flag bits on the player through UnlockFeature; bits that are already set
        /// stay set.
        /// </summary>
        public void AddFeatureUnlockItem(FeatureUnlockItemData featureUnlockItemData)
        {
            if (!CheckItemData(featureUnlockItemData, ItemType.FeatureUnlock))
            {
                return;
            }

            var flag = featureUnlockItemData.FeatureUnlockFlag;
            UnlockFeature(flag);
        }

        /// <summary>
        /// Only TimeGachabox uses amount. The other categories overwrite one PaymentState field
        /// with the item's ExtraInfo value, so granting the same item twice leaves the same value
        /// and does not stack it.
        /// </summary>
        public void AddSpecialItem(SpecialItemData specialItemData, int amount = 1)
        {

            if (!CheckItemData(specialItemData, ItemType.SpecialItem))
            {
                return;
            }


            switch (specialItemData.ItemCategory)
            {
                case SpecialItemData.Category.DoubleDailyReward:
                    player.PaymentState.DailyRewardFactor = specialItemData.ExtraInfo.IntValue;
                    break;
                case SpecialItemData.Category.GoldOnSaleDiscount:
                    player.PaymentState.CoinSaleDiscount = specialItemData.ExtraInfo.FloatValue;
                    break;
                case SpecialItemData.Category.HeartOnSaleDiscount:
                    player.PaymentState.HeartSaleDiscount = specialItemData.ExtraInfo.FloatValue;
                    break;
                case SpecialItemData.Category.TimeGachabox:
                    CollectTimeGachbox(amount);
                    break;
                default:
                    logger.Warn("Invalid category {0}", specialItemData.ItemCategory);
                    break;
            }
        }

        /// <summary>
        /// A character the inventory already has is skipped with a warning and posts no KPI. A new
        /// character is added, counted with GetRoleCount, and also gets its DefaultWeaponID weapon
        /// through AddWeaponItem.
        /// </summary>
        public void AddCharacterItem(CharacterItemData characterItemData)
        {
            if (!CheckItemData(characterItemData, ItemType.Character))
            {
                return;
            }

            var character = inventory.GetCharacterItemByItemID(characterItemData.ItemID);
            if (character != null)
            {
                logger.Warn("Character {0} already added.", characterItemData.ItemID);
                return;
            }

            inventory.AddCharacter(characterItemData);
            objectiveManager.PostEvent(KPIType.GetRoleCount, 1);
            AddWeaponItem(gameData.GetWeaponItemData(characterItemData.DefaultWeaponID));
            return;
        }



        /// <summary>
        /// Adds a weapon unless one with the same item ID is already in the inventory. Each new
        /// weapon posts GetWeaponCount. This method has no CheckItemData step.
        /// </summary>
        private void AddWeaponItem(WeaponItemData weaponData)
        {
            string itemID = weaponData.ItemID;
            WeaponItem weapon = inventory.GetWeaponItemByItemID(itemID);
            if (weapon != null)
            {
                logger.Warn("Character weapon {0} already added.", weaponData.ItemID);
                return;
            }

            inventory.AddWeapon(weaponData);
            objectiveManager.PostEvent(KPIType.GetWeaponCount, 1);
            return;
        }

        /// <summary>
        /// The whole amount goes into the inventory in one call. Pet and PetExchange fragments post
        /// GetPetFragmentCount with that amount, weapon fragments post GetRoleUpStarFragment, and
        /// other fragment types post nothing.
        /// </summary>
        private void AddFragmentItem(FragmentItemData fragmentData, int amount = 1)
        {
            if (!CheckItemData(fragmentData, ItemType.Fragment))
            {
                return;
            }

            inventory.AddFragment(fragmentData, amount);
            if (fragmentData.Type == FragmentType.Pet || fragmentData.Type == FragmentType.PetExchange)
            {
                objectiveManager.PostEvent(KPIType.GetPetFragmentCount, amount);
            }
            else if (fragmentData.Type == FragmentType.Weapon)
            {
                objectiveManager.PostEvent(KPIType.GetRoleUpStarFragment, amount);
            }
        }

        /// <summary>
        /// A first copy of a pet is added and counted with GetPetCount. A duplicate becomes
        /// ConvertFragmentAmount fragments of ConvertFragmentID instead; for example, 10 pet
        /// fragments, which through AddFragmentItem also post GetPetFragmentCount 10. If the
        /// fragment ID has no definition, the duplicate gives nothing.
        /// </summary>
        private void AddPetItem(PetItemData petItemData)
        {
            if (!CheckItemData(petItemData, ItemType.Pet))
            {
                return;
            }

            var petItem = inventory.GetPetItemByItemID(petItemData.ItemID);
            if (petItem == null)
            {
                inventory.AddPet(petItemData);
                objectiveManager.PostEvent(KPIType.GetPetCount, 1);
            }
            else
            {
                // convert to fragment
                var fragmentID = petItemData.ConvertFragmentID;
                var fragmentAmount = petItemData.ConvertFragmentAmount;
                var fragmentData = gameData.GetFragmentItemData(fragmentID);
                if (fragmentData == null)
                {
                    logger.Error("Invalid fragment ID {0}", fragmentID);
                    return;
                }
                AddFragmentItem(fragmentData, fragmentAmount);
            }
        }

        /// <summary>
        /// Accessories stack: the first copy creates the entry, later copies raise its count by
        /// one. Every grant posts GetAccessoryCount, plus one slot-specific KPI for Fashion, Head,
        /// Back or Shoes; other types get only the general count.
        /// </summary>
        private void AddAccessoryData(AccessoryItemData accessoryData)
        {
            if (!CheckItemData(accessoryData, ItemType.Accessory))
            {
                return;
            }

            var accessoryItem = inventory.GetAccessoryItemByItemID(accessoryData.ItemID);
            if (accessoryItem == null)
            {
                inventory.AddAccesoryItem(accessoryData);
            }
            else
            {
                inventory.AddAccessoryItemCount(accessoryData, 1);
            }
            objectiveManager.PostEvent(KPIType.GetAccessoryCount, 1);

            switch (accessoryData.Type)
            {
                case AccessoryType.Fashion:
                    objectiveManager.PostEvent(KPIType.GetFashionCount, 1);
                    break;
                case AccessoryType.Head:
                    objectiveManager.PostEvent(KPIType.GetHatCount, 1);
                    break;
                case AccessoryType.Back:
                    objectiveManager.PostEvent(KPIType.GetBackpackCount, 1);
                    break;
                case AccessoryType.Shoes:
                    objectiveManager.PostEvent(KPIType.GetShoesCount, 1);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Grants the item set for the receipt's product ID in the IAP data, through the generic
        /// dispatcher.
        /// </summary>
        public void AddInAppPurchase(IReceipt receipt)
        {
            var iapData = gameData.GetIAPData(receipt.ProductID);
            AddItem(iapData.Item);
        }

        private void BeginFeatureUnlockMission()
        {
        }


        /// <summary>
        /// Finishing a feature-unlock mission sets that mission's feature bits, the same as a
        /// FeatureUnlock item.
        /// </summary>
        private void HandleFeatureUnlockMissionCompleted(FeatureUnlockMissionData missionData)
        {
            logger.Info("FeatureUnlockMission {0} completed, unlock feature {1}", missionData.MissionID, missionData.Feature);
            UnlockFeature(missionData.Feature);
        }

        /// <summary>
        /// True if any bit of the given flag is set. For a combined flag such as A|B, having only A
        /// unlocked is enough.
        /// </summary>
        private bool CheckFeatureUnlocked(FeatureUnlockFlag feature)
        {
            return (player.FeatureUnlock & feature) != 0;
        }

        /// <summary>
        /// OR sets the bits and leaves all others as they were.
        /// </summary>
        private void UnlockFeature(FeatureUnlockFlag feature)
        {
            player.FeatureUnlock |= feature;
        }

        /// <summary>
        /// AND with the complement clears only the given bits; a bit that was already clear stays
        /// clear.
        /// </summary>
        private void LockFeature(FeatureUnlockFlag feature)
        {
            player.FeatureUnlock &= ~feature;
        }

        /// <summary>
        /// Brings saved progress in line with the current game data. Missing chapters are added
        /// with zero stars and no claimed rewards, and missing levels with ChallengeCount from
        /// data. Saved entries whose ID is gone from the data are removed. The removals go into
        /// toBeRemoved first because removing from a Dictionary during its own foreach throws
        /// InvalidOperationException.
        /// </summary>
        private void BeginLevel()
        {
            // setup LevelChapter
            List<int> toBeRemoved = new List<int>();
            foreach (var item in gameData.levelChapterDataDictionary)
            {
                if (state.LevelChapterStates.ContainsKey(item.Key))
                {
                    continue;
                }

                LevelChapterState levelChapter = new LevelChapterState()
                {
                    LevelChapterID = item.Value.ChapterID,
                    LevelChapterStarNumber = 0,
                    ClaimState = ClaimLevelChapterRewardFlag.None,
                };

                state.LevelChapterStates.Add(item.Value.ChapterID, levelChapter);
            }

            foreach (var item in state.LevelChapterStates)
            {
                if (!gameData.levelChapterDataDictionary.ContainsKey(item.Key))
                {
                    toBeRemoved.Add(item.Key);
                }
            }

            foreach (var item in toBeRemoved)
            {
                state.LevelChapterStates.Remove(item);
            }
            // The list is cleared so it can hold the level IDs collected next.
            toBeRemoved.Clear();


            // setup Level
            foreach (var item in gameData.levelDataDictionary)
            {
                if (state.LevelStates.ContainsKey(item.Key))
                {
                    continue;
                }

                LevelState level = new LevelState()
                {
                    LevelID = item.Value.LevelID,
                    ChallengeCount = item.Value.ChallengeCount
                };

                state.LevelStates.Add(item.Value.LevelID, level);
            }

            foreach (var item in state.LevelStates)
            {
                if (!gameData.levelDataDictionary.ContainsKey(item.Key))
                {
                    toBeRemoved.Add(item.Key);
                }
            }

            foreach (var item in toBeRemoved)
            {
                state.LevelStates.Remove(item);
            }
            toBeRemoved.Clear();
        }

        /// <summary>
        /// Chapters count as unlocked by number: with UnlockedLevelChapters at 2, levels in
        /// chapters 1 and 2 are open and a level in chapter 3 is not.
        /// </summary>
        private bool CheckLevelChapterUnlocked(int levelID)
        {
            var levelData = gameData.GetLevelData(levelID);
            if (levelData.ChapterID <= state.UnlockedLevelChapters)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// When replaying a level below UnlockedLevels, only the cached level moves. When the level
        /// is the furthest one reached, UnlockedLevels goes up by one and the cache points there,
        /// which relies on the next level's ID being one higher. The last level of a chapter
        /// unlocks nothing here; UnlockNextChapter handles that step. Example: chapter levels 1 to
        /// 5 with UnlockedLevels 5 and current level 5 leaves the state as it is.
        /// </summary>
        private void UnlockNextLevel(LevelData currentData)
        {
            if (currentData == null)
            {
                return;
            }

            if (currentData.LevelID < state.UnlockedLevels)
            {
                // already unlocked
                player.CacheLevelID = currentData.LevelID;
                return;
            }

            var chapterData = gameData.GetLevelChapterData(currentData.ChapterID);
            var max = chapterData.levelIDs.Max();

            if (currentData.LevelID < max)
            {
                state.UnlockedLevels++;
                player.CacheLevelID = state.UnlockedLevels;
                objectiveManager.PostEvent(KPIType.StoryLevelTo, state.UnlockedLevels);
                return;
            }
        }

        /// <summary>
        /// Opens the next chapter only after every guard passes. The next ID must be within the
        /// count of chapter states, so chapters are taken to be numbered from 1. The current
        /// chapter's highest level must have at least one star. The next chapter must have state,
        /// must not already be unlocked, and its UnlockStarNumber must be met by LevelStarAmount.
        /// Example: chapter 1 is levels 1 to 10, level 10 has a star, with 25 stars owned and 20
        /// needed UnlockedLevelChapters goes from 1 to 2 and UnlockedLevels from 10 to 11, opening
        /// chapter 2's first level.
        /// </summary>
        private void UnlockNextChapter(LevelData currentData)
        {
            int nextChapterID = currentData.ChapterID + 1;
            if (nextChapterID > state.LevelChapterStates.Count)
            {
                return;
            }

            var chapterData = gameData.GetLevelChapterData(currentData.ChapterID);
            var maxLevelID = chapterData.levelIDs.Max();
            LevelState maxLevelState;
            if (!state.LevelStates.TryGetValue(maxLevelID, out maxLevelState))
            {
                return;
            }

            if (maxLevelState.BestStarLevel == LevelStarNumber.None)
            {
                return;
            }

            LevelChapterState chapterState = null;
            if (!state.LevelChapterStates.TryGetValue(nextChapterID, out chapterState))
            {
                return;
            }

            if (nextChapterID <= state.UnlockedLevelChapters)
            {
                // already unlocked
                return;
            }

            var nextChapterData = gameData.GetLevelChapterData(nextChapterID);
            if (state.LevelStarAmount < nextChapterData.UnlockStarNumber)
            {
                return;
            }

            state.UnlockedLevelChapters++;
            state.UnlockedLevels++;
            objectiveManager.PostEvent(KPIType.StoryLevelTo, state.UnlockedLevels);
        }

        /// <summary>
        /// Levels are unlocked by ID order: every level with an ID at or below UnlockedLevels is
        /// open.
        /// </summary>
        private bool CheckLevelUnlocked(int levelID)
        {
            if (levelID <= state.UnlockedLevels)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Rebuilds the client's values, keeping only KPIs whose config category is Level and
        /// raising negative values to zero (for example, -3 becomes 0). Other entries are dropped
        /// before any star rating or objective logic sees the message. Add cannot meet a duplicate
        /// key because the source keys are already unique.
        /// </summary>
        private void VerifyStoryLevelEndMessage(StoryLevelEndMessage message)
        {
            var values = new Dictionary<KPIType, int>();
            foreach (var item in message.valueDictionary)
            {
                var config = gameData.GetKPIConfig(item.Key);
                if (config.Category != KPICategory.Level)
                {
                    continue;
                }
                var value = Math.Max(0, item.Value);
                values.Add(item.Key, value);
            }
            message.valueDictionary = values;
        }

        /// <summary>
        /// Same filtering and clamping as the story version, applied to endless-mode reports.
        /// </summary>
        private void VerifyEndlessLevelEndMessage(EndlessLevelEndMessage message)
        {
            var values = new Dictionary<KPIType, int>();
            foreach (var item in message.valueDictionary)
            {
                var config = gameData.GetKPIConfig(item.Key);
                if (config.Category != KPICategory.Level)
                {
                    continue;
                }
                var value = Math.Max(0, item.Value);
                values.Add(item.Key, value);
            }
            message.valueDictionary = values;
        }

        /// <summary>
        /// A level that was not cleared, or whose task KPI is missing from the report, gets no
        /// stars. Otherwise the value is tested against the three-star target first and then lower
        /// ones, and the first that passes decides. Example with GreaterEqual and targets C=1000,
        /// B=500, A=100: a value of 600 fails C, passes B, and gives Two.
        /// </summary>
        private LevelStarNumber EvaluateLevelStarNumber(LevelData levelData, StoryLevelEndMessage message)
        {
            // C -> B -> A -> None
            LevelStarNumber result = LevelStarNumber.None;

            if (!message.valueDictionary.ContainsKey(levelData.TaskType))
            {
                return result;
            }

            if (!message.isClearLevel)
            {
                return result;
            }

            var type = levelData.TaskType;
            var value = message.valueDictionary[type];
            if (CheckLevelStarMissionDone(type, value, levelData.TargetValueC))
            {
                result = LevelStarNumber.Three;
            }
            else if (CheckLevelStarMissionDone(type, value, levelData.TargetValueB))
            {
                result = LevelStarNumber.Two;
            }
            else if (CheckLevelStarMissionDone(type, value, levelData.TargetValueA))
            {
                result = LevelStarNumber.One;
            }
            return result;
        }

        /// <summary>
        /// Raises the rating one step and stops at Three; a value outside the four known ones is
        /// returned as it is.
        /// </summary>
        private LevelStarNumber PromoteLevelStarNumber(LevelStarNumber currentResult)
        {
            switch (currentResult)
            {
                case LevelStarNumber.None:
                    return LevelStarNumber.One;
                case LevelStarNumber.One:
                    return LevelStarNumber.Two;
                case LevelStarNumber.Two:
                case LevelStarNumber.Three:
                    return LevelStarNumber.Three;
                default:
                    return currentResult;
            }
        }

        /// <summary>
        /// The KPI's config chooses the comparison, so the same target can mean a minimum or a
        /// maximum. With Less and a target of 60, a value of 45 passes and 60 does not. An unknown
        /// function is logged and counts as not done.
        /// </summary>
        private bool CheckLevelStarMissionDone(KPIType type, int currentValue, int targetValue)
        {
            var kpiConfig = gameData.GetKPIConfig(type);
            var function = kpiConfig.Function;

            switch (function)
            {
                case KPICompleteFunction.Never:
                    return false;
                case KPICompleteFunction.Less:
                    return currentValue < targetValue;
                case KPICompleteFunction.LessEqual:
                    return currentValue <= targetValue;

                case KPICompleteFunction.Greater:
                    return currentValue > targetValue;
                case KPICompleteFunction.GreaterEqual:
                    return currentValue >= targetValue;

                case KPICompleteFunction.Equal:
                    return currentValue == targetValue;
                case KPICompleteFunction.NotEqual:
                    return currentValue != targetValue;

                case KPICompleteFunction.Always:
                    return true;

                default:
                    logger.Error("Unsupported function {0}", kpiConfig.Function);
                    return false;
            }

        }

        /// <summary>
        /// Adds up each level's best rating as 1 to 3 stars; for example, levels at Three, One and
        /// None give 4.
        /// </summary>
        private int GetLevelTotalStarNumber()
        {
            int n = 0;
            foreach (var item in state.LevelStates)
            {
                n += ConvertLevelStarNumber(item.Value.BestStarLevel);
            }
            return n;
        }

        private int ConvertLevelStarNumber(LevelStarNumber level)
        {
            int n = 0;
            switch (level)
            {
                case LevelStarNumber.None:
                    break;
                case LevelStarNumber.One:
                    n = 1;
                    break;
                case LevelStarNumber.Two:
                    n = 2;
                    break;
                case LevelStarNumber.Three:
                    n = 3;
                    break;
                default:
                    break;
            }
            return n;
        }

        /// <summary>
        /// Counts only levels whose best rating is Three, whatever their other results.
        /// </summary>
        private int GetLevelThreeStarNumber()
        {
            int n = 0;
            foreach (var item in state.LevelStates)
            {
                if (item.Value.BestStarLevel == LevelStarNumber.Three)
                {
                    n++;
                }
            }
            return n;
        }

        /// <summary>
        /// Draws one threshold per call and shares it across all entries. An entry takes part only
        /// if its own Threshold is at least that draw, so entries with a higher Threshold drop out
        /// less often. Its amount is drawn between MinAmount and MaxAmount, with the +1 letting
        /// MaxAmount itself come up, and a draw of zero or less adds no reward. Example: a draw of
        /// 40 keeps an entry with Threshold 50 and skips one with 30.
        /// </summary>
        private List<Reward> GenerateLevelRandomRewardList(LevelData levelData)
        {
            var list = new List<Reward>();
            var threshold = random.Next(levelData.ThresholdRange.MinValue, levelData.ThresholdRange.MaxValue);
            foreach (var item in levelData.RandomRewards)
            {
                if (item.Threshold >= threshold)
                {
                    var value = random.Next(item.MinAmount, item.MaxAmount + 1);
                    if (value > 0)
                    {
                        var reward = new Reward(item.ItemRef, value);
                        list.Add(reward);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Compares by the enum's underlying integer values and returns the larger one as a
        /// LevelStarNumber.
        /// </summary>
        private LevelStarNumber Max(LevelStarNumber lhs, LevelStarNumber rhs)
        {
            var value = Math.Max((int)lhs, (int)rhs);
            return (LevelStarNumber)value;
        }
    }
}
