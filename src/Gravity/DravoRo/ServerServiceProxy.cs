/*
 * Turns each request on the server-service interface into one outgoing network message on a shared
 * NetClient. Every request method asks CreateMessage for a fresh message and writes a 16-bit
 * request code. It then writes its arguments in a fixed order and hands the message to
 * SendMessage. SendMessage passes the message to a MessageCodec built over the same client, then
 * sends it through that client. Every request here uses reliable ordered delivery, so requests
 * arrive in the order they were made. The request methods return nothing and read no reply.
 */
using System.Reflection;
using Lidgren.Network;
using UnityEngine;

namespace Gravity.DravoRo
{
	/// <summary>
	/// Every request has the same layout: a ushort code first, then the payload. The receiving side
	/// has to read the fields back in exactly the written order and with the same widths, because
	/// only the code tells one request from another.
	/// </summary>
	public class ServerServiceProxy : IServerService
	{
		/// <summary>
		/// Named after this class through reflection on the declaring type of the running method.
		/// </summary>
		private static readonly ILogger logger = new UnityLogger (MethodBase.GetCurrentMethod ().DeclaringType);
		/// <summary>
		/// Both CreateMessage and SendMessage go through this client, so every request is built and
		/// sent on one connection.
		/// </summary>
		private NetClient client;

		/// <summary>
		/// Built from the same client in the constructor and applied to each message inside
		/// SendMessage, just before it goes out.
		/// </summary>
		private MessageCodec messageEncoder;

		/// <summary>
		/// The codec is created here from the given client, so the proxy and its codec always share
		/// one connection.
		/// </summary>
		public ServerServiceProxy (NetClient client)
		{
			this.client = client;
			this.messageEncoder = new MessageCodec (client);
		}

		public void CreateAccount (string username, string password)
		{
			// The message is taken from the client rather than constructed, which is why
			// CreateMessage wraps client.CreateMessage.
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)3795);
			// Username is written before password; the reader must take the two strings in this
			// order.
			msg.Write (username);
			msg.Write (password);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void Login (string username, string password)
		{
			NetOutgoingMessage msg = CreateMessage ();
			// Same payload layout as CreateAccount: two strings, username then password. Only the
			// request code differs.
			msg.Write ((ushort)47378);
			msg.Write (username);
			msg.Write (password);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void Logout ()
		{
			// Code only, with no payload after it.
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)56275);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		/// <summary>
		/// Changes the username.
		/// </summary>
		/// <param name="username">Username.</param>
		public void SetUsername (string username)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)24157);
			// One string follows the code.
			msg.Write (username);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void SetUserIcon (string icon)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)36278);
			// The icon is sent as a plain string, just as the caller passed it.
			msg.Write (icon);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		/// <summary>
		/// Gets the player data.
		/// </summary>
		public void GetPlayerData ()
		{
			NetOutgoingMessage msg = CreateMessage ();
			// Code-only request.
			msg.Write ((ushort)41605);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void GetInventoryData ()
		{
			NetOutgoingMessage msg = CreateMessage ();
			// Code-only request, laid out the same way as GetPlayerData.
			msg.Write ((ushort)18886);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void GetStateData ()
		{
			NetOutgoingMessage msg = CreateMessage ();
			// Code-only request.
			msg.Write ((ushort)24355);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void BuyShopItem (int id)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)20507);
			// The id goes out as a 32-bit int after the code.
			msg.Write (id);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		/// <summary>
		/// 使用消费品.
		/// </summary>
		/// <param name="itemID">Item ID.</param>
		/// <param name="amount">使用的数量</param>
		public void UsePowerUpItem (string itemID, int amount)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)29303);
			// The item id is a string and the amount a 32-bit int, written in that order.
			msg.Write (itemID);
			msg.Write (amount);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void UpgradePickUpItem (string itemID)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)33518);
			// A single string payload.
			msg.Write (itemID);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void BuyHeart ()
		{
			NetOutgoingMessage msg = CreateMessage ();
			// No payload; the code alone identifies the request.
			msg.Write ((ushort)7201);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void BuyHeartContainer ()
		{
			NetOutgoingMessage msg = CreateMessage ();
			// No payload.
			msg.Write ((ushort)56601);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void UseHeart (int amount)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)43525);
			// The amount is written as a 32-bit int, with no range check here.
			msg.Write (amount);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void SendHeart (string uid)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)40226);
			// The receiver's uid is sent as a string.
			msg.Write (uid);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void GetHeartRefillCountdown ()
		{
			NetOutgoingMessage msg = CreateMessage ();
			// Code-only request.
			msg.Write ((ushort)57625);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void SellItem (ItemType itemType, string itemID, int amount)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)45397);
			// The enum is cast to int and sent as a 32-bit value. Changing the enum's numbering
			// changes what the receiver sees.
			msg.Write ((int)itemType);
			msg.Write (itemID);
			// Order here is type, id, amount. An int for the type, then a string, then an int.
			msg.Write (amount);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void UpgradeItemLevel (ItemType itemType, string itemID, bool finalUpgrade)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)6257);
			msg.Write ((int)itemType);
			msg.Write (itemID);
			// A bool is written by Lidgren as a single bit. Anything written after it would not
			// start on a byte boundary.
			msg.Write (finalUpgrade);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		/// <summary>
		/// Upgrades the star level.
		/// </summary>
		/// <param name="itemType">Item type.</param>
		/// <param name="itemID">Item ID.</param>
		public void UpgradeItemStarLevel (ItemType itemType, string itemID)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)16870);
			// Same type-then-id layout as ExchangeItem, under its own code.
			msg.Write ((int)itemType);
			msg.Write (itemID);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		/// <summary>
		/// 星级升级.
		/// </summary>
		/// <param name="itemID">Item ID.</param>
		public void UpgradeWeaponStarLevel (string itemID, bool isFinalUpgrade)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)54567);
			msg.Write (itemID);
			// The final-upgrade flag takes one bit after the string id.
			msg.Write (isFinalUpgrade);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void BuyItem (ItemType itemType, string itemID, int payment)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)20552);
			// Type, id, then payment as a 32-bit int.
			msg.Write ((int)itemType);
			msg.Write (itemID);
			msg.Write (payment);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void SelectCharacter (string itemID, bool isSecondCharacter)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)18888);
			msg.Write (itemID);
			// The flag says which character slot to fill: true for the second, false for the
			// first.
			msg.Write (isSecondCharacter);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void UnselectCharacter (string itemID, SelectPetPosition slot)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)23915);
			msg.Write (itemID);
			// The slot enum goes out as a 32-bit int after the item id.
			msg.Write ((int)slot);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}


		public void SelectPet (string itemID, bool isSecondPet)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)35199);
			msg.Write (itemID);
			// Same layout as SelectCharacter: string id, then a one-bit flag.
			msg.Write (isSecondPet);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void DischargePet (SelectPetPosition petPosition)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)17171);
			// Only the position enum is sent, as a 32-bit int.
			msg.Write ((int)petPosition);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void UpgradePetLevel (string itemID, PetFoodMessage message, bool finalUpgrade)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)16134);
			msg.Write (itemID);
			// The food message is serialized by WriteObject between the id and the flag. Its size
			// is whatever WriteObject produces, so the reader must decode it in the same place.
			msg.WriteObject (message);
			// The trailing flag is a single bit written after the object.
			msg.Write (finalUpgrade);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void SelectEquipment (string itemID, WeaponSlot slot)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)47452);
			msg.Write (itemID);
			// The weapon slot is cast to a 32-bit int.
			msg.Write ((int)slot);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		/// <summary>
		/// 设置装备宠物的装备
		/// </summary>
		/// <param name="id">Equipment ID</param>
		public void SelectWeapon (string id)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)13566);
			// A single string id.
			msg.Write (id);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void ExchangeItem (ItemType itemType, string itemID)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)9985);
			msg.Write ((int)itemType);
			// The type as a 32-bit int, then the id string.
			msg.Write (itemID);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void OpenGachabox (GachaboxType gachaboxType)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)40070);
			// The gachabox type is sent as a 32-bit int.
			msg.Write ((int)gachaboxType);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void OpenSequenceGachaBox (GachaboxType gachaboxType)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)180);
			// Same payload as OpenGachabox; only the code differs.
			msg.Write ((int)gachaboxType);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void GetFreeGachaboxCountdown (GachaboxType gachaboxType)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)16992);
			// The type as a 32-bit int.
			msg.Write ((int)gachaboxType);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void ClaimDailyMission (int missionID)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)1954);
			// The mission id as a 32-bit int.
			msg.Write (missionID);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void ClaimAllDailyMission()
		{
			NetOutgoingMessage msg = CreateMessage ();
			// Code only. No mission id is sent, unlike ClaimDailyMission.
			msg.Write ((ushort)9459);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void ClaimAllAchievementMission()
		{
			NetOutgoingMessage msg = CreateMessage ();
			// Code only.
			msg.Write ((ushort)54296);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}


		public void ClaimArrestMission (int missionID)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)3922);
			// The same int payload as ClaimDailyMission under a different code.
			msg.Write (missionID);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void ClaimStarMission (int missionID)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)4373);
			// Mission id as a 32-bit int.
			msg.Write (missionID);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void ClaimActivityMission (int missionID)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)11093);
			// Mission id as a 32-bit int.
			msg.Write (missionID);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void ClaimAchievementActivityMission (int missionID)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)44397);
			// Mission id as a 32-bit int.
			msg.Write (missionID);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void ClaimVipReward (int vipLevel)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)51363);
			// The VIP level is sent as a 32-bit int.
			msg.Write (vipLevel);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void ClaimLevelChapterStarTreasure (int treasureID)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)44027);
			// The treasure id is sent as a 32-bit int.
			msg.Write (treasureID);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void StartStoryLevel (int levelID)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)3741);
			// The level id is sent as a 32-bit int.
			msg.Write (levelID);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void EndStoryLevel (StoryLevelEndMessage message)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)35854);
			// The whole end-of-level result is written by WriteObject, with nothing else after the
			// code.
			msg.WriteObject (message);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void CrushStoryLevel (int levelID, int count)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)17197);
			msg.Write (levelID);
			// Level id then count, both as 32-bit ints.
			msg.Write (count);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void ResetLevelChallengeCount (int levelID)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)3349);
			// The level id is the only payload.
			msg.Write (levelID);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void StartEndlessLevel ()
		{
			NetOutgoingMessage msg = CreateMessage ();
			// Code only.
			msg.Write ((ushort)60859);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void EndEndlessLevel (EndlessLevelEndMessage message)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)31831);
			// Like EndStoryLevel, the payload is a single object from WriteObject.
			msg.WriteObject (message);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void ClaimDailyReward ()
		{
			NetOutgoingMessage msg = CreateMessage ();
			// Code only.
			msg.Write ((ushort)20124);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void ReviveCharacter ()
		{
			NetOutgoingMessage msg = CreateMessage ();
			// Code only.
			msg.Write ((ushort)40746);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void GetLadderGroupUpState ()
		{
			NetOutgoingMessage msg = CreateMessage ();
			// Code only.
			msg.Write ((ushort)8950);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void ClaimMailReward (int mailID)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)11975);
			// The mail id is sent as a 32-bit int.
			msg.Write (mailID);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void ClaimLadderGroupUpReward ()
		{
			NetOutgoingMessage msg = CreateMessage ();
			// Code only.
			msg.Write ((ushort)41855);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void RemoveItemNewFlag(ItemType itemType, string itemID)
		{
			NetOutgoingMessage msg = CreateMessage();
			msg.Write((ushort)42760);
			// Type as a 32-bit int, then the item id string.
			msg.Write((int)itemType);
			msg.Write(itemID);
			SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}

		/// <summary>
		///  手机端搜索可以触发的弹窗
		/// </summary>
		/// <param name="condition">弹窗规则</param>
		/// <param name="packageType">礼包类型</param>
		public void Popup (PopupCondition condition, PackageCategoryFlag packageType)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)47099);
			// The condition and the package category are both cast to 32-bit ints, in that order.
			msg.Write ((int)condition);
			msg.Write ((int)packageType);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		/// <summary>
		///  手机端搜索弹窗后验证
		/// </summary>
		/// <param name="popUpItem">礼包类型</param>
		public void VerifyPopupItem (PackageCategoryFlag popUpItem)
		{
			NetOutgoingMessage msg = CreateMessage ();
			msg.Write ((ushort)49560);
			// The package category flag is sent as a 32-bit int.
			msg.Write ((int)popUpItem);
			SendMessage (msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void ClaimPackageShopItem(int id)
		{
			NetOutgoingMessage msg = CreateMessage();
			msg.Write((ushort)22732);
			// The id is sent as a 32-bit int.
			msg.Write(id);
			SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void StartTimeGachaboxCountdown(int itemID)
		{
			NetOutgoingMessage msg = CreateMessage();
			msg.Write((ushort)63771);
			// The item id is an int here, not a string as in the item methods above.
			msg.Write(itemID);
			SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void GetFreeSlotGachaboxCountDown(int itemID)
		{
			NetOutgoingMessage msg = CreateMessage();
			msg.Write((ushort)36839);
			// An int item id.
			msg.Write(itemID);
			SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void GetNormalSlotGachaboxCountDown(int itemID)
		{
			NetOutgoingMessage msg = CreateMessage();
			msg.Write((ushort)26637);
			// An int item id, laid out like GetFreeSlotGachaboxCountDown.
			msg.Write(itemID);
			SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}

		/// <summary>
		/// Claims the time gachabox.
		/// </summary>
		/// <param name="itemID">Item ID.</param>
		public void ClaimTimeGachabox(int itemID)
		{
			NetOutgoingMessage msg = CreateMessage();
			msg.Write((ushort)39836);
			// An int item id.
			msg.Write(itemID);
			SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void PayTimeGachabox(int itemID)
		{
			NetOutgoingMessage msg = CreateMessage();
			msg.Write((ushort)23224);
			// An int item id.
			msg.Write(itemID);
			SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void UnlockLevelChapter(int chapterID)
		{
			NetOutgoingMessage msg = CreateMessage();
			msg.Write((ushort)23052);
			// The chapter id is sent as a 32-bit int.
			msg.Write(chapterID);
			SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void CancelBuyShopItem(int id)
		{
			NetOutgoingMessage msg = CreateMessage();
			msg.Write((ushort)46755);
			// Same payload as BuyShopItem: the shop id as a 32-bit int.
			msg.Write(id);
			SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void SetTutorialState(int state)
		{
			NetOutgoingMessage msg = CreateMessage();
			msg.Write((ushort)2376);
			// The state goes out as a signed 32-bit int.
			msg.Write(state);
			SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void GetTutorialState()
		{
			NetOutgoingMessage msg = CreateMessage();
			// Code only.
			msg.Write((ushort)1607);
			SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}

		/// <summary>
		/// Sets the trigger tutorial state. 使用位标记 而不是Trigger编号
		/// </summary>
		/// <param name="triggerState">Trigger state 累加后的位值</param>
		public void SetTriggerTutorialState(uint triggerState)
		{
			NetOutgoingMessage msg = CreateMessage();
			msg.Write((ushort)42097);
			// Written as an unsigned 32-bit value. Per the summary it holds summed bit flags, not
			// a trigger number: triggers on bits 1 and 4 are sent as 5.
			msg.Write(triggerState);
			SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void GetTriggerTutorialState()
		{
			NetOutgoingMessage msg = CreateMessage();
			// Code only.
			msg.Write((ushort)23438);
			SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void ViewAd(AdCategory category)
		{
			NetOutgoingMessage msg = CreateMessage();
			msg.Write((ushort)21199);
			// The ad category is sent as a 32-bit int.
			msg.Write((int)category);
			SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void RedeemGift(string code)
		{
			NetOutgoingMessage msg = CreateMessage();
			msg.Write((ushort)5964);
			// The code is sent as the caller typed it, as one string.
			msg.Write(code);
			SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void FreeStartStoryLevel(int levelID)
		{
			NetOutgoingMessage msg = CreateMessage();
			msg.Write((ushort)7787);
			// The level id is sent as a 32-bit int, the same payload as StartStoryLevel.
			msg.Write(levelID);
			SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void GetQuestionItem()
		{
			NetOutgoingMessage msg = CreateMessage();
			// Code only.
			msg.Write((ushort)52628);
			SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void ClaimQuestionReward(RewardItemModel itemModel)
		{
			NetOutgoingMessage msg = CreateMessage();
			msg.Write((ushort)12058);
			// The reward model is written by WriteObject right after the code.
			msg.WriteObject(itemModel);
			SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void GetQuestionOtherRewards()
		{
			NetOutgoingMessage msg = CreateMessage();
			// Code only.
			msg.Write((ushort)25910);
			SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void SelectAccessory(string itemID)
		{
			NetOutgoingMessage msg = CreateMessage();
			msg.Write((ushort)36402);
			// A single string id.
			msg.Write(itemID);
			SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void DischargeAccessory(AccessoryType accessoryType)
		{
			NetOutgoingMessage msg = CreateMessage();
			msg.Write((ushort)62115);
			// The accessory type is sent as a 32-bit int.
			msg.Write((int)accessoryType);
			SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void GetLevelTutorialState()
		{
			NetOutgoingMessage msg = CreateMessage();
			// Code only.
			msg.Write((ushort)10161);
			SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void SetLevelTutorialState(int state)
		{
			NetOutgoingMessage msg = CreateMessage();
			msg.Write((ushort)13030);
			// The state is sent as a signed 32-bit int, as in SetTutorialState.
			msg.Write(state);
			SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}

		/// <summary>
		/// 观看广告，宠物复活
		/// </summary>
		public void ViewAdFreeReviveCharacter()
		{
			NetOutgoingMessage msg = CreateMessage();
			// Code only.
			msg.Write((ushort)8711);
			SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void ViewAdTimeGachabox(int itemID)
		{
			NetOutgoingMessage msg = CreateMessage();
			msg.Write((ushort)53815);
			// An int item id.
			msg.Write(itemID);
			SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}

		public void GetViewAdCountDown()
		{
			NetOutgoingMessage msg = CreateMessage();
			// Code only.
			msg.Write((ushort)12624);
			SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}

		/// <summary>
		/// Public, so other code can build its own messages. Sending them through SendMessage
		/// rather than straight through the client is what puts them through the codec.
		/// </summary>
		public NetOutgoingMessage CreateMessage ()
		{
			return client.CreateMessage ();
		}

		public NetSendResult SendMessage (NetOutgoingMessage msg, NetDeliveryMethod method)
		{
			// Encoding runs only after every field has been written. Anything written to the
			// message after this call would bypass the codec. The send result is returned, but the
			// request methods above ignore it.
			messageEncoder.EncodeMessage (msg);
			return client.SendMessage (msg, method);
		}
	}
}
