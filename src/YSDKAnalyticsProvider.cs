/*
 * Provides an IAnalyticsProvider whose methods all do nothing: calls for missions, currency,
 * consumed or purchased items and custom events return without recording. The EnableDebug property
 * just stores a flag, and this class never reads it.
 */
using UnityEngine;
using Gravity;
using Gravity.Platform.Android;

public class YSDKAnalyticsProvider : IAnalyticsProvider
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
    }

    public void MissionCompleted(string missionID)
    {
    }

    public void MissionFailed(string missionID, string reason)
    {
    }

    public void ConsumeItem(string itemName, int consumeCount, string reason, int remainingCount)
    {
    }

    public void PurchaseItem(string itemName, int count, double priceInVirtualCurrency)
    {
    }

    public void SendEvent(object e)
    {
    }
}
