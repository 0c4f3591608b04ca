public enum BaseNodeType
{
    /// <summary>
    /// Do not use this node.🙄😑😓😚
    /// </summary>
    None,

    /// <summary>
    /// Real node kinds start at 1, and None keeps 0.
    /// </summary>
    DailyMissionItem,           //日常任务
    AchievementMissionItem,     //成就任务
    ActivityScoreItem,

    AchievementScoreItem,
    DailyRewardItem,
    VIPDailyReward,
    TimeGachaboxItem,
    LadderMission,

    StoryLevelTreasureA,
    StoryLevelTreasureB,
    StoryLevelTreasureC,
    EvolutionItem,
    RuneItem,
    MailItem,
}
