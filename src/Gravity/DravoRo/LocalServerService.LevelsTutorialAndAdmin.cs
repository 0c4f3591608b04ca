/*
 * Runs the local server's side of story and endless levels, tutorial progress, ladder promotion
 * rewards and admin commands against the in-memory player, inventory and state. Most public
 * requests check their preconditions in a fixed order and answer the first failure through
 * clientService with a result code. When every check passes they change the data, then save, sync
 * and send a success reply. Story and endless levels work in pairs: a start call sets a started
 * flag (and, for story levels, the level ID), and the matching end call needs that flag, grants
 * rewards and clears it. Paths that grant currency snapshot gold and diamond first and report only
 * positive changes to AnalyticsManager after replying.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Gravity;
using DevTools;

namespace Gravity.DravoRo
{
    public partial class LocalServerService : IServerService
    {
        /// <summary>
        /// Only characters and pets can be exchanged here; any other item type gets an
        /// InvalidItemType reply and nothing changes.
        /// </summary>
        public void ExchangeItem(ItemType itemType, string itemID)
        {
            if (itemType == ItemType.Character)
            {
                ExchangeCharacter(itemID);
            }
            else if (itemType == ItemType.Pet)
            {
                ExchangePet(itemID);
            }
            else
            {
                clientService.RaiseReplyExchangeItemEvent(InventoryResult.InvalidItemType);
            }
        }

        /// <summary>
        /// Returns true when the inventory holds no item with this ID, for characters, weapons,
        /// pets and fragments. Any other item type falls through to default and returns false.
        /// </summary>
        private bool IsNewItem(ItemType itemType, string itemID)
        {
            bool isNew = false;
            switch (itemType)
            {
                case ItemType.Character:
                    isNew = inventory.GetCharacterItemByItemID(itemID) == null;
                    break;
                case ItemType.Weapon:
                    isNew = inventory.GetWeaponItemByItemID(itemID) == null;
                    break;
                case ItemType.Pet:
                    isNew = inventory.GetPetItemByItemID(itemID) == null;
                    break;
                case ItemType.Fragment:
                    isNew = inventory.GetFragmentItemByItemID(itemID) == null;
                    break;
                default:
                    break;
            }
            return isNew;
        }

        /// <summary>
        /// Checks run in this order: the treasure data exists, the chapter has enough stars, and
        /// the treasure's flag is not yet set. The first check that fails picks the MissionResult
        /// sent back with the treasure ID.
        /// </summary>
        public void ClaimLevelChapterStarTreasure(int treasureID)
        {
            LevelChapterStarItemData data = gameData.GetLevelChapterStarItemData(treasureID);
            // The chapter state is only looked up when the treasure data exists, because the
            // chapter ID comes from that data.
            LevelChapterState chapterState = data == null ? null : state.GetLevelChapterState(data.ChapterID);

            if (data == null)
            {
                clientService.RaiseReplyClaimLevelChapterStarTreasureEvent(MissionResult.InvalidMissionID, treasureID);
                return;
            }

            if (chapterState.LevelChapterStarNumber < data.TargetStarNumber)
            {
                clientService.RaiseReplyClaimLevelChapterStarTreasureEvent(MissionResult.UncompletedMission, treasureID);
                return;
            }

            // ClaimState is a bit mask with one flag per treasure of the chapter. For example,
            // ClaimState 0b001 and ClaimLevel 0b010 give 0 here, so the treasure is claimable, and
            // after the next line ClaimState becomes 0b011.
            if ((chapterState.ClaimState & data.ClaimLevel) != 0)
            {
                clientService.RaiseReplyClaimLevelChapterStarTreasureEvent(MissionResult.AlreadyClaimed, treasureID);
                return;
            }

            // The flag is set before any reward is added, so the claim mark and the rewards go
            // into the same save below.
            chapterState.ClaimState |= data.ClaimLevel;

            // Currency snapshots taken before rewards are added, so the analytics block at the end
            // can work out how much this claim added.
            long originalGold = player.Gold;
            long originalDiamond = player.Diamond;
            foreach (var reward in data.Rewards)
            {
                AddItem(reward.GetItemRef(), reward.Amount);
            }
            // All three stores are saved and then synced before the success reply, so the client
            // already holds the new data when it handles the reply.
            SavePlayer();
            SaveInventory();
            SaveState();

            SyncPlayer();
            SyncInventory();
            SyncState();
            clientService.RaiseReplyClaimLevelChapterStarTreasureEvent(MissionResult.Success, treasureID);

            // Only increases are reported. The same variable is reused for the diamond delta, and
            // only the diamond path also records a named currency reward.
            long goldChanged = player.Gold - originalGold;
            if (goldChanged > 0)
            {
                AnalyticsManager.Instance.CurrencyRecord("Gold", goldChanged, player.Gold, true);
            }
            goldChanged = player.Diamond - originalDiamond;
            if (goldChanged > 0)
            {
                AnalyticsManager.Instance.SetCurrencyReward("ClaimLevelStarReward", goldChanged, "LevelStarSuccess", player.Diamond);
                AnalyticsManager.Instance.CurrencyRecord("Diamond", goldChanged, player.Diamond, true);
            }
        }

        /// <summary>
        /// Runs the same chapter, level, data and state checks as StartStoryLevel, but sends no
        /// reply on failure or success. It skips the challenge-count and heart checks and spends no
        /// hearts. It only marks the level as started so that EndStoryLevel will accept the result,
        /// and it saves without syncing.
        /// </summary>
        public void FreeStartStoryLevel(int levelID)
        {
            if(!CheckLevelChapterUnlocked(levelID))
            {
                return;
            }

            if (!CheckLevelUnlocked(levelID))
            {
                return;
            }

            LevelData levelData = gameData.GetLevelData(levelID);
            if (levelData == null)
            {
                return;
            }

            LevelState levelState = state.GetLevelState(levelID);
            if (levelState == null) // Never play before
            {
                logger.Error("LevelState is null");
                return;
            }

            // EndStoryLevel reads these two fields; without them the next end call answers
            // NotStarted.
            startedStoryLevelID = levelID;
            storyLevelStarted = true;

            AnalyticsManager.Instance.MissionStart(levelID.ToString());

            SaveState();
            SavePlayer();
        }

        /// <summary>
        /// The order of the checks decides which LevelResult the client sees when several
        /// conditions fail at once; chapter lock is reported before level lock, and both before
        /// data and cost problems.
        /// </summary>
        public void StartStoryLevel(int levelID)
        {
            if (!CheckLevelChapterUnlocked(levelID))
            {
                clientService.RaiseReplyStartStoryLevelEvent(LevelResult.LockedLevelChapter);
                return;
            }

            if (!CheckLevelUnlocked(levelID))
            {
                clientService.RaiseReplyStartStoryLevelEvent(LevelResult.LockedLevel);
                return;
            }

            LevelData levelData = gameData.GetLevelData(levelID);
            if (levelData == null)
            {
                clientService.RaiseReplyStartStoryLevelEvent(LevelResult.InvalidLevelID);
                return;
            }

            LevelState levelState = state.GetLevelState(levelID);
            if (levelState == null) // Never play before
            {
                logger.Error("LevelState is null");
                clientService.RaiseReplyStartStoryLevelEvent(LevelResult.InvalidLevelID);
                return;
            }

            if (levelState.ChallengeCount <= 0)
            {
                clientService.RaiseReplyStartStoryLevelEvent(LevelResult.NotEnoughChallengeCount);
                return;
            }
            // Affordability is checked before DoUseHeart, so a refused start spends nothing.
            if (!CanAffordHeart(levelData.HeartCount))
            {
                clientService.RaiseReplyStartStoryLevelEvent(LevelResult.NotEnoughHeart);
                return;
            }
            DoUseHeart(levelData.HeartCount);

            startedStoryLevelID = levelID;
            storyLevelStarted = true;

            AnalyticsManager.Instance.MissionStart(levelID.ToString());

            // Clears FreeAdCount on every level state the player has, not only the level being
            // started.
            foreach (var item in state.LevelStates)
            {
                item.Value.FreeAdCount = 0;
            }
			
            SaveState();
            SavePlayer();

            SyncPlayer();
            SyncState();

            clientService.RaiseReplyStartStoryLevelEvent(LevelResult.Success);
        }

        /// <summary>
        /// Finishes the run started by StartStoryLevel or FreeStartStoryLevel. It posts every
        /// reported KPI and rates the run with a star result. On a failed run (no stars) it only
        /// records analytics. On a successful run it updates the level, chapter and total star
        /// counts, unlocks what comes next, grants random, fixed, first-clear and food rewards, and
        /// puts them in the reply. State and player are saved and the started flag is cleared
        /// either way.
        /// </summary>
        public void EndStoryLevel(StoryLevelEndMessage message)
        {
            if (!storyLevelStarted)
            {
                clientService.RaiseReplyEndStoryLevelEvent(LevelResult.NotStarted, null);
                return;
            }

            // Snapshots taken before any gold from the Coin KPI or item rewards is added.
            long originalGold = player.Gold;
            long originalDiamond = player.Diamond;
            LevelData levelData = gameData.GetLevelData(startedStoryLevelID);
            if (levelData == null)
            {
                clientService.RaiseReplyEndStoryLevelEvent(LevelResult.InvalidLevelID, null);
                return;
            }

            // Verify data
            VerifyStoryLevelEndMessage(message);

            KPIConfig config = null;
            // Each KPI is posted twice: once under its own type, and once under the RelatedType
            // from its KPI config, so objectives on either type advance.
            foreach (var keyValue in message.valueDictionary)
            {
                objectiveManager.PostEvent(keyValue.Key, keyValue.Value);
                config = gameData.GetKPIConfig(keyValue.Key);
                objectiveManager.PostEvent(config.RelatedType, keyValue.Value);
            }

            // A star result of None counts as a failed run: no stars, scores, challenge count or
            // rewards change, but state and player are still saved and the flag is cleared below.
            LevelStarNumber starNumber = EvaluateLevelStarNumber(levelData, message);

            LevelEndReplyMessage replyMessage = new LevelEndReplyMessage();

            if (starNumber == LevelStarNumber.None)
            {
                // 嗝屁了！
                AnalyticsManager.Instance.MissionFailed(startedStoryLevelID.ToString(), "Defeated");
            }
            else
            {
                AnalyticsManager.Instance.MissionCompleted(startedStoryLevelID.ToString());

                if (message.valueDictionary.ContainsKey(KPIType.Coin))
                {
                    AddGold(message.valueDictionary[KPIType.Coin]);
                }

                LevelState levelState = state.GetLevelState(startedStoryLevelID);
                LevelChapterState levelChapterState = state.GetLevelChapterState(levelData.ChapterID);

                // Taken before BestStarLevel is raised below; otherwise the first-clear rewards
                // could never be granted.
                bool firstClear = levelState.BestStarLevel == LevelStarNumber.None;
                // The chapter total counts each level's best result, so the old best is swapped
                // for the new one. For example, with a best worth 2 and a new result worth 3 the
                // chapter gains 1; a result no better than the best leaves the chapter total
                // unchanged.
                if (starNumber > levelState.BestStarLevel)
                {
                    levelChapterState.LevelChapterStarNumber -= (int)levelState.BestStarLevel;
                    levelChapterState.LevelChapterStarNumber += (int)starNumber;
                }

                // LastStarLevel always holds this run's result, while BestStarLevel only ever
                // rises.
                levelState.LastStarLevel = starNumber;
                levelState.BestStarLevel = Max(levelState.BestStarLevel, starNumber);

                // With no Score KPI, finalScore equals the current best, so BestScore stays the
                // same.
                int finalScore = levelState.BestScore;
                if (message.valueDictionary.ContainsKey(KPIType.Score))
                {
                    finalScore = message.valueDictionary[KPIType.Score];
                }
                levelState.BestScore = Math.Max(levelState.BestScore, finalScore);

                // Each successful run uses one challenge, and the count is floored at 0; for
                // example, 0 becomes -1 and is then set back to 0.
                int finalChallengeCount = levelState.ChallengeCount - 1;

                levelState.ChallengeCount = Math.Max(finalChallengeCount, 0);

                // 存储最新的总星数
                int starNumberNow = GetLevelTotalStarNumber();
                state.LevelStarAmount = starNumberNow;

                // Runs only on a successful run, after the level and chapter star counts and the
                // stored total are updated.
                UnlockNextLevel(levelData);
                UnlockNextChapter(levelData);

                // Objective events get the new total stars, the number of three-star levels, one
                // more finished story level, and the ID of the level just finished.
                objectiveManager.PostEvent(KPIType.LevelStarCount, starNumberNow);
                int threeStarLevelCount = GetLevelThreeStarNumber();
                objectiveManager.PostEvent(KPIType.DoneThreeStarCount, threeStarLevelCount);
                objectiveManager.PostEvent(KPIType.DoneStoryLevelCount, 1);
                objectiveManager.PostEvent(KPIType.DoneSomeOneStoryLevel, startedStoryLevelID);

                // The random rewards are rolled once here, and that same list is granted and sent
                // back in the reply.
                List<Reward> rewardList = GenerateLevelRandomRewardList(levelData);
                foreach (var reward in rewardList)
                {
                    AddItem(reward.GetItemRef(), reward.Amount);
                }

                foreach (var reward in levelData.FixedRewards)
                {
                    AddItem(reward.GetItemRef(), reward.Amount);
                }

                // First-clear rewards are granted only when the level had no star result before
                // this run.
                if (firstClear && levelData.FirstClearRewards != null)
                {
                    foreach (var reward in levelData.FirstClearRewards)
                    {
                        AddItem(reward.GetItemRef(), reward.Amount);
                    }
                }

                if (message.valueDictionary.ContainsKey(KPIType.DogFood))
                {
                    // The DogFood KPI value is granted as that many "PetFood_Small" fragments.
                    AddItem(ItemType.Fragment, "PetFood_Small", message.valueDictionary[KPIType.DogFood]);
                }

                // Only a successful run changes the inventory, so the inventory is saved and
                // synced inside this branch; state and player are saved below on both paths.
                SaveInventory();
                SyncInventory();

                // The reply lists the random rewards, then the fixed rewards, then any first-clear
                // rewards, all under FixedRewards. A failed run adds nothing to the list.
                replyMessage.FixedRewards.AddRange(rewardList);
                replyMessage.FixedRewards.AddRange(levelData.FixedRewards);
                if (firstClear && levelData.FirstClearRewards != null)
                {
                    replyMessage.FixedRewards.AddRange(levelData.FirstClearRewards);
                }
            }

            SaveState();
            SavePlayer();
            SyncState();
            SyncPlayer();

            // Cleared before the reply, so a repeated end call for the same run gets NotStarted.
            storyLevelStarted = false;
            clientService.RaiseReplyEndStoryLevelEvent(LevelResult.Success, replyMessage);

            // Compares against the snapshots taken before rewards. The Coin KPI gold and any
            // currency item rewards both count toward these deltas.
            long goldChanged = player.Gold - originalGold;
            if (goldChanged > 0)
            {
                AnalyticsManager.Instance.CurrencyRecord("Gold", goldChanged, player.Gold, true);
            }
            goldChanged = player.Diamond - originalDiamond;
            if (goldChanged > 0)
            {
                AnalyticsManager.Instance.SetCurrencyReward("LevelReward", goldChanged, "LevelSuccess", player.Diamond);
                AnalyticsManager.Instance.CurrencyRecord("Diamond", goldChanged, player.Diamond, true);
            }
        }

        /// <summary>
        /// Sweeps an already three-starred level count times without playing it. It needs count
        /// &gt; 0, the level unlocked, valid data and state, a three-star best, at least count
        /// challenges left, and hearts for every run. For example, count 3 with a HeartCount of 5
        /// needs and spends 15 hearts and uses 3 challenges. Each run rolls its own random rewards,
        /// and no star, score or first-clear logic runs.
        /// </summary>
        public void CrushStoryLevel(int levelID, int count)
        {
            if (count <= 0)
            {
                clientService.RaiseReplyCrushStoryLevelEvent(LevelResult.InvalidCount, null);
                return;
            }

            if (!CheckLevelUnlocked(levelID))
            {
                clientService.RaiseReplyCrushStoryLevelEvent(LevelResult.LockedLevel, null);
                return;
            }

            LevelData levelData = gameData.GetLevelData(levelID);
            if (levelData == null)
            {
                clientService.RaiseReplyCrushStoryLevelEvent(LevelResult.InvalidLevelID, null);
                return;
            }

            LevelState levelState = state.GetLevelState(levelID);
            if (levelState == null) // Never play before
            {
                logger.Error("LevelState is null");
                clientService.RaiseReplyCrushStoryLevelEvent(LevelResult.InvalidLevelID, null);
                return;
            }

            if (levelState.BestStarLevel != LevelStarNumber.Three)
            {
                clientService.RaiseReplyCrushStoryLevelEvent(LevelResult.NotEnoughStarNumber, null);
                return;
            }

            if (levelState.ChallengeCount < count)
            {
                clientService.RaiseReplyCrushStoryLevelEvent(LevelResult.NotEnoughChallengeCount, null);
                return;
            }

            // The ticket check only refuses when more than one run is asked for and the player has
            // no ticket; a single sweep passes with zero tickets. No ticket is deducted in this
            // method.
            if (player.LevelTicketCount < 1 && count > 1)
            {
                clientService.RaiseReplyCrushStoryLevelEvent(LevelResult.NotEnoughLevelTicket, null);
                return;
            }

            if(!CanAffordHeart(levelData.HeartCount*count))
            {
                clientService.RaiseReplyCrushStoryLevelEvent(LevelResult.NotEnoughHeart, null);
                return;
            }

            // Challenges and hearts are taken only after every check has passed, so a refused
            // request changes nothing.
            levelState.ChallengeCount -= count;
            DoUseHeart(levelData.HeartCount * count);

            long originalGold = player.Gold;
            long originalDiamond = player.Diamond;

            CrushLevelReplyMessage message = new CrushLevelReplyMessage();

            // RewardDic is keyed by run index 0 to count-1, with each run's own reward list, so
            // the client can show the runs one by one.
            for (int i = 0; i < count; ++i)
            {
                List<Reward> rewardList = GenerateLevelRandomRewardList(levelData);
                foreach (var reward in rewardList)
                {
                    AddItem(reward.GetItemRef(), reward.Amount);
                }

                message.RewardDic.Add(i, rewardList);
            }

            // These objectives are posted once with the value 1, whatever count is.
            objectiveManager.PostEvent(KPIType.DoneStoryLevelCount, 1);
            objectiveManager.PostEvent(KPIType.DoneSomeOneStoryLevel, levelID);

            SavePlayer();
            SaveInventory();
            SaveState();

            SyncPlayer();
            SyncInventory();
            SyncState();

            clientService.RaiseReplyCrushStoryLevelEvent(LevelResult.Success, message);
        }

        /// <summary>
        /// Buys back a level's full challenge count with diamonds. The price depends on how many
        /// resets the level has already had today. A missing payment is reported through
        /// NotifyPaymenError rather than the reset reply event.
        /// </summary>
        public void ResetLevelChallengeCount(int levelID)
        {
            if (!CheckLevelChapterUnlocked(levelID))
            {
                clientService.RaiseReplyResetLevelChallengeCountEvent(LevelResult.LockedLevelChapter);
                return;
            }

            if (!CheckLevelUnlocked(levelID))
            {
                clientService.RaiseReplyResetLevelChallengeCountEvent(LevelResult.LockedLevel);
                return;
            }
            
            LevelData levelData = gameData.GetLevelData(levelID);
            LevelState levelState = state.GetLevelState(levelID);
            if (levelData == null || levelState == null)
            {
                clientService.RaiseReplyResetLevelChallengeCountEvent(LevelResult.InvalidLevelID);
                return;
            }

            // Equality with the configured maximum means there is nothing to restore.
            if (levelState.ChallengeCount == levelData.ChallengeCount)
            {
                clientService.RaiseReplyResetLevelChallengeCountEvent(LevelResult.ChallengeCountReachMax);
                return;
            }

            // The daily cap comes from the player (LevelChallengeResetMax), while DailyResetCount
            // is kept on each level's state.
            if (levelState.DailyResetCount >= player.LevelChallengeResetMax)
            {
                clientService.RaiseReplyResetLevelChallengeCountEvent(LevelResult.ResetChallengeCountReachUpperLimit);
                return;
            }

            // The price row is picked by the number of resets already made and clamped to the last
            // configured row. For example, with 3 rows and DailyResetCount 5 the index is 2, so
            // every reset after the third costs the same as the third.
            int index = Mathf.Clamp(levelState.DailyResetCount, 0, gameData.levelConfigData.Count - 1);
            int price = gameData.levelConfigData[index].ResetChallengeCountPrice;
            if (!CanAfford(CurrencyType.Diamond, price))
            {
                NotifyPaymenError(CurrencyType.Diamond, price);
                return;
            }
            Spend(CurrencyType.Diamond, price);

            // The counter goes up only after the diamonds are spent, so the next reset reads the
            // next price row.
            levelState.DailyResetCount++;

            levelState.ChallengeCount = levelData.ChallengeCount;

            SaveState();
            SavePlayer();

            SyncPlayer();
            SyncState();

            clientService.RaiseReplyResetLevelChallengeCountEvent(LevelResult.Success);
        }

        /// <summary>
        /// Lets the player pay to open the next chapter when they lack stars. A chapter already
        /// within UnlockedLevelChapters is refused. If the player already has enough stars, the
        /// paid path is refused with NotUsePayForUnlock. It is also refused until the level just
        /// before the chapter has been reached, and cleared when it is the highest unlocked level.
        /// The price is missing stars times the chapter's unit price; for example, 30 needed, 24
        /// owned and a unit price of 10 cost 60.
        /// </summary>
        public void UnlockLevelChapter(int chapterID)
        {
            LevelChapterState chapterState = null;
            if (!state.LevelChapterStates.TryGetValue(chapterID, out chapterState))
            {
                clientService.RaiseReplyUnlockLevelChapterEvent(LevelResult.InvalidChapterID, chapterID);
                return;
            }

            // UnlockedLevelChapters is compared as the highest unlocked chapter ID, so any ID at
            // or below it is already open.
            if (chapterState.LevelChapterID <= state.UnlockedLevelChapters)
            {
                clientService.RaiseReplyUnlockLevelChapterEvent(LevelResult.ALreadyUnlockChapter, chapterID);
                return;
            }

            LevelChapterData chapterData = gameData.GetLevelChapterData(chapterState.LevelChapterID);

            if (chapterData.UnlockStarNumber <= state.LevelStarAmount)
            {
                clientService.RaiseReplyUnlockLevelChapterEvent(LevelResult.NotUsePayForUnlock, chapterID);
                return;
            }

            // The level that gates this chapter is the lowest level ID in it minus one, but never
            // below 1. For example, levels 11 to 20 give 10, and levels 1 to 10 give 1.
            int lastLevelID = Mathf.Min(chapterData.levelIDs.ToArray());
            lastLevelID = Mathf.Max(lastLevelID - 1, 1);

            // A player below that level has not reached this chapter yet. A player exactly on it
            // must have a star result there, otherwise the paid unlock is refused.
            if (state.UnlockedLevels < lastLevelID)
            {
                clientService.RaiseReplyUnlockLevelChapterEvent(LevelResult.NotUsePayForUnlock, chapterID);
                return;
            }
            else if(state.UnlockedLevels == lastLevelID)
            {
                LevelState lastLevel = null;
                if (!state.LevelStates.TryGetValue(lastLevelID, out lastLevel))
                {
                    clientService.RaiseReplyUnlockLevelChapterEvent(LevelResult.NotUsePayForUnlock, chapterID);
                    return;
                }
                if (lastLevel.BestStarLevel == LevelStarNumber.None)
                {
                    clientService.RaiseReplyUnlockLevelChapterEvent(LevelResult.NotUsePayForUnlock, chapterID);
                    return;
                }
            }
            int shortStarCount = chapterData.UnlockStarNumber - state.LevelStarAmount;
            // Clamped at 0 so the price can never turn negative.
            shortStarCount = Mathf.Max(0, shortStarCount);

            Payment levelPayment = chapterData.UnlockPayment;

            int price = shortStarCount * levelPayment.Price;

            if (!CanAfford(levelPayment.Currency, price))
            {
                clientService.RaiseReplyUnlockLevelChapterEvent(GetLevelOutOfMoneyError(levelPayment.Currency, price), chapterID);
                return;
            }
            Spend(levelPayment.Currency, price);

            // Opens one more chapter by incrementing the counter; chapterID itself is not written.
            state.UnlockedLevelChapters += 1;

            LevelState levelState = state.LevelStates[lastLevelID];
            // If the player was parked on the gating level and has a result there, the first level
            // of the new chapter is unlocked too. The StoryLevelTo objective then gets the new
            // highest level.
            if (state.UnlockedLevels == lastLevelID && levelState.LastStarLevel != LevelStarNumber.None)
            {
                state.UnlockedLevels += 1;
                objectiveManager.PostEvent(KPIType.StoryLevelTo, state.UnlockedLevels);
            }

            SavePlayer();
            SaveState();

            SyncPlayer();
            SyncState();

            clientService.RaiseReplyUnlockLevelChapterEvent(LevelResult.Success, chapterID);
        }

        /// <summary>
        /// Starts an endless run for a fixed 30 hearts. It records the ladder group at the start in
        /// lastLadderGroup, which GetLadderGroupUpState and ClaimLadderGroupUpReward later compare
        /// with the current group. It also resets the run timer. In online mode the remote ladder
        /// tournament is started after the local reply.
        /// </summary>
        public void StartEndlessLevel()
        {
            if(!CanAffordHeart(30))
            {
                clientService.RaiseReplyStartEndlessLevelEvent(LevelResult.NotEnoughHeart);
                return;
            }

            endlessLevelStarted = true;

            var character = inventory.GetCharacterItem(player.SelectedCharacter);
            var characterData = gameData.GetCharacterItemData(character.ItemID);
            // Taken at the start of each run; a promotion earned during later runs is measured
            // from this value.
            lastLadderGroup = player.CurrentLadderGroup;

            DoUseHeart(30);

            // The elapsed time is zeroed here and set from startEndlessLevelTime when the run
            // ends.
            endlessLevelElapseTime = new TimeSpan();
            startEndlessLevelTime = TimeUtility.Now();

            AnalyticsManager.Instance.MissionStart("EndlessLevel");

            SavePlayer();
            SaveState();

            SyncPlayer();
            SyncState();

            clientService.RaiseReplyStartEndlessLevelEvent(LevelResult.Success);

            if (networkMode == NetworkMode.Online)
            {
                remoteServerService.StartLadderTournament();
            }
        }

        /// <summary>
        /// Finishes an endless run. It clears the started flag right after the check, then updates
        /// the best score and posts every KPI. Next it grants treasure boxes, food, diamonds and
        /// gold from the reported values, saves and syncs, and sends the Level-category KPIs to the
        /// ladder tournament. The reply message carries no rewards.
        /// </summary>
        public void EndEndlessLevel(EndlessLevelEndMessage message)
        {
            long originalGold = player.Gold;
            long originalDiamond = player.Diamond;

            if (!endlessLevelStarted)
            {
                clientService.RaiseReplyEndEndlessLevelEvent(LevelResult.NotStarted, null);
                return;
            }

            endlessLevelStarted = false;

            VerifyEndlessLevelEndMessage(message);

            int finalScore = 0;
            // A new best is stored right away. BeyondEndlessBestScore is posted only when a
            // previous non-zero best was beaten; for example, 0 to 500 posts nothing, while 500 to
            // 800 posts it.
            if (message.valueDictionary.TryGetValue(KPIType.Score, out finalScore))
            {
                if (finalScore > player.EndlessScore)
                {
                    if (player.EndlessScore != 0)
                    {
                        objectiveManager.PostEvent(KPIType.BeyondEndlessBestScore, 1);
                    }
                    player.EndlessScore = finalScore;
                }

                objectiveManager.PostEvent(KPIType.EndlessGetScore, finalScore);
            }
            else
            {
                logger.Warn("No score value");
            }

            KPIConfig config = null;
            // Same double posting as in EndStoryLevel: each KPI goes out under its own type and
            // under its config's RelatedType.
            foreach (var keyValue in message.valueDictionary)
            {
                objectiveManager.PostEvent(keyValue.Key, keyValue.Value);
                config = gameData.GetKPIConfig(keyValue.Key);
                objectiveManager.PostEvent(config.RelatedType, keyValue.Value);
            }

            int score = 0;

            if (message.valueDictionary.ContainsKey(KPIType.Score))
            {
                score = message.valueDictionary[KPIType.Score];
            }
            player.EndlessScore = Math.Max(player.EndlessScore, score);

            // The treasureboxCount reported by the client is handed to CollectTimeGachbox.
            CollectTimeGachbox(message.treasureboxCount);

            if (message.valueDictionary.ContainsKey(KPIType.DogFood))
            {
                AddItem(ItemType.Fragment, "PetFood_Small", message.valueDictionary[KPIType.DogFood]);
            }

            if (message.valueDictionary.ContainsKey(KPIType.EndlessGetDiamond))
            {
                // The EndlessGetDiamond KPI value is granted as that many "DiamondOne" currency
                // items, which the diamond analytics at the end will count.
                AddItem(ItemType.Currency, "DiamondOne", message.valueDictionary[KPIType.EndlessGetDiamond]);
            }

            if (message.valueDictionary.ContainsKey(KPIType.Coin))
            {
                AddGold(message.valueDictionary[KPIType.Coin]);
            }

            objectiveManager.PostEvent(KPIType.DoneEndlessLevelCount, 1);

            // Measures the run from the time stored by StartEndlessLevel.
            endlessLevelElapseTime = TimeUtility.Now() - startEndlessLevelTime;

            SaveState();
            SaveInventory();
            SavePlayer();

            SyncState();
            SyncInventory();
            SyncPlayer();

            // Runs after the local save and sync, so local progress is kept even when the
            // tournament upload does nothing offline.
            UploadDataForEndLadderTournament(message);

            AnalyticsManager.Instance.MissionCompleted("EndlessLevel");

            LevelEndReplyMessage replyMessage = new LevelEndReplyMessage();
            clientService.RaiseReplyEndEndlessLevelEvent(LevelResult.Success, replyMessage);

            long goldChanged = player.Gold - originalGold;
            if (goldChanged > 0)
            {
                AnalyticsManager.Instance.CurrencyRecord("Gold", goldChanged, player.Gold, true);
            }
            goldChanged = player.Diamond - originalDiamond;
            if (goldChanged > 0)
            {
                AnalyticsManager.Instance.SetCurrencyReward("EndlessLevelReward", goldChanged, "EndlessLevelSuccess", player.Diamond);
                AnalyticsManager.Instance.CurrencyRecord("Diamond", goldChanged, player.Diamond, true);
            }
        }

        /// <summary>
        /// Does nothing offline. Online, it copies only the KPIs whose config category is Level
        /// into a message carrying the token held from the tournament start, then sends it to the
        /// remote service.
        /// </summary>
        private void UploadDataForEndLadderTournament(EndlessLevelEndMessage message)
        {
            if (networkMode == NetworkMode.Offline)
            {
                return;
            }
            LadderTournamentEndMessage onlineMessage = new LadderTournamentEndMessage();
            onlineMessage.token = ladderTournamentToken;
            onlineMessage.valueDictionary = new Dictionary<KPIType, int>();

            KPIConfig config;
            foreach (var keyValue in message.valueDictionary)
            {
                config = gameData.GetKPIConfig(keyValue.Key);
                if (config.Category != KPICategory.Level)    // Only used by LadderTournament
                {
                    continue;
                }
                onlineMessage.valueDictionary.Add(keyValue.Key, keyValue.Value);
            }

            remoteServerService.EndLadderTournament(onlineMessage);
        }

        /// <summary>
        /// Overwrites the main tutorial step with no ordering check, saves the player and echoes
        /// the stored value.
        /// </summary>
        public void SetTutorialState(int state)
        {
            player.TutorialState = state;
            SavePlayer();
            clientService.RaiseReplySetTutorialStateEvent(TutorialResult.Success, player.TutorialState);
        }

        /// <summary>
        /// Stores the trigger tutorial step on the player and echoes it. No save call is made in
        /// this method.
        /// </summary>
        public void SetTriggerTutorialState(uint triggerStep)
        {
            player.TriggerTutorialState = triggerStep;
            clientService.RaiseReplySetTriggerTutorialStateEvent(TutorialResult.Success, player.TriggerTutorialState);
        }

        /// <summary>
        /// The level tutorial step may only stay the same or move forward. For example, with a
        /// current value of 4 a request for 3 gets Fail and 4 back, while 4 or 5 is stored and
        /// saved.
        /// </summary>
        public void SetLevelTutorialState(int state)
        {
            if (player.LevelTutorialState > state)
            {
                clientService.RaiseReplySetLevelTutorialStateEvent(TutorialResult.Fail, player.LevelTutorialState);
                return;
            }

            player.LevelTutorialState = state;
            SavePlayer();
            clientService.RaiseReplySetLevelTutorialStateEvent(TutorialResult.Success, player.LevelTutorialState);
        }

        public void GetLevelTutorialState()
        {
            clientService.RaiseReplyGetLevelTutorialStateEvent(TutorialResult.Success, player.LevelTutorialState);
        }

        public void GetTutorialState()
        {
            clientService.RaiseReplyGetTutorialStateEvent(TutorialResult.Success, player.TutorialState);
        }

        public void GetTriggerTutorialState()
        {
            clientService.RaiseReplyGetTriggerTutorialStateEvent(player.TriggerTutorialState);
        }

        /// <summary>
        /// Looks up the free-revive ad item and replies Fail when none is configured. Otherwise it
        /// makes sure an AdvertisementItemState entry exists for that item ID, creating and adding
        /// one if needed.
        /// </summary>
        public void ViewAdFreeReviveCharacter()
        {
            AdvertisementItem item = gameData.GetAdvertisementItemData(AdCategory.FreeRevive);

            if (item == null)
            {
                clientService.RaiseReplyReviveCharacterEvent(ReviveResult.Fail);
                return;
            }

            AdvertisementItemState itemState = null;
            if (!state.AdItemStates.TryGetValue(item.ItemID, out itemState))
            {
                itemState = new AdvertisementItemState();
                state.AdItemStates.Add(item.ItemID, itemState);
            }
        }

        public void ReviveCharacter()
        {
            // During a story level whose ID is 3 or below, revival is free and is answered at
            // once, with no payment or analytics event.
            if (storyLevelStarted && startedStoryLevelID <= 3)
             {
                 clientService.RaiseReplyReviveCharacterEvent(ReviveResult.Success);
                 return;
             }
            // Uses the first value the dictionary enumerates as the revive offer.
            ReviveItemData reviveItemData =   gameData.reviveItemDataDictionary.Values.FirstOrDefault() ;

            if (reviveItemData == null)
            {
                clientService.RaiseReplyReviveCharacterEvent(ReviveResult.Fail);
                return;
            }

            if (string.IsNullOrEmpty(reviveItemData.ProductID))
            {
                clientService.RaiseReplyReviveCharacterEvent(ReviveResult.Fail);
                return;
            }

            Payment payment = reviveItemData.ItemPayment;

            // CNY-priced revives go through PurchaseProductItem and send no reply here. Other
            // currencies must be affordable, are spent and saved, and get a success reply at once.
            if (payment.Currency == CurrencyType.CNY)
            {
                PurchaseProductItem(reviveItemData.ProductID);
            }
            else
            {
                if (!CanAfford(payment.Currency, payment.Price))
                {
                    clientService.RaiseReplyReviveCharacterEvent(ReviveResult.NotEnoughRuble);
                    return;
                }
                Spend(payment.Currency, payment.Price);
                SavePlayer();

                SyncPlayer();

                clientService.RaiseReplyReviveCharacterEvent(ReviveResult.Success);
            }

            // Sent on both paid paths but not on the failure or free paths. The level name is
            // built from startedStoryLevelID.
            ReviveEvent rev;
            rev = new ReviveEvent();
            rev.levelName = string.Format("Level_{0}", startedStoryLevelID.ToString());
            AnalyticsManager.Instance.SendEvent(rev);
        }

        /// <summary>
        /// Answers only when the current ladder group ranks above the one recorded at the start of
        /// the last endless run; otherwise no reply is sent.
        /// </summary>
        public void GetLadderGroupUpState()
        {

            if (lastLadderGroup >= player.CurrentLadderGroup)
            {
                return;
            }

            LadderTournamentGroup upLevelGroup = lastLadderGroup;

            clientService.RaiseReplyGetLadderGroupUpStateEvent(upLevelGroup, player.CurrentLadderGroup);
        }

        /// <summary>
        /// Grants the mission rewards of every ladder group passed since the last endless run
        /// started: from lastLadderGroup up to, but not including, the current group. For example,
        /// groups 1 and 3 pay out the rewards of groups 1 and 2. lastLadderGroup is then moved to
        /// the current group, so the same promotion cannot be claimed twice. The method returns
        /// silently when nothing changed.
        /// </summary>
        public void ClaimLadderGroupUpReward()
        {
            if (lastLadderGroup == player.CurrentLadderGroup)
            {
                return;
            }

            var missionDataDictionary = gameData.ladderMissionDataDictionary;
            var groupDataDictionary = gameData.ladderGroupDataDictionary ;
            Dictionary<string,Reward> rewardItem = new Dictionary<string, Reward> ();
            for (int i = (int) lastLadderGroup; i < (int)player.CurrentLadderGroup; ++i)
            {
                LadderGroupData groupData = groupDataDictionary[(LadderTournamentGroup) i];
                LadderMissionData missionData = missionDataDictionary[groupData.MissionID];

                // Each reward is granted with its own amount first. For the reply, rewards with
                // the same ItemID are merged into one entry whose amounts are summed.
                foreach (var reward in missionData.Rewards)
		        {
			        ItemReferenceData itemRef = reward.GetItemRef();
                    AddItem(itemRef.ItemType, itemRef.ItemID, reward.Amount);
                    if (rewardItem.ContainsKey(reward.ItemID))
                    {
                        rewardItem[reward.ItemID].Amount += reward.Amount;
                    }  else{
                        rewardItem.Add(reward.ItemID, reward);
                    }
		        }
            }

            lastLadderGroup = player.CurrentLadderGroup;

            SavePlayer();
            SaveInventory();
            SaveState();

            SyncPlayer();
            SyncInventory();
            SyncState();

            RewardReplyMessage message = new RewardReplyMessage();
            message.Rewards = new List<Reward>(rewardItem.Values);

            clientService.RaiseReplyClaimLadderGroupUpRewardEvent(LadderGroupUpResult.Success, message);
        }

        /// <summary>
        /// Clears the IsNew flag on a character, weapon, pet or accessory found by item ID. It
        /// saves and syncs the inventory only when an item was found, but always replies Success,
        /// even for unknown types or IDs.
        /// </summary>
        public void RemoveItemNewFlag(ItemType itemType, string itemID)
        {
            bool shouldSave = false;
            switch (itemType)
            {
                case ItemType.Character:
                    {
                        CharacterItem item = inventory.GetCharacterItemByItemID(itemID);
                        if (item != null)
                        {
                            shouldSave = true;
                            item.IsNew = false;
                        }

                    }
                    break;
                case ItemType.Weapon:
                    {
                        WeaponItem item = inventory.GetWeaponItemByItemID(itemID);
                        if (item != null)
                        {
                            shouldSave = true;
                            item.IsNew = false;
                        }
                    }
                    break;
                case ItemType.Pet:
                    {
                        PetItem item = inventory.GetPetItemByItemID(itemID);
                        if (item != null)
                        {
                            shouldSave = true;
                            item.IsNew = false;
                        }
                    }
                    break;
                case ItemType.Accessory:
                    {
                        AccessoryItem item = inventory.GetAccessoryItemByItemID(itemID);
                        if (item != null)
                        {
                            shouldSave = true;
                            item.IsNew = false;
                        }
                    }
                    break;
                default:
                    break;
            }
            if (shouldSave)
            {
                SaveInventory();
                SyncInventory();
            }
            clientService.RaiseReplyRemoveItemNewFlagEvent(RemoveItemNewFlagResult.Success, itemID);
        }

        /// <summary>
        /// Gift codes can only be checked online. Online the code is handed to the remote service,
        /// and no reply is sent from here in that case.
        /// </summary>
        public void RedeemGift(string code)
        {
            if (networkMode != NetworkMode.Online)
            {
                clientService.RaiseReplyRedeemGiftEvent(GiftResult.NeedOnline, null);
                return;
            }
            remoteServerService.RedeemGift(code);
        }

        /// <summary>
        /// Sets a player property by name through reflection. It saves only when
        /// Utility.SetPropertyValue reports success. Any exception is logged as a warning and not
        /// passed on, and no client reply or sync is sent.
        /// </summary>
        public void AdminSetPlayerProperty(string propertyName, ObjectWrapper wrapper)
        {
            try
            {
                bool ok = Utility.SetPropertyValue(player, propertyName, wrapper.obj);
                if (ok)
                {
                    SavePlayer();
                    logger.Debug("Set Player property {0} to {1}", propertyName, wrapper.obj);
                }
            }
            catch (Exception e)
            {
                logger.Warn("Set player property failed: {0}", e.Message);
            }
        }

        public void AdminSetInventoryProperty(string propertyName, ObjectWrapper wrapper)
        {
        }

        /// <summary>
        /// Finds the item by ID across the inventory and sets one of its properties by reflection.
        /// Only the inventory is saved, and only on success; failures are logged.
        /// </summary>
        public void AdminSetItemProperty(string itemID, string propertyName, ObjectWrapper wrapper)
        {
            INetworkObject networkObject = inventory.GetItem(itemID);
            if (networkObject == null)
            {
                logger.Warn("Failed to find item: {0}", itemID);
                return;
            }
            try
            {
                bool ok = Utility.SetPropertyValue(networkObject, propertyName, wrapper.obj);
                if (ok)
                {
                    SaveInventory();
                    logger.Debug("Set item {0} property {1} to {2}", networkObject, propertyName, wrapper.obj);
                }
            }
            catch (Exception e)
            {
                logger.Warn("Set inventory property failed: {0}", e.Message);
            }
        }

        /// <summary>
        /// Runs the regular daily reset on demand.
        /// </summary>
        public void AdminDailyReset()
        {
            DailyReset();
        }

        public void AdminDisconnect()
        {
        }

        public void AdminInventoryReset()
        {
        }

        public void AdminStateReset()
        {
        }

        /// <summary>
        /// Adds one item through the reference overload of AddItem, then saves player and
        /// inventory. No sync call is made here.
        /// </summary>
        public void AdminAddItem(ItemType itemType, string itemID)
        {
            ItemReferenceData reference = new ItemReferenceData(itemType, itemID);
            logger.Debug("AdminAddItem ItemType: {0} ItemID: {1}", itemType, itemID);
            AddItem(reference);
            SavePlayer();
            SaveInventory();
        }

        public void AdminSetMissionState(MissionType type, int missionID, MissionState state)
        {
        }

        public void AdminPostEvent(KPIType type, int value)
        {
        }

        /// <summary>
        /// Finds a method of this object's runtime type by name and calls it with one argument.
        /// Exceptions thrown by the called method reach the catch wrapped in a
        /// TargetInvocationException, so the logged message is that wrapper's.
        /// </summary>
        public void AdminRPC(string methodName, ObjectWrapper wrapper)
        {
            MethodInfo method = Utility.GetMethod(GetType(), methodName);
            if (method == null)
            {
                logger.Warn("Call method {0} failed", methodName);
                return;
            }
            try
            {
                method.Invoke(this, new object[] { wrapper.obj });
            }
            catch (Exception e)
            {
                logger.Warn("Call method {0} failed: {1}", methodName, e.Message);
            }
        }

        /// <summary>
        /// Same as AdminRPC but passes two arguments, in the order given.
        /// </summary>
        public void AdminRPC2(string methodName, ObjectWrapper valueA, ObjectWrapper valueB)
        {
            MethodInfo method = Utility.GetMethod(GetType(), methodName);
            if (method == null)
            {
                logger.Warn("Call method {0} failed", methodName);
                return;
            }
            try
            {
                method.Invoke(this, new object[] { valueA.obj, valueB.obj });
            }
            catch (Exception e)
            {
                logger.Warn("Call method {0} failed: {1}", methodName, e.Message);
            }
        }

        public void AdminSetLevelState(int levelID, LevelState newState)
        {
        }

        /// <summary>
        /// Raises an owned weapon's level in one of two ways. A normal upgrade goes up by one and
        /// spends the payment listed for the current level. A final upgrade jumps straight to
        /// MaxLevel with a diamond spend of 0. For example, level 3 with MaxLevel 10 becomes 4
        /// (delta 1), or 10 (delta 7) on a final upgrade.
        /// </summary>
        private void LocalUpgradeWeaponLevel(string itemID, bool isFinalUpgrade)
        {
            WeaponItem item = inventory.GetWeaponItem(itemID);
            if (item == null)
            {
                return;
            }

            WeaponItemUpgradeData weaponUpgradeData = gameData.GetWeaponItemUpgradeData(item.ItemID);
            if (weaponUpgradeData == null)
            {
                return;
            }

            WeaponItemData weaponItemData = gameData.GetWeaponItemData(itemID);
            if (weaponItemData == null)
            {
                return;
            }

            // Already upgrade max level
            if (isFinalUpgrade && item.Level >= weaponUpgradeData.MaxLevel)
            {
                return;
            }

            // Computer upgrade price
            int originalLevel = item.Level;
            // The payment row is read at the level before the upgrade, so the price is that of
            // leaving the current level.
            Payment originalPayment = weaponUpgradeData.CurrencyColumn.GetValue(originalLevel);
            CurrencyType currencyType = isFinalUpgrade ? CurrencyType.Diamond : originalPayment.Currency;
            int upgradePrice = isFinalUpgrade ? 0 : originalPayment.Price;
            Spend(currencyType, upgradePrice);

            // Update level
            int finalLevel = Mathf.Clamp(item.Level + 1, 0, weaponUpgradeData.MaxLevel);
            if (isFinalUpgrade)
            {
                finalLevel = weaponUpgradeData.MaxLevel;
            }
            // The delta is taken before item.Level is overwritten, so the objective counts the
            // levels actually gained.
            int deltaLevel = finalLevel - item.Level;

            item.Level = finalLevel;

            objectiveManager.PostEvent(KPIType.AnyWeaponUpgradeLevelTo, finalLevel);
            objectiveManager.PostEvent(KPIType.AnyWeaponUpgradeLevelCount, deltaLevel);

            SavePlayer();
            SaveInventory();
            SaveState();

            SyncInventory();
            SyncPlayer();
            SyncState();
        }
    }
}
