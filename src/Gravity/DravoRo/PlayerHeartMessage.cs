/*
 * Sends an amount and a capacity as a delta. Each setter passes index 0 or 1 to SetProperty,
 * matching bits 0x1 and 0x2 that Serialize tests, and raises PropertyChanged. Serialize writes the
 * one-byte mask and an Int32 for each set bit, then zeroes the mask. Deserialize reads the same
 * layout back through the setters.
 */
using System;
using Gravity.DataBinding;
using Lidgren.Network;

namespace Gravity.DravoRo
{
    [MessageCodeGeneration(true, true)]
    public class PlayerHeartMessage : MarkableObject, IMessage, INotifyPropertyChanged
    {
        private int amount;
        private int capacity;

        public PlayerHeartMessage()
        {
        }

        public int Amount
        {
            get { return this.amount; }
            set { this.SetProperty(ref this.amount, value, 0); this.NotifyPropertyChanged("Amount"); }
        }

        public int Capacity
        {
            get { return this.capacity; }
            set { this.SetProperty(ref this.capacity, value, 1); this.NotifyPropertyChanged("Capacity"); }
        }

        public void Serialize(NetBuffer buffer)
        {
            buffer.Write((Byte)this.dirtyFlags);



            if ((this.dirtyFlags & 0x1) > 0)
            {
                buffer.Write(this.Amount);
            }

            if ((this.dirtyFlags & 0x2) > 0)
            {
                buffer.Write(this.Capacity);
            }

            this.dirtyFlags = 0;
        }

        public void Deserialize(NetBuffer buffer)
        {
            // Read into a local, so the sender's mask never replaces this object's own. With mask
            // 0x3 both ints follow, Amount first.
            int dirtyFlags = buffer.ReadByte();

            if ((dirtyFlags & 0x1) > 0)
            {
                this.Amount = buffer.ReadInt32();
            }

            if ((dirtyFlags & 0x2) > 0)
            {
                this.Capacity = buffer.ReadInt32();
            }

        }

        public event Action<object, string> PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, propertyName);
            }
        }
    }
}
