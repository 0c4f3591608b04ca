/*
 * Runs the local server's side of hearts, in-app purchases, account replies and equipment
 * selection, answering each client request by raising one reply event on clientService. Requests
 * change the shared player and inventory state, then save and sync it before the reply so the
 * client reads the new values. Hearts refill through one scheduled task at a time held in
 * heartRefillTask, which re-arms itself until the heart amount reaches capacity. A paid request
 * starts PurchaseProductItem and returns; the store's PurchaseSucceeded or PurchaseFailed callback
 * later applies the result and sends the reply, and restored purchases reapply the item with no
 * reply.
 */
using Gravity.Analytics.Statistics;
using Gravity.Platform;
using Lidgren.Network;
using Newtonsoft.Json;
using System;
using System.Linq;
using UnityEngine;

namespace Gravity.DravoRo
{
	public partial class LocalServerService : IServerService
	{
		#region Player Services

		/// <summary>
		/// Starts a full refill interval from now; RefillStartTime is the reference
		/// GetHeartRefillCountdown measures from.
		/// </summary>
		private void StartRefillHeartTask()
		{
			logger.Debug("Start refill heart task");

			player.Heart.RefillStartTime = TimeUtility.Now();
			var timeSpan = Config.HeartRefillTime;
			DoStartRefillHeartTask(timeSpan);
		}

		/// <summary>
		/// Resumes a partly elapsed interval: the start is moved back by elapsedTime so the
		/// countdown stays continuous. For example, with a 30 minute refill time and 10 minutes
		/// elapsed, the start is set 10 minutes in the past and the task fires in 20 minutes.
		/// </summary>
		private void StartRefillHeartTask(TimeSpan elapsedTime)
		{
			logger.Debug("Start refill heart task, elapsedTime={0}", elapsedTime);

			player.Heart.RefillStartTime = TimeUtility.Now() - elapsedTime;

			var timeSpan = Config.HeartRefillTime - elapsedTime;
			DoStartRefillHeartTask(timeSpan);
		}

		/// <summary>
		/// Only one refill task may be pending; a non-null heartRefillTask means one is already
		/// scheduled, so a second start is logged and ignored.
		/// </summary>
		private void DoStartRefillHeartTask(TimeSpan delayTime)
		{
			if (heartRefillTask != null)
			{
				logger.Error("Task is already started");
				return;
			}

			heartRefillTask = timeService.CreateScheduledAction(() =>
			{
				RefillHeartCallback();
			}, delayTime);

			timeService.StartTask(heartRefillTask);
		}

		/// <summary>
		/// Grants one heart per fired task, then chains the next interval while hearts are below
		/// capacity.
		/// </summary>
		private void RefillHeartCallback()
		{
			logger.Debug("RefillHeartCallback called.");

			AddHeart(1);
			// Clearing the field must come before StartRefillHeartTask below, or the guard in
			// DoStartRefillHeartTask would refuse the next task.
			heartRefillTask = null;

			SyncPlayer();
			SavePlayer();

			if (player.Heart.Amount < player.Heart.Capacity)
			{
				StartRefillHeartTask();
			}
			else
			{
				logger.Debug("Heart is full. Refill task is finished.");
			}

			// Raised whether or not another interval was started, so the client refreshes its
			// heart display after every refill.
			clientService.RaiseNotifyHeartRefillDoneEvent();
		}

		#endregion

		#region Inventory Services

		/// <summary>
		/// True when the current amount is at least the requested amount; an amount of zero or less
		/// is always affordable here, so UseHeart rejects it before calling this.
		/// </summary>
		public bool CanAffordHeart(int amount)
		{
			if (player.Heart.Amount < amount)
			{
				return false;
			}
			return true;
		}

		public void BuyHeart()
		{
		}

		public void BuyHeartContainer()
		{
		}

		#endregion

		#region Top Heart Bell Services

		/// <summary>
		/// Validates first, so a rejected request changes nothing; on success the player is saved
		/// and synced before the Success reply.
		/// </summary>
		public void UseHeart(int amount)
		{
			if (amount <= 0)
			{
				clientService.RaiseReplyUseHeartEvent(HeartResult.InvalidAmount);
				return;
			}

			if (!CanAffordHeart(amount))
			{
				clientService.RaiseReplyUseHeartEvent(HeartResult.NotEnoughHeart);
				return;
			}

			DoUseHeart(amount);

			SavePlayer();
			SyncPlayer();
			clientService.RaiseReplyUseHeartEvent(HeartResult.Success);
		}

		/// <summary>
		/// Replies false with zero when hearts are full, otherwise true with the time left until
		/// the next heart.
		/// </summary>
		public void GetHeartRefillCountdown()
		{
			if (IsHeartFull)
			{
				clientService.RaiseReplyHeartRefillCountdownEvent(false, TimeSpan.Zero);
				return;
			}

			TimeSpan elapsedTime = TimeUtility.Now() - player.Heart.RefillStartTime;
			var remainTime = Config.HeartRefillTime - elapsedTime;

			// A negative remainder means more than one interval passed since RefillStartTime, for
			// example 45 minutes elapsed against a 30 minute refill time gives minus 15 minutes.
			if (remainTime < TimeSpan.Zero) // Missed Refills Because of the exit of the game.
			{
				EndHeart();
				BeginHeart();
				if (IsHeartFull)
				{
					clientService.RaiseReplyHeartRefillCountdownEvent(false, TimeSpan.Zero);
					return;
				}

				// Recomputed from the RefillStartTime left by EndHeart and BeginHeart, since the
				// value read above is stale.
				elapsedTime = TimeUtility.Now() - player.Heart.RefillStartTime;
				remainTime = Config.HeartRefillTime - elapsedTime;
			}

			clientService.RaiseReplyHeartRefillCountdownEvent(true, remainTime);
		}

		public void SendHeart(string uid)
		{
		}

		#endregion

		#region Shop Services

		/// <summary>
		/// Registers every product from the game data before Init, then subscribes the purchase
		/// handlers that grant items and send replies.
		/// </summary>
		private void InitIAP()
		{
			ServiceProviderManager appManager = ServiceProviderManager.Instance;
			foreach (var product in gameData.productDataDictionary.Values)
			{
				appManager.Products.AddProductData(product);
			}
			appManager.Init();
			appManager.PurchaseSucceeded += OnPurchaseSucceeded;
			appManager.PurchaseFailed += OnPurchaseFailed;
			appManager.RestoreProductItem += OnRestoreProductItem;
		}

		/// <summary>
		/// Reapplies a restored purchase the same way a success does, but without analytics,
		/// payment totals or reply events; ReviveItem has no case here, so a restored revive is
		/// logged as unhandled.
		/// </summary>
		private void OnRestoreProductItem(Product product)
		{
			ProductData data = gameData.GetProductData(product.productID);

			ProductCategory orderType = data.itemRef.Type;

			switch (orderType)
			{
				case ProductCategory.ShopItem:
					LocalAddShopItem(data.itemRef.ItemID);
					break;
				case ProductCategory.WeaponEvolveMaxLevel:
					var weaponProductData = gameData.GetWeaponProductData(data.itemRef.ItemID);
					LocalUpgradeWeaponStarLevel(weaponProductData.ItemID, true);
					break;
				case ProductCategory.WeaponUpgradeMaxLevel:
					var weaponUpgradeProductData = gameData.GetWeaponProductData(data.itemRef.ItemID);
					LocalUpgradeWeaponLevel(weaponUpgradeProductData.ItemID, true);
					break;
				case ProductCategory.PetUpgradeMaxLevel:
					var petProductData = gameData.GetGeneralUpgradeProductData(data.itemRef.ItemID);
					LocalUpgradePetLevel(petProductData.ItemID, null, true);
					break;
				case ProductCategory.CharacterUpgradeMaxLevel:
					var characterProductData = gameData.GetGeneralUpgradeProductData(data.itemRef.ItemID);
					LocalUpgradeCharacterLevel(characterProductData.ItemID, true);
					break;
				default:
					logger.Error("Unhandled orderType {0}", orderType);
					break;
			}
		}

		/// <summary>
		/// Maps the failed product's category to the reply event the waiting request expects;
		/// weapon and character max-level upgrades share the item-level reply.
		/// </summary>
		private void OnPurchaseFailed(Product product, string error)
		{
			ProductData data = gameData.GetProductData(product.productID);

			ProductCategory orderType = data.itemRef.Type;
			switch (orderType)
			{
				case ProductCategory.ShopItem:
					clientService.RaiseReplyBuyShopItemEvent(InventoryResult.PurchaseFailed, data.itemRef.ItemID, error);
					break;
				case ProductCategory.ReviveItem:
					clientService.RaiseReplyReviveCharacterEvent(ReviveResult.Fail);
					break;
				case ProductCategory.WeaponEvolveMaxLevel:
					clientService.RaiseReplyUpgradeWeaponStarLevelEvent(InventoryResult.PurchaseFailed);
					break;
				case ProductCategory.WeaponUpgradeMaxLevel:
				case ProductCategory.CharacterUpgradeMaxLevel:
					clientService.RaiseReplyUpgradeItemLevelEvent(InventoryResult.PurchaseFailed);
					break;
				case ProductCategory.PetUpgradeMaxLevel:
					clientService.RaiseReplyUpgradePetEvent(InventoryResult.PurchaseFailed);
					break;
				default:
					logger.Error("Unhandled orderType {0}", orderType);
					break;
			}
		}

		/// <summary>
		/// The payment total is updated before the item is granted, and each category grants its
		/// item before raising its Success reply.
		/// </summary>
		private void OnPurchaseSucceeded(Product product)
		{
			ProductData data = gameData.GetProductData(product.productID);

			ProductCategory orderType = data.itemRef.Type;

			AnalyticsManager.Instance.TalkingOnChargeSuccess(product.orderID);

			// Runs for every category, so the remove-ads flag is re-evaluated on each successful
			// purchase.
			UpdatePaymentAmount(orderType, data.itemRef.ItemID);

			switch (orderType)
			{
				case ProductCategory.ShopItem:
					LocalAddShopItem(data.itemRef.ItemID);
					clientService.RaiseReplyBuyShopItemEvent(InventoryResult.Success, data.itemRef.ItemID, String.Empty);
					break;
				case ProductCategory.ReviveItem:
					clientService.RaiseReplyReviveCharacterEvent(ReviveResult.Success);
					break;
				case ProductCategory.WeaponEvolveMaxLevel:
					var weaponProductData = gameData.GetWeaponProductData(data.itemRef.ItemID);
					LocalUpgradeWeaponStarLevel(weaponProductData.ItemID, true);
					clientService.RaiseReplyUpgradeWeaponStarLevelEvent(InventoryResult.Success);
					break;
				case ProductCategory.WeaponUpgradeMaxLevel:
					var weaponUpgradeProductData = gameData.GetWeaponProductData(data.itemRef.ItemID);
					LocalUpgradeWeaponLevel(weaponUpgradeProductData.ItemID, true);
					clientService.RaiseReplyUpgradeItemLevelEvent(InventoryResult.Success);
					break;
				case ProductCategory.PetUpgradeMaxLevel:
					var petProductData = gameData.GetGeneralUpgradeProductData(data.itemRef.ItemID);
					LocalUpgradePetLevel(petProductData.ItemID, null, true);
					clientService.RaiseReplyUpgradePetEvent(InventoryResult.Success);
					break;
				case ProductCategory.CharacterUpgradeMaxLevel:
					var characterProductData = gameData.GetGeneralUpgradeProductData(data.itemRef.ItemID);
					LocalUpgradeCharacterLevel(characterProductData.ItemID, true);
					clientService.RaiseReplyUpgradeItemLevelEvent(InventoryResult.Success);
					break;
				default:
					logger.Error("Unhandled orderType {0}", orderType);
					break;
			}
		}

		/// <summary>
		/// The order id is a new GUID in the N format, 32 hex digits with no hyphens; the same id
		/// reaches the charge-request analytics here and the charge-success analytics in
		/// OnPurchaseSucceeded.
		/// </summary>
		private void PurchaseProductItem(string productID)
		{
			Product product = new Product();
			product.productID = productID;
			product.orderID = Guid.NewGuid().ToString("N");

			// The charge request is recorded before the store purchase starts, so it is logged
			// even if the purchase later fails.
			ProductItemOnChargeRequst(product, productID);

			ServiceProviderManager.Instance.Purchase(product);
		}

		/// <summary>
		/// Adds to player.PaymentAmount only prices paid in CNY and only for shop items, revive
		/// items and final weapon evolutions; other categories add nothing but still recompute the
		/// flag at the end.
		/// </summary>
		private void UpdatePaymentAmount(ProductCategory productType, int shopID)
		{
			// Once RemoveAds is set, or when no remove-ads target exists, the total stops growing.
			if (player.PaymentState.RemoveAds || gameData.removeAdsTargetItem == null)
			{
				return;
			}

			switch (productType)
			{
				case ProductCategory.ShopItem:
					ShopItemData item = gameData.GetShopItemData(shopID);
					if (item.Currency == CurrencyType.CNY)
					{
						player.PaymentAmount += (uint)item.IntPrice;
					}
					break;
				case ProductCategory.ReviveItem:
					// Uses whichever revive item the dictionary yields first, and its iOS payment
					// as the price.
					ReviveItemData reviveItem = gameData.reviveItemDataDictionary.Values.FirstOrDefault();
					if (reviveItem.IOSItemPayment.Currency == CurrencyType.CNY)
					{
						player.PaymentAmount += (uint)reviveItem.IOSItemPayment.Price;
					}
					break;
				case ProductCategory.WeaponEvolveMaxLevel:
					var weaponProductData = gameData.GetWeaponProductData(shopID);
					var upgradeData = gameData.GetWeaponEvolveUpgradeData(weaponProductData.ItemID);
					var payment = upgradeData.FinalEvolvePayment;
					if (payment.Currency == CurrencyType.CNY)
					{
						player.PaymentAmount += (uint)payment.Price;
					}
					break;
				default:
					break;
			}

			// The flag turns on once the running total reaches the target; for example a total of
			// 25 plus a 6 CNY purchase gives 31, which meets a target of 30.
			player.PaymentState.RemoveAds = (long)player.PaymentAmount >= gameData.removeAdsTargetItem.TargetPayment;
		}

		/// <summary>
		/// Sets a weapon to its maximum star level, adding the weapon to the inventory first if the
		/// player does not own it.
		/// </summary>
		private void RestoreWeaponStarLevel(string weaponItemID)
		{
			var weaponItemData = gameData.GetWeaponItemData(weaponItemID);
			var weaponEvolveUpgradeData = gameData.GetWeaponEvolveUpgradeData(weaponItemID);
			if (weaponItemData == null)
			{
				return;
			}

			WeaponItem weapon = null;
			if (!inventory.WeaponItems.TryGetValue(weaponItemID, out weapon))
			{
				AddWeaponItem(weaponItemData);
				weapon = inventory.WeaponItems[weaponItemID];
			}

			weapon.StarLevel = weaponEvolveUpgradeData.MaxStarLevel;
		}

		/// <summary>
		/// Sets a weapon to its maximum level, adding it first when it is not in the inventory.
		/// </summary>
		private void RestoreWeaponLevel(string weaponItemID)
		{
			var weaponItemData = gameData.GetWeaponItemData(weaponItemID);
			var weaponItemUpgradeData = gameData.GetWeaponItemUpgradeData(weaponItemID);

			if (weaponItemData == null)
			{
				return;
			}

			WeaponItem weapon = null;
			if (!inventory.WeaponItems.TryGetValue(weaponItemID, out weapon))
			{
				AddWeaponItem(weaponItemData);
				weapon = inventory.WeaponItems[weaponItemID];
			}

			weapon.Level = weaponItemUpgradeData.MaxLevel;
		}

		/// <summary>
		/// Sets a pet to its maximum level and experience, adding it first when it is missing.
		/// </summary>
		private void RestorePetLevel(string petItemID)
		{
			PetItemData petItemData = gameData.GetPetItemData(petItemID);
			var petItemUpgradeData = gameData.GetPetItemUpgradeData(petItemID);

			if (petItemData == null)
			{
				return;
			}

			PetItem petItem = null;
			if (!inventory.PetItems.TryGetValue(petItemID, out petItem))
			{
				AddPetItem(petItemData);
				petItem = inventory.PetItems[petItemID];
			}

			petItem.Level = petItemUpgradeData.MaxLevel;
			petItem.TotalExp = petItemUpgradeData.MaxExp;
			// Exp is read from the experience column at the new maximum level, so it matches Level
			// and TotalExp.
			petItem.Exp = petItemUpgradeData.ExpColumn.GetValue(petItem.Level);
		}

		/// <summary>
		/// Records the charge request for analytics with a name, a price in CNY and any diamonds
		/// granted; categories without a case are not recorded.
		/// </summary>
		private void ProductItemOnChargeRequst(Product product, string productID)
		{
			ProductData data = gameData.GetProductData(productID);
			ProductCategory orderType = data.itemRef.Type;

			switch (orderType)
			{
				case ProductCategory.ShopItem:
					ShopItemData shopItemData = gameData.GetShopItemData(data.itemRef.ItemID);
					var packageItemData = gameData.GetPackageItemData(shopItemData.ItemRef.ItemID);
					// Only currency rewards with the item id DiamondOne are summed, so a package
					// without them reports zero diamonds.
					var rewards = packageItemData.Data;
					int diamond = 0;
					foreach (var reward in rewards)
					{
						if (reward.ItemType == ItemType.Currency && reward.ItemID == "DiamondOne")
						{
							diamond += reward.Amount;
						}
					}
					AnalyticsManager.Instance.TalkingOnChargeRequest(product.orderID, packageItemData.Name, (double)shopItemData.GeneralPrice, "CNY", diamond, "移动");
					break;
				case ProductCategory.CharacterUpgradeMaxLevel:
					string characters = "";
					// A price of exactly 20 picks the first of two fixed labels and any other
					// price picks the second; the same rule is used for pets and weapons below.
					if (data.price == 20)
					{
						characters = "一键满级（普通品质明星）";
					}
					else
					{
						characters = "一键满级（高品质明星）";
					}
					AnalyticsManager.Instance.TalkingOnChargeRequest(product.orderID, characters, (double)data.price, "CNY", 0, "移动");
					break;
				case ProductCategory.PetUpgradeMaxLevel:
					string pets = "";
					if (data.price == 20)
					{
						pets = "一键满级（普通品质宠物）";
					}
					else
					{
						pets = "一键满级（高品质宠物）";
					}
					AnalyticsManager.Instance.TalkingOnChargeRequest(product.orderID, pets, (double)data.price, "CNY", 0, "移动");
					break;
				case ProductCategory.WeaponUpgradeMaxLevel:
					string weapons = "";
					if (data.price == 20)
					{
						weapons = "一键满级（普通品质武器）";
					}
					else
					{
						weapons = "一键满级（高品质武器）";
					}
					AnalyticsManager.Instance.TalkingOnChargeRequest(product.orderID, weapons, (double)data.price, "CNY", 0, "移动");
					break;
				case ProductCategory.ReviveItem:
					AnalyticsManager.Instance.TalkingOnChargeRequest(product.orderID, data.name, (double)data.price, "CNY", 0, "移动");
					break;
				default:
					break;
			}
		}

		#endregion

		#region Account Services
		/// <summary>
		/// Answers at once with Success; the username and password are not read.
		/// </summary>
		public void CreateAccount(String username, String password)
		{
			clientService.RaiseReplyCreateAccountEvent(AccountResult.Success, String.Empty);
		}

		public void Login(String username, String password)
		{
			clientService.RaiseReplyLoginEvent(LoginResult.Success, String.Empty);
		}

		public void Logout()
		{
			clientService.RaiseReplyLogoutEvent(LoginResult.Success);
		}

		/// <summary>
		/// These three requests are answered by syncing the matching state to the client; no reply
		/// event of their own is raised.
		/// </summary>
		public void GetPlayerData()
		{
			SyncPlayer();
		}

		public void GetInventoryData()
		{
			SyncInventory();
		}

		public void GetStateData()
		{
			SyncState();
		}

		/// <summary>
		/// A zero amount passes and only saves and syncs; a negative amount is rejected.
		/// </summary>
		public void UsePowerUpItem(string itemID, int amount)
		{
			PowerUpItem powerUpItem = inventory.GetPowerUpItem(itemID);

			if (powerUpItem == null)
			{
				clientService.RaiseReplyUsePowerUpItemEvent(InventoryResult.InvalidInstanceID);
				return;
			}

			if (amount < 0)
			{
				clientService.RaiseReplyUsePowerUpItemEvent(InventoryResult.InvalidAmount);
				return;
			}

			// The count never goes below zero: a count of 3 used 5 times becomes 0.
			powerUpItem.Count = Math.Max(powerUpItem.Count - amount, 0);

			PowerUpItemData itemData = gameData.GetPowerUpItemData(powerUpItem.ItemID);
			if (itemData != null)
			{
				// Reports the requested amount even when the count was floored, together with the
				// remaining count.
				AnalyticsManager.Instance.ConsumeItem(itemData.Name, amount, "InGameUse", powerUpItem.Count);
			}

			SaveInventory();
			SyncInventory();

			clientService.RaiseReplyUsePowerUpItemEvent(InventoryResult.Success);
		}

		/// <summary>
		/// Spends fragments to raise a pick-up item by one level, rejecting missing items, missing
		/// upgrade data, the maximum level and too few fragments, in that order.
		/// </summary>
		public void UpgradePickUpItem(string itemID)
		{
			PickUpItem pickUpItem = inventory.GetPickUpItem(itemID);

			if (pickUpItem == null)
			{
				clientService.RaiseReplyUpgradePickUpItemEvent(InventoryResult.InvalidInstanceID);
				return;
			}

			var pickUpItemUpgradeData = gameData.GetPickUpItemUpgradeData(pickUpItem.ItemID);
			if (pickUpItemUpgradeData == null)
			{
				clientService.RaiseReplyUpgradePickUpItemEvent(InventoryResult.InvalidItemID);
				return;
			}

			if (pickUpItem.Level >= pickUpItemUpgradeData.MaxLevel)
			{
				clientService.RaiseReplyUpgradePickUpItemEvent(InventoryResult.ReachMaxLevel);
				return;
			}

			// The cost column is indexed from zero, so a level 1 item reads its upgrade cost at
			// index 0.
			int currentLevel = pickUpItem.Level - 1;
			string fragmentID = pickUpItemUpgradeData.FragmentID;
			int fragmentCount = pickUpItemUpgradeData.CostColumn.GetValue(currentLevel);

			bool canUpgrade = CanAffordFragment(fragmentID, fragmentCount);

			if (!canUpgrade)
			{
				clientService.RaiseReplyUpgradePickUpItemEvent(InventoryResult.NotEnoughFragment);
				return;
			}

			SpendFragment(fragmentID, fragmentCount);

			// Since the level is below MaxLevel here, level plus one never exceeds MaxLevel; the
			// clamp keeps it within 0 to MaxLevel regardless.
			int level = Mathf.Clamp(pickUpItem.Level + 1, 0, pickUpItemUpgradeData.MaxLevel);
			pickUpItem.Level = level;

			SavePlayer();
			SaveInventory();
			SyncInventory();
			SyncPlayer();

			clientService.RaiseReplyUpgradePickUpItemEvent(InventoryResult.Success);
		}

		/// <summary>
		/// Dispatches by item type, then compares gold and diamond balances taken before the call
		/// with those after it.
		/// </summary>
		public void UpgradeItemLevel(ItemType itemType, string itemID, bool finalUpgrade)
		{
			long gold = player.Gold;
			long diamond = player.Diamond;

			if (itemType == ItemType.Character)
			{
				UpgradeCharacterLevel(itemID, finalUpgrade);
			}
			else if (itemType == ItemType.Weapon)
			{
				UpgradeWeaponLevel(itemID, finalUpgrade);
			}
			else if (itemType == ItemType.Pet)
			{
				// Pets upgrade through UpgradePetLevel, so this path replies InvalidItemType and
				// skips the balance check.
				clientService.RaiseReplyUpgradeItemLevelEvent(InventoryResult.InvalidItemType);
				return;
			}

			long reward;

			// The difference is recorded only when the balance rose during the upgrade; a balance
			// that fell or stayed the same records nothing.
			reward = player.Gold - gold;
			if (reward > 0)
			{
				AnalyticsManager.Instance.CurrencyRecord("Gold", reward, player.Gold, false);
			}

			reward = player.Diamond - diamond;
			if (reward > 0)
			{
				AnalyticsManager.Instance.SetCurrencyReward("UpgradeItem", reward, "UpgradeItemCost", player.Diamond);
				AnalyticsManager.Instance.CurrencyRecord("Diamond", reward, player.Diamond, false);
			}
		}

		/// <summary>
		/// Snapshots gold and diamonds before the upgrade and records any rise afterwards, like
		/// UpgradeItemLevel.
		/// </summary>
		public void UpgradeItemStarLevel(ItemType itemType, string itemID)
		{
			long gold = player.Gold;
			long diamond = player.Diamond;

			if (itemType == ItemType.Character)
			{
			}
			else if (itemType == ItemType.Weapon)
			{
			}
			else if (itemType == ItemType.Pet)
			{
				UpgradePetStarLevel(itemID);
			}
			else
			{
				// Any other item type is rejected, though the balance comparison below still runs.
				clientService.RaiseReplyUpgradeItemStarLevelEvent(InventoryResult.InvalidItemType);
			}

			long reward;

			reward = player.Gold - gold;
			if (reward > 0)
			{
				AnalyticsManager.Instance.CurrencyRecord("Gold", reward, player.Gold, false);
			}

			reward = player.Diamond - diamond;
			if (reward > 0)
			{
				AnalyticsManager.Instance.SetCurrencyReward("UpgradeItemStar", reward, "UpgradeItemStarCost", player.Diamond);
				AnalyticsManager.Instance.CurrencyRecord("Diamond", reward, player.Diamond, false);
			}
		}

		/// <summary>
		/// Checks ownership, upgrade data and the star cap before computing the cost of the next
		/// star.
		/// </summary>
		public void UpgradeWeaponStarLevel(string itemID, bool isFinalUpgrade)
		{
			WeaponItem weaponItem = inventory.GetWeaponItem(itemID);
			if (weaponItem == null)
			{
				clientService.RaiseReplyUpgradeWeaponStarLevelEvent(InventoryResult.InvalidInstanceID);
				return;
			}

			var upgradeData = gameData.GetWeaponEvolveUpgradeData(weaponItem.ItemID);
			if (upgradeData == null)
			{
				clientService.RaiseReplyUpgradeWeaponStarLevelEvent(InventoryResult.InvalidItemID);
				return;
			}

			if (weaponItem.StarLevel >= upgradeData.MaxStarLevel)
			{
				clientService.RaiseReplyUpgradeWeaponStarLevelEvent(InventoryResult.ReachMaxStarLevel);
				return;
			}

			var weaponItemData = gameData.GetWeaponItemData(itemID);
			int usedStarLevel = weaponItem.StarLevel;
			// The cost row is the number of stars gained past the weapon's initial star level; a
			// weapon that started at 1 star and now has 3 reads row 2.
			Payment upgradePayment = upgradeData.CostColumn[usedStarLevel - weaponItemData.InitStarLevel];
			CurrencyType currencyType = upgradePayment.Currency;
			int costValue = upgradePayment.Price;

			// A final upgrade goes through a store purchase instead; its result arrives in
			// OnPurchaseSucceeded or OnPurchaseFailed, which raise the reply.
			if (isFinalUpgrade)
			{
				var weaponProductData = gameData.GetWeaponProductData(itemID);
				PurchaseProductItem(weaponProductData.FinalEvolveProductID);
				return;
			}

			// The fragment row uses the same offset as the cost row, clamped to 0 through
			// MaxStarLevel minus InitStarLevel; with an initial level of 1, a maximum of 5 and 3
			// stars now, it reads row 2.
			int starLevel = Mathf.Clamp(weaponItem.StarLevel - weaponItemData.InitStarLevel, 0, upgradeData.MaxStarLevel- weaponItemData.InitStarLevel);
			var fragmentCosts = upgradeData.CostFramentColumn[starLevel].Costs;
			foreach (var cost in fragmentCosts)
			{
				// Every fragment cost is checked before the currency; the first one that cannot be
				// afforded stops the request with NotEnoughFragment.
				bool canUpgrade = CanAffordFragment(cost.ItemID, cost.Price);
				if (!canUpgrade)
				{
					clientService.RaiseReplyUpgradeWeaponStarLevelEvent(InventoryResult.NotEnoughFragment);
					return;
				}
			}

			// Checks run in full before LocalUpgradeWeaponStarLevel, so a rejected request leaves
			// the weapon unchanged.
			if (!CanAfford(currencyType, costValue))
			{
				clientService.RaiseReplyUpgradeWeaponStarLevelEvent(GetInventoryOutOfMoneyError(currencyType, costValue));
				return;
			}

			LocalUpgradeWeaponStarLevel(itemID, false);

			clientService.RaiseReplyUpgradeWeaponStarLevelEvent(InventoryResult.Success);
		}

		/// <summary>
		/// Validates the pet and its upgrade data, then either buys the final upgrade through the
		/// store or checks the gold and food costs of the selected foods.
		/// </summary>
		public void UpgradePetLevel(string itemID, PetFoodMessage message, bool finalUpgrade)
		{
			PetItem petItem = inventory.GetPetItem(itemID);
			if (petItem == null)
			{
				clientService.RaiseReplyUpgradePetEvent(InventoryResult.InvalidInstanceID);
				return;
			}

			var upgradeData = gameData.GetPetItemUpgradeData(petItem.ItemID);
			if (upgradeData == null)
			{
				clientService.RaiseReplyUpgradePetEvent(InventoryResult.InvalidItemID);
				return;
			}

			if (petItem.Level >= upgradeData.MaxLevel)
			{
				clientService.RaiseReplyUpgradePetEvent(InventoryResult.ReachMaxLevel);
				return;
			}

			if (finalUpgrade)
			{
				var petProductData = gameData.GetGeneralUpgradeProductData(itemID);
				PurchaseProductItem(petProductData.FinalUpgradeProductID);
				return;
			}

			int requireLevel = petItem.Level;
			// The currency is fixed to gold; only the amount comes from CalculatePetUpgradeData.
			CurrencyType costCurrencyType = CurrencyType.Gold;
			int costValue = 0;
			int totalExp = 0;
			int totalCost = 0;
			int usedLevel = petItem.Level;

			// Fills costValue, among others, by reference from the food message and the pet's
			// upgrade data.
			CalculatePetUpgradeData(ref totalExp, ref totalCost, ref usedLevel, ref costValue, message, petItem, upgradeData);

			if (!CanAfford(costCurrencyType, costValue))
			{
				clientService.RaiseReplyUpgradePetEvent(GetInventoryOutOfMoneyError(costCurrencyType, costValue));
				return;
			}

			// Each food entry in the message must be affordable as a fragment of the given amount
			// before the upgrade is applied.
			foreach (var foodData in message.FoodDataList)
			{
				bool canUpgrade = CanAffordFragment(foodData.ItemID, foodData.Amount);
				if (!canUpgrade)
				{
					clientService.RaiseReplyUpgradePetEvent(InventoryResult.NotEnoughFragment);
					return;
				}
			}

			LocalUpgradePetLevel(itemID, message, finalUpgrade);
			
			clientService.RaiseReplyUpgradePetEvent(InventoryResult.Success);
		}

		/// <summary>
		/// An empty itemID skips the ownership check and selects nothing into an empty slot.
		/// </summary>
		public void SelectPet(string itemID, bool isSecondPet)
		{
			if (itemID != String.Empty)
			{
				PetItem petItem = inventory.GetPetItem(itemID);
				if (petItem == null)
				{
					clientService.RaiseReplySelectPetEvent(SelectionResult.InvalidInstanceID);
					return;
				}
				petItem.IsNew = false;
			}

			if (isSecondPet)
			{
				// A slot is filled only while it is empty; an occupied slot replies
				// AlreadySelected, so a pet must be discharged before another takes its place.
				if (string.IsNullOrEmpty(player.SecondSelectedPet))
				{
					player.SecondSelectedPet = itemID;
				}
				else
				{
					clientService.RaiseReplySelectPetEvent(SelectionResult.AlreadySelected);
					return;
				}
			}
			else
			{
				if (string.IsNullOrEmpty(player.SelectedPet))
				{
					player.SelectedPet = itemID;
				}
				else
				{
					clientService.RaiseReplySelectPetEvent(SelectionResult.AlreadySelected);
					return;
				}
			}

			// Posted only after a slot was actually filled, so failed requests do not count toward
			// the KPI.
			objectiveManager.PostEvent(KPIType.EquipOnePet, 1);

			SavePlayer();
			SyncPlayer();

			clientService.RaiseReplySelectPetEvent(SelectionResult.Success);
		}

		/// <summary>
		/// The main position is refused outright; the second position clears SecondSelectedPet, and
		/// any other position clears SelectedPet.
		/// </summary>
		public void DischargePet(SelectPetPosition petPosition)
		{
			if (petPosition == SelectPetPosition.MainPosition)
			{
				clientService.RaiseReplyDisChargePetEvent(SelectionResult.InvalidInstanceID);
				return;
			}

			bool isSecondPet = petPosition == SelectPetPosition.SecondPosition;

			if (isSecondPet)
			{
				if (string.IsNullOrEmpty(player.SecondSelectedPet))
				{
					clientService.RaiseReplyDisChargePetEvent(SelectionResult.InvalidInstanceID);
					return;
				}
				else
				{
					player.SecondSelectedPet = string.Empty;
				}
			}
			else
			{
				if (string.IsNullOrEmpty(player.SelectedPet))
				{
					clientService.RaiseReplyDisChargePetEvent(SelectionResult.InvalidInstanceID);
					return;
				}
				else
				{
					player.SelectedPet = string.Empty;
				}
			}

			SavePlayer();
			SyncPlayer();

			clientService.RaiseReplyDisChargePetEvent(SelectionResult.Success);
		}

		/// <summary>
		/// Requires the weapon to exist in the game data and in the inventory before checking that
		/// it fits the selected character.
		/// </summary>
		public void SelectWeapon(string itemID)
		{
			var weaponItemData = gameData.GetWeaponItemData(itemID);

			if (weaponItemData == null)
			{
				clientService.RaiseReplySelectWeaponEvent(SelectionResult.InvalidInstanceID);
				return;
			}

			WeaponItem weaponItem = inventory.GetWeaponItem(itemID);
			if (weaponItem == null)
			{
				clientService.RaiseReplySelectWeaponEvent(SelectionResult.InvalidInstanceID);
				return;
			}

			var chractorData = gameData.GetCharacterItemData(player.SelectedCharacter);
			// A CharacterItem of 0 lets any character use the weapon; otherwise it must equal the
			// selected character's Character.
			if (weaponItemData.CharacterItem != 0
				&& weaponItemData.CharacterItem != chractorData.Character)
			{
				clientService.RaiseReplySelectWeaponEvent(SelectionResult.NotMatch);
				return;
			}

			CharacterItem characterItem = inventory.GetCharacterItem(player.SelectedCharacter);
			characterItem.SelectedWeapon = itemID;

			objectiveManager.PostEvent(KPIType.EquipOneEquipment, 1);

			SaveInventory();
			SavePlayer();
			SyncInventory();
			SyncPlayer();
			clientService.RaiseReplySelectWeaponEvent(SelectionResult.Success);
		}
		
		/// <summary>
		/// Only the second slot can be emptied, and only by naming the character that fills it.
		/// </summary>
		public void UnselectCharacter(string itemID, SelectPetPosition slot)
		{
			if (slot == SelectPetPosition.MainPosition)
			{
				clientService.RaiseReplyUnselectCharacterEvent(SelectionResult.InvalidSlot, slot);
				return;
			}

			CharacterItem characterItem = inventory.GetCharacterItem(itemID);
			if (characterItem == null)
			{
				clientService.RaiseReplyUnselectCharacterEvent(SelectionResult.InvalidInstanceID, slot);
				return;
			}

			if (itemID != player.SecondSelectedCharacter)
			{
				clientService.RaiseReplyUnselectCharacterEvent(SelectionResult.InvalidInstanceID, slot);
				return;
			}

			player.SecondSelectedCharacter = String.Empty;

			SavePlayer();
			SyncPlayer();

			clientService.RaiseReplyUnselectCharacterEvent(SelectionResult.Success, slot);
		}

		/// <summary>
		/// Reselecting the current main character is refused before any other check.
		/// </summary>
		public void SelectCharacter(string itemID, bool isSecondCharacter)
		{
			SelectPetPosition slot = SelectPetPosition.MainPosition;
			if (isSecondCharacter)
			{
				slot = SelectPetPosition.SecondPosition;
			}

			if (itemID == player.SelectedCharacter)
			{
				clientService.RaiseReplySelectCharacterEvent(SelectionResult.AlreadySelected, slot);
				return;
			}

			CharacterItem characterItem = inventory.GetCharacterItem(itemID);
			if (characterItem == null)
			{
				clientService.RaiseReplySelectCharacterEvent(SelectionResult.InvalidInstanceID, slot);
				return;
			}
			if (characterItem != null)
			{
				characterItem.IsNew = false;
			}

			if (isSecondCharacter && itemID == player.SelectedCharacter)
			{
				clientService.RaiseReplySelectCharacterEvent(SelectionResult.InvalidInstanceID, slot);
				return;
			}
			if (isSecondCharacter)
			{
				player.SecondSelectedCharacter = itemID;
			}
			else
			{
				// Moving the second character into the main slot clears the second slot, so one
				// character never fills both.
				if (player.SecondSelectedCharacter == itemID)
				{
					player.SecondSelectedCharacter = String.Empty;
				}
				player.SelectedCharacter = itemID;
			}

			SavePlayer();
			SyncPlayer();

			clientService.RaiseReplySelectCharacterEvent(SelectionResult.Success, slot);
		}

		/// <summary>
		/// Checks run in order: already equipped, owned, present in the game data, enough count,
		/// and fitting the selected character.
		/// </summary>
		public void SelectAccessory(string itemID)
		{
			if (CheckAccessoryEquiped(itemID))
			{
				clientService.RaiseReplySelectAccessoryEvent(SelectionResult.AlreadySelected);
				return;
			}

			AccessoryItem accessoryItem = inventory.GetAccessoryItem(itemID);
			if (accessoryItem == null)
			{
				clientService.RaiseReplySelectAccessoryEvent(SelectionResult.InvalidInstanceID);
				return;
			}

			AccessoryItemData itemData = gameData.GetAccessoryData(itemID);
			if (itemData == null)
			{
				clientService.RaiseReplySelectAccessoryEvent(SelectionResult.InvalidInstanceID);
				return;
			}

			if (!CheckAccessoryCount(itemID))
			{
				clientService.RaiseReplySelectAccessoryEvent(SelectionResult.CountNotEnough);
				return;
			}

			var chractorData = gameData.GetCharacterItemData(player.SelectedCharacter);
			// An empty OwnerItemID lets any character wear the accessory; otherwise it must match
			// the selected character's ItemID.
			if (itemData.OwnerItemID != chractorData.ItemID &&
				!string.IsNullOrEmpty(itemData.OwnerItemID))
			{
				clientService.RaiseReplySelectAccessoryEvent(SelectionResult.NotMatch);
				return;
			}

			accessoryItem.IsNew = false;

			CharacterItem characterItem = inventory.GetCharacterItem(player.SelectedCharacter);

			// Each slot holds one accessory: the one already there is released with
			// CancelUseAccessoryItem before the new one takes the slot.
			switch (itemData.Type)
			{
				case AccessoryType.Fashion:
					if (!string.IsNullOrEmpty(characterItem.SelectedFashion))
					{
						CancelUseAccessoryItem(characterItem.SelectedFashion);
					}
					characterItem.SelectedFashion = itemID;
					break;
				case AccessoryType.Head:
					if (!string.IsNullOrEmpty(characterItem.SelectedHead))
					{
						CancelUseAccessoryItem(characterItem.SelectedHead);
					}
					characterItem.SelectedHead = itemID;
					break;
				case AccessoryType.Back:
					if (!string.IsNullOrEmpty(characterItem.SelectedBag))
					{
						CancelUseAccessoryItem(characterItem.SelectedBag);
					}
					characterItem.SelectedBag = itemID;
					break;
				case AccessoryType.Shoes:
					if (!string.IsNullOrEmpty(characterItem.SelectedShoes))
					{
						CancelUseAccessoryItem(characterItem.SelectedShoes);
					}
					characterItem.SelectedShoes = itemID;
					break;
				default:
					break;
			}

			// Called after the slot change, so the released item is cancelled before the new one
			// is used.
			UseAccessoryItem(itemID);

			SavePlayer();
			SaveInventory();
			SyncInventory();
			SyncPlayer();

			clientService.RaiseReplySelectAccessoryEvent(SelectionResult.Success);
		}
		
		/// <summary>
		/// Empties one accessory slot of the selected character and releases the item that filled
		/// it.
		/// </summary>
		public void DischargeAccessory(AccessoryType accessoryType)
		{
			CharacterItem characterItem = inventory.GetCharacterItem(player.SelectedCharacter);

			switch (accessoryType)
			{
				// Fashion cannot be removed here; it can only be replaced through SelectAccessory.
				case AccessoryType.Fashion:
					clientService.RaiseReplyDischargeAccessoryEvent(SelectionResult.InvalidType);
					return;
				case AccessoryType.Head:
					if (string.IsNullOrEmpty(characterItem.SelectedHead))
					{
						clientService.RaiseReplyDischargeAccessoryEvent(SelectionResult.InvalidType);
						return;
					}
					CancelUseAccessoryItem(characterItem.SelectedHead);
					characterItem.SelectedHead = string.Empty;
					break;
				case AccessoryType.Back:
					if (string.IsNullOrEmpty(characterItem.SelectedBag))
					{
						clientService.RaiseReplyDischargeAccessoryEvent(SelectionResult.InvalidType);
						return;
					}
					CancelUseAccessoryItem(characterItem.SelectedBag);
					characterItem.SelectedBag = string.Empty;
					break;
				case AccessoryType.Shoes:
					if (string.IsNullOrEmpty(characterItem.SelectedShoes))
					{
						clientService.RaiseReplyDischargeAccessoryEvent(SelectionResult.InvalidType);
						return;
					}
					CancelUseAccessoryItem(characterItem.SelectedShoes);
					characterItem.SelectedShoes = string.Empty;
					break;
				default:
					{
						clientService.RaiseReplyDischargeAccessoryEvent(SelectionResult.InvalidType);
						return;
					}
			}

			SavePlayer();
			SaveInventory();
			SyncInventory();
			SyncPlayer();
			clientService.RaiseReplyDischargeAccessoryEvent(SelectionResult.Success);
		}

		public void SelectEquipment(string itemID, WeaponSlot slot)
		{
		}

		/// <summary>
		/// Routes the sale by item type; the equipment path takes no amount, and unknown types
		/// reply InvalidItemType.
		/// </summary>
		public void SellItem(ItemType itemType, string itemID, int amount)
		{
			if (itemType == ItemType.Weapon)
			{
				SellEquipmentItem(itemID);
			}
			else if (itemType == ItemType.Fragment)
			{
				SellFragmentItem(itemID, amount);
			}
			else if (itemType == ItemType.PowerUpItem)
			{
				SellPowerUpItem(itemID, amount);
			}
			else if (itemType == ItemType.Accessory)
			{
				SellAccessoryItem(itemID, amount);
			}
			else
			{
				clientService.RaiseReplySellItemEvent(InventoryResult.InvalidItemType);
			}
		}

		#endregion
	}
}
