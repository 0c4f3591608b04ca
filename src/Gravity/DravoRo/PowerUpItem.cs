/*
 * Keeps a power-up entry's ID and count and syncs them in delta form over a NetBuffer. A
 * dirtyFlags byte comes first, then the ItemID string if mask 1 is set and the Count int if mask 2
 * is set. The setters use slots 0 and 1 and raise PropertyChanged on every assignment.
 */
using Gravity.DataBinding;
using Lidgren.Network;
using System;

namespace Gravity.DravoRo
{
    [MessageCodeGeneration(true, true)]
    public class PowerUpItem : MarkableObject, IMessage, INotifyPropertyChanged, INetworkObject
    {
        public PowerUpItem()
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

        private int count;
        public int Count
        {
            get => this.count;
            set
            {
                this.SetProperty(ref this.count, value, 1);
                this.NotifyPropertyChanged("Count");
            }
        }

        public void Serialize(NetBuffer buffer)
        {
            buffer.Write((byte)this.dirtyFlags);
            if ((this.dirtyFlags & 1) != 0)
                buffer.Write(this.ItemID);
            if ((this.dirtyFlags & 2) != 0)
                buffer.Write(this.Count);
            // Zeroing the flags means the next call writes only fields flagged after this point.
            this.dirtyFlags = 0;
        }

        public void Deserialize(NetBuffer buffer)
        {
            // Example: a header of 3 reads the string and then the int, and a header of 0 reads
            // nothing more.
            byte flags = buffer.ReadByte();
            if ((flags & 1) != 0)
                this.ItemID = buffer.ReadString();
            if ((flags & 2) != 0)
                this.Count = buffer.ReadInt32();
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
