/*
 * Holds a fragment entry's ID and count and syncs them over a NetBuffer as a delta: a header byte
 * taken from dirtyFlags, then ItemID if bit 1 is set and Count if bit 2 is set. The setters pass
 * slots 0 and 1, which match those masks, and raise PropertyChanged on each assignment.
 */
using Gravity.DataBinding;
using Lidgren.Network;
using System;

namespace Gravity.DravoRo
{
    [MessageCodeGeneration(true, true)]
    public class FragmentItem : MarkableObject, IMessage, INotifyPropertyChanged, INetworkObject
    {
        public FragmentItem()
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
            // The flags are cleared after writing, so a second call with no new changes emits only
            // a zero byte.
            this.dirtyFlags = 0;
        }

        public void Deserialize(NetBuffer buffer)
        {
            // The header byte decides which of the two fields follow, and any unflagged field
            // stays as it was.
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
