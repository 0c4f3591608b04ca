/*
 * Keeps a player's owned items in seven dictionaries keyed by item ID, all stored inside one
 * network message object so that serialising that message sends the inventory. Property setters
 * route whole-dictionary replacements through SetProperty with an InventoryProperty index, while
 * the Add, Remove and Clear methods change the dictionaries in place without going through those
 * setters. Add methods build new entries from item data, rejecting duplicates for one-of-a-kind
 * items and stacking counts for fragments, power-ups and accessories. Lookups come in two forms: a
 * keyed TryGetValue and a linear scan over the values by ItemID.
 */
using System;
using System.Collections.Generic;
using Lidgren.Network;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Gravity.DravoRo
{
    public class Inventory : MarkableObject
    {
        /// <summary>
        /// There is one logger for the class; reflection on the current method yields Inventory as
        /// the declaring type, which is passed to the logger.
        /// </summary>
        private static readonly ILogger logger = new UnityLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// This is the sole storage for every collection below, and the properties are thin views
        /// over its dictionaries, so it must exist before any property is read, which the
        /// constructor ensures.
        /// </summary>
        private InventoryMessageEx message;

        public Dictionary<string, AccessoryItem> AccessoryItems
        {
            get { return message.AccessoryItems; }
            // Replacing a whole dictionary goes through SetProperty with the old value, the new
            // one, an assigner and the property index; mutating the returned dictionary does not.
            // The other six properties follow the same pattern.
            set { SetProperty(message.AccessoryItems, value, x => message.AccessoryItems = x, (int)InventoryProperty.AccessoryItems); }
        }

        public Dictionary<string, PowerUpItem> PowerUpItems
        {
            get { return message.PowerUpItems; }
            set { SetProperty(message.PowerUpItems, value, x => message.PowerUpItems = x, (int)InventoryProperty.PowerUpItems); }
        }

        public Dictionary<string, PickUpItem> PickUpItems
        {
            get { return message.PickUpItems; }
            set { SetProperty(message.PickUpItems, value, x => message.PickUpItems = x, (int)InventoryProperty.PickUpItems); }
        }

        public Dictionary<string, CharacterItem> CharacterItems
        {
            get { return message.CharacterItems; }
            set { SetProperty(message.CharacterItems, value, x => message.CharacterItems = x, (int)InventoryProperty.CharacterItems); }
        }

        public Dictionary<string, WeaponItem> WeaponItems
        {
            get { return message.WeaponItems; }
            set { SetProperty(message.WeaponItems, value, x => message.WeaponItems = x, (int)InventoryProperty.WeaponItems); }
        }

        public Dictionary<string, PetItem> PetItems
        {
            get { return message.PetItems; }
            set { SetProperty(message.PetItems, value, x => message.PetItems = x, (int)InventoryProperty.PetItems); }
        }

        public Dictionary<string, FragmentItem> FragmentItems
        {
            get { return message.FragmentItems; }
            set { SetProperty(message.FragmentItems, value, x => message.FragmentItems = x, (int)InventoryProperty.FragmentItems); }
        }

        public Inventory()
        {
            message = new InventoryMessageEx();
        }

        public void AddCharacter(CharacterItemData itemData)
        {
            // The scan matches on the stored item's ItemID; a duplicate is logged and the call
            // returns without changing the existing character.
            var item = GetCharacterItemByItemID(itemData.ItemID);
            if (item != null)
            {
                logger.Error("Add duplicated character {0}", itemData.ItemID);
                return;
            }

            // Starting level, weapon and fashion come from the item data, and IsNew is set true on
            // every freshly added character.
            item = new CharacterItem()
            {
                ItemID = itemData.ItemID,
                Level = itemData.InitLevel,
                IsNew = true,
                SelectedWeapon = itemData.DefaultWeaponID,
                SelectedFashion = itemData.DefaultFashionID
            };

            // The entry is keyed by the same ItemID stored on the item, which keeps the keyed
            // lookup and the scan in agreement.
            CharacterItems.Add(itemData.ItemID, item);
        }

        public void AddWeapon(WeaponItemData itemData)
        {
            var item = GetWeaponItemByItemID(itemData.ItemID);
            if (item != null)
            {
                logger.Error("Add duplicated weapon {0}", itemData.ItemID);
                return;
            }

            item = new WeaponItem()
            {
                ItemID = itemData.ItemID,
                Level = itemData.InitLevel,
                StarLevel = itemData.InitStarLevel,
                IsNew = true
            };

            WeaponItems.Add(itemData.ItemID, item);
        }

        public void AddPet(PetItemData itemData)
        {
            var item = GetPetItemByItemID(itemData.ItemID);
            if (item != null)
            {
                logger.Error("Add duplicated pet {0}", itemData.ItemID);
                return;
            }

            // Pets start at level 1 and star level 1 whatever the item data holds.
            item = new PetItem()
            {
                ItemID = itemData.ItemID,
                Level = 1,
                StarLevel = 1,
                IsNew = true
            };

            PetItems.Add(item.ItemID, item);
        }

        public void AddFragment(FragmentItemData itemData, int amount)
        {
            var item = GetFragmentItemByItemID(itemData.ItemID);
            // Fragments stack, so a missing entry is created at zero and then increased rather
            // than rejected.
            if (item == null)
            {
                item = new FragmentItem() { ItemID = itemData.ItemID, Count = 0 };
                FragmentItems.Add(item.ItemID, item);
            }

            // Negative amounts become zero, so AddFragment(data, -5) still creates the entry at
            // count 0 but never lowers an existing count; no MaxItemCount cap is applied here.
            amount = Math.Max(0, amount);
            var count = item.Count + amount;
            item.Count = count;
        }

        public void AddPowerUpItem(PowerUpItemData itemData)
        {
            var powerUpItem = GetPowerUpItemByItemID(itemData.ItemID);
            if (powerUpItem == null)
            {
                powerUpItem = new PowerUpItem() { ItemID = itemData.ItemID };
                PowerUpItems.Add(powerUpItem.ItemID, powerUpItem);
            }

            // Each call adds exactly one, clamped to 0..Config.MaxItemCount: a count of 9998
            // becomes 9999, and 9999 stays 9999.
            int count = Mathf.Clamp(powerUpItem.Count + 1, 0, Config.MaxItemCount);
            powerUpItem.Count = count;
        }

        public void AddPickUpItem(PickUpItemData itemData)
        {
            var pickUpItem = GetPickUpItemByItemID(itemData.ItemID);
            if (pickUpItem != null)
            {
                logger.Error("Add duplicated pickup item {0}", itemData.ItemID);
                return;
            }
            // Pick-up items are one per ID and start at level 1.
            pickUpItem = new PickUpItem() { ItemID = itemData.ItemID, Level = 1 };
            PickUpItems.Add(pickUpItem.ItemID, pickUpItem);
        }

        public void AddAccesoryItem(AccessoryItemData itemData)
        {
            var AccesoryItem = GetAccessoryItemByItemID(itemData.ItemID);
            if (AccesoryItem != null)
            {
                logger.Error("Add duplicated accessory item {0}", itemData.ItemID);
                return;
            }
            // A new accessory starts owned once and used zero times; later copies go through
            // AddAccessoryItemCount.
            AccesoryItem = new AccessoryItem() { ItemID = itemData.ItemID ,IsNew = true ,OwnCount = 1, UseCount = 0 };
            AccessoryItems.Add(AccesoryItem.ItemID, AccesoryItem);
        }

        public void AddAccessoryItemCount(AccessoryItemData itemData, int Count)
        {
            var AccesoryItem = GetAccessoryItemByItemID(itemData.ItemID);
            // Only an existing entry is changed; an unknown ID is logged and nothing is added.
            if (AccesoryItem == null)
            {
                logger.Error("Add duplicated accessory item {0}", itemData.ItemID);
                return;
            }
            // OwnCount grows by one per call.
            AccesoryItem.OwnCount ++;
        }

        /// <summary>
        /// Searches power-ups, pick-ups, characters, weapons, pets and fragments in that order and
        /// returns the first match, so an ID present in two collections resolves to the earlier
        /// one. Accessories are not searched, and null comes back when nothing matches.
        /// </summary>
        public INetworkObject GetItem(string itemID)
        {
            INetworkObject item = null;

            item = GetPowerUpItem(itemID);
            if (item != null)
            {
                return item;
            }

            item = GetPickUpItem(itemID);
            if (item != null)
            {
                return item;
            }

            item = GetCharacterItem(itemID);
            if (item != null)
            {
                return item;
            }

            item = GetWeaponItem(itemID);
            if (item != null)
            {
                return item;
            }

            item = GetPetItem(itemID);
            if (item != null)
            {
                return item;
            }

            item = GetFragmentItem(itemID);
            if (item != null)
            {
                return item;
            }

            return item;
        }

        /// <summary>
        /// This is a keyed lookup in constant time on average. It returns null for an unknown ID,
        /// while a null itemID throws ArgumentNullException from the dictionary. The other Get
        /// methods without ByItemID work the same way.
        /// </summary>
        public PowerUpItem GetPowerUpItem(string itemID)
        {
            PowerUpItem item = null;
            if (!PowerUpItems.TryGetValue(itemID, out item))
            {
                return null;
            }
            return item;
        }

        /// <summary>
        /// Scans all values linearly, comparing each item's own ItemID, and returns the first match
        /// or null. It agrees with GetPowerUpItem as long as every key equals its item's ItemID, as
        /// the Add methods keep it.
        /// </summary>
        public PowerUpItem GetPowerUpItemByItemID(string itemID)
        {
            var powerUpItem = PowerUpItems.Values.FirstOrDefault(x => x.ItemID == itemID);
            return powerUpItem;
        }

        public PickUpItem GetPickUpItem(string itemID)
        {
            PickUpItem item = null;
            if (!PickUpItems.TryGetValue(itemID, out item))
            {
                return null;
            }
            return item;
        }

        public PickUpItem GetPickUpItemByItemID(string itemID)
        {
            var pickUpItem = PickUpItems.Values.FirstOrDefault(x => x.ItemID == itemID);
            return pickUpItem;
        }

        public CharacterItem GetCharacterItem(string itemID)
        {
            CharacterItem item = null;
            if (!CharacterItems.TryGetValue(itemID, out item))
            {
                return null;
            }
            return item;
        }

        public CharacterItem GetCharacterItemByItemID(string itemID)
        {
            var charcterItem = CharacterItems.Values.FirstOrDefault(x => x.ItemID == itemID);
            return charcterItem;
        }

        public WeaponItem GetWeaponItem(string itemID)
        {
            WeaponItem item = null;
            if (!WeaponItems.TryGetValue(itemID, out item))
            {
                return null;
            }
            return item;
        }

        public WeaponItem GetWeaponItemByItemID(string itemID)
        {
            var weaponItem = WeaponItems.Values.FirstOrDefault(x => x.ItemID == itemID);
            return weaponItem;
        }

        public PetItem GetPetItem(string itemID)
        {
            PetItem item = null;
            if (!PetItems.TryGetValue(itemID, out item))
            {
                return null;
            }
            return item;
        }

        public PetItem GetPetItemByItemID(string itemID)
        {
            var petItem = PetItems.Values.FirstOrDefault(x => x.ItemID == itemID);
            return petItem;
        }

        public FragmentItem GetFragmentItem(string itemID)
        {
            FragmentItem item = null;
            if (!FragmentItems.TryGetValue(itemID, out item))
            {
                return null;
            }
            return item;
        }

        public FragmentItem GetFragmentItemByItemID(string itemID)
        {
            var fragmentItem = FragmentItems.Values.FirstOrDefault(x => x.ItemID == itemID);
            return fragmentItem;
        }

        public AccessoryItem GetAccessoryItem(string itemID)
        {
            AccessoryItem item = null;
            if (!AccessoryItems.TryGetValue(itemID, out item))
            {
                return null;
            }
            return item;
        }

        public AccessoryItem GetAccessoryItemByItemID(string itemID)
        {
            var accessoryItem = AccessoryItems.Values.FirstOrDefault(x => x.ItemID == itemID);
            return accessoryItem;
        }

        /// <summary>
        /// Dictionary.Remove returns false for an absent key; that case only logs a warning, so a
        /// repeated removal only warns.
        /// </summary>
        public void RemoveFragmentItem(string itemID)
        {
            var ret = FragmentItems.Remove(itemID);
            if (!ret)
            {
                logger.Warn("RemoveFragmentItem {0} failed.", itemID);
            }
        }

        /// <summary>
        /// Removes the entry from WeaponItems; an absent ID only logs a warning.
        /// </summary>
        public void RemoveEquipmentItem(string itemID)
        {
            var ret = WeaponItems.Remove(itemID);
            if (!ret)
            {
                logger.Warn("RemoveEquipmentItem {0} failed.", itemID);
            }
        }

        public void RemovePowerUpItem(string itemID)
        {
            var ret = PowerUpItems.Remove(itemID);
            if (!ret)
            {
                logger.Warn("RemovePowerUpItem {0} failed.", itemID);
            }
        }

        #region Serializer and Deserializer
        public NetBuffer GetMessageBuffer()
        {
            // Needs NetworkCore.Instance.Client to exist; the message is written into a fresh
            // outgoing buffer that is handed back to the caller.
            var msg = NetworkCore.Instance.Client.CreateMessage();
            message.Serialize(msg);
            return msg;
        }

        /// <summary>
        /// Empties six of the collections in place without calling the property setters;
        /// AccessoryItems is left untouched.
        /// </summary>
        public void Clear()
        {
            PowerUpItems.Clear();
            PickUpItems.Clear();
            CharacterItems.Clear();
            WeaponItems.Clear();
            PetItems.Clear();
            FragmentItems.Clear();
        }
        #endregion
    }
}
