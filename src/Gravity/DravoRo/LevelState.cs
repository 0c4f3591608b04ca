/*
 * Stores one level's record: an ID, best and last star values, two counters, a best score and a
 * free-ad count. It sends these as a delta over a Lidgren NetBuffer. Each setter calls SetProperty
 * with an index n that matches bit 1<<n of the dirty mask, then raises PropertyChanged. Serialize
 * writes the mask as one byte, then only the fields whose bits are set, then clears the mask.
 * Deserialize reads the same layout back in the same order through the setters.
 */
using System;
using Gravity.DataBinding;
using Lidgren.Network;

namespace Gravity.DravoRo
{
    [MessageCodeGeneration(true, true)]
    public class LevelState : MarkableObject, IMessage, INotifyPropertyChanged
    {
        private int levelID;
        private LevelStarNumber bestStarLevel;
        private LevelStarNumber lastStarLevel;
        private int challengeCount;
        private int dailyResetCount;
        private int bestScore;
        private int freeAdCount;

        public LevelState()
        {
        }

        public int LevelID
        {
            get { return this.levelID; }
            // Index 0 pairs with bit 0x1 in both Serialize and Deserialize. A new field needs the
            // next free index and a matching block in both methods. One more index (7, bit 0x80)
            // still fits before the byte-wide mask runs out.
            set { this.SetProperty(ref this.levelID, value, 0); this.NotifyPropertyChanged("LevelID"); }
        }

        public LevelStarNumber BestStarLevel
        {
            get { return this.bestStarLevel; }
            // The setter raises PropertyChanged on every assignment, whatever SetProperty does
            // with an unchanged value.
            set { this.SetProperty(ref this.bestStarLevel, value, 1); this.NotifyPropertyChanged("BestStarLevel"); }
        }

        public LevelStarNumber LastStarLevel
        {
            get { return this.lastStarLevel; }
            set { this.SetProperty(ref this.lastStarLevel, value, 2); this.NotifyPropertyChanged("LastStarLevel"); }
        }

        public int ChallengeCount
        {
            get { return this.challengeCount; }
            set { this.SetProperty(ref this.challengeCount, value, 3); this.NotifyPropertyChanged("ChallengeCount"); }
        }

        public int DailyResetCount
        {
            get { return this.dailyResetCount; }
            set { this.SetProperty(ref this.dailyResetCount, value, 4); this.NotifyPropertyChanged("DailyResetCount"); }
        }

        public int BestScore
        {
            get { return this.bestScore; }
            set { this.SetProperty(ref this.bestScore, value, 5); this.NotifyPropertyChanged("BestScore"); }
        }

        public int FreeAdCount
        {
            get { return this.freeAdCount; }
            set { this.SetProperty(ref this.freeAdCount, value, 6); this.NotifyPropertyChanged("FreeAdCount"); }
        }

        /// <summary>
        /// Example: with bits 0x1 and 0x20 set, the mask is 0x21. After LevelID = 3 and BestScore =
        /// 900, the output is the byte 0x21, then 3, then 900, each as a 4-byte int.
        /// </summary>
        public void Serialize(NetBuffer buffer)
        {
            // The (Byte) cast keeps only bits 0x1 to 0x80, which covers the seven flags used here.
            // Any bit above 0x80 would be cut off.
            buffer.Write((Byte)this.dirtyFlags);



            if ((this.dirtyFlags & 0x1) > 0)
            {
                buffer.Write(this.LevelID);
            }

            if ((this.dirtyFlags & 0x2) > 0)
            {
                // The enum goes out as its Int32 value. Deserialize casts it back without checking
                // that the number names a defined member.
                buffer.Write((Int32)this.BestStarLevel);
            }

            if ((this.dirtyFlags & 0x4) > 0)
            {
                buffer.Write((Int32)this.LastStarLevel);
            }

            if ((this.dirtyFlags & 0x8) > 0)
            {
                buffer.Write(this.ChallengeCount);
            }

            if ((this.dirtyFlags & 0x10) > 0)
            {
                buffer.Write(this.DailyResetCount);
            }

            if ((this.dirtyFlags & 0x20) > 0)
            {
                buffer.Write(this.BestScore);
            }

            if ((this.dirtyFlags & 0x40) > 0)
            {
                buffer.Write(this.FreeAdCount);
            }

            // Because the mask is cleared after writing, a second call with no changes in between
            // sends only a zero mask byte.
            this.dirtyFlags = 0;
        }

        public void Deserialize(NetBuffer buffer)
        {
            // The mask goes into a local, so the incoming bits never overwrite this object's own
            // mask. The blocks below must test the same bits in the same order Serialize wrote
            // them, or every later read is misaligned.
            int dirtyFlags = buffer.ReadByte();

            if ((dirtyFlags & 0x1) > 0)
            {
                // Assigning through the setter, not the field, runs SetProperty and raises
                // PropertyChanged for each received value.
                this.LevelID = buffer.ReadInt32();
            }

            if ((dirtyFlags & 0x2) > 0)
            {
                this.BestStarLevel = (LevelStarNumber)buffer.ReadInt32();
            }

            if ((dirtyFlags & 0x4) > 0)
            {
                this.LastStarLevel = (LevelStarNumber)buffer.ReadInt32();
            }

            if ((dirtyFlags & 0x8) > 0)
            {
                this.ChallengeCount = buffer.ReadInt32();
            }

            if ((dirtyFlags & 0x10) > 0)
            {
                this.DailyResetCount = buffer.ReadInt32();
            }

            if ((dirtyFlags & 0x20) > 0)
            {
                this.BestScore = buffer.ReadInt32();
            }

            if ((dirtyFlags & 0x40) > 0)
            {
                this.FreeAdCount = buffer.ReadInt32();
            }

        }

        public event Action<object, string> PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached. Otherwise it passes this object and the
        /// property name.
        /// </summary>
        protected void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, propertyName);
            }
        }
    }
}
