/*
 * A scene component that owns the product table and one IServiceProvider, and acts as that
 * provider's listener. Awake creates the empty table and picks the provider. Init then hands both
 * to the provider through Setup, and must run before Purchase. Provider callbacks arrive through
 * the IServiceProviderListener methods and are re-raised as C# events, each skipped when nothing
 * is subscribed.
 */
using System;
using UnityEngine;

namespace Gravity.Platform
{
    public class ServiceProviderManager: MonoBehaviour, IServiceProviderListener
    {
        /// <summary>
        /// Set once in Awake to UCServiceProvider.Instance.
        /// </summary>
        private IServiceProvider currentSP;
        private ProductDataCollection products;

        #region 事件

        public event Action<Product> PurchaseSucceeded;
        public event Action<Product, string> PurchaseFailed;
        public event Action<Product> RestoreProductItem;
        public event Action<bool> GameExit;
        public event Action ShowGameExit;
        public event Action StoreInitCompleted;

        #endregion

        public ProductDataCollection Products
        {
            get { return products; }
        }

        private static ServiceProviderManager instance;
        public static ServiceProviderManager Instance
        {
            get
            {
                if (!instance)
                {
                    // FindObjectOfType ignores inactive objects, so this stays null, with a log
                    // line, while no active manager exists.
                    instance = FindObjectOfType(typeof(ServiceProviderManager)) as ServiceProviderManager;

                    if (!instance)
                    {
                        Debug.Log("Can not find PlatformManager instance");
                    }
                }

                return instance;
            }
        }

        void OnDisable()
        {
            // Cleared on disable so Instance does not return a disabled manager. Re-enabling does
            // not set it again, but the next Instance access finds it.
            instance = null;
        }

        void Awake()
        {
            instance = this;
            products = new ProductDataCollection();
            currentSP = CreateServiceProvider();
        }

        private IServiceProvider CreateServiceProvider()
        {
            IServiceProvider provider = null;

            // Accessing Instance creates the provider's GameObject if it does not exist yet.
            provider = Android.UCServiceProvider.Instance;

            return provider;
        }

        public void Init()
        {
            // Passes the same collection object, so products added later are seen by the provider.
            currentSP.Setup(this, products);
        }
        
        public void OnInitialized()
        {
            if (StoreInitCompleted != null)
            {
                StoreInitCompleted();
            }
        }

        public void RestorePurchases()
        {
            currentSP.RestorePurchase();
        }
        
        public void Purchase(Product product)
        {
            // A provider that is not ready fails the purchase through the same path as a provider
            // failure, with a fixed message.
            if (!currentSP.IsReady)
            {
                OnPurchaseFailed(product, "初始化失败，请稍后再试。");
                return;
            }

            currentSP.Purchase(product);
        }

        public void OnPurchaseFailed(Product product, string error)
        {
            if (PurchaseFailed != null)
            {
                PurchaseFailed(product, error);
            }
        }
        
        public void OnPurchaseSucceeded(Product product)
        {
            if (PurchaseSucceeded != null)
            {
                PurchaseSucceeded(product);
            }
        }

        public void OnRestoreProductItem(Product product)
        {
            if (RestoreProductItem != null)
            {
                RestoreProductItem(product);
            }
        }

        public void OnGameExit(bool quit)
        {
            if (GameExit != null)
            {
                GameExit(quit);
            }
        }

        public void OnShowGameExit()
        {
            if (ShowGameExit != null)
                ShowGameExit();
        }
    }
}
