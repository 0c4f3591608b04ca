/*
 * Carries one mission's ID, current value and state as a delta over a NetBuffer. Setters call
 * SetProperty with index n for bit 1<<n and raise PropertyChanged. Serialize writes a one-byte
 * mask plus the fields whose bits are set, then clears the mask. Deserialize reads them back in
 * that order through the setters.
 */
using System;
using Gravity.DataBinding;
using Lidgren.Network;

namespace Gravity.DravoRo
{
    [MessageCodeGeneration(true, true)]
    public class MissionMessage : MarkableObject, IMessage, INotifyPropertyChanged, IMissionMessage
    {
        private int missionID;
        private int currentValue;
        private MissionState state;

        public MissionMessage()
        {
        }

        public int MissionID
        {
            get { return this.missionID; }
            set { this.SetProperty(ref this.missionID, value, 0); this.NotifyPropertyChanged("MissionID"); }
        }

        public int CurrentValue
        {
            get { return this.currentValue; }
            set { this.SetProperty(ref this.currentValue, value, 1); this.NotifyPropertyChanged("CurrentValue"); }
        }

        public MissionState State
        {
            get { return this.state; }
            set { this.SetProperty(ref this.state, value, 2); this.NotifyPropertyChanged("State"); }
        }

        public void Serialize(NetBuffer buffer)
        {
            // Example: if only bit 0x2 is set, the output is the byte 0x2 followed by CurrentValue
            // as one Int32. Nothing else is written.
            buffer.Write((Byte)this.dirtyFlags);



            if ((this.dirtyFlags & 0x1) > 0)
            {
                buffer.Write(this.MissionID);
            }

            if ((this.dirtyFlags & 0x2) > 0)
            {
                buffer.Write(this.CurrentValue);
            }

            if ((this.dirtyFlags & 0x4) > 0)
            {
                buffer.Write((Int32)this.State);
            }

            this.dirtyFlags = 0;
        }

        public void Deserialize(NetBuffer buffer)
        {
            // Read into a local, so the sender's mask never replaces this object's own.
            int dirtyFlags = buffer.ReadByte();

            if ((dirtyFlags & 0x1) > 0)
            {
                this.MissionID = buffer.ReadInt32();
            }

            if ((dirtyFlags & 0x2) > 0)
            {
                this.CurrentValue = buffer.ReadInt32();
            }

            if ((dirtyFlags & 0x4) > 0)
            {
                // The Int32 is cast to MissionState without a range check, so an unknown number
                // still arrives as an enum value.
                this.State = (MissionState)buffer.ReadInt32();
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
