/*
 * Holds one accessory's ID, new flag, owned count and used count as bindable properties that also
 * travel over the network as deltas. Each setter passes a slot index to SetProperty and raises
 * PropertyChanged. Serialize writes a one-byte mask followed only by the fields whose mask bit is
 * set, then clears the mask. Deserialize reads that mask and the same fields in the same order.
 */
using Gravity.DataBinding;
using Lidgren.Network;
using System;

namespace Gravity.DravoRo
{
    [MessageCodeGeneration(true, true)]
    public class AccessoryItem : MarkableObject, IMessage, INotifyPropertyChanged, INetworkObject
    {
        string itemID;
        bool isNew;
        int ownCount;
        int useCount;

        public AccessoryItem()
        {
        }

        public string ItemID
        {
            get { return itemID; }
            // The index given to SetProperty here is the one whose bit (1 << index) Serialize
            // tests, so indexes 0 to 3 map to masks 0x01, 0x02, 0x04 and 0x08.
            set { SetProperty(ref itemID, value, 0); NotifyPropertyChanged("ItemID"); }
        }

        public bool IsNew
        {
            get { return isNew; }
            set { SetProperty(ref isNew, value, 1); NotifyPropertyChanged("IsNew"); }
        }

        public int OwnCount
        {
            get { return ownCount; }
            set { SetProperty(ref ownCount, value, 2); NotifyPropertyChanged("OwnCount"); }
        }

        public int UseCount
        {
            get { return useCount; }
            set { SetProperty(ref useCount, value, 3); NotifyPropertyChanged("UseCount"); }
        }

        public void Serialize(NetBuffer buffer)
        {
            // Example: if only the OwnCount bit is set, the mask is 0x04 and the payload is that
            // byte plus one Int32.
            buffer.Write((byte)this.dirtyFlags);
            if ((this.dirtyFlags & 0x01) != 0)
                buffer.Write(this.ItemID);
            if ((this.dirtyFlags & 0x02) != 0)
                buffer.Write(this.IsNew);
            if ((this.dirtyFlags & 0x04) != 0)
                buffer.Write(this.OwnCount);
            if ((this.dirtyFlags & 0x08) != 0)
                buffer.Write(this.UseCount);
            this.dirtyFlags = 0x00;
        }

        public void Deserialize(NetBuffer buffer)
        {
            int bitmask = buffer.ReadByte();

            if ((bitmask & 0x01) != 0)
                this.ItemID = buffer.ReadString();
            if ((bitmask & 0x02) != 0)
                this.IsNew = buffer.ReadBoolean();
            if ((bitmask & 0x04) != 0)
                this.OwnCount = buffer.ReadInt32();
            if ((bitmask & 0x08) != 0)
                this.UseCount = buffer.ReadInt32();
        }

        public event Action<object, string> PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, propertyName);
            }
        }
    }
}
