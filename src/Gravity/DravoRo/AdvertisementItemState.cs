/*
 * Tracks one advertised item's ID, view count, start time and AdsItemSate as bindable properties
 * with delta serialization. Serialize writes a mask byte and then only the fields whose bits are
 * set, with the enum as an Int32, and clears the mask. Deserialize reads them back in the same
 * order and assigns them through the setters, which raise PropertyChanged.
 */
using Gravity.DataBinding;
using Lidgren.Network;
using System;

namespace Gravity.DravoRo
{
    [MessageCodeGeneration(true, true)]
    public class AdvertisementItemState : MarkableObject, IMessage, INotifyPropertyChanged
    {
        string itemID;
        int viewCount;
        DateTime startTime;
        AdsItemSate itemState;

        public AdvertisementItemState()
        {
        }

        public string ItemID
        {
            get { return itemID; }
            set { SetProperty(ref itemID, value, 0); NotifyPropertyChanged("ItemID"); }
        }

        public int ViewCount
        {
            get { return viewCount; }
            set { SetProperty(ref viewCount, value, 1); NotifyPropertyChanged("ViewCount"); }
        }

        public DateTime StartTime
        {
            get { return startTime; }
            set { SetProperty(ref startTime, value, 2); NotifyPropertyChanged("StartTime"); }
        }

        public AdsItemSate ItemState
        {
            get { return itemState; }
            set { SetProperty(ref itemState, value, 3); NotifyPropertyChanged("ItemState"); }
        }

        public void Serialize(NetBuffer buffer)
        {
            buffer.Write((byte)this.dirtyFlags);
            if ((this.dirtyFlags & 0x01) != 0)
                buffer.Write(this.ItemID);
            if ((this.dirtyFlags & 0x02) != 0)
                buffer.Write(this.ViewCount);
            if ((this.dirtyFlags & 0x04) != 0)
                buffer.Write(this.StartTime);
            // The enum travels as its underlying integer and is cast back on read, so both ends
            // must share the same member values.
            if ((this.dirtyFlags & 0x08) != 0)
                buffer.Write((int)this.ItemState);
            this.dirtyFlags = 0x00;
        }

        public void Deserialize(NetBuffer buffer)
        {
            // ReadByte consumes the mask that Serialize writes first; example: 0x0A means a
            // ViewCount Int32 followed by an ItemState Int32.
            int bitmask = buffer.ReadByte();

            if ((bitmask & 0x01) != 0)
                this.ItemID = buffer.ReadString();
            if ((bitmask & 0x02) != 0)
                this.ViewCount = buffer.ReadInt32();
            // StartTime comes from ReadDateTime, the counterpart of the Write overload used for it
            // in Serialize.
            if ((bitmask & 0x04) != 0)
                this.StartTime = buffer.ReadDateTime();
            if ((bitmask & 0x08) != 0)
                this.ItemState = (AdsItemSate)buffer.ReadInt32();
        }

        public event Action<object, string> PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            // Nothing is raised when no handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, propertyName);
            }
        }
    }
}
