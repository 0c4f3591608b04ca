/*
 * Implements IServiceProvider over a Java plugin object for purchases, game exit and analytics
 * events. Awake binds the Java singleton and current activity and registers the reply handlers.
 * Setup must come before Purchase, because Purchase reads the product table and reports to the
 * listener that Setup supplies. Purchase records the product as pendingProduct and sends a
 * single-pay request. The JSON reply reaches NotifyCallback, is routed by method name to OnPay,
 * and resolves the pending product as success or failure. The other public methods forward their
 * arguments unchanged to the same-named Java method on the UI thread.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Gravity.Platform.Android
{
    public class UCServiceProvider : MonoBehaviour, IServiceProvider
    {
        private AndroidJavaClass javaClass;
        private AndroidJavaObject javaObject;
        private AndroidJavaObject mainActivity;

        /// <summary>
        /// Set by Setup and shared with the caller, so products added to that collection afterwards
        /// are visible here.
        /// </summary>
        private ProductDataCollection products;
        private IServiceProviderListener listener;

        /// <summary>
        /// The product awaiting an OnPay reply; only one purchase is tracked at a time.
        /// </summary>
        private Product pendingProduct;

        /// <summary>
        /// Set when the Java side sends OnInitialized.
        /// </summary>
        private bool pluginInitialized;
        /// <summary>
        /// Has no initializer, so it is false by default. When true, calls are logged and
        /// DoPurchase sends an amount of 1 instead of the product price.
        /// </summary>
        private bool enableDebug;
        private Dictionary<string, Action<string>> messageHandlers;

        public const string JavaClassName = "com.welsato.dravoro.msy.UCServiceProvider";

        #region 单例

        private static UCServiceProvider instance;
        public static UCServiceProvider Instance
        {
            get
            {
                if (!instance)
                {
                    instance = CreateInstance();
                }

                return instance;
            }
        }

        private static UCServiceProvider CreateInstance()
        {
            var gameObject = new GameObject("UCServiceProvider");
            var provider = gameObject.AddComponent<UCServiceProvider>();

            return provider;
        }
        
        #region IServiceProvider

        public bool IsReady
        {
            // Always reports ready, so ServiceProviderManager.Purchase never takes its not-ready
            // branch with this provider.
            get { return true; }
        }
        
        #endregion

        #endregion

        void Awake()
        {
            if (enableDebug)
            {
                Debug.LogFormat("Created {0}", GetType().Name);
            }

            // Attaches the calling thread to the Java VM before the JNI lookups below.
            AndroidJNI.AttachCurrentThread();

            javaClass = new AndroidJavaClass(JavaClassName);
            javaObject = javaClass.CallStatic<AndroidJavaObject>("GetInstance");

            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                mainActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
            }

            messageHandlers = new Dictionary<string, Action<string>>();

            // Handlers must be in place before any Java reply reaches NotifyCallback. Their keys
            // must match the method names the Java side sends.
            RegisterHandlers();

            // Keeps the provider, its handlers and pendingProduct alive across scene loads.
            DontDestroyOnLoad(gameObject);
        }

        private void RegisterHandlers()
        {
            messageHandlers.Add("OnInitialized", OnInitialized);
            messageHandlers.Add("OnPay", OnPay);
            messageHandlers.Add("OnGameExit", OnGameExit);
        }

        #region IServiceProvider

        public void Setup(IServiceProviderListener listener, ProductDataCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public void Purchase(Product product)
        {
            if (enableDebug)
            {
                Debug.LogFormat("Purchase: product={0}", product.ToJson());
            }

            // GetProductData logs and returns null for an unknown ID. The request then stops here,
            // without reaching Java or the listener.
            var data = products.GetProductData(product.productID);
            if (data == null)
            {
                Debug.LogError("Invalid productID");
                return;
            }

            // A second purchase before the first reply overwrites pendingProduct after this
            // warning, so the next OnPay is reported against the newer product.
            if (pendingProduct != null)
            {
                Debug.LogWarningFormat("PendingProduct is not null");
            }

            pendingProduct = product;
            
            DoPurchase(product);
        }

        private void DoPurchase(Product product)
        {
            // Looked up again; Purchase has already checked that it is not null.
            var data = products.GetProductData(product.productID);

            // For example, a price of 600 is sent as 600f. With enableDebug set it becomes 1f
            // whatever the price.
            var money = (float)data.price;
            if (enableDebug)
            {
                money = 1f;
            }

            if (enableDebug)
            {
                string desc = string.Format("商品描述：{0}", data.name);
                Debug.Log(desc);
            }

            // Uses the long time string of TimeUtility.Now(), so only the time of day is sent, in
            // the current culture's format.
            string timeStr = TimeUtility.Now().ToLongTimeString();

            // Argument order must match the Java DoSinglePay signature: amount, product name,
            // AnyProductID, then the time string.
            SendToJava("DoSinglePay", money, data.name, data.AnyProductID, timeStr);
        }

        public void ExitGame()
        {
            SendToJava("ExitGame");
        }

        /// <summary>
        /// Does nothing for this provider, and no restore callbacks are raised anywhere in this
        /// class.
        /// </summary>
        public void RestorePurchase()
        {
        }
        
        #region 行为数据收集

        public void MissionStart(string missionID)
        {
            if (enableDebug)
            {
                Debug.LogFormat("MissionStart, missionID={0}", missionID);
            }

            // Like the other analytics calls, this posts to the UI thread and returns with no
            // reply handler.
            SendToJava("MissionStart", missionID);
        }

        public void MissionCompleted(string missionID)
        {
            if (enableDebug)
            {
                Debug.LogFormat("MissionCompleted, missionID={0}", missionID);
            }

            SendToJava("MissionCompleted", missionID);
        }
        
        public void MissionFailed(string missionID, string reason)
        {
            if (enableDebug)
            {
                Debug.LogFormat("MissionFailed, missionID={0}, reason={1}", missionID, reason);
            }

            SendToJava("MissionFailed", missionID, reason);
        }

        #endregion

        #region TalkingData

        public void RegisterUser(string userID)
        {
            if (enableDebug)
            {
                Debug.LogFormat("RegisterUser, userID={0}", userID);
            }

            SendToJava("RegisterUser", userID);
        }

        public void UserLogin(string userID)
        {
            if (enableDebug)
            {
                Debug.LogFormat("UserLogin, userID={0}", userID);
            }

            SendToJava("UserLogin", userID);
        }

        public void UserSetLevel(int level)
        {
            if (enableDebug)
            {
                Debug.LogFormat("UserSetLevel, level={0}", level);
            }

            SendToJava("UserSetLevel", level);
        }

        public void SetCurrencyReward(string rewardName, double virtualAmount, string reason, double remainingAmount)
        {
            if (enableDebug)
            {
                Debug.LogFormat("UserSetLevel, rewardName={0}, virtualAmount={1}, reason={2}, remainingAmount={3}", 
                    rewardName, virtualAmount, reason, remainingAmount);
            }

            SendToJava("SetCurrencyReward", rewardName, virtualAmount, reason, remainingAmount);
        }

        public void ConsumeItem(string itemName, int consumeCount, string reason, int remainingCount)
        {
            if (enableDebug)
            {
                Debug.LogFormat("ConsumeItem, itemName={0}, consumeCount={1}, reason={2}, remainingCount={3}",
                    itemName, consumeCount, reason, remainingCount);
            }

            SendToJava("ConsumeItem", itemName, consumeCount, reason, remainingCount);
        }

        public void PurchaseItem(string itemName, int count, double priceInVirtualCurrency)
        {
            if (enableDebug)
            {
                Debug.LogFormat("PurchaseItem, itemName={0}, count={1}, priceInVirtualCurrency={2}",
                    itemName, count, priceInVirtualCurrency);
            }

            SendToJava("PurchaseItem", itemName, count, priceInVirtualCurrency);
        }

        /// <summary>
        /// 发起虚拟货币购买
        /// </summary>
        public void TalkingOnChargeRequest(string orderId, string iapId, double currencyAmount,
            string currencyType, double virtualCurrencyAmount, string paymentType)
        {
            if (enableDebug)
            {
                Debug.LogFormat("TalkingOnChargeRequest, orderId={0}, iapId={1}, currencyAmount={2}, currencyType={3}, virtualCurrencyAmount={4}, paymentType={5}",
                    orderId, iapId, currencyAmount, currencyType, virtualCurrencyAmount, paymentType);
            }

            SendToJava("TalkingOnChargeRequest", orderId, iapId, currencyAmount, currencyType, virtualCurrencyAmount, paymentType);
        }

        public void TalkingOnChargeSuccess(string orderID)
        {
            if (enableDebug)
            {
                Debug.LogFormat("TalkingOnChargeSuccess, orderId={0}", orderID);
            }

            SendToJava("TalkingOnChargeSuccess", orderID);
        }

        public void TalkingOnReward(double currencyAmount, string reason)
        {
            if (enableDebug)
            {
                Debug.Log("TalkingOnReward,  currencyAmount=" + currencyAmount + ", reason=" + reason);
            }

            SendToJava("TalkingOnReward", currencyAmount, reason);
        }
        #endregion
	#endregion

        /// <summary>
        /// Only records the flag; nothing is reported to the listener.
        /// </summary>
        private void OnInitialized(string json)
        {
            if (enableDebug)
            {
                Debug.LogFormat("OnInitialized, json={0}", json);
            }

            pluginInitialized = true;
        }
        
        private void OnPay(string json)
        {
            if (enableDebug)
            {
                Debug.LogFormat("OnPay, json={0}", json);
            }

            // args is a JSON PaymentInfo, and only result and msg are read here.
            var info = json.FromJson<PaymentInfo>();

            if (info.result == PaymentInfo.Result.Success)
            {
                listener.OnPurchaseSucceeded(pendingProduct);
            }
            else
            {
                var msg = info.msg;
                // A failure with a null or empty msg gets a fixed default message before it
                // reaches the listener.
                if (string.IsNullOrEmpty(msg))
                {
                    msg = "支付失败";
                }

                listener.OnPurchaseFailed(pendingProduct, msg);
            }

            // Cleared after either outcome, so the next purchase starts with no pending product.
            pendingProduct = null;
        }

        private void OnGameExit(string json)
        {
            // args is the JSON text of a bool, such as "true", and is passed straight to the
            // listener.
            var quit = json.FromJson<bool>();

            listener.OnGameExit(quit);
        }

        /// <summary>
        /// Every call is posted to the UI thread through the activity, and the catch only covers
        /// the posting. The params values go to javaObject.Call as given, so their C# types decide
        /// which Java signature is matched.
        /// </summary>
        protected void SendToJava(string methodName, params object[] args)
        {
            try
            {
                mainActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                {
                    javaObject.Call(methodName, args);
                }));
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        /// <summary>
        /// Routes replies the same way as AndroidUtility: method picks the handler, args is handed
        /// over as a string, and unknown methods are logged only while enableDebug is set.
        /// </summary>
        protected void NotifyCallback(string json)
        {
            var javaMessage = json.FromJson<JavaMessage>();
            Action<string> action;

            if (messageHandlers.TryGetValue(javaMessage.method, out action))
            {
                action(javaMessage.args);
            }
            else if (enableDebug)
            {
                Debug.LogWarningFormat("Unhandled message, method={0}, args={1}", javaMessage.method, javaMessage.args);
            }
        }
    }
}
