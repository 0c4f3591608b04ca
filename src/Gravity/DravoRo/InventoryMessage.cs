/*
 * Groups seven string-keyed collections of inventory entries (power-ups, pick-ups, characters,
 * weapons, pets, fragments and accessories) and syncs them through the NetBufferExtension
 * dictionary-delta helpers. Each category has a pair of fields: an ObservableDictionary exposed
 * through a get-only property, and a plain Dictionary that is only ever handed to
 * WriteMessageDictionaryDelta. Serialize walks the seven categories in a fixed order. Deserialize
 * reads them back in that same order into the observable dictionaries alone, so both sides must
 * agree on the sequence.
 */
using Gravity.DataBinding;
using Lidgren.Network;
using System;
using System.Collections.Generic;

namespace Gravity.DravoRo
{
    [MessageCodeGeneration(true, true)]
    public class InventoryMessage : MarkableObject, IMessage, INotifyPropertyChanged
    {
        /// <summary>
        /// Both dictionaries of every pair are created here, so neither is null. Nothing else in
        /// the class assigns them, so these same instances last for the object's lifetime.
        /// </summary>
        public InventoryMessage()
        {
            this.powerUpItems = new ObservableDictionary<string, PowerUpItem>();
            this._powerUpItems = new Dictionary<string, PowerUpItem>();

            this.pickUpItems = new ObservableDictionary<string, PickUpItem>();
            this._pickUpItems = new Dictionary<string, PickUpItem>();

            this.characterItems = new ObservableDictionary<string, CharacterItem>();
            this._characterItems = new Dictionary<string, CharacterItem>();

            this.weaponItems = new ObservableDictionary<string, WeaponItem>();
            this._weaponItems = new Dictionary<string, WeaponItem>();

            this.petItems = new ObservableDictionary<string, PetItem>();
            this._petItems = new Dictionary<string, PetItem>();

            this.fragmentItems = new ObservableDictionary<string, FragmentItem>();
            this._fragmentItems = new Dictionary<string, FragmentItem>();

            this.accessoryItems = new ObservableDictionary<string, AccessoryItem>();
            this._accessoryItems = new Dictionary<string, AccessoryItem>();
        }

        public void Serialize(NetBuffer buffer)
        {
            // Unlike the item classes, no flag byte is written for this object. dirtyFlags is
            // simply cleared, and the seven helper calls make up the whole body.
            this.dirtyFlags = 0;
            // The call order is the wire order and must match Deserialize call for call. Inserting
            // or moving a category on only one side shifts the data of every later category.
            NetBufferExtension.WriteMessageDictionaryDelta(buffer, this.powerUpItems, this._powerUpItems);
            NetBufferExtension.WriteMessageDictionaryDelta(buffer, this.pickUpItems, this._pickUpItems);
            NetBufferExtension.WriteMessageDictionaryDelta(buffer, this.characterItems, this._characterItems);
            NetBufferExtension.WriteMessageDictionaryDelta(buffer, this.weaponItems, this._weaponItems);
            NetBufferExtension.WriteMessageDictionaryDelta(buffer, this.petItems, this._petItems);
            NetBufferExtension.WriteMessageDictionaryDelta(buffer, this.fragmentItems, this._fragmentItems);
            NetBufferExtension.WriteMessageDictionaryDelta(buffer, this.accessoryItems, this._accessoryItems);
        }

        public void Deserialize(NetBuffer buffer)
        {
            // Only the observable dictionary is passed in, so the plain dictionary of each pair is
            // not touched on the read side.
            NetBufferExtension.ReadMessageDictionaryDelta(buffer, this.powerUpItems);
            NetBufferExtension.ReadMessageDictionaryDelta(buffer, this.pickUpItems);
            NetBufferExtension.ReadMessageDictionaryDelta(buffer, this.characterItems);
            NetBufferExtension.ReadMessageDictionaryDelta(buffer, this.weaponItems);
            NetBufferExtension.ReadMessageDictionaryDelta(buffer, this.petItems);
            NetBufferExtension.ReadMessageDictionaryDelta(buffer, this.fragmentItems);
            NetBufferExtension.ReadMessageDictionaryDelta(buffer, this.accessoryItems);
        }

        public event Action<object, string> PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            Action<object, string> handler = this.PropertyChanged;
            if (handler != null)
                handler(this, propertyName);
        }

        /// <summary>
        /// Callers can change the contents through the get-only property but cannot replace the
        /// instance, which keeps each observable dictionary paired with its plain counterpart for
        /// Serialize.
        /// </summary>
        private ObservableDictionary<string, PowerUpItem> powerUpItems;
        private Dictionary<string, PowerUpItem> _powerUpItems;
        public ObservableDictionary<string, PowerUpItem> PowerUpItems => this.powerUpItems;

        private ObservableDictionary<string, PickUpItem> pickUpItems;
        private Dictionary<string, PickUpItem> _pickUpItems;
        public ObservableDictionary<string, PickUpItem> PickUpItems => this.pickUpItems;

        private ObservableDictionary<string, CharacterItem> characterItems;
        private Dictionary<string, CharacterItem> _characterItems;
        public ObservableDictionary<string, CharacterItem> CharacterItems => this.characterItems;

        private ObservableDictionary<string, WeaponItem> weaponItems;
        private Dictionary<string, WeaponItem> _weaponItems;
        public ObservableDictionary<string, WeaponItem> WeaponItems => this.weaponItems;

        private ObservableDictionary<string, PetItem> petItems;
        private Dictionary<string, PetItem> _petItems;
        public ObservableDictionary<string, PetItem> PetItems => this.petItems;

        private ObservableDictionary<string, FragmentItem> fragmentItems;
        private Dictionary<string, FragmentItem> _fragmentItems;
        public ObservableDictionary<string, FragmentItem> FragmentItems => this.fragmentItems;

        private ObservableDictionary<string, AccessoryItem> accessoryItems;
        private Dictionary<string, AccessoryItem> _accessoryItems;
        public ObservableDictionary<string, AccessoryItem> AccessoryItems => this.accessoryItems;
    }
}
