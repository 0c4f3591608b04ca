/*
 * An IServiceProvider with no platform behind it: every purchase succeeds. The success is reported
 * to the listener on the next Update rather than inside the Purchase call. The provider creates
 * itself on demand and survives scene loads. Setup must be called before the first purchase
 * resolves, because the queued action calls the listener.
 */
using System;
using UnityEngine;

namespace Gravity.Platform
{
    public class DummyServiceProvider : MonoBehaviour, IServiceProvider
    {
        private IServiceProviderListener listener;
        private ProductDataCollection productCollection;

        /// <summary>
        /// Holds at most one queued result. A second Purchase before the next Update replaces the
        /// first, so only the latest product is reported.
        /// </summary>
        private Action pendingAction;
        private bool enableDebug;

        #region 单例

        private static DummyServiceProvider instance;
        public static DummyServiceProvider Instance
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

        private static DummyServiceProvider CreateInstance()
        {
            var gameObject = new GameObject("DummyServiceProvider");
            var provider = gameObject.AddComponent<DummyServiceProvider>();

            return provider;
        }

        #region IServiceProvider

        public bool IsReady
        {
            // Always true, so the manager never reports a not-ready failure for this provider.
            get { return true; }
        }
        
        #endregion

        #endregion

        void Awake()
        {
            Debug.Log("Created DummyServiceProvider");

            DontDestroyOnLoad(gameObject);
        }

        void Update()
        {
            // Running the action in Update delivers the success on the main thread, one frame
            // after Purchase returns.
            if (pendingAction != null)
            {
                pendingAction();
                pendingAction = null;
            }
        }

        #region IServiceProvider

        public void Setup(IServiceProviderListener listener, ProductDataCollection collection)
        {
            this.listener = listener;
            productCollection = collection;
        }

        public void Purchase(Product product)
        {
            if (enableDebug)
            {
                Debug.LogFormat("Purchase product={0}", product.ToJson());
            }

            pendingAction = () => {
                listener.OnPurchaseSucceeded(product);
            };
        }

        public void RestorePurchase()
        {
        }

        #endregion

    }
}
