/*
 * Server-side handlers for a locally hosted game service: upgrading, buying, selling and
 * exchanging characters, weapons, pets, fragments, power-ups and accessories, plus mission and
 * chapter bookkeeping. Public-facing handlers validate the request, reply to the client with an
 * InventoryResult code on each failure, then either do the work themselves or call a Local* method
 * that mutates inventory without replying. Every successful mutation is followed by Save* and
 * Sync* calls so the persisted and client-visible copies match the in-memory player, inventory and
 * state. Objective KPIs are posted through objectiveManager as items change. The mission section
 * reconciles saved mission dictionaries with configuration tables and resets periodic missions.
 */
using System.Collections.Generic;
using System.Linq;
using Gravity.Core;
using UnityEngine;
using Gravity.Core.ActionFx;
using System;

namespace Gravity.DravoRo
{
    public partial class LocalServerService : IServerService
    {
        /// <summary>
        /// Raises a weapon's star level by one, or straight to MaxStarLevel when isFinalUpgrade is
        /// set. It reports nothing to the client, so callers must validate and reply themselves.
        /// Cost rows are indexed from the weapon's initial star level: with InitStarLevel 1 and
        /// StarLevel 3, row 2 of CostColumn is used.
        /// </summary>
        void LocalUpgradeWeaponStarLevel(string itemID, bool isFinalUpgrade)
        {
            WeaponItem item = this.inventory.GetWeaponItem(itemID);
            if (item == null) { return; }
            WeaponEvolveUpgradeData data = this.gameData.GetWeaponEvolveUpgradeData(item.ItemID);
            if (data == null) return;
            WeaponItemData itemData = this.gameData.GetWeaponItemData(itemID);
            if (itemData == null) return;
            // Only the final path returns early at the cap; the regular path relies on the clamp
            // further down to keep the new level at or below MaxStarLevel.
            if (isFinalUpgrade && item.StarLevel >= data.MaxStarLevel)
            { return; }
            int currentStarLevel = item.StarLevel;
            Payment cost = data.CostColumn[currentStarLevel - itemData.InitStarLevel];
            // A final upgrade is charged zero Diamond here, so the currency and price from the
            // cost row are ignored on that path.
            CurrencyType currency = (CurrencyType)(isFinalUpgrade ? CurrencyType.Diamond : cost.Currency);
            int price = isFinalUpgrade ? 0 : cost.Price;

            if(!isFinalUpgrade)
            {
                // The fragment row index is clamped into 0..(MaxStarLevel - InitStarLevel), so a
                // star level below the initial one still maps to row 0.
                int fragmentPackIndex = Mathf.Clamp(item.StarLevel - itemData.InitStarLevel, 0, data.MaxStarLevel - itemData.InitStarLevel);
                List<WeaponFragment> fragmentCost = data.CostFramentColumn[fragmentPackIndex].Costs;
                foreach (var fragment in fragmentCost)
                {
                    SpendFragment(fragment.ItemID, fragment.Price);
                }
            }

            // Fragments are spent before currency; neither spend is preceded by an affordability
            // check in this method.
            Spend(currency, price);
            int starLevel = Mathf.Clamp(item.StarLevel + 1, 0, data.MaxStarLevel);
            if (isFinalUpgrade)
            {
                starLevel = data.MaxStarLevel;
            }
            // addedValue is the number of stars gained, e.g. 1 on a regular step, or MaxStarLevel
            // minus the old level on a final upgrade; it feeds the count KPI, while the evolve-to
            // KPI gets the absolute level.
            int addedValue = starLevel - item.StarLevel;
            item.StarLevel = starLevel;
            objectiveManager.PostEvent(KPIType.AnyWeaponEvolveTo, starLevel);
            objectiveManager.PostEvent(KPIType.AnyWeaponEvolveCount, addedValue);
            this.SavePlayer();
            this.SaveInventory();
            this.SaveState();
            this.SyncInventory();
            this.SyncPlayer();
            this.SyncState();
        }

        /// <summary>
        /// Feeds fragments to a pet to gain experience and levels, or jumps it to MaxLevel when
        /// finalUpgrade is set. Nothing is changed when the pet is missing, has no upgrade data, or
        /// is already at MaxLevel.
        /// </summary>
        void LocalUpgradePetLevel(string itemID, PetFoodMessage message, bool finalUpgrade)
        {
            PetItem item = inventory.GetPetItem(itemID);
            if (item == null) { return; }
            PetItemUpgradeData data = this.gameData.GetPetItemUpgradeData(item.ItemID);
            if (data == null) return;
            if (item.Level >= data.MaxLevel) { return; }
            int level = item.Level;
            if (!finalUpgrade)
            {
                int currentLevel = item.Level;
                CurrencyType currency = CurrencyType.Gold;
                int goldCost = 0;
                int currentExp = 0;
                int expProvide = 0;
                // Fills the four ref values from the food list: the resulting level, the leftover
                // exp within that level, the total exp supplied and the gold price of feeding.
                CalculatePetUpgradeData(ref currentExp, ref expProvide, ref level, ref goldCost, message, item, data);

                // Every requirement is checked before anything is spent, so a shortage in gold or
                // in any single fragment leaves the inventory untouched.
                if (!CanAfford(currency, goldCost))
                { return; }
                foreach (var foodData in message.FoodDataList)
                {
                    if (!CanAffordFragment(foodData.ItemID, foodData.Amount))
                    {
                        return; //edge:fragment not enough
                    }
                }
                foreach (var foodData in message.FoodDataList)
                {
                    SpendFragment(foodData.ItemID, foodData.Amount);
                }
                Spend(currency, goldCost);
                item.Level = level;
                item.Exp = currentExp;
                // TotalExp accumulates across upgrades but is capped at MaxExp, e.g. 950 + 100
                // with MaxExp 1000 stores 1000.
                item.TotalExp = Math.Min(item.TotalExp + expProvide, data.MaxExp);
                // This posts the number of levels gained, as in the final branch below.
                objectiveManager.PostEvent(KPIType.AnyPetUpgradeCount, level - currentLevel);
            }
            else
            {
                // The final branch costs nothing here and sets exp to the value looked up for the
                // max level, matching what CalculatePetUpgradeData stores when feeding reaches the
                // cap.
                level = data.MaxLevel;
                int addedValue = level - item.Level;
                if (addedValue > 0)
                {
                    objectiveManager.PostEvent(KPIType.AnyPetUpgradeCount, addedValue);
                }
                item.Level = level;
                item.Exp = data.ExpColumn.GetValue(level);
                item.TotalExp = data.MaxExp;
            }
            // Posted on both paths with the resulting level, even when feeding gained no level.
            objectiveManager.PostEvent(KPIType.AnyPetUpgradeTo, level);
            this.SavePlayer();
            this.SaveInventory();
            this.SaveState();
            this.SyncInventory();
            this.SyncPlayer();
            this.SyncState();
        }

        /// <summary>
        /// Raises a character one level, paying the price for the current level, or sets it to
        /// MaxLevel when finalUpgrade is set. It repeats the affordability check so it is harmless
        /// to call without one, and it persists and syncs on its own.
        /// </summary>
        void LocalUpgradeCharacterLevel(string itemID, bool finalUpgrade)
        {
            CharacterItem item = inventory.GetCharacterItem(itemID);
            if (item == null) { return; }
            CharacterItemUpgradeData data = this.gameData.GetCharacterItemUpgradeData(item.ItemID);
            if (data == null) return;
            if (item.Level >= data.MaxLevel) { return; }
            int level = item.Level;
            if (!finalUpgrade)
            {
                int currentLevel = item.Level;
                // The payment row is looked up by the level being left, so upgrading from level 4
                // pays the row for 4.
                var payment = data.Payments.GetValue(currentLevel);
                var currency = payment.Currency;
                var goldCost = payment.Price;
                if (!CanAfford(currency, goldCost))
                { return; }
                Spend(currency, goldCost);
                // Clamped so the stored level never exceeds MaxLevel.
                level = Mathf.Clamp(item.Level + 1, 0, data.MaxLevel);
                item.Level = level;

                var myData = this.gameData.GetCharacterItemData(item.ItemID);
                objectiveManager.PostEvent(KPIType.AnyRoleUpgradeCount, 1);
            }
            else
            {
                level = data.MaxLevel;
                int addedValue = level - item.Level;
                item.Level = level;

                if (addedValue > 0)
                {
                    objectiveManager.PostEvent(KPIType.AnyRoleUpgradeCount, addedValue);
                }
            }
            // Both KPIs receive the absolute new level; the count KPI above received the number of
            // levels gained.
            objectiveManager.PostEvent(KPIType.AnyRoleUpgradeTo, level);
            PostCharacterUpgradeObjectiveEvent(itemID, level);
            this.SavePlayer();
            this.SaveInventory();
            this.SaveState();
            this.SyncInventory();
            this.SyncPlayer();
            this.SyncState();
        }

        /// <summary>
        /// Posts a character-specific level KPI for five CharacterEnum values; any other character
        /// posts nothing. The item data is looked up with the itemID argument as passed.
        /// </summary>
        void PostCharacterUpgradeObjectiveEvent(string itemID, int level)
        {
            var data = gameData.GetCharacterItemData(itemID);
            switch (data.Character)
            {
                case CharacterEnum.MC_ZGL:
                    objectiveManager.PostEvent(KPIType.UpgradeZGLLevel, level);
                    break;
                case CharacterEnum.MC_ZWJ:
                    objectiveManager.PostEvent(KPIType.UpgradeZWJLevel, level);
                    break;
                case CharacterEnum.MC_ST:
                    objectiveManager.PostEvent(KPIType.UpgradeSTLevel, level);
                    break;
                case CharacterEnum.MC_YQH:
                    objectiveManager.PostEvent(KPIType.UpgradeYQHLevel, level);
                    break;
                case CharacterEnum.MC_SXB:
                    objectiveManager.PostEvent(KPIType.UpgradeSXBLevel, level);
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Client entry point for a character level upgrade; each rejected request gets exactly one
        /// reply with a specific InventoryResult.
        /// </summary>
        void UpgradeCharacterLevel(string itemID, bool finalUpgrade)
        {
            CharacterItem item = this.inventory.GetCharacterItem(itemID);
            if (item == null)
            { clientService.RaiseReplyUpgradeItemLevelEvent(InventoryResult.InvalidInstanceID); return; }
            CharacterItemUpgradeData data = this.gameData.GetCharacterItemUpgradeData(item.ItemID);
            if (data == null) { clientService.RaiseReplyUpgradeItemLevelEvent(InventoryResult.InvalidItemID); return; }
            if (item.Level >= data.MaxLevel)
            { clientService.RaiseReplyUpgradeItemLevelEvent(InventoryResult.ReachMaxLevel); return; }

            // A final upgrade is routed to a product purchase and returns without a reply from
            // this method.
            if (finalUpgrade)
            {
                UpgradeProductData upgradeData = this.gameData.GetGeneralUpgradeProductData(itemID);
                this.PurchaseProductItem(upgradeData.FinalUpgradeProductID);
                return;
            }

            int currentLevel = item.Level;
            var payment = data.Payments.GetValue(currentLevel);
            var currency = payment.Currency;
            var goldCost = payment.Price;

            // Checking affordability here, before the local upgrade, is what lets the client
            // receive the specific out-of-money code instead of a silent no-op.
            if (!CanAfford(currency, goldCost))
            { clientService.RaiseReplyUpgradeItemLevelEvent(GetInventoryOutOfMoneyError(currency, goldCost)); return; }

            LocalUpgradeCharacterLevel(itemID, finalUpgrade);
            clientService.RaiseReplyUpgradeItemLevelEvent(InventoryResult.Success);
        }

        /// <summary>
        /// Client entry point for a weapon level upgrade, using WeaponItemUpgradeData rather than
        /// the star-level evolve data.
        /// </summary>
        void UpgradeWeaponLevel(string itemID, bool finalUpgrade)
        {
            WeaponItem item = this.inventory.GetWeaponItem(itemID);
            if (item == null) { clientService.RaiseReplyUpgradeItemLevelEvent(InventoryResult.InvalidInstanceID); return; }
            WeaponItemUpgradeData data = this.gameData.GetWeaponItemUpgradeData(item.ItemID);
            if (data == null) { clientService.RaiseReplyUpgradeItemLevelEvent(InventoryResult.InvalidItemID); return; }
            if (item.Level >= data.MaxLevel)
            { clientService.RaiseReplyUpgradeItemLevelEvent(InventoryResult.ReachMaxLevel); return; }

            // The cost is read before the final-upgrade branch even though only the regular path
            // uses it.
            int currentLevel = item.Level;
            var payment = data.CurrencyColumn.GetValue(currentLevel);
            var currency = payment.Currency;
            var goldCost = payment.Price;

            if(finalUpgrade)
            {
                WeaponProductData weaponData = this.gameData.GetWeaponProductData(itemID);
                this.PurchaseProductItem(weaponData.FinalUpgradeProductID);
                return;
            }

            if (!CanAfford(currency, goldCost))
            { clientService.RaiseReplyUpgradeItemLevelEvent(GetInventoryOutOfMoneyError(currency, goldCost)); return; }

            // Saving and syncing happen here after LocalUpgradeWeaponLevel, then Success is
            // replied.
            LocalUpgradeWeaponLevel(itemID, finalUpgrade);
            this.SavePlayer();
            this.SaveInventory();
            this.SaveState();
            this.SyncInventory();
            this.SyncPlayer();
            this.SyncState();
            clientService.RaiseReplyUpgradeItemLevelEvent(InventoryResult.Success);
        }

        public void UpgradeGeneralLevel()
        {

        }

        /// <summary>
        /// Raises a pet's star level by one, charging both a currency and a fragment cost read from
        /// separate columns indexed by the current star level.
        /// </summary>
        void UpgradePetStarLevel(string itemID)
        {
            PetItem item = this.inventory.GetPetItem(itemID);
            if (item == null) { clientService.RaiseReplyUpgradeItemStarLevelEvent(InventoryResult.InvalidInstanceID); return; }
            PetItemStarUpgradeData data = this.gameData.GetPetItemStarUpgradeData(item.ItemID);
            if (data == null) { clientService.RaiseReplyUpgradeItemStarLevelEvent(InventoryResult.InvalidItemID); return; }

            if (item.StarLevel >= data.MaxStarLevel)
            { clientService.RaiseReplyUpgradeItemStarLevelEvent(InventoryResult.ReachMaxStarLevel); return; }

            int currentLevel = item.StarLevel;
            var currency = data.CurrencyColumn.GetValue(currentLevel);
            var goldCost = data.CostColumn.GetValue(currentLevel);
            var fragmentID = data.FragmentID;
            var fragmentCost = data.FragmentCostColumn.GetValue(currentLevel);

            // Currency is checked before fragments, so a request short of both reports the money
            // error.
            if (!CanAfford(currency, goldCost))
            {
                clientService.RaiseReplyUpgradeItemStarLevelEvent(GetInventoryOutOfMoneyError(currency, goldCost));
                return;
            }
            if (!CanAffordFragment(fragmentID, fragmentCost))
            {
                clientService.RaiseReplyUpgradeItemStarLevelEvent(InventoryResult.NotEnoughFragment);
                return;
            }
            // Spending happens only after both checks pass, so a rejected request leaves the
            // inventory untouched.
            Spend(currency, goldCost);
            SpendFragment(fragmentID, fragmentCost);
            var starLevel = Mathf.Clamp(item.StarLevel + 1, 0, data.MaxStarLevel);
            item.StarLevel = starLevel;
            // Star upgrades post the same pet KPIs as level upgrades, with the star level as the
            // target value.
            objectiveManager.PostEvent(KPIType.AnyPetUpgradeCount, 1);
            objectiveManager.PostEvent(KPIType.AnyPetUpgradeTo, starLevel);
            this.SavePlayer();
            this.SaveInventory();
            this.SaveState();
            this.SyncInventory();
            this.SyncPlayer();
            this.SyncState();
            clientService.RaiseReplyUpgradeItemStarLevelEvent(InventoryResult.Success);
        }

        /// <summary>
        /// Buys a character with the payment option chosen by paymentIndex. Rejects unknown IDs, an
        /// out-of-range index and a character the player already owns, in that order.
        /// </summary>
        void BuyCharacter(string itemID, int paymentIndex)
        {
            var data = this.gameData.GetCharacterItemData(itemID);
            if (data == null) { clientService.RaiseReplyBuyItemEvent(InventoryResult.InvalidItemID); return; }
            // paymentIndex must satisfy 0 <= index < Payments.Count; e.g. with two options only 0
            // and 1 pass.
            if (paymentIndex < 0 || paymentIndex >= data.Payments.Count) { clientService.RaiseReplyBuyItemEvent(InventoryResult.InvalidPayment); return; }
            var characterItem = this.inventory.GetCharacterItemByItemID(itemID);
            // Ownership is checked by config item ID, so only one instance per character can be
            // bought.
            if (characterItem != null) { clientService.RaiseReplyBuyItemEvent(InventoryResult.AlreadyBought); return; }

            Payment payment = data.Payments[paymentIndex];
            if (!CanAfford(payment.Currency, payment.Price))
            { clientService.RaiseReplyBuyItemEvent(GetInventoryOutOfMoneyError(payment.Currency, payment.Price)); return; }
            Spend(payment.Currency, payment.Price);
            AddCharacterItem(data);
            this.SavePlayer();
            this.SaveInventory();
            this.SaveState();
            this.SyncPlayer();
            this.SyncInventory();
            this.SyncState();
            clientService.RaiseReplyBuyItemEvent(InventoryResult.Success);
        }

        /// <summary>
        /// Buys one accessory with its single configured Payment; paymentIndex is not consulted
        /// and, unlike the other Buy methods, no ownership check is made.
        /// </summary>
        void BuyAccessory(string itemID, int paymentIndex)
        {
            var data = gameData.GetAccessoryData(itemID);
            if (data == null) { clientService.RaiseReplyBuyItemEvent(InventoryResult.InvalidItemID); return; }
            //buy accessory has no limitation

            Payment payment = data.Payment;
            if (!CanAfford(payment.Currency, payment.Price))
            { clientService.RaiseReplyBuyItemEvent(GetInventoryOutOfMoneyError(payment.Currency, payment.Price)); return; }
            Spend(payment.Currency, payment.Price);
            AddAccessoryData(data);
            this.SavePlayer();
            this.SaveInventory();
            this.SaveState();
            this.SyncPlayer();
            this.SyncInventory();
            this.SyncState();
            clientService.RaiseReplyBuyItemEvent(InventoryResult.Success);
        }

        /// <summary>
        /// Same flow as BuyCharacter for weapons: validate config, payment index and prior
        /// ownership, then charge and add.
        /// </summary>
        void BuyWeapon(string itemID, int paymentIndex)
        {
            var data = this.gameData.GetWeaponItemData(itemID);
            if (data == null) { clientService.RaiseReplyBuyItemEvent(InventoryResult.InvalidItemID); return; }
            if (paymentIndex < 0 || paymentIndex >= data.Payments.Count) { clientService.RaiseReplyBuyItemEvent(InventoryResult.InvalidPayment); return; }
            var characterItem = this.inventory.GetWeaponItemByItemID(itemID);
            if (characterItem != null) { clientService.RaiseReplyBuyItemEvent(InventoryResult.AlreadyBought); return; }

            Payment payment = data.Payments[paymentIndex];
            if (!CanAfford(payment.Currency, payment.Price))
            { clientService.RaiseReplyBuyItemEvent(GetInventoryOutOfMoneyError(payment.Currency, payment.Price)); return; }
            Spend(payment.Currency, payment.Price);
            AddWeaponItem(data);
            this.SavePlayer();
            this.SaveInventory();
            this.SaveState();
            this.SyncPlayer();
            this.SyncInventory();
            this.SyncState();
            clientService.RaiseReplyBuyItemEvent(InventoryResult.Success);
        }

        /// <summary>
        /// Same flow as BuyCharacter for pets: validate config, payment index and prior ownership,
        /// then charge and add.
        /// </summary>
        void BuyPet(string itemID, int paymentIndex)
        {
            var data = this.gameData.GetPetItemData(itemID);
            if (data == null) { clientService.RaiseReplyBuyItemEvent(InventoryResult.InvalidItemID); return; }
            if (paymentIndex < 0 || paymentIndex >= data.Payments.Count) { clientService.RaiseReplyBuyItemEvent(InventoryResult.InvalidPayment); return; }
            var petItem = this.inventory.GetPetItemByItemID(itemID);
            if (petItem != null) { clientService.RaiseReplyBuyItemEvent(InventoryResult.AlreadyBought); return; }

            Payment payment = data.Payments[paymentIndex];
            if (!CanAfford(payment.Currency, payment.Price))
            { clientService.RaiseReplyBuyItemEvent(GetInventoryOutOfMoneyError(payment.Currency, payment.Price)); return; }
            Spend(payment.Currency, payment.Price);
            AddPetItem(data);
            this.SavePlayer();
            this.SaveInventory();
            this.SaveState();
            this.SyncPlayer();
            this.SyncInventory();
            this.SyncState();
            clientService.RaiseReplyBuyItemEvent(InventoryResult.Success);
        }

        /// <summary>
        /// Sells a weapon instance by removing it from inventory; only inventory and player are
        /// saved and synced.
        /// </summary>
        void SellEquipmentItem(string itemID)
        {
            WeaponItem item = this.inventory.GetWeaponItem(itemID);
            if (item == null)
            { clientService.RaiseReplySellItemEvent(InventoryResult.InvalidInstanceID); return; }
            WeaponItemData data = this.gameData.GetWeaponItemData(item.ItemID);
            if (data == null) { clientService.RaiseReplySellItemEvent(InventoryResult.InvalidItemID); return; }

            // Removal comes before the gold credit and KPI post; both changes are then saved and
            // synced together.
            this.inventory.RemoveEquipmentItem(itemID);
            int price = 0;
            AddGold(price);
            objectiveManager.PostEvent(KPIType.Coin, price);
            this.SaveInventory();
            this.SavePlayer();
            this.SyncInventory();
            this.SyncPlayer();
            clientService.RaiseReplySellItemEvent(InventoryResult.Success);
        }

        /// <summary>
        /// Sells a number of fragments for SellPrice each, e.g. 3 fragments at 5 gold add 15 gold.
        /// </summary>
        void SellFragmentItem(string itemID, int amount)
        {
            FragmentItem item = this.inventory.GetFragmentItem(itemID);
            if (item == null)
            { clientService.RaiseReplySellItemEvent(InventoryResult.InvalidInstanceID); return; }
            FragmentItemData data = this.gameData.GetFragmentItemData(item.ItemID);
            if (data == null) { clientService.RaiseReplySellItemEvent(InventoryResult.InvalidItemID); return; }
            // amount must be at least 1 and no more than the stack size; zero or negative requests
            // are rejected rather than treated as a no-op.
            if (amount <= 0 || item.Count < amount) { clientService.RaiseReplySellItemEvent(InventoryResult.InvalidAmount); return; }

            SpendFragment(item.ItemID, amount);
            int price = data.SellPrice * amount;
            AddGold(price);
            objectiveManager.PostEvent(KPIType.Coin, price);
            this.SaveInventory();
            this.SavePlayer();
            this.SyncInventory();
            this.SyncPlayer();
            clientService.RaiseReplySellItemEvent(InventoryResult.Success);
        }

        /// <summary>
        /// Sells power-ups the same way as fragments, but lowers Count directly; the Math.Max guard
        /// keeps the count from going negative.
        /// </summary>
        void SellPowerUpItem(string itemID, int amount)
        {
            PowerUpItem item = this.inventory.GetPowerUpItem(itemID);
            if (item == null)
            { clientService.RaiseReplySellItemEvent(InventoryResult.InvalidInstanceID); return; }
            PowerUpItemData data = this.gameData.GetPowerUpItemData(item.ItemID);
            if (data == null) { clientService.RaiseReplySellItemEvent(InventoryResult.InvalidItemID); return; }
            if (amount <= 0 || item.Count < amount) { clientService.RaiseReplySellItemEvent(InventoryResult.InvalidAmount); return; }

            item.Count = Math.Max(item.Count - amount, 0);
            int price = data.SellPrice * amount;
            AddGold(price);
            objectiveManager.PostEvent(KPIType.Coin, price);
            this.SaveInventory();
            this.SavePlayer();
            this.SyncInventory();
            this.SyncPlayer();
            clientService.RaiseReplySellItemEvent(InventoryResult.Success);
        }

        /// <summary>
        /// Only copies not currently in use may be sold: with OwnCount 5 and UseCount 2, up to 3
        /// can be sold and a request for 4 gets InvalidAmount.
        /// </summary>
        void SellAccessoryItem(string itemID, int amount)
        {
            AccessoryItem item = this.inventory.GetAccessoryItem(itemID);
            if (item == null)
            { clientService.RaiseReplySellItemEvent(InventoryResult.InvalidInstanceID); return; }
            AccessoryItemData data = this.gameData.GetAccessoryData(item.ItemID);
            if (data == null) { clientService.RaiseReplySellItemEvent(InventoryResult.InvalidItemID); return; }
            // Clamped at 0 so a UseCount above OwnCount yields nothing sellable instead of a
            // negative count.
            int count = Mathf.Max(0, item.OwnCount - item.UseCount);
            if (amount <= 0 || count < amount) { clientService.RaiseReplySellItemEvent(InventoryResult.InvalidAmount); return; }
            item.OwnCount = Mathf.Max(0, item.OwnCount - amount);
            int price = data.SellPrice * amount;
            AddGold(price);
            objectiveManager.PostEvent(KPIType.Coin, price);
            this.SaveInventory();
            this.SavePlayer();
            this.SyncInventory();
            this.SyncPlayer();
            clientService.RaiseReplySellItemEvent(InventoryResult.Success);
        }

        /// <summary>
        /// Grants a character from its config with no cost and no ownership check.
        /// </summary>
        void ExchangeCharacter(string itemID)
        {
            var data = this.gameData.GetCharacterItemData(itemID);
            if (data == null) { clientService.RaiseReplyExchangeItemEvent(InventoryResult.InvalidItemID); return; }
            AddCharacterItem(data);
            this.SavePlayer();
            this.SaveInventory();
            this.SaveState();
            this.SyncInventory();
            this.SyncPlayer();
            this.SyncState();
            clientService.RaiseReplyExchangeItemEvent(InventoryResult.Success);
        }

        /// <summary>
        /// Trades fragments for a pet using the pet config's FragmentPayment. Rejections happen in
        /// order: unknown pet, unknown fragment type, too few fragments.
        /// </summary>
        void ExchangePet(string itemID)
        {
            var data = this.gameData.GetPetItemData(itemID);
            if (data == null) { clientService.RaiseReplyExchangeItemEvent(InventoryResult.InvalidItemID); return; }

            string fragmentID = data.FragmentPayment.ItemID;
            int fragmentCost = data.FragmentPayment.Prices;

            // The fragment ID is validated against the fragment config table and logged when
            // missing, so the client gets a distinct InvalidFragmentID code.
            FragmentItemData fragmentData = this.gameData.GetFragmentItemData(fragmentID);
            if (fragmentData == null)
            {
                logger.Error("Invalid fragmentID {0}", fragmentID);
                clientService.RaiseReplyExchangeItemEvent(InventoryResult.InvalidFragmentID);
                return;
            }

            if (!CanAffordFragment(fragmentID, fragmentCost))
            {
                clientService.RaiseReplyExchangeItemEvent(InventoryResult.NotEnoughFragment);
                return;
            }

            SpendFragment(fragmentID, fragmentCost);
            AddPetItem(data);
            objectiveManager.PostEvent(KPIType.FragmentExchangePetCount, 1);
            // S-grade pets post an extra KPI on top of the exchange count.
            if (data.Grade == WeaponSlot.S)
            {
                objectiveManager.PostEvent(KPIType.GetSGradePetCount, 1);
            }
            this.SavePlayer();
            this.SaveInventory();
            this.SaveState();
            this.SyncInventory();
            this.SyncPlayer();
            this.SyncState();
            clientService.RaiseReplyExchangeItemEvent(InventoryResult.Success);
        }

        /// <summary>
        /// Computes the outcome of feeding a pet without changing it. Each food entry adds Exp *
        /// Amount experience and Price * Amount gold; levels are then consumed one at a time, using
        /// the value looked up for the current level as the exp needed to leave it.
        /// </summary>
        void CalculatePetUpgradeData(ref int currentLevelExp, ref int expProvided, ref int newLevel, ref int goldCost, PetFoodMessage message, PetItem pet, PetItemUpgradeData petUpgradeData)
        {
            expProvided = 0;
            goldCost = 0;
            currentLevelExp = pet.Exp;
            //Cal exp provided
            foreach (var foodData in message.FoodDataList)
            {
                // GameDataSet.Instance is read directly here rather than the gameData field; an
                // unknown fragment ID has no ExpProvideData to read.
                ExpProvideData provideData = GameDataSet.Instance.GetFragmentItemData(foodData.ItemID).ExpProvideData;
                expProvided += provideData.Exp * foodData.Amount;
                goldCost += provideData.Price * foodData.Amount;
            }
            //计算升级
            int totalExp = expProvided;
            newLevel = pet.Level;
            int currentExp = pet.Exp;
            int expCost = 0;
            // Example: level 3 with 20 exp, costs 100 then 150, food worth 200. First pass: 220 >=
            // 100, level 4, 200 - 80 = 120 left. Second pass: 120 < 150, so the result is level 4
            // with 120 exp.
            while (true)
            {
                expCost = petUpgradeData.ExpColumn.GetValue(newLevel);//需要花费的exp升级
                int afterCostExp = currentExp + totalExp;
                if (afterCostExp >= expCost)
                {
                    newLevel++;
                    // Only the part of the cost not already covered by the pet's existing exp is
                    // taken from the food exp; existing exp is consumed once and then reset.
                    totalExp -= (expCost - currentExp);
                    currentExp = 0;//exp 为0
                    if (newLevel >= petUpgradeData.MaxLevel)//超过最大等级，结束升级计算
                    {
                        newLevel = petUpgradeData.MaxLevel;
                        // At the cap, leftover food exp is discarded and the level's exp is set to
                        // that level's full cost.
                        currentLevelExp = expCost;
                        break;
                    }
                    else if (totalExp == 0)//花费的exp正好减完，exp 为0 ，结束升级计算
                    {
                        currentLevelExp = 0;
                        break;
                    }
                    else//升级，继续计算
                        continue;
                }
                else//经验不足以升级
                {
                    currentLevelExp = currentExp + totalExp;
                    break;
                }
            }
        }

        /// <summary>
        /// True when at least one owned copy of the accessory is unused; an accessory not in
        /// inventory returns false.
        /// </summary>
        bool CheckAccessoryCount(string itemID)
        {
            var accessory = inventory.GetAccessoryItem(itemID);
            if (accessory == null)
            {
                return false;
            }
            return accessory.OwnCount - accessory.UseCount > 0;
        }

        void UseAccessoryItem(string itemID)
        {
            var accessory = inventory.GetAccessoryItem(itemID);
            // UseCount is kept within 0..OwnCount, so using an accessory whose copies are all in
            // use leaves the count unchanged.
            accessory.UseCount = Mathf.Clamp(accessory.UseCount + 1, 0, accessory.OwnCount);
        }

        void CancelUseAccessoryItem(string itemID)
        {
            var accessory = inventory.GetAccessoryItem(itemID);
            // Clamped at 0 so cancelling more times than used never goes negative.
            accessory.UseCount = Mathf.Clamp(accessory.UseCount - 1, 0, accessory.OwnCount);
        }

        /// <summary>
        /// True when the accessory ID sits in any of the bag, fashion, head or shoes slots of the
        /// currently selected character only.
        /// </summary>
        bool CheckAccessoryEquiped(string itemID)
        {
            var character = inventory.GetCharacterItem(player.SelectedCharacter);
            if (character == null)
            {
                return false;
            }
            return character.SelectedBag == itemID || character.SelectedFashion == itemID || character.SelectedHead == itemID || character.SelectedShoes == itemID;
        }

        /// <summary>
        /// Totals best stars over saved level states in the dictionary's enumeration order,
        /// stopping at the first level with zero stars: stars 3, 2, 0, 3 give 5. The stored total
        /// only ever grows, and the chapter check runs only when it does.
        /// </summary>
        void CheckStarAmountLevelItems()
        {
            int starAmount = 0;
            foreach (var levelState in state.LevelStates)
            {
                if ((int)levelState.Value.BestStarLevel == 0) break;
                starAmount += (int)levelState.Value.BestStarLevel;
            }
            if (state.LevelStarAmount < starAmount)
            {
                state.LevelStarAmount = starAmount;
                CheckLevelChapterState();
            }
        }

        /// <summary>
        /// Unlocks at most one chapter per call. A chapter opens when its ID is beyond the unlocked
        /// chapter count, enough stars are collected, and UnlockedLevels equals one less than the
        /// chapter's lowest level ID, floored at 1.
        /// </summary>
        void CheckLevelChapterState()
        {
            LevelChapterData currentChapter = null;
            LevelChapterState previousChapter = null;
            foreach (var chapterState in state.LevelChapterStates)
            {
                currentChapter = gameData.GetLevelChapterData(chapterState.Key);
                // Example: a chapter with level IDs 11 to 20 gives 10, so exactly ten unlocked
                // levels are required.
                int beforeLevel = Mathf.Min(currentChapter.levelIDs.ToArray());
                beforeLevel = Mathf.Max(beforeLevel - 1, 1);
                previousChapter = state.GetLevelChapterState(currentChapter.ConditionChapterID);
                if (currentChapter.ChapterID > state.UnlockedLevelChapters && state.LevelStarAmount >= currentChapter.UnlockStarNumber && state.UnlockedLevels == beforeLevel)
                {
                    // Both counters advance together, moving the player into the new chapter's
                    // first level.
                    state.UnlockedLevelChapters++;
                    state.UnlockedLevels++;
                    objectiveManager.PostEvent(KPIType.StoryLevelTo, state.UnlockedLevels);
                    break;//只解锁一个章节
                }
            }
        }

        /// <summary>
        /// Sets the SPetBundle package flag when the given pet is the first pet reward in that
        /// bundle's data. Any missing data, a different pet or a flag already set leaves everything
        /// unchanged.
        /// </summary>
        void CheckPetPackageBundleState(string petItemID)
        {
            PackageItemData petBundlePackageItem = gameData.GetPackageItemData(PackageCategoryFlag.SPetBundle);
            if (petBundlePackageItem == null) return;
            Reward petReward = petBundlePackageItem.Data.FirstOrDefault((x) => { return x.ItemType == ItemType.Pet; });
            if (petReward == null)
            {
                return;
            }
            if (petItemID != petReward.ItemID)
            {
                return;
            }
            if (CheckPackageFlag(PackageCategoryFlag.SPetBundle)) //解锁一次后不再解锁
            {
                return;
            }
            SetPackageFlag(PackageCategoryFlag.SPetBundle);
        }

        /// <summary>
        /// Objective changes only touch state, so only the state is synced to the client.
        /// </summary>
        void HandleObjectiveStateChanged()
        {
            this.SyncState();
        }

        /// <summary>
        /// Replaces the daily mission set. Old objectives are removed from objectiveManager by tag
        /// before the dictionary is replaced, so no stale mission keeps tracking KPIs.
        /// </summary>
        void ResetDailyMission()
        {
            foreach (var mission in state.DailyMissions)
            {
                var objective = objectiveManager.FindWithTag(mission.Value);
                objectiveManager.RemoveObjective(objective);
            }
            state.DailyMissions = GenerateDailyMissions();
            foreach (var value in state.DailyMissions)
            {
                MissionMessage message = value.Value;
                DailyMissionData missionData = gameData.GetDailyMissionData(message.MissionID);
                KPIConfig kpiConfig = gameData.GetKPIConfig(missionData.Type);
                // Each mission is built from its config and its KPI config, then registered so
                // posted KPI events advance it.
                Mission mission = new Mission(message, kpiConfig.Type, kpiConfig.Operation, kpiConfig.Function, missionData.TargetValue);
                objectiveManager.AddObjective(mission);
                // missionData is declared inside the loop body, so each completion handler
                // captures its own mission ID.
                mission.MissionCompleted += () => HandleDailyMissionCompleted(missionData.MissionID);
            }
        }

        /// <summary>
        /// Clears the player's activity value and returns every activity mission to Uncompleted
        /// with zero progress.
        /// </summary>
        void ResetActivityMissions()
        {
            this.player.ActivityValue = 0;
            foreach (var value in state.ActivityMissions)
            {
                MissionMessage missionMessage = value.Value;
                missionMessage.State = MissionState.Uncompleted;
                missionMessage.CurrentValue = 0;
            }
        }

        /// <summary>
        /// Same reset as ResetActivityMissions, applied to the achievement activity value and
        /// missions.
        /// </summary>
        void ResetAchievementActivityMissions()
        {
            this.player.AchievementValue = 0;
            foreach (var value in state.AchievementActivityMissions)
            {
                MissionMessage missionMessage = value.Value;
                missionMessage.State = MissionState.Uncompleted;
                missionMessage.CurrentValue = 0;
            }
        }

        /// <summary>
        /// Claimed VIP missions move back to Completed rather than Uncompleted, so only the claim
        /// mark is cleared; other states are untouched.
        /// </summary>
        void ResetVipMissions()
        {
            foreach (var value in state.VipMissions)
            {
                MissionMessage message = value.Value;
                if(message.State == MissionState.Claimed)
                {
                    message.State = MissionState.Completed;
                }
            }
        }

        /// <summary>
        /// Brings each saved mission dictionary in line with its config table: configured missions
        /// missing from state are added, and entries whose MissionID no longer exists in config are
        /// removed. Keys to remove are gathered into a list first, because removing from a
        /// Dictionary while enumerating it throws InvalidOperationException.
        /// </summary>
        void CheckMission()
        {
            List<int> invalidKeyList = new List<int>();
            //1. achievemnt mission dictionary
            foreach (var missionData in gameData.achievementMissionDataDictionary)
            {
                if (state.AchievementMissions.ContainsKey(missionData.Key))
                {
                    continue;
                }
                AchievementMissionData config = missionData.Value;
                // Achievement missions start at level 0 with the configured initial value; the
                // other mission kinds start from a default message holding only the ID.
                LevelMissionMessage message = new LevelMissionMessage();
                message.MissionID = config.MissionID;
                message.Level = 0;
                message.CurrentValue = config.InitialValue;
                state.AchievementMissions.Add(missionData.Key, message);
            }
            // The same list is reused by every section, so it is cleared before each collection
            // pass.
            invalidKeyList.Clear();
            foreach (var value in state.AchievementMissions)
            {
                var key = value.Value.MissionID;
                if (gameData.achievementMissionDataDictionary.ContainsKey(key))
                {
                    continue;
                }
                invalidKeyList.Add(key);
            }
            foreach (var key in invalidKeyList)
            {
                state.AchievementMissions.Remove(key);
            }

            //2. star mission dictionary
            foreach (var missionData in gameData.starMissionDataDictionary)
            {
                if (state.StarMissions.ContainsKey(missionData.Key))
                {
                    continue;
                }
                StarMissionData config = missionData.Value;
                MissionMessage message = new MissionMessage();
                message.MissionID = config.MissionID;
                state.StarMissions.Add(missionData.Key, message);
            }
            invalidKeyList.Clear();
            foreach (var value in state.StarMissions)
            {
                var key = value.Value.MissionID;
                if (gameData.starMissionDataDictionary.ContainsKey(key))
                {
                    continue;
                }
                invalidKeyList.Add(key);
            }
            foreach (var key in invalidKeyList)
            {
                state.StarMissions.Remove(key);
            }

            //3.activity mission dictionary
            foreach (var missionData in gameData.activityMissionDataDictionary)
            {
                if (state.ActivityMissions.ContainsKey(missionData.Key))
                {
                    continue;
                }
                ActivityMissionData config = missionData.Value;
                MissionMessage message = new MissionMessage();
                message.MissionID = config.MissionID;
                state.ActivityMissions.Add(missionData.Key, message);
            }
            invalidKeyList.Clear();
            foreach (var value in state.ActivityMissions)
            {
                var key = value.Value.MissionID;
                if (gameData.activityMissionDataDictionary.ContainsKey(key))
                {
                    continue;
                }
                invalidKeyList.Add(key);
            }
            foreach (var key in invalidKeyList)
            {
                state.ActivityMissions.Remove(key);
            }

            //3.achievement activity mission dictionary
            foreach (var missionData in gameData.achievementActivityMissionDataDictionary)
            {
                if (state.AchievementActivityMissions.ContainsKey(missionData.Key))
                {
                    continue;
                }
                AchievementActivityMissionData config = missionData.Value;
                MissionMessage message = new MissionMessage();
                message.MissionID = config.MissionID;
                state.AchievementActivityMissions.Add(missionData.Key, message);
            }
            invalidKeyList.Clear();
            foreach (var value in state.AchievementActivityMissions)
            {
                var key = value.Value.MissionID;
                if (gameData.achievementActivityMissionDataDictionary.ContainsKey(key))
                {
                    continue;
                }
                invalidKeyList.Add(key);
            }
            foreach (var key in invalidKeyList)
            {
                state.AchievementActivityMissions.Remove(key);
            }

            //4.tutorial mission dictionary
            foreach (var missionData in gameData.tutorialMissionDic)
            {
                if (state.TutorialMissions.ContainsKey(missionData.Key))
                {
                    continue;
                }
                TutorialMissionData config = missionData.Value;
                MissionMessage message = new MissionMessage();
                message.MissionID = config.MissionID;
                state.TutorialMissions.Add(missionData.Key, message);
            }
            invalidKeyList.Clear();
            foreach (var value in state.TutorialMissions)
            {
                var key = value.Value.MissionID;
                if (gameData.tutorialMissionDic.ContainsKey(key))
                {
                    continue;
                }
                invalidKeyList.Add(key);
            }
            foreach (var key in invalidKeyList)
            {
                state.TutorialMissions.Remove(key);
            }
        }
    }
}
