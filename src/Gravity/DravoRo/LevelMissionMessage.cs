/*
 * Carries one mission's ID, level, current value and MissionState as bindable properties that
 * implement IMissionMessage and serialize as deltas. Each setter marks slot 0 to 3 through
 * SetProperty and raises PropertyChanged. Serialize emits a mask byte, then the Int32 fields whose
 * bits are set, and clears the mask. Deserialize reads the mask and the same fields in the same
 * order.
 */
using Gravity.DataBinding;
using Lidgren.Network;
using System;

namespace Gravity.DravoRo
{
    [MessageCodeGeneration(true, true)]
    public class LevelMissionMessage : MarkableObject, IMessage, INotifyPropertyChanged, IMissionMessage
    {
        int missionID;
        int level;
        int currentValue;
        MissionState state;

        public LevelMissionMessage()
        {
        }

        public int MissionID
        {
            get { return missionID; }
            set { SetProperty(ref missionID, value, 0); NotifyPropertyChanged("MissionID"); }
        }

        public int Level
        {
            get { return level; }
            set { SetProperty(ref level, value, 1); NotifyPropertyChanged("Level"); }
        }

        public int CurrentValue
        {
            get { return currentValue; }
            set { SetProperty(ref currentValue, value, 2); NotifyPropertyChanged("CurrentValue"); }
        }

        public MissionState State
        {
            get { return state; }
            set { SetProperty(ref state, value, 3); NotifyPropertyChanged("State"); }
        }

        public void Serialize(NetBuffer buffer)
        {
            buffer.Write((byte)this.dirtyFlags);
            if ((this.dirtyFlags & 0x01) != 0)
                buffer.Write(this.MissionID);
            if ((this.dirtyFlags & 0x02) != 0)
                buffer.Write(this.Level);
            if ((this.dirtyFlags & 0x04) != 0)
                buffer.Write(this.CurrentValue);
            // State is written as an Int32 like the other three fields, so a full update after the
            // mask is four Int32 values.
            if ((this.dirtyFlags & 0x08) != 0)
                buffer.Write((int)this.State);
            // Because the mask is cleared here, a second Serialize with no new sets writes just a
            // zero mask byte.
            this.dirtyFlags = 0x00;
        }

        public void Deserialize(NetBuffer buffer)
        {
            int bitmask = buffer.ReadByte();

            if ((bitmask & 0x01) != 0)
                this.MissionID = buffer.ReadInt32();
            if ((bitmask & 0x02) != 0)
                this.Level = buffer.ReadInt32();
            if ((bitmask & 0x04) != 0)
                this.CurrentValue = buffer.ReadInt32();
            // The cast back accepts any Int32, including values that have no named MissionState
            // member.
            if ((bitmask & 0x08) != 0)
                this.State = (MissionState)buffer.ReadInt32();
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
