/*
 * Holds a pick-up entry's ID and level and sends them as a delta: one header byte from dirtyFlags,
 * then ItemID under mask 1 and Level under mask 2. The setters use slots 0 and 1 to match, and
 * each assignment raises PropertyChanged.
 */
using Gravity.DataBinding;
using Lidgren.Network;
using System;

namespace Gravity.DravoRo
{
    [MessageCodeGeneration(true, true)]
    public class PickUpItem : MarkableObject, IMessage, INotifyPropertyChanged, INetworkObject
    {
        public PickUpItem()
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

        public void Serialize(NetBuffer buffer)
        {
            buffer.Write((byte)this.dirtyFlags);
            if ((this.dirtyFlags & 1) != 0)
                buffer.Write(this.ItemID);
            if ((this.dirtyFlags & 2) != 0)
                buffer.Write(this.Level);
            // Zeroing after the write means unchanged state later costs only the single header
            // byte.
            this.dirtyFlags = 0;
        }

        public void Deserialize(NetBuffer buffer)
        {
            // A header of 2 carries only the Level int, leaving ItemID as it was.
            byte flags = buffer.ReadByte();
            if ((flags & 1) != 0)
                this.ItemID = buffer.ReadString();
            if ((flags & 2) != 0)
                this.Level = buffer.ReadInt32();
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
