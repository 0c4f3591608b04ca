/*
 * Holds a popup's PackageCategoryFlag and a count as bindable properties with two-slot delta
 * serialization. Serialize writes a mask byte, then the enum as an Int32 if bit 0x01 is set and
 * the count if bit 0x02 is set, and clears the mask. Deserialize reads them back in that order
 * through the setters.
 */
using Gravity.DataBinding;
using Lidgren.Network;
using System;
using System.Linq;

namespace Gravity.DravoRo
{
    [MessageCodeGeneration(true, true)]
    public class PopupItemState : MarkableObject, IMessage, INotifyPropertyChanged
    {
        PackageCategoryFlag popupType;
        int count;

        public PopupItemState()
        {
        }

        public PackageCategoryFlag PopupType
        {
            get { return popupType; }
            set { SetProperty(ref popupType, value, 0); NotifyPropertyChanged("PopupType"); }
        }

        public int Count
        {
            get { return count; }
            set { SetProperty(ref count, value, 1); NotifyPropertyChanged("Count"); }
        }

        public void Serialize(NetBuffer buffer)
        {
            buffer.Write((byte)this.dirtyFlags);
            if ((this.dirtyFlags & 0x01) != 0)
                buffer.Write((int)this.PopupType);
            if ((this.dirtyFlags & 0x02) != 0)
                buffer.Write(this.Count);
            this.dirtyFlags = 0x00;
        }

        public void Deserialize(NetBuffer buffer)
        {
            int bitmask = buffer.ReadByte();

            if ((bitmask & 0x01) != 0)
                this.PopupType = (PackageCategoryFlag)buffer.ReadInt32();
            if ((bitmask & 0x02) != 0)
                this.Count = buffer.ReadInt32();
        }

        public event Action<object, string> PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                // Handlers get this object and the name of the property that was set.
                PropertyChanged(this, propertyName);
            }
        }
    }
}
