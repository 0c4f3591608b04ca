using System.Collections.Generic;
using Lidgren.Network;

namespace Gravity.DravoRo
{
    /// <summary>
    /// The server's copy of the player's progress: levels, chapters, missions, gachabox slots and
    /// ad states live in a StateMessageEx, whose changes GetMessageBuffer sends to the client. The
    /// popup counters are kept here only.
    /// </summary>
    public class State : MarkableObject
    {
        /// <summary>
        /// VIP missions are keyed by their VIP level, which is also their MissionID and the key of
        /// their VipData; one for each of the VIP screen's six tabs, from VIP 0 (no VIP yet) on, as
        /// the screen takes a tier's place in its list for its VIP level.
        /// </summary>
        private const int VipLevelCount = 6;

        private StateMessageEx message;

        public State()
        {
            message = new StateMessageEx();
            PopupStates = new Dictionary<PopupCondition, PopupConditionState>();
            PopupItemStates = new Dictionary<PackageCategoryFlag, PopupItemState>();

            // No other code adds VIP missions, so they are seeded here; a loaded save fills in
            // their saved progress over these.
            for (int vipLevel = 0; vipLevel < VipLevelCount; vipLevel++)
            {
                VipMissions.Add(vipLevel, new MissionMessage() { MissionID = vipLevel });
            }
        }

        #region StateMessage
        public Dictionary<int, LevelChapterState> LevelChapterStates
        {
            get { return message.LevelChapterStates; }
        }

        public Dictionary<int, LevelState> LevelStates
        {
            get { return message.LevelStates; }
        }

        public Dictionary<int, MissionMessage> DailyMissions
        {
            get { return message.DailyMissions; }
            set { message.DailyMissions = value; }
        }

        public Dictionary<int, LevelMissionMessage> AchievementMissions
        {
            get { return message.AchievementMissions; }
        }

        public Dictionary<int, MissionMessage> VipMissions
        {
            get { return message.VipMissions; }
        }

        public Dictionary<int, MissionMessage> StarMissions
        {
            get { return message.StarMissions; }
        }

        public Dictionary<int, MissionMessage> ActivityMissions
        {
            get { return message.ActivityMissions; }
        }

        public Dictionary<int, MissionMessage> AchievementActivityMissions
        {
            get { return message.AchievementActivityMissions; }
        }

        public Dictionary<int, MissionMessage> TutorialMissions
        {
            get { return message.TutorialMissions; }
        }

        public Dictionary<int, GachaboxSlotState> GachaboxSlotStates
        {
            get { return message.GachaboxSlotStates; }
        }

        public Dictionary<string, AdvertisementItemState> AdItemStates
        {
            get { return message.AdItemStates; }
        }

        public int UnlockedLevelChapters
        {
            get { return message.UnlockedLevelChapters; }
            set { message.UnlockedLevelChapters = value; }
        }

        public int UnlockedLevels
        {
            get { return message.UnlockedLevels; }
            set { message.UnlockedLevels = value; }
        }

        public bool EnableQuickPay
        {
            get { return message.EnableQuickPay; }
            set { message.EnableQuickPay = value; }
        }

        public int LevelStarAmount
        {
            get { return message.LevelStarAmount; }
            set { message.LevelStarAmount = value; }
        }
        #endregion

        public Dictionary<PopupCondition, PopupConditionState> PopupStates { get; }

        public Dictionary<PackageCategoryFlag, PopupItemState> PopupItemStates { get; }

        #region Getters
        public LevelState GetLevelState(int levelID)
        {
            return Find(LevelStates, levelID);
        }

        public LevelChapterState GetLevelChapterState(int chapterID)
        {
            return Find(LevelChapterStates, chapterID);
        }

        public MissionMessage GetDailyMission(int missionID)
        {
            return Find(DailyMissions, missionID);
        }

        public LevelMissionMessage GetAchievementMission(int missionID)
        {
            return Find(AchievementMissions, missionID);
        }

        public MissionMessage GetVipMission(int vipLevel)
        {
            return Find(VipMissions, vipLevel);
        }

        public MissionMessage GetStarMission(int missionID)
        {
            return Find(StarMissions, missionID);
        }

        public MissionMessage GetActivityMission(int missionID)
        {
            return Find(ActivityMissions, missionID);
        }

        public MissionMessage GetAchievementActivityMission(int missionID)
        {
            return Find(AchievementActivityMissions, missionID);
        }

        private static T Find<T>(Dictionary<int, T> dictionary, int key) where T : class
        {
            T value;
            dictionary.TryGetValue(key, out value);
            return value;
        }
        #endregion

        #region Serializer and Deserializer
        /// <summary>
        /// Creates the buffer from the shared client, as Player and Inventory do.
        /// </summary>
        public NetBuffer GetMessageBuffer()
        {
            var msg = NetworkCore.Instance.Client.CreateMessage();
            message.Serialize(msg);
            return msg;
        }
        #endregion
    }
}
