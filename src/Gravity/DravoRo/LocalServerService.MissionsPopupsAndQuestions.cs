/*
 * Handles missions, popups and question boxes on the local server side, and relays replies from
 * the remote network service. BeginMission turns each still-open entry of the mission tables in
 * state into an objective held by objectiveManager, and attaches completion callbacks to daily,
 * achievement, VIP and tutorial missions. The mission Claim methods check a mission's state,
 * change it, grant items through AddItem, report any gold or diamond gain to analytics, then save
 * and sync player, inventory and state before replying through clientService. The question flow
 * keeps questionGroup, questionID and rewardItem between calls, so GetQuestionItem must run before
 * ClaimQuestionReward and GetQuestionOtherRewards.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Lidgren.Network;

namespace Gravity.DravoRo {
    /// <summary>
    /// 管理Server端的邏輯
    /// </summary>
    public partial class LocalServerService : IServerService {

        /// <summary>
        /// Rebuilds the objective set from the mission tables in state, one table per loop, pairing
        /// each mission's data row with the KPI config for its Type so the objective knows which
        /// KPI it tracks, how it combines values and what target ends it.
        /// </summary>
        private void BeginMission() {
            // The same Reset that EndMission calls runs first, so the loops below register
            // objectives onto a manager that starts from Reset rather than from an earlier call.
            objectiveManager.Reset();

            // CheckMission runs before any loop reads state, so the loops see whatever mission
            // states it leaves behind.
            CheckMission();

            foreach ( KeyValuePair<int, MissionMessage> pair in state.DailyMissions ) {
                MissionMessage mm = pair.Value;
                DailyMissionData data = gameData.GetDailyMissionData( mm.MissionID );
                KPIConfig config = gameData.GetKPIConfig( data.Type );
                // Only Uncompleted daily missions get an objective. Completed or Claimed ones wait
                // for ClaimDailyMission or ClaimAllDailyMission.
                if ( mm.State == MissionState.Uncompleted ) {
                    Mission mission = new Mission( mm, config.Type, config.Operation, config.Function, data.TargetValue );
                    objectiveManager.AddObjective( mission );
                    // The lambda captures this iteration's data, so each objective reports its own
                    // MissionID when it completes.
                    mission.MissionCompleted += () => {
                        HandleDailyMissionCompleted( data.MissionID );
                    };
                }
            }

            foreach ( KeyValuePair<int, LevelMissionMessage> item in state.AchievementMissions ) {
                LevelMissionMessage mm = item.Value;
                AchievementMissionData data = gameData.GetAchievementMissionData( mm.MissionID );
                KPIConfig config = gameData.GetKPIConfig( data.Type );
                // A finished achievement is skipped. For example, with MaxLevel 3, Level 3 and
                // state Claimed it gets no objective, but Level 3 with state Uncompleted still
                // gets one.
                if ( mm.Level >= data.MaxLevel && mm.State != MissionState.Uncompleted ) {
                    continue;
                }
                // In this loop, an achievement whose KPI type has no config is logged and given no
                // objective rather than built with a null config.
                if ( config == null ) {
                    Debug.LogErrorFormat( "KPI type: {0} not exist now", data.Type );
                    continue;
                }

                // The target is taken per level. With MaxLevel 3 and Level 1, targetValue is
                // TargetValues at index 1 and maxTargetValue is the value at index 2, the last
                // level's target.
                long targetValue = data.TargetValues.GetValue( mm.Level );
                long maxTargetValue = data.TargetValues.GetValue( data.MaxLevel - 1 );
                LevelMission mission = new LevelMission( mm, config.Type, config.Operation, config.Function, maxTargetValue, targetValue );
                objectiveManager.AddObjective( mission );
                mission.MissionCompleted += () => {
                    HandleAchievementMissionCompleted( data.MissionID );
                };
            }

            // Star, achievement-activity and activity missions get objectives but no completion
            // callback, so nothing here fires when they complete.
            foreach ( KeyValuePair<int, MissionMessage> pair in state.StarMissions ) {
                MissionMessage mm = pair.Value;
                StarMissionData data = gameData.GetStarMissionData( mm.MissionID );
                KPIConfig config = gameData.GetKPIConfig( data.Type );
                if ( mm.State == MissionState.Uncompleted ) {
                    Mission mission = new Mission( mm, config.Type, config.Operation, config.Function, data.TargetValue );
                    objectiveManager.AddObjective( mission );
                }
            }

            foreach ( KeyValuePair<int, MissionMessage> pair in state.AchievementActivityMissions ) {
                MissionMessage mm = pair.Value;
                AchievementActivityMissionData data = gameData.GetAchievementActivityMissionData( mm.MissionID );
                KPIConfig config = gameData.GetKPIConfigData( data.Type );
                if ( mm.State == MissionState.Uncompleted ) {
                    Mission mission = new Mission( mm, config.Type, config.Operation, config.Function, data.TargetValue );
                    objectiveManager.AddObjective( mission );
                }
            }

            foreach ( KeyValuePair<int, MissionMessage> pair in state.ActivityMissions ) {
                MissionMessage mm = pair.Value;
                ActivityMissionData data = gameData.GetActivityMissionData( mm.MissionID );
                KPIConfig config = gameData.GetKPIConfig( data.Type );
                if ( mm.State == MissionState.Uncompleted ) {
                    Mission mission = new Mission( mm, config.Type, config.Operation, config.Function, data.TargetValue );
                    objectiveManager.AddObjective( mission );
                }
            }

            foreach ( KeyValuePair<int, MissionMessage> pair in state.VipMissions ) {
                MissionMessage mm = pair.Value;
                VipData data = gameData.GetVipData( mm.MissionID );
                KPIConfig config = gameData.GetKPIConfig( data.Type );
                if ( mm.State == MissionState.Uncompleted ) {
                    Mission mission = new Mission( mm, config.Type, config.Operation, config.Function, data.TargetValue );
                    // When this objective completes, HandleVipMissionCompleted receives the whole
                    // VipData row, which it uses to raise the VIP level and grant that row's
                    // package.
                    mission.MissionCompleted += () => {
                        HandleVipMissionCompleted( data );
                    };
                    objectiveManager.AddObjective( mission );
                }
            }

            foreach ( KeyValuePair<int, MissionMessage> pair in state.TutorialMissions ) {
                MissionMessage mm = pair.Value;
                TutorialMissionData data = gameData.GetTutorialData( mm.MissionID );
                KPIConfig config = gameData.GetKPIConfig( data.Type );
                if ( mm.State == MissionState.Uncompleted ) {
                    Mission mission = new Mission( mm, config.Type, config.Operation, config.Function, data.TargetValue );
                    mission.MissionCompleted += () => {
                        // The callback reads MissionID from the captured Mission object, unlike
                        // the daily and achievement callbacks, which read it from the data row.
                        HandleTutorialMissionCompleted( mission.MissionID );
                    };
                    objectiveManager.AddObjective( mission );
                }
            }
        }

        /// <summary>
        /// Clears every objective through the same Reset that BeginMission starts with.
        /// </summary>
        private void EndMission() {
            objectiveManager.Reset();
        }

        /// <summary>
        /// Builds a fresh daily mission table by drawing one mission at random from each
        /// DailyMissionType group, keyed by MissionID, with every other field left at its default.
        /// </summary>
        private Dictionary<int, MissionMessage> GenerateDailyMissions() {
            Dictionary<int, MissionMessage> result = new Dictionary<int, MissionMessage>();
            foreach ( KeyValuePair<DailyMissionType, List<DailyMissionData>> item in gameData.dailyMissionGroupDictionary ) {
                // random.Next excludes its upper bound, so the index falls in 0 to Count-1. A
                // group of 4 yields an index from 0 to 3.
                int index = random.Next( 0, item.Value.Count );
                DailyMissionData data = item.Value[index];
                MissionMessage mission = new MissionMessage() {
                    MissionID = data.MissionID,
                };
                // Dictionary.Add throws on a repeated key, so the draws from different groups must
                // have distinct MissionIDs.
                result.Add( mission.MissionID, mission );
            }

            return result;
        }

        /// <summary>
        /// Updates the sign-in streak fields before a new sign-in. A second call on the same day as
        /// LastSignTime changes nothing.
        /// </summary>
        private void VerifyDailyReward() {
            DateTime now = TimeUtility.Now();
            if ( TimeUtility.IsSameDay( now, player.LastSignTime ) ) {
                return;
            } else {
                // Once seven days have been signed, the count restarts at 0 and the stage moves to
                // DailyReward_B.
                if ( player.SignDays >= 7 ) {
                    player.SignDays = 0;
                    player.SignStage = DailyRewardType.DailyReward_B;
                }

                // TimeSpan.Days counts whole elapsed days. A last sign at 23:00 and a check at
                // 01:00 two calendar days later gives 26 hours, so Days is 1 and the streak stays.
                // A gap of 48 hours or more gives 2 and resets it.
                if ((now - player.LastSignTime).Days > 1 ) {
                    player.SignDays = 0;
                }
            }
        }

        /// <summary>
        /// Feeds one DoneAchievementTaskCount event back into objectiveManager, so objectives
        /// tracking that KPI type can advance.
        /// </summary>
        private void HandleAchievementMissionCompleted(int missionID ) {
            objectiveManager.PostEvent( KPIType.DoneAchievementTaskCount, 1 );
        }

        /// <summary>
        /// Saves and syncs state before telling the client the tutorial mission is Completed, so
        /// the client's next state sync already agrees with the notice.
        /// </summary>
        private void HandleTutorialMissionCompleted(int missionID) {
            SaveState();
            SyncState();

            clientService.RaiseNotifyTutorialMissionStateEvent( missionID, MissionState.Completed );
        }

        /// <summary>
        /// Each completed daily mission counts once toward both the daily-mission and the
        /// any-mission KPI types.
        /// </summary>
        private void HandleDailyMissionCompleted(int missionID ) {
            objectiveManager.PostEvent( KPIType.DoneDailyMissionCount, 1 );
            objectiveManager.PostEvent( KPIType.DoneAnyMissionCount, 1 );
        }

        /// <summary>
        /// Raises the player's VIP level to the completed row's level, grants every entry of that
        /// row's ForeverPackageID package, then saves and syncs player and state.
        /// </summary>
        private void HandleVipMissionCompleted(VipData vipData ) {
            logger.Debug( "VIP level changed from {0} to {1}", player.VipLevel, vipData.VipLevel );
            player.VipLevel = vipData.VipLevel;

            PackageItemData packageData = gameData.GetPackageItemData( vipData.ForeverPackageID );
            foreach ( var request in packageData.Data ) {
                AddItem( request.GetItemRef(), request.Amount );
            }

            SavePlayer();
            SaveState();
            SyncPlayer();
            SyncState();
        }

        /// <summary>
        /// Claims a single completed daily mission. It replies with exactly one result, and only
        /// the Success path changes any data.
        /// </summary>
        public void ClaimDailyMission( int missionID ) {
            MissionMessage dailyMission = state.GetDailyMission( missionID );
            if ( dailyMission == null ) {
                clientService.RaiseReplyClaimDailyMissionEvent( MissionResult.InvalidMissionID );
                return;
            }

            // The checks run in this order: unknown ID, not yet done, already claimed, then
            // missing config row. Each one replies and returns before anything is granted.
            if ( dailyMission.State == MissionState.Uncompleted ) {
                clientService.RaiseReplyClaimDailyMissionEvent( MissionResult.UncompletedMission );
                return;
            }

            if ( dailyMission.State == MissionState.Claimed ) {
                clientService.RaiseReplyClaimDailyMissionEvent( MissionResult.AlreadyClaimed );
                return;
            }

            DailyMissionData data = gameData.GetDailyMissionData( missionID );
            if ( data == null ) {
                logger.Error( "StorylineMissionData is null" );
                clientService.RaiseReplyClaimDailyMissionEvent( MissionResult.InvalidMissionID );
                return;
            }

            // The mission is marked Claimed before items are granted, so a second claim in the
            // same state returns AlreadyClaimed.
            dailyMission.State = MissionState.Claimed;

            // Gold and diamond are snapshotted around the reward loop, so analytics records only
            // what this claim added. Rewards that are not currency leave both deltas at 0.
            long fromGold = player.Gold;
            long fromDiamond = player.Diamond;
            foreach ( Reward reward in data.Rewards ) {
                ItemReferenceData refData = reward.GetItemRef();
                AddItem( refData.ItemType, refData.ItemID, reward.Amount );
            }

            // Only a positive change is reported. If the rewards add 100 gold to a balance of 50,
            // CurrencyRecord gets 100 and 150.
            long changeGold = player.Gold - fromGold;
            if ( changeGold > 0 ) {
                AnalyticsManager.Instance.CurrencyRecord( "Gold", changeGold, player.Gold );
            }

            long changeDiaond = player.Diamond - fromDiamond;
            if ( changeDiaond > 0 ) {
                AnalyticsManager.Instance.SetCurrencyReward( "DailyMissionReward", changeDiaond, "DailyMissionSuccess", player.Diamond );
                AnalyticsManager.Instance.CurrencyRecord( "Diamond", changeDiaond, player.Diamond );
            }

            // Activity score is added after the item rewards, and before the save and sync that
            // send it to the client.
            AddActivityValue( data.ActivityScore );

            // All saves run before any sync, and the reply comes last, after player, inventory and
            // state have been synced.
            SavePlayer();
            SaveInventory();
            SaveState();
            SyncPlayer();
            SyncInventory();
            SyncState();
            clientService.RaiseReplyClaimDailyMissionEvent( MissionResult.Success );
        }

        /// <summary>
        /// Claims every Completed daily mission in one pass and returns the combined rewards. It
        /// replies Success even when nothing was claimable, with an empty Rewards list in that
        /// case.
        /// </summary>
        public void ClaimAllDailyMission() {
            Dictionary<string, Reward> rewardDict = new Dictionary<string, Reward>();
            DailyMissionData missionData = null;

            long fromGold = player.Gold;
            long fromDiamond = player.Diamond;

            foreach ( KeyValuePair<int, MissionMessage> pair in state.DailyMissions ) {
                // missionData is set only for Completed missions and is nulled again at the end of
                // each claim, so Uncompleted and Claimed entries reach the continue below.
                if ( pair.Value.State == MissionState.Completed ) {
                    missionData = gameData.GetDailyMissionData( pair.Key );
                }

                if ( missionData == null )
                    continue;

                AddActivityValue( missionData.ActivityScore );

                foreach ( var reward in missionData.Rewards ) {
                    var refData = reward.GetItemRef();
                    AddItem( refData.ItemType, refData.ItemID, reward.Amount );

                    // Rewards are summed per ItemID for the reply. Two missions giving 50 and 30
                    // of the same item produce one entry of 80. Each entry is a new Reward, so
                    // adding to it never changes the config's Reward objects.
                    if ( rewardDict.ContainsKey( reward.ItemID ) ) {
                        rewardDict[reward.ItemID].Amount += reward.Amount;
                    } else {
                        rewardDict.Add( reward.ItemID, new Reward( reward.ItemType, reward.ItemID, reward.Amount ) );
                    }
                }

                pair.Value.State = MissionState.Claimed;
                // This reset makes sure the next entry cannot reuse the current mission's data.
                missionData = null;
            }

            long changeGold = player.Gold - fromGold;
            if ( changeGold > 0 ) {
                AnalyticsManager.Instance.CurrencyRecord( "Gold", changeGold, player.Gold );
            }

            long changeDiaond = player.Diamond - fromDiamond;
            if ( changeDiaond > 0 ) {
                AnalyticsManager.Instance.SetCurrencyReward( "DailyMissionReward", changeDiaond, "DailyMissionSuccess", player.Diamond );
                AnalyticsManager.Instance.CurrencyRecord( "Diamond", changeDiaond, player.Diamond );
            }

            SavePlayer();
            SaveInventory();
            SaveState();
            SyncPlayer();
            SyncInventory();
            SyncState();

            // The reply lists the summed rewards. The items themselves were already granted one by
            // one inside the loop.
            RewardReplyMessage msg = new RewardReplyMessage();
            msg.Rewards = rewardDict.Values.ToList();
            clientService.RaiseReplyClaimAllDailyMissionEvent( MissionResult.Success, msg );
        }

        /// <summary>
        /// Claims every Completed achievement one level at a time. The current level's score and
        /// reward are granted, the level rises by one, and the mission's state and objective target
        /// are set for the next level.
        /// </summary>
        public void ClaimAllAchievementMission() {
            Dictionary<string, Reward> rewardDict = new Dictionary<string, Reward>();
            AchievementMissionData data = null;

            long fromGold = player.Gold;
            long fromDiamond = player.Diamond;

            foreach ( KeyValuePair<int, LevelMissionMessage> pair in state.AchievementMissions ) {
                if ( pair.Value.State == MissionState.Completed ) {
                    data = gameData.GetAchievementMissionData( pair.Key );
                } else {
                    data = null;
                }

                if ( data == null )
                    continue;

                LevelMissionMessage am = state.GetAchievementMission( data.MissionID );
                // The next level is capped at MaxLevel. With MaxLevel 3, Level 1 gives 2, which
                // takes the else branch. Level 2 gives 3, which takes the final-level branch.
                int level = Mathf.Min( am.Level + 1, data.MaxLevel );
                if ( level >= data.MaxLevel ) {
                    // The last level is paid only while Level is still below MaxLevel. A mission
                    // already at MaxLevel is simply marked Claimed and gets no further payout.
                    if ( am.Level < data.MaxLevel ) {
                        int lastScore = data.ActivityScores.GetValue( am.Level );
                        AddAchievementValue( lastScore );

                        // RewardIDList is indexed by the level being finished. Finishing Level 2
                        // of 3 uses index 2, the last entry.
                        AchievementRewardData lastRewardData = gameData.GetAchievementRewardData( data.RewardIDList[am.Level] );
                        if ( lastRewardData != null ) {
                            AddItem( lastRewardData.RewardData.GetItemRef(), lastRewardData.RewardData.Amount );

                            Reward lastReward = lastRewardData.RewardData;
                            if ( rewardDict.ContainsKey( lastReward.ItemID ) ) {
                                rewardDict[lastReward.ItemID].Amount += lastReward.Amount;
                            } else {
                                rewardDict.Add( lastReward.ItemID, new Reward( lastReward.ItemType, lastReward.ItemID, lastReward.Amount ) );
                            }
                        }

                        // Level then equals MaxLevel and the state becomes Claimed, which is the
                        // combination BeginMission skips.
                        am.Level = data.MaxLevel;
                    }

                    am.State = MissionState.Claimed;
                } else {
                    // Score and reward are read at the old Level before it is raised, so level N
                    // pays the entries at index N.
                    int score = data.ActivityScores.GetValue( am.Level );
                    AddAchievementValue( score );

                    string rewardID = data.RewardIDList[am.Level];
                    AchievementRewardData rewardData = gameData.GetAchievementRewardData( rewardID );
                    if ( rewardData != null ) {
                        AddItem( rewardData.RewardData.GetItemRef(), rewardData.RewardData.Amount );

                        Reward rewardItem = rewardData.RewardData;
                        // tempData is a copy, so adding to a dictionary entry later never changes
                        // the config's RewardData.
                        Reward tempData = new Reward( rewardItem.ItemType, rewardItem.ItemID, rewardItem.Amount );
                        if ( rewardDict.ContainsKey( rewardItem.ItemID ) ) {
                            rewardDict[rewardItem.ItemID].Amount += rewardItem.Amount;
                        } else {
                            rewardDict.Add( rewardItem.ItemID, tempData );
                        }
                    }

                    // After advancing, the state is Completed if CurrentValue already meets the
                    // new level's target, so the next pass of Claim All can pay it again.
                    // Otherwise it becomes Uncompleted and the live objective's target is raised.
                    am.Level = level;
                    am.State = MissionState.Claimed;
                    if ( data.TargetValues.GetValue( level ) <= am.CurrentValue ) {
                        am.State = MissionState.Completed;
                    } else {
                        am.State = MissionState.Uncompleted;

                        //-- 檢查要完成的目標
                        IObjective objective = objectiveManager.FindWithTag( am );
                        // Only a registered LevelMission has its target updated. If no objective
                        // carries this mission as its tag, only the message's state changes.
                        if ( objective != null && objective is LevelMission ) {
                            LevelMission mission = objective as LevelMission;
                            mission.CurrentTargetValue = data.TargetValues.GetValue( level );
                        }
                    }
                }
            }

            long changeGold = player.Gold - fromGold;
            if ( changeGold > 0 ) {
                AnalyticsManager.Instance.CurrencyRecord( "Gold", changeGold, player.Gold );
            }

            long changeDiaond = player.Diamond - fromDiamond;
            if ( changeDiaond > 0 ) {
                AnalyticsManager.Instance.SetCurrencyReward( "AchievementReward", changeDiaond, "AchievementSuccess", player.Diamond );
                AnalyticsManager.Instance.CurrencyRecord( "Diamond", changeDiaond, player.Diamond );
            }

            SavePlayer();
            SaveInventory();
            SaveState();
            SyncPlayer();
            SyncInventory();
            SyncState();
            RewardReplyMessage msg = new RewardReplyMessage();
            msg.Rewards = rewardDict.Values.ToList();
            clientService.RaiseReplyClaimAllAchievementMissionEvent( MissionResult.Success, msg );
        }

        /// <summary>
        /// Claims one achievement level by mission ID. It grants the reward at the current Level,
        /// adds that level's score, then advances the level the same way ClaimAllAchievementMission
        /// does.
        /// </summary>
        public void ClaimArrestMission( int missionID ) {
            LevelMissionMessage mm = state.GetAchievementMission( missionID );
            if ( mm == null ) {
                clientService.RaiseReplyClaimArrestMissionEvent( MissionResult.InvalidMissionID );
                return;
            }

            if ( mm.State == MissionState.Uncompleted ) {
                clientService.RaiseReplyClaimArrestMissionEvent( MissionResult.UncompletedMission );
                return;
            }

            if ( mm.State == MissionState.Claimed ) {
                clientService.RaiseReplyClaimArrestMissionEvent( MissionResult.AlreadyClaimed );
                return;
            }

            AchievementMissionData data = gameData.GetAchievementMissionData( missionID );
            if ( data == null ) {
                logger.Error( "ArrestMissionData is null" );
                clientService.RaiseReplyClaimArrestMissionEvent( MissionResult.InvalidMissionID );
                return;
            }

            long fromGold = player.Gold;
            long fromDiamond = player.Diamond;

            // The reward is granted from the current Level before the level is advanced. A missing
            // reward row just skips the item and the claim goes on.
            string rewardID = data.RewardIDList[mm.Level];
            AchievementRewardData rewardData = gameData.GetAchievementRewardData( rewardID );
            if ( rewardData != null ) {
                AddItem( rewardData.RewardData.GetItemRef(), rewardData.RewardData.Amount );
            }

            // Because level is capped by Mathf.Min, reaching this branch means level equals
            // MaxLevel, so the inner check always holds and the final level's score is always
            // added.
            int level = Mathf.Min( mm.Level + 1, data.MaxLevel );
            if ( level >= data.MaxLevel ) {
                if ( level == data.MaxLevel ) {
                    int score = data.ActivityScores.GetValue( mm.Level );
                    AddAchievementValue( score );
                }

                if ( mm.Level < data.MaxLevel )
                    mm.Level = data.MaxLevel;

                mm.State = MissionState.Claimed;
            } else {
                int score = data.ActivityScores.GetValue( mm.Level );
                AddAchievementValue( score );

                mm.Level = level;
                mm.State = MissionState.Claimed;
                // Same rule as in Claim All. If CurrentValue already meets the next target, the
                // mission is Completed again at once. Otherwise the objective's CurrentTargetValue
                // moves up to that target.
                if ( data.TargetValues.GetValue( level ) <= mm.CurrentValue ) {
                    mm.State = MissionState.Completed;
                } else {
                    mm.State = MissionState.Uncompleted;

                    //-- 檢查要完成的目標
                    IObjective objective = objectiveManager.FindWithTag( mm );
                    if ( objective != null && objective is LevelMission ) {
                        LevelMission mission = objective as LevelMission;
                        mission.CurrentTargetValue = data.TargetValues.GetValue( level );
                    }
                }
            }

            long changeGold = player.Gold - fromGold;
            if ( changeGold > 0 ) {
                AnalyticsManager.Instance.CurrencyRecord( "Gold", changeGold, player.Gold );
            }

            long changeDiaond = player.Diamond - fromDiamond;
            if ( changeDiaond > 0 ) {
                AnalyticsManager.Instance.SetCurrencyReward( "DailyMissionArrestReward", changeDiaond, "DailyMissionArrestSuccess", player.Diamond );
                AnalyticsManager.Instance.CurrencyRecord( "Diamond", changeDiaond, player.Diamond );
                AnalyticsManager.Instance.TalkingOnReward( changeDiaond, "成就任务" );
            }

            SavePlayer();
            SaveInventory();
            SaveState();
            SyncPlayer();
            SyncInventory();
            SyncState();
            clientService.RaiseReplyClaimArrestMissionEvent( MissionResult.Success );
        }

        /// <summary>
        /// Claims one completed star mission. It runs the same guards, grant loop and analytics as
        /// ClaimDailyMission, but adds no activity score.
        /// </summary>
        public void ClaimStarMission( int missionID ) {
            MissionMessage mission = state.GetStarMission( missionID );
            if ( mission == null ) {
                clientService.RaiseReplyClaimStarMissionEvent( MissionResult.InvalidMissionID );
                return;
            }

            if ( mission.State == MissionState.Uncompleted ) {
                clientService.RaiseReplyClaimStarMissionEvent( MissionResult.UncompletedMission );
                return;
            }

            if ( mission.State == MissionState.Claimed ) {
                clientService.RaiseReplyClaimStarMissionEvent( MissionResult.AlreadyClaimed );
                return;
            }

            StarMissionData data = gameData.GetStarMissionData( missionID );
            if ( data == null ) {
                logger.Error( "StarMissionData is null" );
                clientService.RaiseReplyClaimStarMissionEvent( MissionResult.InvalidMissionID );
                return;
            }

            // The mission is marked Claimed before the grant loop, so a repeated request in the
            // same state returns AlreadyClaimed.
            mission.State = MissionState.Claimed;

            long fromGold = player.Gold;
            long fromDiamond = player.Diamond;

            foreach ( Reward reward in data.Rewards ) {
                ItemReferenceData refData = reward.GetItemRef();
                AddItem( refData.ItemType, refData.ItemID, reward.Amount );
            }

            long changeGold = player.Gold - fromGold;
            if ( changeGold > 0 ) {
                AnalyticsManager.Instance.CurrencyRecord( "Gold", changeGold, player.Gold );
            }

            long changeDiaond = player.Diamond - fromDiamond;
            if ( changeDiaond > 0 ) {
                AnalyticsManager.Instance.SetCurrencyReward( "AchievementArrestReward", changeDiaond, "AchievementArrestSuccess", player.Diamond );
                AnalyticsManager.Instance.CurrencyRecord( "Diamond", changeDiaond, player.Diamond );
            }

            SavePlayer();
            SaveInventory();
            SaveState();
            SyncPlayer();
            SyncInventory();
            SyncState();
            clientService.RaiseReplyClaimStarMissionEvent( MissionResult.Success );
        }

        /// <summary>
        /// Claims one completed activity mission. It uses the same guard order and grant loop as
        /// ClaimStarMission and also sends a TalkingOnReward record when diamonds increase.
        /// </summary>
        public void ClaimActivityMission( int missionID ) {
            MissionMessage mission = state.GetActivityMission( missionID );
            if ( mission == null ) {
                clientService.RaiseReplyClaimActivityMissionEvent( MissionResult.InvalidMissionID );
                return;
            }

            if ( mission.State == MissionState.Uncompleted ) {
                clientService.RaiseReplyClaimActivityMissionEvent( MissionResult.UncompletedMission );
                return;
            }

            if ( mission.State == MissionState.Claimed ) {
                clientService.RaiseReplyClaimActivityMissionEvent( MissionResult.AlreadyClaimed );
                return;
            }

            ActivityMissionData data = gameData.GetActivityMissionData( missionID );
            if ( data == null ) {
                logger.Error( "ActivityMissionData is null" );
                clientService.RaiseReplyClaimActivityMissionEvent( MissionResult.InvalidMissionID );
                return;
            }

            // State changes to Claimed before any items are added, so the guards above reject a
            // second claim of this mission.
            mission.State = MissionState.Claimed;

            long fromGold = player.Gold;
            long fromDiamond = player.Diamond;
            long changeDiaond = 0;

            foreach ( Reward reward in data.Rewards ) {
                ItemReferenceData refData = reward.GetItemRef();
                AddItem( refData.ItemType, refData.ItemID, reward.Amount );
            }

            long changeGold = player.Gold - fromGold;
            if ( changeGold > 0 ) {
                AnalyticsManager.Instance.CurrencyRecord( "Gold", changeGold, player.Gold );
            }

            changeDiaond = player.Diamond - fromDiamond;
            if ( changeDiaond > 0 ) {
                AnalyticsManager.Instance.SetCurrencyReward( "ActivityMissionArrestReward", changeDiaond, "ActivityMissionArrestSuccess", player.Diamond );
                AnalyticsManager.Instance.CurrencyRecord( "Diamond", changeDiaond, player.Diamond );
                AnalyticsManager.Instance.TalkingOnReward( changeDiaond, "每日任务宝箱" );
            }


            SavePlayer();
            SaveInventory();
            SaveState();
            SyncPlayer();
            SyncInventory();
            SyncState();
            clientService.RaiseReplyClaimActivityMissionEvent( MissionResult.Success );
        }

        /// <summary>
        /// Claims one completed achievement-activity mission, following the same steps as
        /// ClaimActivityMission with its own analytics labels.
        /// </summary>
        public void ClaimAchievementActivityMission( int missionID ) {
            MissionMessage mission = state.GetAchievementActivityMission( missionID );
            if ( mission == null ) {
                clientService.RaiseReplayClaimAchievementActivityMissionEvent( MissionResult.InvalidMissionID );
                return;
            }

            if ( mission.State == MissionState.Uncompleted ) {
                clientService.RaiseReplayClaimAchievementActivityMissionEvent( MissionResult.UncompletedMission );
                return;
            }

            if ( mission.State == MissionState.Claimed ) {
                clientService.RaiseReplayClaimAchievementActivityMissionEvent( MissionResult.AlreadyClaimed );
                return;
            }

            AchievementActivityMissionData data = gameData.GetAchievementActivityMissionData( missionID );
            if ( data == null ) {
                logger.Error( "ActivityMissionData is null" );
                clientService.RaiseReplayClaimAchievementActivityMissionEvent( MissionResult.InvalidMissionID );
                return;
            }

            mission.State = MissionState.Claimed;

            long fromGold = player.Gold;
            long fromDiamond = player.Diamond;
            long changeDiaond = 0;

            foreach ( Reward reward in data.Rewards ) {
                ItemReferenceData refData = reward.GetItemRef();
                AddItem( refData.ItemType, refData.ItemID, reward.Amount );
            }

            long changeGold = player.Gold - fromGold;
            if ( changeGold > 0 ) {
                AnalyticsManager.Instance.CurrencyRecord( "Gold", changeGold, player.Gold );
            }

            changeDiaond = player.Diamond - fromDiamond;
            if ( changeDiaond > 0 ) {
                AnalyticsManager.Instance.SetCurrencyReward( "AchievementActivityReward", changeDiaond, "AchievementActivitySuccess", player.Diamond );
                AnalyticsManager.Instance.CurrencyRecord( "Diamond", changeDiaond, player.Diamond );
                AnalyticsManager.Instance.TalkingOnReward( changeDiaond, "成就任务宝箱" );
            }


            SavePlayer();
            SaveInventory();
            SaveState();
            SyncPlayer();
            SyncInventory();
            SyncState();
            clientService.RaiseReplayClaimAchievementActivityMissionEvent( MissionResult.Success );
        }

        /// <summary>
        /// Decides whether a popup should be shown for a condition. Any failing check replies
        /// Failed with a message that still carries the caller's condition and packageType, plus
        /// Normal button states.
        /// </summary>
        public void Popup(PopupCondition condition, PackageCategoryFlag packageType) {
            ReplyPopupResult result = ReplyPopupResult.Failed;
            PopupReplyMessage msg = new PopupReplyMessage() {
                Condition = condition,
                PackageType = packageType,
                CloseBtnState = PopupCloseButtonType.Normal,
                BuyBtnState = PopupBuyButtonType.Normal,
                BuyBtnText = PopupBuyButtonText.Normal,
                EnableFinger = false,
            };

            // The checks run in order: a stored popup config must exist, be enabled, hold at least
            // one time window, have a window matching now, and list an entry for this condition.
            if (popupExMessage == null) {
                clientService.RaiseReplyPopupEvent(ReplyPopupResult.Failed, msg);
                return;
            }

            if ( !popupExMessage.enabled ) {
                clientService.RaiseReplyPopupEvent(ReplyPopupResult.Failed, msg);
                return;
            }

            if ( popupExMessage.configs.Count < 1 ) {
                clientService.RaiseReplyPopupEvent(ReplyPopupResult.Failed, msg);
                return;
            }

            PopupExMessage.Config config = GetPopupExConfig();
            if ( config == null ) {
                clientService.RaiseReplyPopupEvent(ReplyPopupResult.Failed, msg);
                return;
            }

            PopupData popupData = config.popupList.FirstOrDefault( x => x.Condition == condition );
            if ( popupData == null ) {
                clientService.RaiseReplyPopupEvent(ReplyPopupResult.Failed, msg);
                return;
            }

            // This is a weighted draw. An index drawn uniformly from 0 to TotalWeight-1 is turned
            // into an entry by DrawItem, so an entry's chance grows with its weight.
            PopupDataConfig dataSetting = new PopupDataConfig( popupData.Configs );
            int index = random.Next(0, dataSetting.TotalWeight);
            PopupData.Config popupItem = dataSetting.DrawItem(index);
            // An entry named None counts as "show nothing" and replies Failed even though the draw
            // succeeded.
            if ( popupItem.Name == "None") {
                clientService.RaiseReplyPopupEvent(ReplyPopupResult.Failed, msg);
                return;
            }

            result = ReplyPopupResult.Success;
            // On success the reply's PackageType is set to NewPlayerBundle, whatever packageType
            // the caller passed.
            msg.PackageType = PackageCategoryFlag.NewPlayerBundle;

            clientService.RaiseReplyPopupEvent(result, msg);
        }

        /// <summary>
        /// Saves state and replies Success with no message. The popUpItem argument is not read.
        /// </summary>
        public void VerifyPopupItem(PackageCategoryFlag popUpItem)
        {
            SaveState();

            clientService.RaiseReplyVerifyPopupItemEvent(ReplyPopupResult.Success, null);
        }

        /// <summary>
        /// Returns the first config whose window covers the current time of day, or null when none
        /// does. Configs are tried in list order.
        /// </summary>
        private PopupExMessage.Config GetPopupExConfig() {
            PopupExMessage.Config result = null;
            TimeSpan now = TimeUtility.Now().TimeOfDay;
            foreach ( PopupExMessage.Config config in popupExMessage.configs ) {
                // A window whose start and end are both zero matches at any time of day. It is
                // taken as soon as the loop reaches it, even ahead of later timed windows.
                if ( config.start == config.end && config.start == TimeSpan.Zero ) {
                    result = config;
                    break;
                }

                // Both ends are inclusive. A 09:00–21:00 window matches at 09:00, 15:30 and 21:00
                // exactly, but not at 21:00:01.
                if ( now >= config.start && now <= config.end ) {
                    result = config;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Draws a question item from the player's current group, records the group and item for
        /// the later claim calls, and moves the player on to the next group.
        /// </summary>
        public void GetQuestionItem()
        {
            QuestionGachabox questionGachabox = gameData.GetQuestionGachabox( player.LastGroup );
            if ( questionGachabox == null ) {
                clientService.RaiseReplyGetQuestionItemEvent( PutQuestionResult.NoQuestion, null );
                return;
            }
            // The group is saved before LastGroup moves on, because the claim methods look the
            // item up by the group it was drawn from.
            questionGroup = player.LastGroup;

            // Groups rotate A, B, C, D, E and back to A. Any other value leaves LastGroup
            // unchanged.
            switch ( player.LastGroup ) {
                case QuestionGroup.GroupA:
                    player.LastGroup = QuestionGroup.GroupB;
                    break;
                case QuestionGroup.GroupB:
                    player.LastGroup = QuestionGroup.GroupC;
                    break;
                case QuestionGroup.GroupC:
                    player.LastGroup = QuestionGroup.GroupD;
                    break;
                case QuestionGroup.GroupD:
                    player.LastGroup = QuestionGroup.GroupE;
                    break;
                case QuestionGroup.GroupE:
                    player.LastGroup = QuestionGroup.GroupA;
                    break;
            }
            
            QuestionRewardReplyMessage msg = new QuestionRewardReplyMessage();
            // Weighted draw, as in Popup. The index is uniform over 0 to TotalWeight-1, and
            // DrawItem maps it to an item.
            int index = random.Next(0, questionGachabox.TotalWeight);
            QuestionItemData questionItemData = questionGachabox.DrawItem(index);
            msg.QuestionItemID = questionItemData.ItemID;
            msg.Group = questionGroup;
            // questionID stays set for ClaimQuestionReward and GetQuestionOtherRewards. An empty
            // value makes both of them fail.
            this.questionID = questionItemData.ItemID;

            clientService.RaiseReplyGetQuestionItemEvent( PutQuestionResult.Success, msg );
        }

        /// <summary>
        /// Records the client-chosen reward for the current question and echoes it back. It
        /// requires a prior GetQuestionItem whose item still exists in questionGroup.
        /// </summary>
        public void ClaimQuestionReward(RewardItemModel itemModel)
        {
            if( string.IsNullOrEmpty( this.questionID ) ) {
                clientService.RaiseReplyClaimQuestionRewardEvent( PutQuestionResult.NoQuestion, null );
                return;
            }

            QuestionItemData questionData = gameData.GetQuestionItemData( questionGroup, questionID );
            if ( questionData == null ) {
                clientService.RaiseReplyClaimQuestionRewardEvent( PutQuestionResult.NoQuestion, null );
                return;
            }

            QuestionRewardReplyMessage msg = new QuestionRewardReplyMessage();
            msg.QuestionItemID = questionID;
            msg.Group = questionGroup;
            msg.rewardItem = itemModel;

            // The model is kept so GetQuestionOtherRewards can return it later. This method adds
            // nothing to the inventory itself.
            rewardItem = itemModel;
            SavePlayer();
            SaveInventory();
            SyncPlayer();
            SyncInventory();
            clientService.RaiseReplyClaimQuestionRewardEvent( PutQuestionResult.Success, msg );
        }

        /// <summary>
        /// Charges the item's GetAllPayment for the remaining rewards, then replies with the reward
        /// stored by ClaimQuestionReward.
        /// </summary>
        public void GetQuestionOtherRewards()
        {
            if ( string.IsNullOrEmpty( this.questionID ) ) {
                clientService.RaiseReplyGetQuestionOtherRewardsEvent( PutQuestionResult.InvalidID, null );
                return;
            }

            QuestionItemData questionData = gameData.GetQuestionItemData( questionGroup, questionID );
            if ( questionData == null ) {
                clientService.RaiseReplyGetQuestionOtherRewardsEvent( PutQuestionResult.InvalidID, null );
                return;
            }

            // Affordability is checked before anything is spent. A shortfall sends a payment-error
            // notice and replies InvalidID, with the same code used for a missing question.
            if(!CanAfford(questionData.GetAllPayment.Currency, questionData.GetAllPayment.Price))
            {
                NotifyPaymenError(questionData.GetAllPayment.Currency, questionData.GetAllPayment.Price);
                clientService.RaiseReplyGetQuestionOtherRewardsEvent(PutQuestionResult.InvalidID, null);
                return;
            }

            // Spend runs only after CanAfford has passed, and the save and sync below send the new
            // balance to the client.
            Spend(questionData.GetAllPayment.Currency, questionData.GetAllPayment.Price);

            QuestionRewardReplyMessage msg = new QuestionRewardReplyMessage();
            msg.QuestionItemID = questionID;
            msg.Group = questionGroup;
            // rewardItem is whatever ClaimQuestionReward last stored. If that call never ran, the
            // reply carries that field's current value unchanged.
            msg.rewardItem = rewardItem;

            SavePlayer();
            SaveInventory();
            SyncPlayer();
            SyncInventory();

            clientService.RaiseReplyGetQuestionOtherRewardsEvent( PutQuestionResult.Success, msg );
        }

        public NetworkMode Mode { get { return networkMode; } }
        public event Action NetworkModeChanged;
        /// <summary>
        /// Subscribes handlers to the remote network service's login, data push, account, ladder
        /// tournament, mail and gift events. Each call adds one more subscription.
        /// </summary>
        private void InitRemote() {
            var network = ClientNetworkService.Instance;
            network.ReplyLoginEvent += OnReplyLogin;
            network.ReplyLogoutEvent += OnReplyLogout;
            network.PushGameStateDataEvent += OnPushGameStateData;
            network.PushAccountDataEvent += OnPushAccountData;
            network.PushMailboxDataEvent += OnPushMailboxData;
            network.PushSocialDataEvent += OnPushSocialData;
            network.ReplySetUsernameEvent += OnSetUsernameEvent;
            network.ReplySetUserIconEvent += OnSetUserIconEvent;
            network.ReplyStartLadderTournamentEvent += OnStartLadderTournamentEvent;
            network.ReplyEndLadderTournamentEvent += OnEndLadderTournamentEvent;
            network.ReplyClaimMailRewardEvent += OnClaimMailRewardEvent;
            network.ReplyRedeemGiftEvent += OnReplyRedeemGiftEvent;
        }

        /// <summary>
        /// Only a successful login starts the game. Any logout reply ends it, whatever the result.
        /// </summary>
        private void OnReplyLogin( LoginResult result ) {
            if ( result == LoginResult.Success ) {
                BeginGame();
            }
        }

        private void OnReplyLogout( LoginResult result ) {
            EndGame();
        }

        /// <summary>
        /// Each push handler deserializes the incoming buffer straight into its cached message
        /// object, so that cache always holds the latest push.
        /// </summary>
        private void OnPushGameStateData( NetBuffer buffer ) {
            gameStateMessage.Deserialize( buffer );
        }

        private void OnPushAccountData( NetBuffer buffer ) {
            accountMessage.Deserialize( buffer );
        }

        private void OnPushMailboxData( NetBuffer buffer ) {
            mailboxMessage.Deserialize( buffer );
        }

        private void OnPushSocialData( NetBuffer buffer ) {
            socialMessage.Deserialize( buffer );
        }

        private void OnSetUsernameEvent( AccountResult result ) {
            clientService.RaiseReplySetUsernameEvent( result );
        }

        private void OnSetUserIconEvent( AccountResult result ) {
            clientService.RaiseReplySetUserIconEvent( result );
        }

        /// <summary>
        /// The token is stored only on success. A failed start leaves any previous token in place.
        /// </summary>
        private void OnStartLadderTournamentEvent( LadderTournamentResult result, string token ) {
            if ( result == LadderTournamentResult.Success ) {
                ladderTournamentToken = token;
            }
        }

        /// <summary>
        /// The token is cleared whatever result the end reply carries.
        /// </summary>
        private void OnEndLadderTournamentEvent( LadderTournamentResult result ) {
            ladderTournamentToken = string.Empty;
        }

        /// <summary>
        /// Items from a successful mail claim are added locally and saved and synced before the
        /// reply. A failed result is forwarded without touching data.
        /// </summary>
        private void OnClaimMailRewardEvent( MailResult result, RewardReplyMessage msg ) {
            if ( result == MailResult.Success ) {
                foreach ( var reward in msg.Rewards ) {
                    AddItem( reward.GetItemRef(), reward.Amount );
                }

                SavePlayer();
                SaveState();
                SaveInventory();
                SyncPlayer();
                SyncState();
                SyncInventory();
            }

            clientService.RaiseReplyClaimMailRewardEvent( result, msg );
        }

        /// <summary>
        /// A failed redeem is forwarded at once. On success each reward is added locally before
        /// saving, syncing and forwarding the same reply.
        /// </summary>
        private void OnReplyRedeemGiftEvent( GiftResult result, RewardReplyMessage replyMsg ) {
            if ( result != GiftResult.Success ) {
                clientService.RaiseReplyRedeemGiftEvent( result, replyMsg );
                return;
            }

            foreach ( Reward reward in replyMsg.Rewards ) {
                AddItem( reward.GetItemRef(), reward.Amount );
            }

            SavePlayer();
            SaveInventory();
            SaveState();
            SyncPlayer();
            SyncInventory();
            SyncState();
            clientService.RaiseReplyRedeemGiftEvent( result, replyMsg );
        }

        /// <summary>
        /// Stores a popup config for Popup to read, but only if the reply is a success, not null
        /// and enabled. Any other reply keeps the previously stored config.
        /// </summary>
        private void OnReplyGetPopupExEvent( PopupResult result, PopupExMessage reply ) {
            if ( result != PopupResult.Success ) {
                return;
            }

            if ( reply == null ) {
                return;
            }

            if ( !reply.enabled ) {
                return;
            }

            popupExMessage = reply;
        }
    }
}
