/// <summary>
/// 高亮引导类型.
/// </summary>
public enum HighLightStepType
{
    /// <summary>
    /// None is 0, CharacterInfo is 1 and StoryLevelReward is 2.
    /// </summary>
    None,

    /// <summary>
    /// 角色信息
    /// </summary>
    CharacterInfo,

    /// <summary>
    /// 剧情关卡
    /// </summary>
    StoryLevelReward,
}
