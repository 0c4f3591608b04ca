/*
 * Holds five unlock and count values plus eleven keyed collections of smaller messages, and sends
 * them over a NetBuffer. The scalars use the same delta scheme as the other messages: SetProperty
 * index n matches bit 1<<n, Serialize writes a byte mask and the marked values and then clears it,
 * and Deserialize reads them back through the setters. After the scalars, every Serialize call
 * passes each observable dictionary, with its private plain Dictionary partner, to
 * WriteMessageDictionaryDelta. Deserialize reads the same eleven collections in the same order
 * with ReadMessageDictionaryDelta.
 */
using System;
using Gravity.DataBinding;
using Lidgren.Network;

namespace Gravity.DravoRo
{
    [MessageCodeGeneration(true, true)]
    public class StateMessage : MarkableObject, IMessage, INotifyPropertyChanged
    {
        /// <summary>
        /// Indices 0 to 4 in the setters match bits 0x1 to 0x10. The byte mask has room for three
        /// more scalar fields before bit 0x80 is used up.
        /// </summary>
        private int unlockedLevelChapters;
        private int unlockedLevels;
        private bool enableQuickPay;
        private int endlessLevelGachaboxCount;
        private int levelStarAmount;
        /// <summary>
        /// These eleven observable dictionaries are the public collections. Their values are
        /// message types such as LevelState and MissionMessage, and only the last one is keyed by
        /// string.
        /// </summary>
        private ObservableDictionary<int, LevelChapterState> levelChapterStates;
        private ObservableDictionary<int, LevelState> levelStates;
        private ObservableDictionary<int, MissionMessage> dailyMissions;
        private ObservableDictionary<int, LevelMissionMessage> achievementMissions;
        private ObservableDictionary<int, MissionMessage> vipMissions;
        private ObservableDictionary<int, MissionMessage> starMissions;
        private ObservableDictionary<int, MissionMessage> activityMissions;
        private ObservableDictionary<int, MissionMessage> achievementActivityMissions;
        private ObservableDictionary<int, GachaboxSlotState> gachaboxSlotStates;
        private ObservableDictionary<int, MissionMessage> tutorialMissions;
        private ObservableDictionary<string, AdvertisementItemState> adItemStates;
        /// <summary>
        /// Each plain Dictionary mirrors one observable dictionary above in key and value types. It
        /// is passed only as the second argument of WriteMessageDictionaryDelta, is never exposed,
        /// and is not touched by Deserialize.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, LevelChapterState> _levelChapterStates;
        private System.Collections.Generic.Dictionary<int, LevelState> _levelStates;
        private System.Collections.Generic.Dictionary<int, MissionMessage> _dailyMissions;
        private System.Collections.Generic.Dictionary<int, LevelMissionMessage> _achievementMissions;
        private System.Collections.Generic.Dictionary<int, MissionMessage> _vipMissions;
        private System.Collections.Generic.Dictionary<int, MissionMessage> _starMissions;
        private System.Collections.Generic.Dictionary<int, MissionMessage> _activityMissions;
        private System.Collections.Generic.Dictionary<int, MissionMessage> _achievementActivityMissions;
        private System.Collections.Generic.Dictionary<int, GachaboxSlotState> _gachaboxSlotStates;
        private System.Collections.Generic.Dictionary<int, MissionMessage> _tutorialMissions;
        private System.Collections.Generic.Dictionary<string, AdvertisementItemState> _adItemStates;

        /// <summary>
        /// All twenty-two collections are created empty here and are not reassigned anywhere in
        /// this class. Serialize and Deserialize rely on every one of them being non-null.
        /// </summary>
        public StateMessage()
        {
            this.levelChapterStates = new ObservableDictionary<int, LevelChapterState>();
            this.levelStates = new ObservableDictionary<int, LevelState>();
            this.dailyMissions = new ObservableDictionary<int, MissionMessage>();
            this.achievementMissions = new ObservableDictionary<int, LevelMissionMessage>();
            this.vipMissions = new ObservableDictionary<int, MissionMessage>();
            this.starMissions = new ObservableDictionary<int, MissionMessage>();
            this.activityMissions = new ObservableDictionary<int, MissionMessage>();
            this.achievementActivityMissions = new ObservableDictionary<int, MissionMessage>();
            this.gachaboxSlotStates = new ObservableDictionary<int, GachaboxSlotState>();
            this.tutorialMissions = new ObservableDictionary<int, MissionMessage>();
            this.adItemStates = new ObservableDictionary<string, AdvertisementItemState>();

            this._levelChapterStates = new System.Collections.Generic.Dictionary<int, LevelChapterState>();
            this._levelStates = new System.Collections.Generic.Dictionary<int, LevelState>();
            this._dailyMissions = new System.Collections.Generic.Dictionary<int, MissionMessage>();
            this._achievementMissions = new System.Collections.Generic.Dictionary<int, LevelMissionMessage>();
            this._vipMissions = new System.Collections.Generic.Dictionary<int, MissionMessage>();
            this._starMissions = new System.Collections.Generic.Dictionary<int, MissionMessage>();
            this._activityMissions = new System.Collections.Generic.Dictionary<int, MissionMessage>();
            this._achievementActivityMissions = new System.Collections.Generic.Dictionary<int, MissionMessage>();
            this._gachaboxSlotStates = new System.Collections.Generic.Dictionary<int, GachaboxSlotState>();
            this._tutorialMissions = new System.Collections.Generic.Dictionary<int, MissionMessage>();
            this._adItemStates = new System.Collections.Generic.Dictionary<string, AdvertisementItemState>();
        }

        public int UnlockedLevelChapters
        {
            get { return this.unlockedLevelChapters; }
            set { this.SetProperty(ref this.unlockedLevelChapters, value, 0); this.NotifyPropertyChanged("UnlockedLevelChapters"); }
        }

        public int UnlockedLevels
        {
            get { return this.unlockedLevels; }
            set { this.SetProperty(ref this.unlockedLevels, value, 1); this.NotifyPropertyChanged("UnlockedLevels"); }
        }

        public bool EnableQuickPay
        {
            get { return this.enableQuickPay; }
            set { this.SetProperty(ref this.enableQuickPay, value, 2); this.NotifyPropertyChanged("EnableQuickPay"); }
        }

        public int EndlessLevelGachaboxCount
        {
            get { return this.endlessLevelGachaboxCount; }
            set { this.SetProperty(ref this.endlessLevelGachaboxCount, value, 3); this.NotifyPropertyChanged("EndlessLevelGachaboxCount"); }
        }

        public int LevelStarAmount
        {
            get { return this.levelStarAmount; }
            set { this.SetProperty(ref this.levelStarAmount, value, 4); this.NotifyPropertyChanged("LevelStarAmount"); }
        }

        /// <summary>
        /// Example: with only bit 0x2 set after UnlockedLevels = 12, the output is the byte 0x2,
        /// then 12 as an Int32, then the eleven dictionary deltas.
        /// </summary>
        public void Serialize(NetBuffer buffer)
        {
            buffer.Write((Byte)this.dirtyFlags);



            if ((this.dirtyFlags & 0x1) > 0)
            {
                buffer.Write(this.UnlockedLevelChapters);
            }

            if ((this.dirtyFlags & 0x2) > 0)
            {
                buffer.Write(this.UnlockedLevels);
            }

            if ((this.dirtyFlags & 0x4) > 0)
            {
                // The bool is written with Write(bool) and must be read with ReadBoolean, as
                // Deserialize does under bit 0x4.
                buffer.Write(this.EnableQuickPay);
            }

            if ((this.dirtyFlags & 0x8) > 0)
            {
                buffer.Write(this.EndlessLevelGachaboxCount);
            }

            if ((this.dirtyFlags & 0x10) > 0)
            {
                buffer.Write(this.LevelStarAmount);
            }

            // Only the scalar mask is cleared. The dictionary deltas below are written on every
            // call, even when the mask is zero.
            this.dirtyFlags = 0;

            // Each call takes the live observable dictionary and its plain partner. The order of
            // these eleven calls is the wire order and must match the reads in Deserialize, or
            // every collection after a mismatch is read as the wrong type.
            buffer.WriteMessageDictionaryDelta(this.levelChapterStates, this._levelChapterStates);

            buffer.WriteMessageDictionaryDelta(this.levelStates, this._levelStates);

            buffer.WriteMessageDictionaryDelta(this.dailyMissions, this._dailyMissions);

            buffer.WriteMessageDictionaryDelta(this.achievementMissions, this._achievementMissions);

            buffer.WriteMessageDictionaryDelta(this.vipMissions, this._vipMissions);

            buffer.WriteMessageDictionaryDelta(this.starMissions, this._starMissions);

            buffer.WriteMessageDictionaryDelta(this.activityMissions, this._activityMissions);

            buffer.WriteMessageDictionaryDelta(this.achievementActivityMissions, this._achievementActivityMissions);

            buffer.WriteMessageDictionaryDelta(this.gachaboxSlotStates, this._gachaboxSlotStates);

            buffer.WriteMessageDictionaryDelta(this.tutorialMissions, this._tutorialMissions);

            buffer.WriteMessageDictionaryDelta(this.adItemStates, this._adItemStates);

        }

        public void Deserialize(NetBuffer buffer)
        {
            // Read into a local, so the incoming bits do not replace this object's own mask.
            int dirtyFlags = buffer.ReadByte();

            if ((dirtyFlags & 0x1) > 0)
            {
                this.UnlockedLevelChapters = buffer.ReadInt32();
            }

            if ((dirtyFlags & 0x2) > 0)
            {
                this.UnlockedLevels = buffer.ReadInt32();
            }

            if ((dirtyFlags & 0x4) > 0)
            {
                // ReadBoolean pairs with the Write(bool) in Serialize. Swapping either for an
                // Int32 form would misalign every field after it.
                this.EnableQuickPay = buffer.ReadBoolean();
            }

            if ((dirtyFlags & 0x8) > 0)
            {
                this.EndlessLevelGachaboxCount = buffer.ReadInt32();
            }

            if ((dirtyFlags & 0x10) > 0)
            {
                this.LevelStarAmount = buffer.ReadInt32();
            }

            // Each read receives the existing observable dictionary, not a new one, so references
            // and handlers held on it stay attached to the same object.
            buffer.ReadMessageDictionaryDelta(this.levelChapterStates);

            buffer.ReadMessageDictionaryDelta(this.levelStates);

            buffer.ReadMessageDictionaryDelta(this.dailyMissions);

            buffer.ReadMessageDictionaryDelta(this.achievementMissions);

            buffer.ReadMessageDictionaryDelta(this.vipMissions);

            buffer.ReadMessageDictionaryDelta(this.starMissions);

            buffer.ReadMessageDictionaryDelta(this.activityMissions);

            buffer.ReadMessageDictionaryDelta(this.achievementActivityMissions);

            buffer.ReadMessageDictionaryDelta(this.gachaboxSlotStates);

            buffer.ReadMessageDictionaryDelta(this.tutorialMissions);

            buffer.ReadMessageDictionaryDelta(this.adItemStates);

        }

        public event Action<object, string> PropertyChanged;

        /// <summary>
        /// Only the five scalar setters call this. Changes inside the dictionaries do not pass
        /// through it here.
        /// </summary>
        protected void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, propertyName);
            }
        }

        /// <summary>
        /// The property is get-only, so callers get the same instance that Serialize and
        /// Deserialize work on and cannot swap it out; the properties below work the same way.
        /// </summary>
        public ObservableDictionary<int, LevelChapterState> LevelChapterStates
        {
            get { return this.levelChapterStates; }
        }

        public ObservableDictionary<int, LevelState> LevelStates
        {
            get { return this.levelStates; }
        }

        public ObservableDictionary<int, MissionMessage> DailyMissions
        {
            get { return this.dailyMissions; }
        }

        public ObservableDictionary<int, LevelMissionMessage> AchievementMissions
        {
            get { return this.achievementMissions; }
        }

        public ObservableDictionary<int, MissionMessage> VipMissions
        {
            get { return this.vipMissions; }
        }

        public ObservableDictionary<int, MissionMessage> StarMissions
        {
            get { return this.starMissions; }
        }

        public ObservableDictionary<int, MissionMessage> ActivityMissions
        {
            get { return this.activityMissions; }
        }

        public ObservableDictionary<int, MissionMessage> AchievementActivityMissions
        {
            get { return this.achievementActivityMissions; }
        }

        public ObservableDictionary<int, GachaboxSlotState> GachaboxSlotStates
        {
            get { return this.gachaboxSlotStates; }
        }

        public ObservableDictionary<int, MissionMessage> TutorialMissions
        {
            get { return this.tutorialMissions; }
        }

        /// <summary>
        /// This is the only collection keyed by string, and it comes last in both the write and the
        /// read order.
        /// </summary>
        public ObservableDictionary<string, AdvertisementItemState> AdItemStates
        {
            get { return this.adItemStates; }
        }
    }
}
