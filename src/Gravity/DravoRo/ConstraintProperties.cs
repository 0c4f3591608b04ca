/*
 * Result codes, states and category enums used by the client service callbacks. Most result enums
 * put Success first, so it has value 0 and is also what an unassigned field of that type holds.
 * Some category enums instead put None last, so their default is the first real member. Enums
 * marked Flags use single-bit values that combine with bitwise OR.
 */
namespace Gravity.DravoRo
{
    /// <summary>
    /// Numbered 0 to 2 in declaration order; inserting a member shifts the numbers of those after
    /// it.
    /// </summary>
    public enum GachaboxType
    {
        NormalPet,
        AdvancePet,
        TutorialPet
    }

    /// <summary>
    /// Success is 0, and every other member names a reason the request failed, from bad input to
    /// missing currency, connectivity or countdown state.
    /// </summary>
    public enum GachaboxResult
    {
        Success,

        InvalidGachaboxType,
        InvalidItemType,
        InvalidItemID,
        InvalidAmount,
        NotEnoughGold,
        NotEnoughRuble,
        NeedOnline,
        AlreadyCountdown,
        OtherItemCountdown,
        AlreadyCountdownComplete,
    }

    /// <summary>
    /// Numbered Pending 0, Countdown 1, Complete 2.
    /// </summary>
    public enum GachaboxOpenState
    {
        Pending,
        Countdown,
        Complete,
    }

    /// <summary>
    /// Outcome of account calls such as setting the username or icon; blank lines separate
    /// conflicts, invalid fields and connectivity.
    /// </summary>
    public enum AccountResult
    {
        Success,

        UsernameAlreadyExists,
        DeviceAlreadyExists,

        InvalidUsername,
        InvalidPassword,
        InvalidDeviceID,
        InvalidIcon,

        NeedOnline
    }

    /// <summary>
    /// Outcome of ReplySetPlayerLevel, with Success as 0.
    /// </summary>
    public enum GameStateResult
    {
        Success,
        Failed,
        InvalidPlayerLevel,
    }

    /// <summary>
    /// Outcome of redeeming a gift code, passed to ReplyRedeemGift with the reward reply.
    /// </summary>
    public enum GiftResult
    {
        Success,
        InvalidCode,
        ExpiredCode,
        AlreadyRedeemed,
        NeedOnline,
    }

    public enum DevicePlatform
    {
        Android,
        iOS,
    }


    /// <summary>
    /// Numbered 0 to 13 by position; each element kind sits five places before its imprint kind,
    /// e.g. Metal 4 and MetalImprint 9.
    /// </summary>
    public enum FragmentType
    {
        Weapon,
        PetExchange,
        Pet,
        PetFood,
        Metal,
        Wood,
        Water,
        Fire,
        Soil,
        MetalImprint,
        WoodImprint,
        WaterImprint,
        FireImprint,
        SoilImprint
    }

    /// <summary>
    /// None is 4, not 0, so default(AccessoryType) is Fashion rather than None.
    /// </summary>
    public enum AccessoryType
    {
        Fashion,
        Head,
        Back,
        Shoes,
        None,
    }

    public enum Answer
    {
        A,
        B,
        C,
        D,
    }

    /// <summary>
    /// None is last at 3, so an unset value reads as StoryMode.
    /// </summary>
    public enum GameLevelModeType
    {
        StoryMode,
        EndlessMode,
        TutorialModel,
        None,
    }

    /// <summary>
    /// Beside None, only UnlockEndlessMode with bit value 1 is defined.
    /// </summary>
    [System.Flags]
    public enum FeatureUnlockFlag
    {
        None = 0,
        UnlockEndlessMode = 1,
    }

    /// <summary>
    /// Reported through ReplyBuyHeart, ReplyBuyHeartContainer and ReplyUseHeart; it carries the
    /// ExcelSerializer IgnoreEnumValidation attribute.
    /// </summary>
    [ExcelSerializer.IgnoreEnumValidation]
    public enum HeartResult
    {
        Success,
        InvalidShopItem,
        InvalidItemID,
        InvalidAmount,

        NotEnoughGold,
        NotEnoughRuble,
        NotEnoughHeart,

        ReachMaxContainerCapacity,
        ReachHeartDailyBuyMaxNumber,
        ReachContainerDailyBuyMaxNumber,
    }





    public enum EffectOpportunity
    {
        GameBegin,
        GameOver
    }



    /// <summary>
    /// NotifyPaymentError pairs one of these with an int amount.
    /// </summary>
    public enum CurrencyType
    {
        Gold,
        Diamond,
        CNY,
    }

    public enum BuyStaminaType
    {
        None,

        Stamina,
        StaminaLimit,
    }

    /// <summary>
    /// Fixed values 0 to 4, with None as 0.
    /// </summary>
    public enum GrowthItemType
    {
        None = 0,
        Role = 1,
        Weapon = 2,
        Equipment = 3,
        Pet = 4,
    }

    /// <summary>
    /// Fixed values; Unfinish is 0 and therefore the default.
    /// </summary>
    public enum PopupReplyResult
    {
        Unfinish      = 0,
        Success       = 1,
        Receive       = 2,
        NotExist      = 3,
        NotBelongToMe = 4,
    }

    /// <summary>
    /// Fixed at 0 to 3, with None as 0.
    /// </summary>
    public enum PopupProcessingResult
    {
        None = 0,
        ShowNotice = 1,
        BeginGame = 2,
        SignIn = 3,
    }




    /// <summary>
    /// Message codes whose member names match the IClientService methods one for one. Values are
    /// explicit and out of sequence, so reordering members keeps their codes. Names shared with
    /// ClientNetworkServiceMsgType carry identical numbers, such as ReplyLogin 60295 in both.
    /// </summary>
    public enum ClientServiceMsgType
    {
        // simple push events
        NotifyError = 12565,

        // v1.4 login messages
        ReplyCreateAccount = 39017,
        ReplyLogin = 60295,
        ReplyLogout = 46145,

        ReplySetUsername = 38905,
        ReplySetUserIcon = 17426,

        ReplyBuyShopItem = 39359,
        ReplyUsePowerUpItem = 49504,

        PushPlayerData = 10033,
        PushInventoryData = 65508,
        PushStateData = 27345,

        ReplyUpgradePickUpItem = 46635,

        ReplyBuyHeart = 20492,
        ReplyBuyHeartContainer = 59868,
        ReplyUseHeart = 58920,
        ReplyHeartRefillCountdown = 39808,
        NotifyHeartRefillDone = 61312,

        ReplyUpgradeItemLevel = 23871,

        ReplyUpgradeItemStarLevel = 48352,

        ReplyUpgradeWeaponStarLevel = 62693,

        ReplyBuyItem = 64934,
        ReplySellItem = 64888,

        ReplySelectCharacter = 18235,
        ReplyUnselectCharacter = 27054,

        ReplySelectPet = 38131,
        ReplyDisChargePet = 14658,
        ReplyUpgradePet = 60467,

        ReplySelectWeapon = 36662,
        ReplySelectEquipment = 47023,

        ReplyExchangeItem = 40137,

        ReplyOpenGachabox = 10062,
        ReplyOpenSequenceGachaBox = 64946,
        ReplyGetFreeGachaboxCountdown = 15089,

        ReplyClaimDailyMission = 13159,
        ReplyClaimAllDailyMission = 55797,

        ReplyClaimAllAchievementMission = 26229,

        ReplyClaimArrestMission = 23718,

        ReplyClaimStarMission = 21595,

        ReplyClaimActivityMission = 54867,
        ReplayClaimAchievementActivityMission = 966,

        ReplyClaimVipReward = 31668,


        ReplyClaimLevelChapterStarTreasure = 54814,


        ReplyStartStoryLevel = 110,
        ReplyEndStoryLevel = 6836,

        ReplyCrushStoryLevel = 19934,

        ReplyResetLevelChallengeCount = 30084,

        ReplyStartEndlessLevel = 55678,
        ReplyEndEndlessLevel = 29348,

        ReplyClaimDailyReward = 3026,

        ReplySetTutorialState = 19462,
        ReplyGetTutorialState = 17161,

        // v1.4 payment error messages
        NotifyPaymentError = 62368,

        // v1.4 inventory error messages
        NotifyUseFragmentError = 21389,

        ReplyReviveCharacter = 37337,

        ReplyGetLadderGroupUpState = 8331,

        ReplyClaimMailReward = 8244,

        ReplyClaimLadderGroupUpReward = 56302,

        ReplyRemoveItemNewFlag = 37837,

        ReplyPopup = 58734,

        ReplyVerifyPopupItem = 53099,

        ReplyClaimPackageShopItem = 42442,

        ReplyStartTimeGachaboxCountdown = 19318,

        ReplyGetFreeSlotGachaboxCountDown = 27211,

        ReplyGetNormalSlotGachaboxCountDown = 58289,

        ReplyClaimTimeGachabox = 44889,

        ReplyPayTimeGachabox = 21579,

        ReplyUnlockLevelChapter = 2552,

        ReplyCancelBuyShopItem = 33382,

        NotifyTutorialMissionState = 1745,

        NotifyBeginGame = 44303,

        ReplySetTriggerTutorialState = 13777,
        ReplyGetTriggerTutorialState = 51758,

        ReplyViewAd = 15709,

        ReplyRedeemGift = 45648,

        ReplyGetQuestionItem = 50023,

        ReplyClaimQuestionReward = 43080,

        ReplyGetQuestionOtherRewards = 62614,

        ReplySelectAccessory = 32961,
        ReplyDischargeAccessory = 41303,

        ReplySetLevelTutorialState = 12443,
        ReplyGetLevelTutorialState = 9676,

        ReplyViewAdTimeGachabox = 33219,
        ReplyGetViewAdCountDown = 25252,
    }

    /// <summary>
    /// Member names match the IClientNetworkService methods; each name shared with
    /// ClientServiceMsgType has the same number, e.g. ReplyRedeemGift 45648.
    /// </summary>
    public enum ClientNetworkServiceMsgType
    {
        ReplyCreateAccount = 39017,
        ReplyLogin = 60295,
        ReplyLogout = 46145,

        ReplyGetServerVersion = 23190,

        ReplySetUsername = 38905,
        ReplySetUserIcon = 17426,

        ReplySetPlayerLevel = 55331,

        ReplySetDeviceToken = 49423,
        ReplySetPlatformInfo = 6290,

        PushAccountData = 47000,
        PushGameStateData = 29861,
        PushMailboxData = 18766,
        PushSocialData = 18156,

        PushSystemEvent = 58754,

        ReplyReadMail = 55693,

        ReplyClaimMailReward = 8244,

        ReplyStartLadderTournament = 13870,
        ReplyEndLadderTournament = 52836,
        ReplyGetLadderRank = 7972,
        ReplyGetLadderLeaderboard = 48617,

        ReplyGetNoticeboard = 48228,

        ReplyRedeemGift = 45648,

        ResetDailyMission = 23685,

        ReplySendServiceMail = 8785,
    }
}
