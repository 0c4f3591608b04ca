/// <summary>
/// 数据分析服务提供商类型.
/// </summary>
public enum AnalyticsProviderType
{
    /// <summary>
    /// 商店默认的数据统计服务
    /// </summary>
    Unity,

    /// <summary>
    /// 更加专业的第三方数据统计服务.
    /// </summary>
    Kochava,
}
