/*
 * Declares as enums the result codes, categories, slots and message numbers used across the game's
 * logic. Members without a written number take implicit values counting up from 0 in declaration
 * order, so inserting or reordering one changes the number of every later member. Members with
 * written numbers, as in the message-type enums, ProductCategory, QuestionGroup, WeaponSlot and
 * PackageCategoryFlag, keep their values whatever the order.
 */
namespace Gravity.DravoRo
{

	//月亮卡领取结果
	public enum MonthCardRewardResult
	{
		//领取成功
		Success,
		//已经领取当前月亮卡奖励
		AlreadyClaimed,
		//没有激活月亮卡
		NoMonthCard,
		//领取需要在线状态
		NeedOnline,
		//领取超时
		Timeout,
	}

	/// <summary>
	/// RichText is pinned to 0, so Html and URL follow as 1 and 2, and a default
	/// NoticeboardContentType reads as RichText.
	/// </summary>
	public enum NoticeboardContentType
	{

		//普通的富文本格式
		RichText = 0,

		//Html格式
		Html,

		//具体内容为一个URL
		URL,
	}




	//显示公告的结果
	public enum NoticeboardResult
	{
		//调用成功
		Success,

		//无效的公告栏ID
		InvalidChannelID,
	}

	/// <summary>
	/// None = 0 is the value of an unset OpenPageType; the shop pages take 1 to 4.
	/// </summary>
	public enum OpenPageType
	{
		//none
		None = 0,
		//金币
		ShopGold = 1,
		//钻石
		ShopDiamond = 2,
		//爱心
		ShopHeart = 3,
		//礼包
		ShopPackage = 4,
	}


	/// <summary>
	/// Each member is a single bit, so members combine with | and are tested with &amp;; for
	/// example LitteDiamondBundle | HugeDiamondBundle is 1 | 4 = 5, a value with no member name of
	/// its own.
	/// </summary>
	[Gravity.ExcelSerializer.IgnoreEnumValidation]
	[System.Flags]
	public enum PackageCategoryFlag
	{
		/// <summary>
		/// None has no bits set, so HasFlag(None) returns true for every value; test for it with ==
		/// None instead.
		/// </summary>
		None = 0,
		LitteDiamondBundle = 1 << 0,                 // 1
		BigDiamondBundle = 1 << 1,                 // 2
		HugeDiamondBundle = 1 << 2,                  // 4
		CoinLuckyBundle = 1 << 3,
		SIBCharacterBundle = 1 << 4,
		YQHCharacterBundle = 1 << 5,
		ZWJCharacterBundle = 1 << 6,
		STCharacterBundle = 1 << 7,                 //128
		SPetBundle = 1 << 8,
		NewPlayerBundle = 1 << 9,
		FragmentBundle = 1 << 10,
		VIPBundle = 1 << 11,
		CoinABundle = 1 << 12,
		CoinBBundle = 1 << 13,
		CoinCBundle = 1 << 14,
		CoinDBundle = 1 << 15,
		CoinEBundle = 1 << 16,
		CoinFBundle = 1 << 17,
		VIPGift_0 = 1 << 18,
		VIPGift_1 = 1 << 19,
		VIPGift_2 = 1 << 20,
		VIPGift_3 = 1 << 21,
		VIPGift_4 = 1 << 22,
		/// <summary>
		/// The highest bit used is 1 &lt;&lt; 23 (8388608); the int underneath has room up to 1
		/// &lt;&lt; 30 before the sign bit 1 &lt;&lt; 31.
		/// </summary>
		VIPGift_5 = 1 << 23,
	}








	/// <summary>
	/// Implicit values are None = 0, FirstLogin = 1, NormalLogin = 2, so an unset field reads as
	/// None.
	/// </summary>
	public enum PlayerLoginState
	{
		None,
		FirstLogin,
		NormalLogin,
	}

	//弹窗
	public enum PopupBuyButtonText
	{
		//购买
		Normal,
		//领取
		Claim,
	}

	public enum PopupBuyButtonType
	{
		//一般类型
		Normal,
		//作弊类型
		Cheat,
	}

	public enum PopupCloseButtonType
	{
		//普通类型
		Normal,
		//变暗
		Dim,
	}


	/// <summary>
	/// None = 0 is the default; ClearLevelSuccess is 1 and Other is 2.
	/// </summary>
	public enum PopupCondition
	{
		None,
		//通关
		ClearLevelSuccess,
		//打点
		Other,
	}




	//弹窗的结果
	public enum PopupResult
	{
		//调用成功
		Success,

		//无效的公告弹窗ID
		InvalidChannelID,
	}

	public enum PowerUpItemCategory
	{
		BoostItem,
		AddHPItem,
		CoinScaleItem,
		ScoreScaleItem,
	}


	/// <summary>
	/// The numbers are written out from 0 to 5, so ShopItem is also the default value.
	/// </summary>
	public enum ProductCategory
	{
		ShopItem = 0,
		ReviveItem = 1,
		WeaponEvolveMaxLevel = 2,
		WeaponUpgradeMaxLevel = 3,
		CharacterUpgradeMaxLevel = 4,
		PetUpgradeMaxLevel = 5,
	}

	//购买道具的结果
	public enum PurchaseResult
	{
		//购买成功
		Success,
		//购买失败
		Failed
	}



	public enum PutQuestionResult
	{
		//添加成功
		Success,
		//未答题
		NoQuestion,
		//无效ID
		InvalidID
	}

	/// <summary>
	/// GroupA to GroupE carry 0 to 4 explicitly, so reordering the members leaves the numbers
	/// unchanged.
	/// </summary>
	public enum QuestionGroup
	{
		GroupA = 0,
		GroupB = 1,
		GroupC = 2,
		GroupD = 3,
		GroupE = 4,
	}

	/// <summary>
	/// Success is 0, so a default RankResult reads as success; the error codes count up from 1 in
	/// declaration order.
	/// </summary>
	public enum RankResult
	{
		Success,
		InvalidScore,
		InvalidRankIndex,
		InvalidLevelScore,
		InvalidLevelScoreMessage,
	}






	//设置道具的New状态结果
	public enum RemoveItemNewFlagResult
	{
		//设置成功
		Success,

		//无效的道具ID
		InvalidID,

		//无效的道具类型
		InvalidType,
	}

	//弹窗回复的结果
	public enum ReplyPopupResult
	{
		//请求成功
		Success,

		//请求失败
		Failed,

		//已领取
		AlreadyPay,
	}

	/// <summary>
	/// Implicit values are Success = 0, NotEnoughGold = 1, NotEnoughRuble = 2, Fail = 3.
	/// </summary>
	public enum ReviveResult
	{
		Success,
		//金币不足
		NotEnoughGold,
		//钻石不足
		NotEnoughRuble,
		Fail,
	}




	//武器或角色的存储槽
	public enum SelectPetPosition
	{
		None,

		MainPosition,
		SecondPosition,
	}

	public enum SelectState
	{
		None,
		Lock,
		Normal,
		Select,
		Equip,
	}


	//武器或角色选择的结果
	public enum SelectionResult
	{
		Success,
		InvalidInstanceID,
		InvalidSlot,
		InvalidWeapon,
		FeatureLocked,
		AlreadySelected,
		InvalidType,
		NotMatch,

		/// <summary>
		/// CountNotEnough takes 8, one past NotMatch; the blank line above does not affect
		/// numbering.
		/// </summary>
		CountNotEnough,
	}



	/// <summary>
	/// None = 0 stands for no error and is the default.
	/// </summary>
	public enum ServerError
	{
		None,
		InvalidSession,
	}


	/// <summary>
	/// RemoteServer is 0 and so the default ServerMode; LocalServer is 1.
	/// </summary>
	public enum ServerMode
	{

		//远程的服务器
		RemoteServer,


		//本地服务器，即JSON模式
		LocalServer,
	}



	//游戏服务器处理后台消息时发出的消息类型，该消息类型描述了一系列游戏事件
	public enum ServerNetworkAdminServiceMsgType
	{
	/// <summary>
	/// Numbers here are written out and unrelated to declaration order; the value, not the
	/// position, identifies a member.
	/// </summary>
	AdminRPC0 = 13126,
	AdminRPC1 = 62343,
	AdminRPC2 = 62151,

	}



	//游戏服务器处理游戏客户端消息时发出的消息类型，该消息类型描述了一系列游戏事件
	public enum ServerNetworkServiceMsgType
	{
	/// <summary>
	/// CreateAccount, Login, Logout, SetUsername, SetUserIcon, ClaimMailReward and RedeemGift carry
	/// the same numbers as their namesakes in ServerServiceMsgType, so a cast between the two enums
	/// maps each onto its namesake.
	/// </summary>
	CreateAccount = 3795,
	Login = 47378,
	Logout = 56275,
	GetServerVersion = 8152,
	SetUsername = 24157,
	SetUserIcon = 36278,
	SetPlayerLevel = 27444,
	SetDeviceToken = 29208,
	SetPlatformInfo = 5729,
	GetAccountData = 49181,
	GetGameStateData = 49799,
	GetMailboxData = 16075,
	GetSocialData = 50008,
	ReadMail = 38304,
	ClaimMailReward = 11975,
	StartLadderTournament = 13395,
	EndLadderTournament = 18742,
	GetLadderRank = 35230,
	GetLadderLeaderboard = 16623,
	GetNoticeboard = 3955,
	RedeemGift = 5964,
	SendServiceMail = 11426,

	}



	//游戏服务器处理后台消息时发出的消息类型，该消息类型描述了一系列游戏事件
	public enum ServerServiceMsgType
	{
	/// <summary>
	/// Every value is written out and lies between 180 and 63771, inside the unsigned 16-bit range;
	/// a changed number changes which member that number maps to.
	/// </summary>
	CreateAccount = 3795,
	Login = 47378,
	Logout = 56275,
	SetUsername = 24157,
	SetUserIcon = 36278,
	GetPlayerData = 41605,
	GetInventoryData = 18886,
	GetStateData = 24355,
	BuyShopItem = 20507,
	UsePowerUpItem = 29303,
	UpgradePickUpItem = 33518,
	BuyHeart = 7201,
	BuyHeartContainer = 56601,
	UseHeart = 43525,
	SendHeart = 40226,
	GetHeartRefillCountdown = 57625,
	SellItem = 45397,
	UpgradeItemLevel = 6257,
	UpgradeItemStarLevel = 16870,
	UpgradeWeaponStarLevel = 54567,
	BuyItem = 20552,
	SelectCharacter = 18888,
	UnselectCharacter = 23915,
	SelectPet = 35199,
	DischargePet = 17171,
	UpgradePetLevel = 16134,
	SelectEquipment = 47452,
	SelectWeapon = 13566,
	ExchangeItem = 9985,
	OpenGachabox = 40070,
	OpenSequenceGachaBox = 180,
	GetFreeGachaboxCountdown = 16992,
	ClaimDailyMission = 1954,
	ClaimAllDailyMission = 9459,
	ClaimAllAchievementMission = 54296,
	ClaimArrestMission = 3922,
	ClaimStarMission = 4373,
	ClaimActivityMission = 11093,
	ClaimAchievementActivityMission = 44397,
	ClaimVipReward = 51363,
	ClaimLevelChapterStarTreasure = 44027,
	StartStoryLevel = 3741,
	EndStoryLevel = 35854,
	CrushStoryLevel = 17197,
	ResetLevelChallengeCount = 3349,
	StartEndlessLevel = 60859,
	EndEndlessLevel = 31831,
	ClaimDailyReward = 20124,
	ReviveCharacter = 40746,
	GetLadderGroupUpState = 8950,
	ClaimMailReward = 11975,
	ClaimLadderGroupUpReward = 41855,
	RemoveItemNewFlag = 42760,
	Popup = 47099,
	VerifyPopupItem = 49560,
	ClaimPackageShopItem = 22732,
	StartTimeGachaboxCountdown = 63771,
	GetFreeSlotGachaboxCountDown = 36839,
	GetNormalSlotGachaboxCountDown = 26637,
	ClaimTimeGachabox = 39836,
	PayTimeGachabox = 23224,
	UnlockLevelChapter = 23052,
	CancelBuyShopItem = 46755,
	SetTutorialState = 2376,
	GetTutorialState = 1607,
	SetTriggerTutorialState = 42097,
	GetTriggerTutorialState = 23438,
	ViewAd = 21199,
	RedeemGift = 5964,
	FreeStartStoryLevel = 7787,
	GetQuestionItem = 52628,
	ClaimQuestionReward = 12058,
	GetQuestionOtherRewards = 25910,
	SelectAccessory = 36402,
	DischargeAccessory = 62115,
	GetLevelTutorialState = 10161,
	SetLevelTutorialState = 13030,
	ViewAdFreeReviveCharacter = 8711,
	ViewAdTimeGachabox = 53815,
	GetViewAdCountDown = 12624,

	}

	/// <summary>
	/// Implicit values are Success = 0, InvalidMessage = 1, InvalidContent = 2.
	/// </summary>
	public enum ServiceMailResult
	{
		Success,
		InvalidMessage,
		InvalidContent,
	}


	//商店的种类
	public enum ShopCategory
	{
		//补充体力
		Heart,

		//基础货币商品
		Currency,
		//辅助道具
		PowerUp,
		//礼包
		Package,
		//超值礼包
		SpecialItem,
	}


	//商品的类型
	public enum ShopType
	{
		//一般类型
		NormalShop,
		//快速购买类型
		QuickPayment,
	}




	//作用到技能和武器的类型
	public enum SkillType
	{
		//无技能类型，技能和武器没有绑定此值
		None = 0,

		//狮吼技能类型
		TornadoSkill,


		//火星技能类型
		FirestormSkill,

		//长矛\奥格技能类型
		ArrowstormSkill,

		//冰雪刀\灵风扇子技能类型
		IceSkill,


		//木拐杖\月灵迎月技能类型
		MusicSkill,
	}

	public enum SystemEventType
	{
		//强制退回登录界面
		ForceLogout,
	}

	/// <summary>
	/// Slots number from FreeSlot = 0 to PurchaseBSlot = 6 in declaration order.
	/// </summary>
	public enum TimeGachaboxSlot
	{
		//免费宝箱领取槽
		FreeSlot,
		//普通宝箱领取槽A
		NormalASlot,
		//普通宝箱领取槽B
		NormalBSlot,
		//普通宝箱领取槽C
		NormalCSlot,
		//普通宝箱领取槽D
		NormalDSlot,
		//付费宝箱A槽
		PurchaseASlot,
		//付费宝箱B槽
		PurchaseBSlot,
	}

	/// <summary>
	/// Types number from FreeGachabox = 0 to PurchaseGachaboxB = 3 in declaration order.
	/// </summary>
	public enum TimeGachaboxType
	{
		//免费宝箱
		FreeGachabox,
		//收集宝箱
		CollectGachabox,
		//付费宝箱A
		PurchaseGachaboxA,
		//付费宝箱B
		PurchaseGachaboxB,
	}


	public enum TutorialResult
	{
		//成功
		Success,

		//失败
		Fail,
	}


	/// <summary>
	/// AutoUse = 0 is the default value of an unset UseMode.
	/// </summary>
	public enum UseMode
	{
		AutoUse = 0,
		ManualUse = 1,
	}



	//观看广告的结果
	public enum ViewAdResult
	{
		//播放广告成功
		Finished,

		//播放广告被跳过
		Skipped,

		//播放广告失败
		Failed,

		//广告未准备好
		NotReady,

		/// <summary>
		/// AlreadyMaxViewCount is 4 and AlreadyViewAd is 5, after NotReady = 3; Finished is 0 and
		/// so the default.
		/// </summary>
		AlreadyMaxViewCount,

		AlreadyViewAd,
	}


	//武器的重生的级别
	public enum WeaponEvolveLevelName
	{

		//第一级
		First,

		//第二级
		Second,

		//第三级
		Third
	}

	//不支持的武器类型,分级从左到右从上到下，从SS到C
	public enum WeaponSlot
	{
		/// <summary>
		/// Values rise from SS = 0 to C = 4 in the grade order the comment above gives, so SS is
		/// also the default.
		/// </summary>
		SS = 0,
		S = 1,
		A = 2,
		B = 3,
		C = 4,
	}



}
