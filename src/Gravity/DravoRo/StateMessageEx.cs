/*
 * Carries a player's progress state across a Lidgren NetBuffer: five scalar values and eleven
 * dictionaries of chapter, level, mission, gacha-slot and advertisement state. Each scalar setter
 * stores its value through SetProperty with its own index from 0 to 4, then raises
 * PropertyChanged. Serialize writes a flag byte followed by only the scalars whose bits are set,
 * then sends each dictionary together with its private underscore-prefixed twin. Deserialize reads
 * the same layout back, assigning scalars through their setters and passing the live dictionaries
 * to the reader. The two methods must keep field order and bit masks in step.
 */
using System;
using System.Collections.Generic;
using Gravity.DataBinding;
// The code should not be changed by hand.
using Gravity.DravoRo;
using Lidgren.Network;

namespace Gravity.DravoRo
{
    [MessageCodeGeneration(true, true)]
    public class StateMessageEx: MarkableObject, IMessage, Gravity.DataBinding.INotifyPropertyChanged
    {
        /// <summary>
        /// Allocates all twenty-two dictionaries, eleven live and eleven twins, so a new instance
        /// is ready for Serialize or Deserialize without any setter being called.
        /// </summary>
        public StateMessageEx()
        {
            levelChapterStates = new Dictionary<int, LevelChapterState>();
            levelStates = new Dictionary<int, LevelState>();
            dailyMissions = new Dictionary<int, MissionMessage>();
            achievementMissions = new Dictionary<int, LevelMissionMessage>();
            vipMissions = new Dictionary<int, MissionMessage>();
            starMissions = new Dictionary<int, MissionMessage>();
            activityMissions = new Dictionary<int, MissionMessage>();
            achievementActivityMissions = new Dictionary<int, MissionMessage>();
            gachaboxSlotStates = new Dictionary<int, GachaboxSlotState>();
            tutorialMissions = new Dictionary<int, MissionMessage>();
            adItemStates = new Dictionary<string, AdvertisementItemState>();
            _levelChapterStates = new Dictionary<int, LevelChapterState>();
            _levelStates = new Dictionary<int, LevelState>();
            _dailyMissions = new Dictionary<int, MissionMessage>();
            _achievementMissions = new Dictionary<int, LevelMissionMessage>();
            _vipMissions = new Dictionary<int, MissionMessage>();
            _starMissions = new Dictionary<int, MissionMessage>();
            _activityMissions = new Dictionary<int, MissionMessage>();
            _achievementActivityMissions = new Dictionary<int, MissionMessage>();
            _gachaboxSlotStates = new Dictionary<int, GachaboxSlotState>();
            _tutorialMissions = new Dictionary<int, MissionMessage>();
            _adItemStates = new Dictionary<string, AdvertisementItemState>();
        }

        /// <summary>
        /// Only Serialize uses these private twins, handing each to WriteMessageDictionaryDelta as
        /// the second argument next to its live dictionary. Deserialize never reads them.
        /// </summary>
        private Dictionary<int, LevelChapterState> _levelChapterStates;
        private Dictionary<int, LevelState> _levelStates;
        private Dictionary<int, MissionMessage> _dailyMissions;
        private Dictionary<int, LevelMissionMessage> _achievementMissions;
        private Dictionary<int, MissionMessage> _vipMissions;
        private Dictionary<int, MissionMessage> _starMissions;
        private Dictionary<int, MissionMessage> _activityMissions;
        private Dictionary<int, MissionMessage> _achievementActivityMissions;
        private Dictionary<int, GachaboxSlotState> _gachaboxSlotStates;
        private Dictionary<int, MissionMessage> _tutorialMissions;
        private Dictionary<string, AdvertisementItemState> _adItemStates;


		// 完成的章节列表
        private Dictionary<int, LevelChapterState> levelChapterStates;
        /// <summary>
        /// Here and below, dictionary setters only swap the reference. They call neither
        /// SetProperty nor NotifyPropertyChanged, so replacing a collection sets no flag bit and
        /// raises no event.
        /// </summary>
        public Dictionary<int, LevelChapterState> LevelChapterStates
        {
            get
            {
                return levelChapterStates;
            }
            set
            {
                levelChapterStates = value;
            }
        }

		// 完成的关卡列表
        private Dictionary<int, LevelState> levelStates;
        public Dictionary<int, LevelState> LevelStates
        {
            get
            {
                return levelStates;
            }
            set
            {
                levelStates = value;
            }
        }

		// 每日任务列表
        private Dictionary<int, MissionMessage> dailyMissions;
        public Dictionary<int, MissionMessage> DailyMissions
        {
            get
            {
                return dailyMissions;
            }
            set
            {
                dailyMissions = value;
            }
        }

		// 成就列表
        private Dictionary<int, LevelMissionMessage> achievementMissions;
        public Dictionary<int, LevelMissionMessage> AchievementMissions
        {
            get
            {
                return achievementMissions;
            }
            set
            {
                achievementMissions = value;
            }
        }

		// vip任务列表
        private Dictionary<int, MissionMessage> vipMissions;
        public Dictionary<int, MissionMessage> VipMissions
        {
            get
            {
                return vipMissions;
            }
            set
            {
                vipMissions = value;
            }
        }

		// 活动任务列表
        private Dictionary<int, MissionMessage> starMissions;
        public Dictionary<int, MissionMessage> StarMissions
        {
            get
            {
                return starMissions;
            }
            set
            {
                starMissions = value;
            }
        }

		// 成就活动任务列表
        private Dictionary<int, MissionMessage> achievementActivityMissions;
        /// <summary>
        /// Declared before ActivityMissions, but Serialize and Deserialize handle activityMissions
        /// first. The wire order follows those two methods, not the declarations.
        /// </summary>
        public Dictionary<int, MissionMessage> AchievementActivityMissions
        {
            get
            {
                return achievementActivityMissions;
            }
            set
            {
                achievementActivityMissions = value;
            }
        }

		// 活动任务列表
        private Dictionary<int, MissionMessage> activityMissions;
        public Dictionary<int, MissionMessage> ActivityMissions
        {
            get
            {
                return activityMissions;
            }
            set
            {
                activityMissions = value;
            }
        }

		// 魔法箱抽取状态
        private Dictionary<int, GachaboxSlotState> gachaboxSlotStates;
        public Dictionary<int, GachaboxSlotState> GachaboxSlotStates
        {
            get
            {
                return gachaboxSlotStates;
            }
            set
            {
                gachaboxSlotStates = value;
            }
        }

		// 教学任务列表
        private Dictionary<int, MissionMessage> tutorialMissions;
        public Dictionary<int, MissionMessage> TutorialMissions
        {
            get
            {
                return tutorialMissions;
            }
            set
            {
                tutorialMissions = value;
            }
        }

		// 广告展示状态
        private Dictionary<string, AdvertisementItemState> adItemStates;
        public Dictionary<string, AdvertisementItemState> AdItemStates
        {
            get
            {
                return adItemStates;
            }
            set
            {
                adItemStates = value;
            }
        }

		// 解锁的大章节
        private int unlockedLevelChapters;
        /// <summary>
        /// Index 0 pairs with mask 1 in Serialize and Deserialize. In general, the property whose
        /// setter passes n to SetProperty is tested with mask 1 &lt;&lt; n.
        /// </summary>
        public int UnlockedLevelChapters
        {
            get
            {
                return unlockedLevelChapters;
            }
            set
            {
                // PropertyChanged is raised on every assignment, whether or not the value differs,
                // since the setter does not check what SetProperty did.
                this.SetProperty(ref unlockedLevelChapters, value, 0);
                NotifyPropertyChanged("UnlockedLevelChapters");
            }
        }

		// 解锁的关卡
        private int unlockedLevels;
        public int UnlockedLevels
        {
            get
            {
                return unlockedLevels;
            }
            set
            {
                this.SetProperty(ref unlockedLevels, value, 1);
                NotifyPropertyChanged("UnlockedLevels");
            }
        }

		// 是否需要使用V
        private bool enableQuickPay;
        public bool EnableQuickPay
        {
            get
            {
                return enableQuickPay;
            }
            set
            {
                // Index 2 matches mask 4. This is the only bool in the flagged set, written with
                // Write(bool) and read back with ReadBoolean.
                this.SetProperty(ref enableQuickPay, value, 2);
                NotifyPropertyChanged("EnableQuickPay");
            }
        }

		// 魔法箱生成计数
        private int endlessLevelGachaboxCount;
        public int EndlessLevelGachaboxCount
        {
            get
            {
                return endlessLevelGachaboxCount;
            }
            set
            {
                this.SetProperty(ref endlessLevelGachaboxCount, value, 3);
                NotifyPropertyChanged("EndlessLevelGachaboxCount");
            }
        }

		// 关卡星星变动
        private int levelStarAmount;
        public int LevelStarAmount
        {
            get
            {
                return levelStarAmount;
            }
            set
            {
                // Index 4 gives mask 16, the highest bit used here. Three bits of the flag byte
                // remain free for further scalars; any mask above 128 would be dropped by the byte
                // cast in Serialize.
                this.SetProperty(ref levelStarAmount, value, 4);
                NotifyPropertyChanged("LevelStarAmount");
            }
        }


        /// <summary>
        /// Writes one flag byte, then each flagged scalar in ascending bit order. Example: if
        /// dirtyFlags is 18 (2 | 16), the byte 18 is followed by UnlockedLevels and then
        /// LevelStarAmount, and the other three scalars are skipped.
        /// </summary>
        public void Serialize(NetBuffer buffer)
        {
            // The cast keeps only the low eight bits of dirtyFlags, which is enough for the five
            // masks, 1 to 16, tested below.
            buffer.Write((byte)dirtyFlags);
            if ((dirtyFlags & 1) != 0)
            {
                buffer.Write(UnlockedLevelChapters);
            }
            if ((dirtyFlags & 2) != 0)
            {
                buffer.Write(UnlockedLevels);
            }
            if ((dirtyFlags & 4) != 0)
            {
                buffer.Write(EnableQuickPay);
            }
            if ((dirtyFlags & 8) != 0)
            {
                buffer.Write(EndlessLevelGachaboxCount);
            }
            if ((dirtyFlags & 16) != 0)
            {
                buffer.Write(LevelStarAmount);
            }
            // Cleared after the scalars are written and before the dictionaries, so the next
            // Serialize sends a scalar only if its flag is set again. These flags do not track
            // dictionary changes at all.
            dirtyFlags = 0;
            // The eleven dictionary pairs follow in a fixed order that Deserialize repeats call
            // for call. The string-keyed advertisement states go last.
            buffer.WriteMessageDictionaryDelta(levelChapterStates, _levelChapterStates);
            buffer.WriteMessageDictionaryDelta(levelStates, _levelStates);
            buffer.WriteMessageDictionaryDelta(dailyMissions, _dailyMissions);
            buffer.WriteMessageDictionaryDelta(achievementMissions, _achievementMissions);
            buffer.WriteMessageDictionaryDelta(vipMissions, _vipMissions);
            buffer.WriteMessageDictionaryDelta(starMissions, _starMissions);
            buffer.WriteMessageDictionaryDelta(activityMissions, _activityMissions);
            buffer.WriteMessageDictionaryDelta(achievementActivityMissions, _achievementActivityMissions);
            buffer.WriteMessageDictionaryDelta(gachaboxSlotStates, _gachaboxSlotStates);
            buffer.WriteMessageDictionaryDelta(tutorialMissions, _tutorialMissions);
            buffer.WriteMessageDictionaryDelta(adItemStates, _adItemStates);
        }

        /// <summary>
        /// Mirrors Serialize. The flag byte is read into a local, not into dirtyFlags, and decides
        /// which scalars follow. They must be read in the same ascending bit order with matching
        /// types: ReadInt32 for the ints and ReadBoolean for the bool. Example: flags 18 reads
        /// UnlockedLevels, then LevelStarAmount.
        /// </summary>
        public void Deserialize(NetBuffer buffer)
        {
            var flags = buffer.ReadByte();
            if ((flags & 1) != 0)
            {
                // Assigning through the setter rather than the field runs SetProperty and raises
                // PropertyChanged on this instance for each received value.
                UnlockedLevelChapters = buffer.ReadInt32();
            }
            if ((flags & 2) != 0)
            {
                UnlockedLevels = buffer.ReadInt32();
            }
            if ((flags & 4) != 0)
            {
                EnableQuickPay = buffer.ReadBoolean();
            }
            if ((flags & 8) != 0)
            {
                EndlessLevelGachaboxCount = buffer.ReadInt32();
            }
            if ((flags & 16) != 0)
            {
                LevelStarAmount = buffer.ReadInt32();
            }
            // The live dictionaries are passed in, so received data goes into whatever objects the
            // fields currently hold. A dictionary replaced through its setter beforehand is the
            // one that receives it.
            NetBufferExtension.ReadMessageDictionaryDelta<int, LevelChapterState>(buffer, levelChapterStates);
            NetBufferExtension.ReadMessageDictionaryDelta<int, LevelState>(buffer, levelStates);
            NetBufferExtension.ReadMessageDictionaryDelta<int, MissionMessage>(buffer, dailyMissions);
            NetBufferExtension.ReadMessageDictionaryDelta<int, LevelMissionMessage>(buffer, achievementMissions);
            NetBufferExtension.ReadMessageDictionaryDelta<int, MissionMessage>(buffer, vipMissions);
            NetBufferExtension.ReadMessageDictionaryDelta<int, MissionMessage>(buffer, starMissions);
            NetBufferExtension.ReadMessageDictionaryDelta<int, MissionMessage>(buffer, activityMissions);
            NetBufferExtension.ReadMessageDictionaryDelta<int, MissionMessage>(buffer, achievementActivityMissions);
            NetBufferExtension.ReadMessageDictionaryDelta<int, GachaboxSlotState>(buffer, gachaboxSlotStates);
            NetBufferExtension.ReadMessageDictionaryDelta<int, MissionMessage>(buffer, tutorialMissions);
            NetBufferExtension.ReadMessageDictionaryDelta<string, AdvertisementItemState>(buffer, adItemStates);
        }

        /// <summary>
        /// Subscribers receive the sender and the property name passed by the scalar setters.
        /// NotifyPropertyChanged does nothing when the event has no handlers.
        /// </summary>
        public event System.Action<object, string> PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, propertyName);
            }
        }
    }
}
