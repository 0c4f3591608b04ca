/// <summary>
/// 数据分析服务接口.
/// </summary>
public interface IAnalyticsProvider
{
    /// <summary>
    /// Settable at runtime, so debug output can be switched on or off per provider.
    /// </summary>
    bool EnableDebug { get; set; }

    /// <summary>
    /// The string missionID is the only link between this start event and the later completed or
    /// failed events.
    /// </summary>
    void MissionStart(string missionID);

    /// <summary>
    /// 任务完成.
    /// </summary>
    void MissionCompleted(string missionID);

    /// <summary>
    /// 任务失败.
    /// </summary>
    void MissionFailed(string missionID, string reason);

    /// <summary>
    /// 消耗道具.常用于:BUFF、消除、回合、重置等.
    /// </summary>
    /// <param name="itemName">道具名称.</param>
    /// <param name="consumeCount">消耗的数量.</param>
    /// <param name="reason">消耗原因.</param>
    /// <param name="remainingCount">剩余的数量.</param>
    void ConsumeItem(string itemName, int consumeCount, string reason, int remainingCount);

    /// <summary>
    /// 购买道具.
    /// </summary>
    /// <param name="itemName">道具名称</param>
    /// <param name="count">消耗数量</param>
    /// <param name="priceInVirtualCurrency">虚拟货币的定价.</param>
    void PurchaseItem(string itemName, int count, double priceInVirtualCurrency);

    /// <summary>
    /// 向服务器发送事件.
    /// </summary>
    void SendEvent(object e);

    /// <summary>
    /// 虚拟货币所产出的道具数(例如:花费虚拟货币购买道具).
    /// </summary>
    void CurrencyRecord(string currencyName, double changeAmount, double totalAmount, bool isAdd);
}
