/*
 * Holds one weapon entry's ID, level, star level and new marker, and syncs them over a Lidgren
 * NetBuffer as a delta. The setters pass slots 0 to 3 to SetProperty and raise PropertyChanged.
 * Serialize writes a byte of dirtyFlags, then the fields under masks 1, 2, 4 and 8 whose bits are
 * set, then zeroes the flags. Deserialize reads them back in the same order.
 */
using Gravity.DataBinding;
using Lidgren.Network;
using System;

namespace Gravity.DravoRo
{
    [MessageCodeGeneration(true, true)]
    public class WeaponItem : MarkableObject, IMessage, INotifyPropertyChanged, INetworkObject
    {
        public WeaponItem()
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

        /// <summary>
        /// Example: a dirtyFlags value of 9 (1 | 8) writes the byte 9, then the ItemID string, then
        /// the IsNew bool, with no Level or StarLevel.
        /// </summary>
        public void Serialize(NetBuffer buffer)
        {
            buffer.Write((byte)this.dirtyFlags);
            if ((this.dirtyFlags & 1) != 0)
                buffer.Write(this.ItemID);
            if ((this.dirtyFlags & 2) != 0)
                buffer.Write(this.Level);
            if ((this.dirtyFlags & 4) != 0)
                buffer.Write(this.StarLevel);
            if ((this.dirtyFlags & 8) != 0)
                buffer.Write(this.IsNew);
            // Cleared here, so an immediate second call sends only a zero byte.
            this.dirtyFlags = 0;
        }

        public void Deserialize(NetBuffer buffer)
        {
            // The reads mirror Serialize's order. A field missing from the header keeps its
            // current value and raises no PropertyChanged here.
            byte flags = buffer.ReadByte();
            if ((flags & 1) != 0)
                this.ItemID = buffer.ReadString();
            if ((flags & 2) != 0)
                this.Level = buffer.ReadInt32();
            if ((flags & 4) != 0)
                this.StarLevel = buffer.ReadInt32();
            if ((flags & 8) != 0)
                this.IsNew = buffer.ReadBoolean();
        }

        public event Action<object, string> PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            Action<object, string> handler = this.PropertyChanged;
            if (handler != null)
                handler(this, propertyName);
        }
    }
}
