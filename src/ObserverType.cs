/// <summary>
/// UI红点显示的观察者类型.
/// </summary>
public enum ObserverType
{
    /// <summary>
    /// Zero, the default, meaning no red-dot observer.
    /// </summary>
    None,

    MissionIcon,

    AchievementIcon,

    VIPIcon,

    DailyRewardIcon,

    PetIcon,

    /// <summary>
    /// Treasure A to C, then tabs A to C, take values six through eleven.
    /// </summary>
    StoryLevelTreasureA,

    StoryLevelTreasureB,

    StoryLevelTreasureC,

    StoryLevelTabA,

    StoryLevelTabB,

    StoryLevelTabC,

    StoryLevelIcon,

    TimeGachaboxIcon,

    EndlessIcon,

    EndlessRankIcon,

    EvolutionIcon,

    RuneIcon,

    RoleIcon,

    WeaponIcon,

    MailIcon,
}
