/*
 * Carries a player's profile strings, two currencies, selections, progress counters, sign-in data
 * and ladder values as a delta over a NetBuffer, plus two nested messages. Each of the 26 scalar
 * properties calls SetProperty with index n, matching bit 1<<n of the mask that Serialize tests,
 * and raises PropertyChanged. Serialize writes the mask without a byte cast and the fields whose
 * bits are set, clears the mask, then always appends PaymentState and PlayerHeart. Deserialize
 * reads the mask as Int32, then the same fields in the same order through the setters, then reads
 * into the two existing nested objects.
 */
using System;
using Lidgren.Network;
using Gravity.DataBinding;

namespace Gravity.DravoRo
{
    [MessageCodeGeneration(true, true)]
    public class PlayerMessage : MarkableObject, IMessage, INotifyPropertyChanged
    {
        /// <summary>
        /// The 26 scalar fields pair with indices 0 to 25 in the setters. The mask therefore needs
        /// bits up to 0x2000000 and cannot fit in a byte.
        /// </summary>
        private string userID;
        private string username;
        private string userIcon;
        /// <summary>
        /// The attribute names long, which is the type the Gold property exposes and the type
        /// Serialize writes; the field itself stays ObscuredLong.
        /// </summary>
        [MessagePropertyType(typeof(long))]
        private ObscuredLong gold;
        [MessagePropertyType(typeof(long))]
        private ObscuredLong diamond;
        private string selectedCharacter;
        private string selectedPet;
        private string secondSelectedPet;
        private string secondSelectedCharacter;
        private int experience;
        private int level;
        private int activityValue;
        private int achievementValue;
        private DateTime lastSignTime;
        private int signDays;
        private DailyRewardType signStage;
        private int vipLevel;
        /// <summary>
        /// PaymentState and PlayerHeart have no bit in this object's mask. Serialize hands them to
        /// WriteMessage after the mask fields on every call.
        /// </summary>
        private PaymentStateMessage paymentState;
        private int levelTicketCount;
        private int levelChallengeResetMax;
        private int dailyLevelChallengeResetCount;
        private PlayerHeartMessage playerHeart;
        private FeatureUnlockFlag featureUnlock;
        private long endlessScore;
        private LadderTournamentGroup currentLadderGroup;
        private long ladderScore;
        private int generalUpgradeLevel;
        private int cacheLevelID;

        /// <summary>
        /// Both nested objects are created here because Serialize passes them to WriteMessage and
        /// Deserialize reads into the existing instances through ReadMessage. All other fields
        /// start at their defaults.
        /// </summary>
        public PlayerMessage()
        {
            this.paymentState = new PaymentStateMessage();
            this.playerHeart = new PlayerHeartMessage();
        }

        public string UserID
        {
            get { return this.userID; }
            // Index 0 pairs with bit 0x1, and each following setter adds one, up to index 25 and
            // bit 0x2000000 for CacheLevelID. PropertyChanged is raised on every assignment,
            // whatever SetProperty does with an unchanged value.
            set { this.SetProperty(ref this.userID, value, 0); this.NotifyPropertyChanged("UserID"); }
        }

        public string Username
        {
            get { return this.username; }
            set { this.SetProperty(ref this.username, value, 1); this.NotifyPropertyChanged("Username"); }
        }

        public string UserIcon
        {
            get { return this.userIcon; }
            set { this.SetProperty(ref this.userIcon, value, 2); this.NotifyPropertyChanged("UserIcon"); }
        }

        public long Gold
        {
            // The getter casts the stored ObscuredLong to long and the setter casts back, so
            // callers and the wire only ever see long.
            get { return (long)this.gold; }
            set { this.SetProperty(ref this.gold, (ObscuredLong)value, 3); this.NotifyPropertyChanged("Gold"); }
        }

        public long Diamond
        {
            get { return (long)this.diamond; }
            set { this.SetProperty(ref this.diamond, (ObscuredLong)value, 4); this.NotifyPropertyChanged("Diamond"); }
        }

        public string SelectedCharacter
        {
            get { return this.selectedCharacter; }
            set { this.SetProperty(ref this.selectedCharacter, value, 5); this.NotifyPropertyChanged("SelectedCharacter"); }
        }

        public string SelectedPet
        {
            get { return this.selectedPet; }
            set { this.SetProperty(ref this.selectedPet, value, 6); this.NotifyPropertyChanged("SelectedPet"); }
        }

        public string SecondSelectedPet
        {
            get { return this.secondSelectedPet; }
            set { this.SetProperty(ref this.secondSelectedPet, value, 7); this.NotifyPropertyChanged("SecondSelectedPet"); }
        }

        public string SecondSelectedCharacter
        {
            get { return this.secondSelectedCharacter; }
            set { this.SetProperty(ref this.secondSelectedCharacter, value, 8); this.NotifyPropertyChanged("SecondSelectedCharacter"); }
        }

        public int Experience
        {
            get { return this.experience; }
            set { this.SetProperty(ref this.experience, value, 9); this.NotifyPropertyChanged("Experience"); }
        }

        public int Level
        {
            get { return this.level; }
            set { this.SetProperty(ref this.level, value, 10); this.NotifyPropertyChanged("Level"); }
        }

        public int ActivityValue
        {
            get { return this.activityValue; }
            set { this.SetProperty(ref this.activityValue, value, 11); this.NotifyPropertyChanged("ActivityValue"); }
        }

        public int AchievementValue
        {
            get { return this.achievementValue; }
            set { this.SetProperty(ref this.achievementValue, value, 12); this.NotifyPropertyChanged("AchievementValue"); }
        }

        public DateTime LastSignTime
        {
            get { return this.lastSignTime; }
            // Sent by Write(DateTime) and read by ReadDateTime under bit 0x2000, so those two
            // calls must keep the same encoding.
            set { this.SetProperty(ref this.lastSignTime, value, 13); this.NotifyPropertyChanged("LastSignTime"); }
        }

        public int SignDays
        {
            get { return this.signDays; }
            set { this.SetProperty(ref this.signDays, value, 14); this.NotifyPropertyChanged("SignDays"); }
        }

        public DailyRewardType SignStage
        {
            get { return this.signStage; }
            set { this.SetProperty(ref this.signStage, value, 15); this.NotifyPropertyChanged("SignStage"); }
        }

        public int VipLevel
        {
            get { return this.vipLevel; }
            set { this.SetProperty(ref this.vipLevel, value, 16); this.NotifyPropertyChanged("VipLevel"); }
        }

        public int LevelTicketCount
        {
            get { return this.levelTicketCount; }
            set { this.SetProperty(ref this.levelTicketCount, value, 17); this.NotifyPropertyChanged("LevelTicketCount"); }
        }

        public int LevelChallengeResetMax
        {
            get { return this.levelChallengeResetMax; }
            set { this.SetProperty(ref this.levelChallengeResetMax, value, 18); this.NotifyPropertyChanged("LevelChallengeResetMax"); }
        }

        public int DailyLevelChallengeResetCount
        {
            get { return this.dailyLevelChallengeResetCount; }
            set { this.SetProperty(ref this.dailyLevelChallengeResetCount, value, 19); this.NotifyPropertyChanged("DailyLevelChallengeResetCount"); }
        }

        public FeatureUnlockFlag FeatureUnlock
        {
            get { return this.featureUnlock; }
            // Sent as its Int32 value under bit 0x100000. On read the cast passes any number
            // through unchanged, including combinations that name no single member.
            set { this.SetProperty(ref this.featureUnlock, value, 20); this.NotifyPropertyChanged("FeatureUnlock"); }
        }

        public long EndlessScore
        {
            get { return this.endlessScore; }
            set { this.SetProperty(ref this.endlessScore, value, 21); this.NotifyPropertyChanged("EndlessScore"); }
        }

        public LadderTournamentGroup CurrentLadderGroup
        {
            get { return this.currentLadderGroup; }
            set { this.SetProperty(ref this.currentLadderGroup, value, 22); this.NotifyPropertyChanged("CurrentLadderGroup"); }
        }

        public long LadderScore
        {
            get { return this.ladderScore; }
            set { this.SetProperty(ref this.ladderScore, value, 23); this.NotifyPropertyChanged("LadderScore"); }
        }

        public int GeneralUpgradeLevel
        {
            get { return this.generalUpgradeLevel; }
            set { this.SetProperty(ref this.generalUpgradeLevel, value, 24); this.NotifyPropertyChanged("GeneralUpgradeLevel"); }
        }

        public int CacheLevelID
        {
            get { return this.cacheLevelID; }
            set { this.SetProperty(ref this.cacheLevelID, value, 25); this.NotifyPropertyChanged("CacheLevelID"); }
        }

        /// <summary>
        /// Example: after Gold = 500 and VipLevel = 2, bits 0x8 and 0x10000 give mask 0x10008. The
        /// output is the mask, 500 as an Int64, 2 as an Int32, then the two nested messages.
        /// </summary>
        public void Serialize(NetBuffer buffer)
        {
            // Written without a byte cast, unlike the smaller messages, because bits above 0x80
            // are in use. Deserialize reads it with ReadInt32, so the written mask must stay 32
            // bits wide.
            buffer.Write(this.dirtyFlags);

            if ((this.dirtyFlags & 0x1) > 0)
            {
                buffer.Write(this.UserID);
            }

            if ((this.dirtyFlags & 0x2) > 0)
            {
                buffer.Write(this.Username);
            }

            if ((this.dirtyFlags & 0x4) > 0)
            {
                buffer.Write(this.UserIcon);
            }

            if ((this.dirtyFlags & 0x8) > 0)
            {
                // Gold and Diamond go out through their long properties as 64-bit values and come
                // back with ReadInt64.
                buffer.Write(this.Gold);
            }

            if ((this.dirtyFlags & 0x10) > 0)
            {
                buffer.Write(this.Diamond);
            }

            if ((this.dirtyFlags & 0x20) > 0)
            {
                buffer.Write(this.SelectedCharacter);
            }

            if ((this.dirtyFlags & 0x40) > 0)
            {
                buffer.Write(this.SelectedPet);
            }

            if ((this.dirtyFlags & 0x80) > 0)
            {
                buffer.Write(this.SecondSelectedPet);
            }

            if ((this.dirtyFlags & 0x100) > 0)
            {
                buffer.Write(this.SecondSelectedCharacter);
            }

            if ((this.dirtyFlags & 0x200) > 0)
            {
                buffer.Write(this.Experience);
            }

            if ((this.dirtyFlags & 0x400) > 0)
            {
                buffer.Write(this.Level);
            }

            if ((this.dirtyFlags & 0x800) > 0)
            {
                buffer.Write(this.ActivityValue);
            }

            if ((this.dirtyFlags & 0x1000) > 0)
            {
                buffer.Write(this.AchievementValue);
            }

            if ((this.dirtyFlags & 0x2000) > 0)
            {
                buffer.Write(this.LastSignTime);
            }

            if ((this.dirtyFlags & 0x4000) > 0)
            {
                buffer.Write(this.SignDays);
            }

            if ((this.dirtyFlags & 0x8000) > 0)
            {
                // Enums go out as Int32 casts and are cast back on read without a range check.
                buffer.Write((Int32)this.SignStage);
            }

            if ((this.dirtyFlags & 0x10000) > 0)
            {
                buffer.Write(this.VipLevel);
            }

            if ((this.dirtyFlags & 0x20000) > 0)
            {
                buffer.Write(this.LevelTicketCount);
            }

            if ((this.dirtyFlags & 0x40000) > 0)
            {
                buffer.Write(this.LevelChallengeResetMax);
            }

            if ((this.dirtyFlags & 0x80000) > 0)
            {
                buffer.Write(this.DailyLevelChallengeResetCount);
            }

            if ((this.dirtyFlags & 0x100000) > 0)
            {
                buffer.Write((Int32)this.FeatureUnlock);
            }

            if ((this.dirtyFlags & 0x200000) > 0)
            {
                // EndlessScore and LadderScore are long and use ReadInt64 on the other side.
                // Changing either to int would shift every later field, including the nested
                // messages.
                buffer.Write(this.EndlessScore);
            }

            if ((this.dirtyFlags & 0x400000) > 0)
            {
                buffer.Write((Int32)this.CurrentLadderGroup);
            }

            if ((this.dirtyFlags & 0x800000) > 0)
            {
                buffer.Write(this.LadderScore);
            }

            if ((this.dirtyFlags & 0x1000000) > 0)
            {
                buffer.Write(this.GeneralUpgradeLevel);
            }

            if ((this.dirtyFlags & 0x2000000) > 0)
            {
                buffer.Write(this.CacheLevelID);
            }

            // Clearing here resets only this object's mask. The nested messages below are handed
            // to WriteMessage on every call, even when the mask is zero.
            this.dirtyFlags = 0;

            // PaymentState is written before PlayerHeart, and that order must match the two
            // ReadMessage calls in Deserialize.
            buffer.WriteMessage(this.PaymentState);

            buffer.WriteMessage(this.PlayerHeart);
        }

        public void Deserialize(NetBuffer buffer)
        {
            // Read into a local so incoming bits do not replace this object's own mask. Each block
            // below must test the same bit and read the same width that Serialize wrote.
            int dirtyFlags = buffer.ReadInt32();

            if ((dirtyFlags & 0x1) > 0)
            {
                // Every assignment goes through the setter, so each received field runs
                // SetProperty and raises PropertyChanged.
                this.UserID = buffer.ReadString();
            }

            if ((dirtyFlags & 0x2) > 0)
            {
                this.Username = buffer.ReadString();
            }

            if ((dirtyFlags & 0x4) > 0)
            {
                this.UserIcon = buffer.ReadString();
            }

            if ((dirtyFlags & 0x8) > 0)
            {
                // The Int64 is cast to ObscuredLong inside the Gold setter; Diamond below works
                // the same way.
                this.Gold = buffer.ReadInt64();
            }

            if ((dirtyFlags & 0x10) > 0)
            {
                this.Diamond = buffer.ReadInt64();
            }

            if ((dirtyFlags & 0x20) > 0)
            {
                this.SelectedCharacter = buffer.ReadString();
            }

            if ((dirtyFlags & 0x40) > 0)
            {
                this.SelectedPet = buffer.ReadString();
            }

            if ((dirtyFlags & 0x80) > 0)
            {
                this.SecondSelectedPet = buffer.ReadString();
            }

            if ((dirtyFlags & 0x100) > 0)
            {
                this.SecondSelectedCharacter = buffer.ReadString();
            }

            if ((dirtyFlags & 0x200) > 0)
            {
                this.Experience = buffer.ReadInt32();
            }

            if ((dirtyFlags & 0x400) > 0)
            {
                this.Level = buffer.ReadInt32();
            }

            if ((dirtyFlags & 0x800) > 0)
            {
                this.ActivityValue = buffer.ReadInt32();
            }

            if ((dirtyFlags & 0x1000) > 0)
            {
                this.AchievementValue = buffer.ReadInt32();
            }

            if ((dirtyFlags & 0x2000) > 0)
            {
                this.LastSignTime = buffer.ReadDateTime();
            }

            if ((dirtyFlags & 0x4000) > 0)
            {
                this.SignDays = buffer.ReadInt32();
            }

            if ((dirtyFlags & 0x8000) > 0)
            {
                this.SignStage = (DailyRewardType)buffer.ReadInt32();
            }

            if ((dirtyFlags & 0x10000) > 0)
            {
                this.VipLevel = buffer.ReadInt32();
            }

            if ((dirtyFlags & 0x20000) > 0)
            {
                this.LevelTicketCount = buffer.ReadInt32();
            }

            if ((dirtyFlags & 0x40000) > 0)
            {
                this.LevelChallengeResetMax = buffer.ReadInt32();
            }

            if ((dirtyFlags & 0x80000) > 0)
            {
                this.DailyLevelChallengeResetCount = buffer.ReadInt32();
            }

            if ((dirtyFlags & 0x100000) > 0)
            {
                this.FeatureUnlock = (FeatureUnlockFlag)buffer.ReadInt32();
            }

            if ((dirtyFlags & 0x200000) > 0)
            {
                this.EndlessScore = buffer.ReadInt64();
            }

            if ((dirtyFlags & 0x400000) > 0)
            {
                this.CurrentLadderGroup = (LadderTournamentGroup)buffer.ReadInt32();
            }

            if ((dirtyFlags & 0x800000) > 0)
            {
                this.LadderScore = buffer.ReadInt64();
            }

            if ((dirtyFlags & 0x1000000) > 0)
            {
                this.GeneralUpgradeLevel = buffer.ReadInt32();
            }

            if ((dirtyFlags & 0x2000000) > 0)
            {
                this.CacheLevelID = buffer.ReadInt32();
            }

            // Reads into the existing instances instead of creating new ones. Code that took these
            // objects from PaymentState or PlayerHeart therefore holds the ones being updated.
            buffer.ReadMessage(this.PaymentState);

            buffer.ReadMessage(this.PlayerHeart);
        }

        public event Action<object, string> PropertyChanged;

        /// <summary>
        /// Only the scalar setters call this; the PaymentState and PlayerHeart setters never do.
        /// </summary>
        protected void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, propertyName);
            }
        }

        public PaymentStateMessage PaymentState
        {
            get { return this.paymentState; }
            // Replacing the instance does not call SetProperty or NotifyPropertyChanged, so it
            // sets no mask bit and raises no event. Later Serialize and Deserialize calls use
            // whichever object is stored here.
            set
            {
                this.paymentState = value;
            }
        }

        public PlayerHeartMessage PlayerHeart
        {
            get { return this.playerHeart; }
            set
            {
                // Same as PaymentState: no bit and no event. The new object is the one that is
                // read into and written from.
                this.playerHeart = value;
            }
        }
    }
}
