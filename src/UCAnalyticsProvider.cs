/*
 * Implements IAnalyticsProvider by passing mission start, completion and failure, item consumption
 * and purchases to the UCServiceProvider singleton with their arguments unchanged. CurrencyRecord
 * and SendEvent have empty bodies, so currency changes and generic events are dropped. The
 * EnableDebug flag is stored but not read here.
 */
using UnityEngine;
using Gravity;
using Gravity.Platform.Android;

public class UCAnalyticsProvider : IAnalyticsProvider
{
    bool enableDebug;

    public bool EnableDebug
    {
        get { return enableDebug; }
        set { enableDebug = value; }
    }

    public void CurrencyRecord(string currencyName, double changeAmount, double totalAmount, bool isAdd)
    {
    }

    public void MissionStart(string missionID)
    {
        UCServiceProvider.Instance.MissionStart(missionID);
    }

    public void MissionCompleted(string missionID)
    {
        UCServiceProvider.Instance.MissionCompleted(missionID);
    }

    public void MissionFailed(string missionID, string reason)
    {
        UCServiceProvider.Instance.MissionFailed(missionID, reason);
    }

    public void ConsumeItem(string itemName, int consumeCount, string reason, int remainingCount)
    {
        UCServiceProvider.Instance.ConsumeItem(itemName, consumeCount, reason, remainingCount);
    }

    public void PurchaseItem(string itemName, int count, double priceInVirtualCurrency)
    {
        UCServiceProvider.Instance.PurchaseItem(itemName, count, priceInVirtualCurrency);
    }

    /// <summary>
    /// An event of any type is accepted and discarded.
    /// </summary>
    public void SendEvent(object e)
    {
    }
}
