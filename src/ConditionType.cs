/// <summary>
/// 表示条件类型.
/// </summary>
public enum ConditionType
{
    /// <summary>
    /// 总是执行..
    /// </summary>
    Always,

    /// <summary>
    /// 条件满足.
    /// </summary>
    ConditionSatisfied,
}
