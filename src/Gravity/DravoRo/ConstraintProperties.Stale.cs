// Stale copies of protocol enums, moved out of ConstraintProperties.cs: the live copies stand in InventoryResult.cs, LevelResult.cs, MissionResult.cs, ErrorCode.cs and PopupMessage.cs.
// This file stays out of the build (see README).
namespace Gravity.DravoRo
{
    /// <summary>
    /// Members take implicit values from 0 in declaration order, so Success is 0 and
    /// NotFullPetNotCanUpLevel is 23; inserting or moving a member shifts the value of every member
    /// after it.
    /// </summary>
    public enum InventoryResult
    {
        Success,

        NotEnoughGold,

        NotEnoughRuble,

        InvaildRubleStone,
        InvalidShopItem,
        InvalidItemType,
        InvalidItemID,
        ItemNotExist,
        InvalidAmount,
        InvalidLevel,
        InvalidEquipSlot,
        InvalidPetSlot,

        ItemNotEquiped,
        ItemNotSelected,

        ItemIsLocked,
        ItemIsEquiped,
        ItemIsSelected,

        ReachMaxItemCapacity,
        ReachMaxItemLevel,
        ReachMaxCharacterCapacity,

        ReachDailyBuyMaxNumber,

        NotEnoughFragment,

        NotExistEatFood,

        NotFullPetNotCanUpLevel,
    }

    /// <summary>
    /// Success is 0 and the implicit values run in declaration order to ItemAlreadyDischarged at 8.
    /// </summary>
    public enum SelectionResult
    {
        Success,

        InvalidSlot,

        ArrayExhauted,
        DuplicateIndex,
        ConflictOrientation,
        ConflictComposition,

        PetAlreadyInSlot,
        WeaponAlreadyInSlot,
        ItemAlreadyDischarged,
    }

    public enum LevelResult
    {
        Success,

        CannotCheatPowerUpItem,

        StoryMode_InvalidLevel,

        StoryMode_AlreadyPassed,

        StoryMode_LevelNotUnlocked,

        StoryMode_InvalidCrushScore,

        StoryMode_LevelNotEnterPassed,

        StoryMode_NeedOnline,

        StoryMode_AlreadyStart,

        StoryMode_NotStart,

        StoryMode_NoChallengeCount,

        EndlessMode_InvalidLevel,

        EndlessMode_LevelNotUnlocked,

        EndlessMode_NeedOnline,

        EndlessMode_AlreadyStart,

        EndlessMode_NotStart,

        ExistItemNotEquipedInSlot,

        ChapterNotFinishedYet,

        /// <summary>
        /// Chapter is set to 64 explicitly, well past the implicit run that ends with
        /// ChapterNotFinishedYet at 17.
        /// </summary>
        Chapter = 64,
    }

    /// <summary>
    /// Success is 0 and NoMoreClaimableVipReward is 5.
    /// </summary>
    public enum MissionResult
    {
        Success,

        PlayerLevelNotMatchRequirement,

        NotFinishYet,

        Claimed,

        MissionIDNotExist,

        NoMoreClaimableVipReward
    }

    /// <summary>
    /// Success is 0 and NittFindInvalidSelectedCharacter is 3.
    /// </summary>
    public enum ReviveResult
    {
        Success,

        NotUseReviceInEndless,

        OutOfCharacterSlot,

        NittFindInvalidSelectedCharacter
    }

    public enum PopupReplyMessage
    {
        /// <summary>
        /// None is -1, outside the explicit 0 to 4 of the other members, so the enum's default
        /// value, 0, is ShowNoticeList and not None.
        /// </summary>
        None = -1,
        ShowNoticeList = 0,
        BeginGame = 1,
        ShowSignInList = 2,
        EnterMainPage = 3,
        BackHomePage = 4,
    }

    public enum ServerError
    {
        /// <summary>
        /// With one member, Other is 0, which is also the enum's default value.
        /// </summary>
        Other,
    }

    /// <summary>
    /// Success is 0 and LevelLocked is 2.
    /// </summary>
    public enum PutQuestionResult
    {
        Success,

        UnitNotExist,

        LevelLocked,
    }
}
