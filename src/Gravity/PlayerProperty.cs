namespace Gravity
{
    /// <summary>
    /// Property ids of Player, used as its dirty-flag bit indices. The ids of the PlayerMessage
    /// fields are the bits that PlayerMessage gives them; its two nested messages follow.
    /// </summary>
    public enum PlayerProperty
    {
        UserID = 0,
        Username = 1,
        UserIcon = 2,
        Gold = 3,
        Diamond = 4,
        SelectedCharacter = 5,
        SelectedPet = 6,
        SecondSelectedPet = 7,
        SecondSelectedCharacter = 8,
        Experience = 9,
        Level = 10,
        ActivityValue = 11,
        AchievementValue = 12,
        LastSignTime = 13,
        SignDays = 14,
        SignStage = 15,
        VipLevel = 16,
        LevelTicketCount = 17,
        LevelChallengeResetMax = 18,
        DailyLevelChallengeResetCount = 19,
        FeatureUnlock = 20,
        EndlessScore = 21,
        CurrentLadderGroup = 22,
        LadderScore = 23,
        GeneralUpgradeLevel = 24,
        CacheLevelID = 25,
        PaymentState = 26,
        PlayerHeart = 27,
    }
}
