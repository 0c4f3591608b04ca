/*
 * Forwards analytics calls from game code to a single provider behind a lazily created singleton.
 * The first read of Instance builds a persistent GameObject, and Awake then runs inside
 * AddComponent, so the provider exists before Instance returns. Mission, item, currency and
 * generic events go through currentProvider. User, login, level, reward and charge calls go
 * straight to UCServiceProvider.Instance. SendEvent drops null and primitive payloads before they
 * reach the provider.
 */
using System;
using System.Collections.Generic;

using Gravity.Platform.Android;
using UnityEngine;

public class AnalyticsManager : MonoBehaviour
{

    /// <summary>
    /// This flag is copied into the provider only once, in Awake. On the CreateInstance path, Awake
    /// runs before any caller can set it, so the provider starts with false there.
    /// </summary>
    public bool enableDebug;
    public AnalyticsProviderType providerType = AnalyticsProviderType.Kochava;

    /// <summary>
    /// This is assigned in Awake. The provider-backed methods below use it without a null check, so
    /// they depend on Awake having run.
    /// </summary>
    private IAnalyticsProvider currentProvider;

    Dictionary<Type, object> eventDictionary;

    Dictionary<Type, string> cachedDictionary;

    static AnalyticsManager instance;

    public static AnalyticsManager Instance
    {
        get
        {
            // Unity's bool conversion treats a destroyed manager as false, so a destroyed instance
            // is replaced as well.
            if (!instance)
            {
                instance = CreateInstance();
            }
            return instance;
        }
    }

    static AnalyticsManager CreateInstance()
    {
        GameObject go = new GameObject("AnalyticsManager");
        var manager = go.AddComponent<AnalyticsManager>();
        return manager;
    }

    void Awake()
    {
        CreateProvider();

        eventDictionary = new Dictionary<Type, object>();
        cachedDictionary = new Dictionary<Type, string>();

        // The manager is kept across scene loads so later Instance reads find the same object.
        DontDestroyOnLoad(gameObject);
    }

    void OnDisable()
    {
        // Clearing the static reference makes the next Instance read build a new manager and
        // provider, instead of returning one that is disabled.
        instance = null;
    }

    void CreateProvider()
    {
        
        // CreateProvider always builds a UCAnalyticsProvider.
        currentProvider = new UCAnalyticsProvider();
       
        currentProvider.EnableDebug = enableDebug;
    }

    /// <summary>
    /// A boxed 5 or true is primitive and rejected. DayOfWeek.Monday passes as an enum, and a
    /// decimal or a custom class passes at the later branch. Since GetType never returns an
    /// interface, the final false is reached only by non-class, non-value types.
    /// </summary>
    bool CheckEventType(Type type)
    {
        if (type.IsPrimitive)
        {
            return false;
        }

        if (type.IsEnum || type == typeof(string))
        {
            return true;
        }

        if (type.IsValueType || type.IsClass)
        {
            return true;
        }

        return false;
    }

    public void SendEvent(object e)
    {
        // A null event is only logged as a warning and never reaches the provider.
        if (e == null)
        {
            Debug.LogWarning("event is null");
            return;
        }

        Type type = e.GetType();
        if (!CheckEventType(type))
        {
            Debug.LogErrorFormat("Invalid event type {0}", type);
            return;
        }

        currentProvider.SendEvent(e);
    }

    public void MissionStart(string missionID)
    {
        currentProvider.MissionStart(missionID);
    }

    public void MissionCompleted(string missionID)
    {
        currentProvider.MissionCompleted(missionID);

    }

    public void MissionFailed(string missionID, string reason)
    {
        currentProvider.MissionFailed(missionID, reason);
    }

    public void ConsumeItem(string itemName, int consumeCount, string reason, int remainingCount)
    {
        currentProvider.ConsumeItem(itemName, consumeCount, reason, remainingCount);
    }

    public void PurchaseItem(string itemName, int count, double priceInVirtualCurrency)
    {
        currentProvider.PurchaseItem(itemName, count, priceInVirtualCurrency);
    }

    public void CurrencyRecord(string currencyName, double changeAmount, double totalAmount, bool isAdd = true)
    {
        currentProvider.CurrencyRecord(currencyName, changeAmount, totalAmount, isAdd);
    }

    /// <summary>
    /// This call and the ones after it skip currentProvider and go to UCServiceProvider.Instance.
    /// </summary>
    public void RegisterUser(string userID)
    {
        UCServiceProvider.Instance.RegisterUser(userID);
    }

    public void UserLogin(string userID)
    {
        UCServiceProvider.Instance.UserLogin(userID);
    }

    public void UserSetLevel(int level)
    {
        UCServiceProvider.Instance.UserSetLevel(level);
    }

    public void SetCurrencyReward(string rewardName, double virtualAmount, string reason, double remainingAmount)
    {
        UCServiceProvider.Instance.SetCurrencyReward(rewardName, virtualAmount, reason, remainingAmount);
    }

    public void TalkingOnChargeRequest(string orderId, string iapId, double currencyAmount, string currencyType, double virtualCurrencyAmount, string paymentType)
    {
        UCServiceProvider.Instance.TalkingOnChargeRequest(orderId, iapId, currencyAmount, currencyType, virtualCurrencyAmount, paymentType);
    }
    public void TalkingOnChargeSuccess(string orderID)
    {
        UCServiceProvider.Instance.TalkingOnChargeSuccess(orderID);
    }

    public void TalkingOnReward(double currencyAmount, string reason)
    {
        UCServiceProvider.Instance.TalkingOnReward(currencyAmount, reason);
    }
}
