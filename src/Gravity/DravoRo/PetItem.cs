/*
 * Holds one pet entry's ID, level, star level, new marker, experience and total experience, and
 * syncs them over a Lidgren NetBuffer as a delta. The setters pass slot indexes 0 to 5 to
 * SetProperty and raise PropertyChanged. Serialize writes a byte of dirtyFlags, follows it with
 * the flagged fields in mask order 1 to 32, and then zeroes the flags. Deserialize reads the same
 * layout back through the setters.
 */
using Gravity.DataBinding;
using Lidgren.Network;
using System;

namespace Gravity.DravoRo
{
    [MessageCodeGeneration(true, true)]
    public class PetItem : MarkableObject, IMessage, INotifyPropertyChanged, INetworkObject
    {
        public PetItem()
        {
        }

        private string itemID;
        public string ItemID
        {
            get => this.itemID;
            set
            {
                this.SetProperty(ref this.itemID, value, 0);
                this.NotifyPropertyChanged("ItemID");
            }
        }

        private int level;
        public int Level
        {
            get => this.level;
            set
            {
                this.SetProperty(ref this.level, value, 1);
                this.NotifyPropertyChanged("Level");
            }
        }

        private int starLevel;
        public int StarLevel
        {
            get => this.starLevel;
            set
            {
                this.SetProperty(ref this.starLevel, value, 2);
                this.NotifyPropertyChanged("StarLevel");
            }
        }

        private bool isNew;
        public bool IsNew
        {
            get => this.isNew;
            set
            {
                this.SetProperty(ref this.isNew, value, 3);
                this.NotifyPropertyChanged("IsNew");
            }
        }

        private int exp;
        public int Exp
        {
            get => this.exp;
            set
            {
                this.SetProperty(ref this.exp, value, 4);
                this.NotifyPropertyChanged("Exp");
            }
        }

        private int totalExp;
        public int TotalExp
        {
            get => this.totalExp;
            set
            {
                this.SetProperty(ref this.totalExp, value, 5);
                this.NotifyPropertyChanged("TotalExp");
            }
        }

        /// <summary>
        /// Example: a dirtyFlags value of 20 (4 | 16) writes the byte 20, then StarLevel, then Exp.
        /// Level and TotalExp are skipped even if they hold values.
        /// </summary>
        public void Serialize(NetBuffer buffer)
        {
            // Only masks 1 to 32 are used, which leaves bits 64 and 128 of the header free for two
            // more synced fields.
            buffer.Write((byte)this.dirtyFlags);
            if ((this.dirtyFlags & 1) != 0)
                buffer.Write(this.ItemID);
            if ((this.dirtyFlags & 2) != 0)
                buffer.Write(this.Level);
            if ((this.dirtyFlags & 4) != 0)
                buffer.Write(this.StarLevel);
            if ((this.dirtyFlags & 8) != 0)
                buffer.Write(this.IsNew);
            if ((this.dirtyFlags & 16) != 0)
                buffer.Write(this.Exp);
            if ((this.dirtyFlags & 32) != 0)
                buffer.Write(this.TotalExp);
            // After this, a repeat call with no new changes sends only a zero byte.
            this.dirtyFlags = 0;
        }

        /// <summary>
        /// Reads must follow the exact order used by Serialize. Each assignment runs the setter, so
        /// PropertyChanged fires for every field present in the header.
        /// </summary>
        public void Deserialize(NetBuffer buffer)
        {
            byte flags = buffer.ReadByte();
            if ((flags & 1) != 0)
                this.ItemID = buffer.ReadString();
            if ((flags & 2) != 0)
                this.Level = buffer.ReadInt32();
            if ((flags & 4) != 0)
                this.StarLevel = buffer.ReadInt32();
            if ((flags & 8) != 0)
                this.IsNew = buffer.ReadBoolean();
            if ((flags & 16) != 0)
                this.Exp = buffer.ReadInt32();
            if ((flags & 32) != 0)
                this.TotalExp = buffer.ReadInt32();
        }

        public event Action<object, string> PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            // The local copy keeps the null check and the call on the same delegate.
            Action<object, string> handler = this.PropertyChanged;
            if (handler != null)
                handler(this, propertyName);
        }
    }
}
