// Stand-in for the in-app store plug-in (UnityEngine.Purchasing): no store is reachable, so purchases go unpaid unless a test pays them, and no receipt validates.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum InitializationFailureReason { PurchasingUnavailable }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { PaymentDeclined }

    /// <summary>Test hooks: whether purchases are paid, and the prices the store reports.</summary>
    public static class StandInStore
    {
        public static bool PaysPurchases;
        internal static Dictionary<string, ProductMetadata> m_Prices = new Dictionary<string, ProductMetadata>();

        public static void SetPrice(string productId, string localizedPriceString, decimal localizedPrice)
        {
            m_Prices[productId] = new ProductMetadata { localizedPriceString = localizedPriceString, localizedPrice = localizedPrice };
        }

        public static void Reset()
        {
            PaysPurchases = false;
            m_Prices.Clear();
        }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IGooglePlayConfiguration
    {
        void SetPublicKey(string key);
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; internal set; }
        public string localizedPriceString { get; internal set; } = "";
        public string isoCurrencyCode { get; internal set; } = "";
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        /// <summary>
        /// Always true in this stub; Unity IAP reports whether the store offers the product.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }

        public ProductMetadata metadata
        {
            get
            {
                ProductMetadata price;
                return StandInStore.m_Prices.TryGetValue(definition.id, out price) ? price : new ProductMetadata();
            }
        }
    }

    public class ProductCollection
    {
        internal readonly List<Product> m_Products = new List<Product>();

        public Product[] all { get { return m_Products.ToArray(); } }

        public Product WithID(string id)
        {
            return m_Products.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    /// <summary>Store-specific ids of a product: store name -> id.</summary>
    public class IDs : IEnumerable
    {
        readonly Dictionary<string, string> m_Ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
            {
                m_Ids[store] = id;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return m_Ids.GetEnumerator();
        }
    }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class GooglePlay { public const string Name = "GooglePlay"; }
    public static class WinRT { public const string Name = "WinRT"; }
    public static class AmazonApps { public const string Name = "AmazonAppStore"; }

    public class StandardPurchasingModule
    {
        static readonly StandardPurchasingModule s_Instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return s_Instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly ProductCollection m_Products = new ProductCollection();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public T Configure<T>()
        {
            // Gives the Google Play configuration whatever T is asked for, so any other T throws
            // InvalidCastException; Unity IAP returns the configuration of the requested type.
            return (T)(object)new GooglePlayConfiguration();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            m_Products.m_Products.Add(new Product { definition = new ProductDefinition { id = id } });
            return this;
        }

        class GooglePlayConfiguration : IGooglePlayConfiguration
        {
            public void SetPublicKey(string key)
            {
            }
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Answers OnInitialized at once with the builder's products.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StoreController controller = new StoreController { m_Listener = listener, products = builder.m_Products };
            // Called synchronously inside Initialize in this stub, unlike Unity IAP, which answers
            // later once the store replies, or calls OnInitializeFailed.
            listener.OnInitialized(controller, controller);
        }

        class StoreController : IStoreController, IExtensionProvider, IAppleExtensions
        {
            public IStoreListener m_Listener;
            int m_Transactions;

            public ProductCollection products { get; set; }

            public void InitiatePurchase(Product product)
            {
                if (!StandInStore.PaysPurchases)
                {
                    m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.transactionID = "standin-" + (++m_Transactions);
                product.receipt = "unsigned receipt " + product.transactionID;
                m_Listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return (T)(object)this;
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                // Reports success at once without restoring anything, unlike Unity IAP, which
                // replays earlier purchases through ProcessPurchase first.
                callback(true);
            }
        }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public interface IStoreExtension
    {
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public static class GooglePlayTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }

    public static class AppleTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }

    /// <summary>Holds no store key, so it refuses every receipt.</summary>
    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        /// <summary>
        /// Always throws in this stub and returns nothing, unlike Unity IAP's validator, which
        /// checks the receipt's signature and returns the parsed receipts.
        /// </summary>
        public void Validate(string receipt)
        {
            throw new IAPSecurityException("No store key to check the receipt against.");
        }
    }
}
