/*
 * Wraps an IServerService so that every request is deferred. Each public request method captures
 * its arguments in a closure and adds it to writeQueue instead of calling the service. A consumer
 * calls GetQueue, which swaps the two queues and returns the one holding everything added since
 * the last swap. The wrapped service runs only when that consumer invokes the actions, in the
 * order they were added. The wrapper itself never runs an action.
 */
using System;
using System.Reflection; 
using System.Collections;
using System.Collections.Generic;
using Gravity;    
using UnityEngine;
using Hashtable = System.Collections.Hashtable;

namespace Gravity.DravoRo
{

    public class ServerServiceWrapper : IServerService
    {
        private static readonly ILogger logger = new UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The real service. It is only called from queued actions, never directly by this
        /// wrapper's methods.
        /// </summary>
        IServerService serverService;

        /// <summary>
        /// Receives new actions. The two queue references trade places on every GetQueue, so this
        /// is not always the same queue object.
        /// </summary>
        Queue<Action> writeQueue; 
        Queue<Action> readQueue;

        /// <summary>
        /// Both queues start empty, so GetQueue before any request returns an empty queue.
        /// </summary>
        public ServerServiceWrapper(IServerService serverService)
        {
            this.serverService = serverService;
            this.writeQueue = new Queue<Action>();
            this.readQueue = new Queue<Action>();
        }

        /// <summary>
        /// The username and password are stored in the closure now. Strings are immutable, so the
        /// queued call sends exactly these values.
        /// </summary>
        public void CreateAccount(string username, string password)
        {
            SendMessage(() =>
            {
                serverService.CreateAccount(username, password);
            });
        }

        /// <summary>
        /// Returns before the login is sent; the call has not run until the consumer drains the
        /// queue.
        /// </summary>
        public void Login(string username, string password)
        {
            SendMessage(() =>
            {
                serverService.Login(username,password);
            });
        }

        /// <summary>
        /// Queued behind any earlier requests, so a login followed by a logout in the same batch
        /// reaches the service in that order.
        /// </summary>
        public void Logout()
        {
            SendMessage(() =>
            {
                serverService.Logout();
            });
        }

        /// <summary>
        /// Like every other request here, a repeated call adds a second action; nothing merges or
        /// drops duplicates.
        /// </summary>
        public void SetUsername(string username)
        {
            SendMessage(() => { serverService.SetUsername(username); });
        }
        public void SetUserIcon(string icon)
        {
            SendMessage(() =>
            {
                serverService.SetUserIcon(icon);
            });
        }



        /// <summary>
        /// Queries are deferred just like changes. This closure captures no arguments, only the
        /// wrapper's service field.
        /// </summary>
        public void GetPlayerData()
        {
            SendMessage(()=> { serverService.GetPlayerData(); });
        }

        /// <summary>
        /// The service field is read when the action runs, not when it is queued.
        /// </summary>
        public void GetInventoryData()
        {
            SendMessage(()=> { serverService.GetInventoryData(); });
        }

        public void GetStateData()
        {
            SendMessage(() => { serverService.GetStateData(); });
        }

        /// <summary>
        /// id is an int, copied into the closure at call time. BuyShopItem(5) then BuyShopItem(6)
        /// queues two separate purchases carrying 5 and 6.
        /// </summary>
        public void BuyShopItem(int id)
        {
            SendMessage(()=> { serverService.BuyShopItem(id); });
        }

        public void UsePowerUpItem(string itemID, int amount)
        {
            SendMessage(()=> { serverService.UsePowerUpItem(itemID, amount); });
        }

        public void UpgradePickUpItem(string itemID)
        {
            SendMessage(() => { serverService.UpgradePickUpItem(itemID); });
        }

        public void BuyHeart()
        {
            SendMessage(()=> { serverService.BuyHeart(); });
        }

        public void BuyHeartContainer()
        {
            SendMessage(()=> { serverService.BuyHeartContainer(); });
        }


        /// <summary>
        /// amount is passed on unchecked; zero or negative values reach the service as given.
        /// </summary>
        public void UseHeart(int amount)
        {
            SendMessage(() => { serverService.UseHeart(amount); });
        }

        public void SendHeart(string uid)
        {
            SendMessage(() => { serverService.SendHeart(uid); });
        }

        public void GetHeartRefillCountdown()
        {
            SendMessage(()=> { serverService.GetHeartRefillCountdown(); });
        }

        /// <summary>
        /// All three arguments travel in one closure, so the service receives them together in a
        /// single call.
        /// </summary>
        public void SellItem(ItemType itemType, string itemID, int amount)
        {
            SendMessage(()=> { serverService.SellItem(itemType, itemID, amount); });
        }

        public void UpgradeItemLevel(ItemType itemType, string itemID, bool finalUpgrade)
        {
            SendMessage(()=> { serverService.UpgradeItemLevel(itemType, itemID, finalUpgrade); });
        }

        public void UpgradeItemStarLevel(ItemType itemType, string itemID)
        {
            SendMessage(()=> { serverService.UpgradeItemStarLevel(itemType,itemID); });
        }

        public void UpgradeWeaponStarLevel(string itemID, bool isFinalUpgrade)
        {
            SendMessage(()=> { serverService.UpgradeWeaponStarLevel(itemID, isFinalUpgrade); });
        }


        /// <summary>
        /// payment is not compared with any price here; it is forwarded as is.
        /// </summary>
        public void BuyItem(ItemType itemType, string itemID, int payment)
        {
            SendMessage(()=> { serverService.BuyItem(itemType, itemID, payment); });
        }

        /// <summary>
        /// The flag is forwarded unchanged; this wrapper does not decide which character slot it
        /// means.
        /// </summary>
        public void SelectCharacter(string itemID, bool isSecondCharacter)
        {
            SendMessage(()=> { serverService.SelectCharacter(itemID,isSecondCharacter); });
        }

        public void UnselectCharacter(string itemID, SelectPetPosition slot)
        {
            SendMessage(()=> { serverService.UnselectCharacter(itemID, slot); });
        }

        public void SelectPet(string itemID, bool isSecondPet)
        {
            SendMessage(()=> { serverService.SelectPet(itemID, isSecondPet); });
        }

        public void DischargePet(SelectPetPosition petPosition)
        {
            SendMessage(()=> { serverService.DischargePet(petPosition); });
        }



        /// <summary>
        /// The message object goes into the closure; the service receives it only when the consumer
        /// runs the action.
        /// </summary>
        public void UpgradePetLevel(string itemID, PetFoodMessage message, bool finalUpgrade)
        {
            SendMessage(()=> { serverService.UpgradePetLevel(itemID, message, finalUpgrade); });
        }

        public void SelectEquipment(string itemID, WeaponSlot slot)
        {
            SendMessage(()=> { serverService.SelectEquipment(itemID, slot); });
        }

        public void SelectWeapon(string id)
        {
            SendMessage(()=> { serverService.SelectWeapon(id); });
        }

        public void ExchangeItem(ItemType itemType, string itemID)
        {
            SendMessage(()=> { serverService.ExchangeItem(itemType, itemID); });
        }

        public void OpenGachabox(GachaboxType gachaboxType)
        {
            SendMessage(()=> { serverService.OpenGachabox(gachaboxType); });
        }

        public void OpenSequenceGachaBox(GachaboxType gachaboxType)
        {
            SendMessage(()=> { serverService.OpenSequenceGachaBox(gachaboxType); });
        }

        public void GetFreeGachaboxCountdown(GachaboxType gachaboxType)
        {
            SendMessage(()=> { serverService.GetFreeGachaboxCountdown(gachaboxType); });
        }

        /// <summary>
        /// Each claim is a separate queued call. A claim for one mission followed by a claim-all
        /// queues two calls, sent in that order.
        /// </summary>
        public void ClaimDailyMission(int missionID)
        {
            SendMessage(()=> { serverService.ClaimDailyMission(missionID); });
        }

        public void ClaimAllDailyMission()
        {
            SendMessage(()=> { serverService.ClaimAllDailyMission();});
        }

        public void ClaimAllAchievementMission()
        {
            SendMessage(()=> { serverService.ClaimAllAchievementMission();});
        }

        public void ClaimArrestMission(int missionID)
        {
            SendMessage(()=> { serverService.ClaimArrestMission(missionID); });
        }

        public void ClaimStarMission(int missionID)
        {
            SendMessage(()=> { serverService.ClaimStarMission(missionID); });
        }

        public void ClaimActivityMission(int missionID)
        {
            SendMessage(() => { serverService.ClaimActivityMission(missionID); });
        }

        public void ClaimAchievementActivityMission(int missionID)
        {
            SendMessage(() => { serverService.ClaimAchievementActivityMission(missionID); });
        }

        public void ClaimVipReward(int vipLevel)
        {
            SendMessage(()=> { serverService.ClaimVipReward(vipLevel); });
        }

        public void ClaimLevelChapterStarTreasure(int treasureID)
        {
            SendMessage(()=> { serverService.ClaimLevelChapterStarTreasure(treasureID);});
        }

        /// <summary>
        /// Start and end requests for a level keep the order they were made in, so a start queued
        /// before an end reaches the service first.
        /// </summary>
        public void StartStoryLevel(int levelID)
        {
            SendMessage(()=> { serverService.StartStoryLevel(levelID);});
        }

        public void EndStoryLevel(StoryLevelEndMessage message)
        {
            SendMessage(()=> { serverService.EndStoryLevel(message);});
        }

        /// <summary>
        /// levelID and count are both forwarded unchecked; a count of zero still queues a call.
        /// </summary>
        public void CrushStoryLevel(int levelID, int count)
        {
            SendMessage(()=> { serverService.CrushStoryLevel(levelID,count);});
        }

        public void ResetLevelChallengeCount(int levelID)
        {
            SendMessage(()=> { serverService.ResetLevelChallengeCount(levelID);});
        }

        public void StartEndlessLevel()
        {
            SendMessage(()=> { serverService.StartEndlessLevel();});
        }

        public void EndEndlessLevel(EndlessLevelEndMessage message)
        {
            SendMessage(()=> { serverService.EndEndlessLevel(message);});
        }

        public void ClaimDailyReward()
        {
            SendMessage(()=> { serverService.ClaimDailyReward();});
        }

        public void ReviveCharacter()
        {
            SendMessage(()=> { serverService.ReviveCharacter();});
        }

        public void GetLadderGroupUpState()
        {
            SendMessage(()=> { serverService.GetLadderGroupUpState();});
        }

        public void ClaimMailReward(int mailID)
        {
            SendMessage(()=> { serverService.ClaimMailReward(mailID);});
        }

        public void ClaimLadderGroupUpReward()
        {
            SendMessage(()=> { serverService.ClaimLadderGroupUpReward();});
        }

        public void RemoveItemNewFlag(ItemType itemType, string itemID)
        {
            SendMessage(()=> { serverService.RemoveItemNewFlag(itemType, itemID);});
        }

        public void Popup(PopupCondition condition, PackageCategoryFlag packageType)
        {
            SendMessage(()=> { serverService.Popup(condition, packageType);});
        }

        public void VerifyPopupItem(PackageCategoryFlag popUpItem)
        {
            SendMessage(()=> { serverService.VerifyPopupItem(popUpItem);});
        }

        public void ClaimPackageShopItem(int id)
        {
            SendMessage(()=> { serverService.ClaimPackageShopItem(id);});
        }

        /// <summary>
        /// Countdown starts, reads and claims for gacha boxes are all queued the same way. A read
        /// made right after a start is sent after that start.
        /// </summary>
        public void StartTimeGachaboxCountdown(int itemID)
        {
            SendMessage(()=> { serverService.StartTimeGachaboxCountdown(itemID);});
        }
        public void GetFreeSlotGachaboxCountDown(int itemID)
        {
            SendMessage(() => { serverService.GetFreeSlotGachaboxCountDown(itemID); });
        }
        public void GetNormalSlotGachaboxCountDown(int itemID)
        {
            SendMessage(() => { serverService.GetNormalSlotGachaboxCountDown(itemID); });
        }

        public void ClaimTimeGachabox(int itemID)
        {
            SendMessage(()=> { serverService.ClaimTimeGachabox(itemID);});
        }

        public void PayTimeGachabox(int itemID)
        {
            SendMessage(()=> { serverService.PayTimeGachabox(itemID);});
        }

        public void UnlockLevelChapter(int chapterID)
        {
            SendMessage(()=> { serverService.UnlockLevelChapter(chapterID);});
        }

        public void CancelBuyShopItem(int id)
        {
            SendMessage(()=> { serverService.CancelBuyShopItem(id);});
        }



        public void SetTutorialState(int state)
        {
            SendMessage(()=> { serverService.SetTutorialState(state);});
        }

        public void GetTutorialState()
        {
            SendMessage(()=> { serverService.GetTutorialState();});
        }

        /// <summary>
        /// The unsigned 32-bit state is passed through unchanged.
        /// </summary>
        public void SetTriggerTutorialState(UInt32 triggerState)
        {
            SendMessage(()=> { serverService.SetTriggerTutorialState(triggerState);});
        }

        public void GetTriggerTutorialState()
        {
            SendMessage(()=> { serverService.GetTriggerTutorialState();});
        }

        public void ViewAd(AdCategory category)
        {
            SendMessage(()=> { serverService.ViewAd(category);});
        }

        /// <summary>
        /// The code is forwarded as given; empty or null codes are not filtered here.
        /// </summary>
        public void RedeemGift(string code)
        {
            SendMessage(() => { serverService.RedeemGift(code);});
        }

        public void FreeStartStoryLevel(int levelID)
        {
            SendMessage(()=> { serverService.FreeStartStoryLevel(levelID);});
        }

        public void GetQuestionItem()
        {
            SendMessage(()=> { serverService.GetQuestionItem(); });
        }
        public void ClaimQuestionReward(RewardItemModel itemModel)
        {
            SendMessage(()=> { serverService.ClaimQuestionReward(itemModel); });
        }
        public void GetQuestionOtherRewards()
        {
            SendMessage(()=> { serverService.GetQuestionOtherRewards(); });
        }
        public void SelectAccessory(string itemID)
        {
            SendMessage(()=> { serverService.SelectAccessory(itemID); });
        }
        public void DischargeAccessory(AccessoryType accessoryType)
        {
            SendMessage(()=> { serverService.DischargeAccessory(accessoryType); });
        }

        public void GetLevelTutorialState()
        {
            SendMessage(()=> { serverService.GetLevelTutorialState(); });
        }
        public void SetLevelTutorialState(int state)
        {
            SendMessage(()=> { serverService.SetLevelTutorialState(state); });
        }

        public void ViewAdFreeReviveCharacter()
        {
            SendMessage(()=> { serverService.ViewAdFreeReviveCharacter(); });
        }

        public void ViewAdTimeGachabox(int itemID)
        {
            SendMessage(()=> { serverService.ViewAdTimeGachabox(itemID); });
        }

        public void GetViewAdCountDown()
        {
            SendMessage(()=> { serverService.GetViewAdCountDown(); });
        }

        /// <summary>
        /// Public, so callers can queue any action next to the typed requests. A null action is
        /// queued too; nothing here checks for it.
        /// </summary>
        public void SendMessage(Action action)
        {
            writeQueue.Enqueue(action);
        }

        public Queue<Action> GetQueue()
        {
            // Swapping the references moves no actions. If A is the write queue and B the read
            // queue, afterwards writeQueue is B and the returned readQueue is A holding the
            // pending actions. The consumer should empty it before the next GetQueue call, because
            // it becomes the write queue again. Any actions left in it would then come back first,
            // ahead of newer ones.
            Utility.Swap(ref writeQueue, ref readQueue);
            return readQueue;
        }
    }
}
