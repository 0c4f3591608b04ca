/*
 * Holds one character entry's ID, level, new marker and five selected equipment IDs, and sends
 * them over a Lidgren NetBuffer as a delta. Each setter hands its field and a slot index to
 * SetProperty from the base class, then raises PropertyChanged. Serialize writes a byte of
 * dirtyFlags, follows it with only the fields whose bits are set, and then zeroes the flags.
 * Deserialize reads that layout back on the receiving side. A field's slot index and its bit mask
 * must stay in step: index n goes with mask 1 << n.
 */
using Gravity.DataBinding;
using Lidgren.Network;
using System;

namespace Gravity.DravoRo
{
    [MessageCodeGeneration(true, true)]
    public class CharacterItem : MarkableObject, IMessage, INotifyPropertyChanged, INetworkObject
    {
        public CharacterItem()
        {
        }

        private string itemID;
        public string ItemID
        {
            get => this.itemID;
            set
            {
                // Slot 0 here matches mask 1 in Serialize and Deserialize. The notify call below
                // is unconditional, so PropertyChanged is raised on every assignment, even when
                // the value is unchanged.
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

        private bool isNew;
        public bool IsNew
        {
            get => this.isNew;
            set
            {
                this.SetProperty(ref this.isNew, value, 2);
                this.NotifyPropertyChanged("IsNew");
            }
        }

        private string selectedWeapon;
        public string SelectedWeapon
        {
            get => this.selectedWeapon;
            set
            {
                this.SetProperty(ref this.selectedWeapon, value, 3);
                this.NotifyPropertyChanged("SelectedWeapon");
            }
        }

        private string selectedFashion;
        public string SelectedFashion
        {
            get => this.selectedFashion;
            set
            {
                this.SetProperty(ref this.selectedFashion, value, 4);
                this.NotifyPropertyChanged("SelectedFashion");
            }
        }

        private string selectedHead;
        public string SelectedHead
        {
            get => this.selectedHead;
            set
            {
                this.SetProperty(ref this.selectedHead, value, 5);
                this.NotifyPropertyChanged("SelectedHead");
            }
        }

        private string selectedBag;
        public string SelectedBag
        {
            get => this.selectedBag;
            set
            {
                this.SetProperty(ref this.selectedBag, value, 6);
                this.NotifyPropertyChanged("SelectedBag");
            }
        }

        private string selectedShoes;
        public string SelectedShoes
        {
            get => this.selectedShoes;
            set
            {
                this.SetProperty(ref this.selectedShoes, value, 7);
                this.NotifyPropertyChanged("SelectedShoes");
            }
        }

        /// <summary>
        /// Example: when dirtyFlags is 34 (2 | 32), the buffer gets the byte 34, then the Level
        /// int, then the SelectedHead string, and nothing for the other six fields. When no bits
        /// are set, only a single zero byte goes out.
        /// </summary>
        public void Serialize(NetBuffer buffer)
        {
            // The cast keeps only the low eight bits, and masks 1 through 128 already use all of
            // them, so a ninth synced property would not fit in this header.
            buffer.Write((byte)this.dirtyFlags);
            // Fields go out in ascending bit order and Deserialize reads them in that same order,
            // so reordering either side misaligns every later read.
            if ((this.dirtyFlags & 1) != 0)
                buffer.Write(this.ItemID);
            if ((this.dirtyFlags & 2) != 0)
                buffer.Write(this.Level);
            if ((this.dirtyFlags & 4) != 0)
                buffer.Write(this.IsNew);
            if ((this.dirtyFlags & 8) != 0)
                buffer.Write(this.SelectedWeapon);
            if ((this.dirtyFlags & 16) != 0)
                buffer.Write(this.SelectedFashion);
            if ((this.dirtyFlags & 32) != 0)
                buffer.Write(this.SelectedHead);
            if ((this.dirtyFlags & 64) != 0)
                buffer.Write(this.SelectedBag);
            if ((this.dirtyFlags & 128) != 0)
                buffer.Write(this.SelectedShoes);
            // Clearing here means the next call sends only what changed afterwards. A caller that
            // serializes and then discards the buffer loses those changes.
            this.dirtyFlags = 0;
        }

        /// <summary>
        /// Only fields flagged in the header byte are read; the rest keep their current values.
        /// Each read goes through its property setter, so listeners get PropertyChanged for every
        /// field received.
        /// </summary>
        public void Deserialize(NetBuffer buffer)
        {
            byte flags = buffer.ReadByte();
            if ((flags & 1) != 0)
                this.ItemID = buffer.ReadString();
            if ((flags & 2) != 0)
                this.Level = buffer.ReadInt32();
            if ((flags & 4) != 0)
                this.IsNew = buffer.ReadBoolean();
            if ((flags & 8) != 0)
                this.SelectedWeapon = buffer.ReadString();
            if ((flags & 16) != 0)
                this.SelectedFashion = buffer.ReadString();
            if ((flags & 32) != 0)
                this.SelectedHead = buffer.ReadString();
            if ((flags & 64) != 0)
                this.SelectedBag = buffer.ReadString();
            if ((flags & 128) != 0)
                this.SelectedShoes = buffer.ReadString();
        }

        /// <summary>
        /// Handlers receive the sender and the property name string that each setter passes.
        /// </summary>
        public event Action<object, string> PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            // Copying the delegate first means an unsubscribe on another thread, between the null
            // check and the call, cannot turn this into a null invocation.
            Action<object, string> handler = this.PropertyChanged;
            if (handler != null)
                handler(this, propertyName);
        }
    }
}
