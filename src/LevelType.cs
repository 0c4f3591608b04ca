/// <summary>
/// 关卡类型.
/// </summary>
public enum LevelType
{
    /// <summary>
    /// 剧情关卡.
    /// </summary>
    TaskLevel,

    /// <summary>
    /// 无尽关卡.
    /// </summary>
    EndlessLevel,

    /// <summary>
    /// BOSS 关卡.
    /// </summary>
    BossLevel,
}
