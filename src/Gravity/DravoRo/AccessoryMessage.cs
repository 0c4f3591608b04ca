/*
 * Holds four selected accessory IDs (fashion, head, back, shoes) as bindable strings and sends
 * only the changed ones. Setters hand SetProperty slot indexes 0 to 3 and then raise
 * PropertyChanged. Serialize writes the mask byte, then the strings whose bits 0x01 to 0x08 are
 * set, and resets the mask. Deserialize mirrors that order through the same setters.
 */
using Gravity.DataBinding;
using Lidgren.Network;
using System;

namespace Gravity.DravoRo
{
    [MessageCodeGeneration(true, true)]
    public class AccessoryMessage : MarkableObject, IMessage, INotifyPropertyChanged
    {
        string selectFashionAccessory;
        string selectHeadAccessory;
        string selectBackAccessory;
        string selectShoesAccessory;

        public AccessoryMessage()
        {
        }

        public string SelectFashionAccessory
        {
            get { return selectFashionAccessory; }
            // The setter raises the notification on every assignment, without comparing old and
            // new values.
            set { SetProperty(ref selectFashionAccessory, value, 0); NotifyPropertyChanged("SelectFashionAccessory"); }
        }

        public string SelectHeadAccessory
        {
            get { return selectHeadAccessory; }
            set { SetProperty(ref selectHeadAccessory, value, 1); NotifyPropertyChanged("SelectHeadAccessory"); }
        }

        public string SelectBackAccessory
        {
            get { return selectBackAccessory; }
            set { SetProperty(ref selectBackAccessory, value, 2); NotifyPropertyChanged("SelectBackAccessory"); }
        }

        public string SelectShoesAccessory
        {
            get { return selectShoesAccessory; }
            set { SetProperty(ref selectShoesAccessory, value, 3); NotifyPropertyChanged("SelectShoesAccessory"); }
        }

        public void Serialize(NetBuffer buffer)
        {
            // Casting to byte keeps only the low eight bits, which covers the four slots used
            // here.
            buffer.Write((byte)this.dirtyFlags);
            if ((this.dirtyFlags & 0x01) != 0)
                buffer.Write(this.SelectFashionAccessory);
            if ((this.dirtyFlags & 0x02) != 0)
                buffer.Write(this.SelectHeadAccessory);
            if ((this.dirtyFlags & 0x04) != 0)
                buffer.Write(this.SelectBackAccessory);
            if ((this.dirtyFlags & 0x08) != 0)
                buffer.Write(this.SelectShoesAccessory);
            this.dirtyFlags = 0x00;
        }

        public void Deserialize(NetBuffer buffer)
        {
            // Reads must follow the same order as Serialize writes; swapping two checks would put
            // one string into the other property. Example: mask 0x06 means a head string and then
            // a back string follow.
            int bitmask = buffer.ReadByte();

            if ((bitmask & 0x01) != 0)
                this.SelectFashionAccessory = buffer.ReadString();
            if ((bitmask & 0x02) != 0)
                this.SelectHeadAccessory = buffer.ReadString();
            if ((bitmask & 0x04) != 0)
                this.SelectBackAccessory = buffer.ReadString();
            if ((bitmask & 0x08) != 0)
                this.SelectShoesAccessory = buffer.ReadString();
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
