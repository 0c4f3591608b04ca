/*
 * Carries a player's item collections as seven string-keyed dictionaries and moves them across a
 * Lidgren NetBuffer. Each public dictionary has a private underscore-prefixed twin of the same
 * type. Serialize hands each live dictionary and its twin to WriteMessageDictionaryDelta, while
 * Deserialize fills only the live dictionaries through ReadMessageDictionaryDelta. Both methods
 * visit the collections in one fixed order: power-up, pick-up, character, weapon, pet, fragment,
 * then accessory. The writing and reading sides must keep that order identical. The class has no
 * scalar fields, so no flag byte comes before the dictionaries.
 */
using System;
using System.Collections.Generic;
using Gravity.DataBinding;
// The code should not be changed by hand.
using Gravity.DravoRo;
using Lidgren.Network;

namespace Gravity.DravoRo
{
    [MessageCodeGeneration(true, true)]
    public class InventoryMessageEx: MarkableObject, IMessage, Gravity.DataBinding.INotifyPropertyChanged
    {
        /// <summary>
        /// Allocates every live dictionary and every twin up front, so Serialize and Deserialize
        /// can be called on a fresh instance before any setter has run.
        /// </summary>
        public InventoryMessageEx()
        {
            powerUpItems = new Dictionary<string, PowerUpItem>();
            pickUpItems = new Dictionary<string, PickUpItem>();
            characterItems = new Dictionary<string, CharacterItem>();
            weaponItems = new Dictionary<string, WeaponItem>();
            petItems = new Dictionary<string, PetItem>();
            fragmentItems = new Dictionary<string, FragmentItem>();
            accessoryItems = new Dictionary<string, AccessoryItem>();
            _powerUpItems = new Dictionary<string, PowerUpItem>();
            _pickUpItems = new Dictionary<string, PickUpItem>();
            _characterItems = new Dictionary<string, CharacterItem>();
            _weaponItems = new Dictionary<string, WeaponItem>();
            _petItems = new Dictionary<string, PetItem>();
            _fragmentItems = new Dictionary<string, FragmentItem>();
            _accessoryItems = new Dictionary<string, AccessoryItem>();
        }

        /// <summary>
        /// These twins can be reached only inside this class. Serialize passes each one to
        /// WriteMessageDictionaryDelta as the second argument, next to its live counterpart, and
        /// Deserialize never reads them.
        /// </summary>
        private Dictionary<string, PowerUpItem> _powerUpItems;
        private Dictionary<string, PickUpItem> _pickUpItems;
        private Dictionary<string, CharacterItem> _characterItems;
        private Dictionary<string, WeaponItem> _weaponItems;
        private Dictionary<string, PetItem> _petItems;
        private Dictionary<string, FragmentItem> _fragmentItems;
        private Dictionary<string, AccessoryItem> _accessoryItems;


		// 饰品列表,<{ItemData}.Uid, AccessoryItem>
        private Dictionary<string, AccessoryItem> accessoryItems;
        /// <summary>
        /// Like the other dictionary properties, the setter only swaps the reference and raises no
        /// PropertyChanged. Later reads by Deserialize fill whatever dictionary the field holds at
        /// that moment.
        /// </summary>
        public Dictionary<string, AccessoryItem> AccessoryItems
        {
            get
            {
                return accessoryItems;
            }
            set
            {
                accessoryItems = value;
            }
        }

		// eP，蓝药，攻击加成，格挡加成，暴击加成，反甲伤害，每秒恢复生命值
        private Dictionary<string, PowerUpItem> powerUpItems;
        public Dictionary<string, PowerUpItem> PowerUpItems
        {
            get
            {
                return powerUpItems;
            }
            set
            {
                powerUpItems = value;
            }
        }

		// 活力，魔法箱，魔法箱碎片，资源箱碎片，精魄，失魂精魄
        private Dictionary<string, PickUpItem> pickUpItems;
        public Dictionary<string, PickUpItem> PickUpItems
        {
            get
            {
                return pickUpItems;
            }
            set
            {
                pickUpItems = value;
            }
        }

		// 角色道具列表,<ItemData.Uid, CharacterItem>
        private Dictionary<string, CharacterItem> characterItems;
        public Dictionary<string, CharacterItem> CharacterItems
        {
            get
            {
                return characterItems;
            }
            set
            {
                characterItems = value;
            }
        }

		// 武器道具列表,<ItemData.Uid, WeaponItem>
        private Dictionary<string, WeaponItem> weaponItems;
        public Dictionary<string, WeaponItem> WeaponItems
        {
            get
            {
                return weaponItems;
            }
            set
            {
                weaponItems = value;
            }
        }

		// 宠物道具列表,<ItemData.Uid, PetItem>
        private Dictionary<string, PetItem> petItems;
        public Dictionary<string, PetItem> PetItems
        {
            get
            {
                return petItems;
            }
            set
            {
                petItems = value;
            }
        }

		// 碎片，<{ItemData}.Uid, {MaxCount}>
        private Dictionary<string, FragmentItem> fragmentItems;
        public Dictionary<string, FragmentItem> FragmentItems
        {
            get
            {
                return fragmentItems;
            }
            set
            {
                fragmentItems = value;
            }
        }


        /// <summary>
        /// Resets dirtyFlags before writing, even though no property here sets any. It then writes
        /// the seven pairs back to back. The accessory pair goes last although its property is
        /// declared first, so this method, not the declaration order, fixes the wire order.
        /// </summary>
        public void Serialize(NetBuffer buffer)
        {
            dirtyFlags = 0;
            buffer.WriteMessageDictionaryDelta(powerUpItems, _powerUpItems);
            buffer.WriteMessageDictionaryDelta(pickUpItems, _pickUpItems);
            buffer.WriteMessageDictionaryDelta(characterItems, _characterItems);
            buffer.WriteMessageDictionaryDelta(weaponItems, _weaponItems);
            buffer.WriteMessageDictionaryDelta(petItems, _petItems);
            buffer.WriteMessageDictionaryDelta(fragmentItems, _fragmentItems);
            buffer.WriteMessageDictionaryDelta(accessoryItems, _accessoryItems);
        }

        /// <summary>
        /// Must consume the stream in exactly the order Serialize produced it, because swapping two
        /// calls would read one collection's data into another dictionary. The existing dictionary
        /// objects are passed in, so results land in whatever instances the fields hold.
        /// </summary>
        public void Deserialize(NetBuffer buffer)
        {
            NetBufferExtension.ReadMessageDictionaryDelta<string, PowerUpItem>(buffer, powerUpItems);
            NetBufferExtension.ReadMessageDictionaryDelta<string, PickUpItem>(buffer, pickUpItems);
            NetBufferExtension.ReadMessageDictionaryDelta<string, CharacterItem>(buffer, characterItems);
            NetBufferExtension.ReadMessageDictionaryDelta<string, WeaponItem>(buffer, weaponItems);
            NetBufferExtension.ReadMessageDictionaryDelta<string, PetItem>(buffer, petItems);
            NetBufferExtension.ReadMessageDictionaryDelta<string, FragmentItem>(buffer, fragmentItems);
            NetBufferExtension.ReadMessageDictionaryDelta<string, AccessoryItem>(buffer, accessoryItems);
        }

        /// <summary>
        /// Raised with the sender and a property name. The null check in NotifyPropertyChanged
        /// skips the call when nothing is subscribed.
        /// </summary>
        public event System.Action<object, string> PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, propertyName);
            }
        }
    }
}
