// Stand-in for Unity IAP's purchasing flow (Unity IAP and the app stores are not here): a billing stand-in that answers every purchase unpaid.
// It initialises with the products the ConfigurationBuilder was given. Only a test may set StandInStore.PayPurchases; then a purchase is paid
// with a receipt the stand-in issues and remembers, and ProcessPurchase is called.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public enum InitializationFailureReason
    {
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        string GetTransactionReceiptForProduct(Product product);
    }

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
        internal readonly List<(string id, ProductType type, IDs ids)> m_Products = new List<(string, ProductType, IDs)>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            m_Products.Add((id, type, storeIDs));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener, builder);
            listener.OnInitialized(store, store);
        }
    }

    public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        // Set by tests only: when true, purchases are paid. The game never sets it.
        public static bool PayPurchases;

        static readonly Dictionary<string, (string productId, string transactionId)> s_Issued = new Dictionary<string, (string, string)>();
        static int s_Transactions;

        readonly IStoreListener m_Listener;

        internal StandInStore(IStoreListener listener, ConfigurationBuilder builder)
        {
            m_Listener = listener;
            string storeName = Application.platform == RuntimePlatform.IPhonePlayer ? AppleAppStore.Name : GooglePlay.Name;
            products = new ProductCollection(builder.m_Products.Select(p => new Product(
                new ProductDefinition(p.id, p.ids?.For(storeName) ?? p.id, p.type),
                new ProductMetadata("0.00", 0m, "USD"))).ToArray());
        }

        public ProductCollection products { get; }

        public void InitiatePurchase(Product product)
        {
            if (!PayPurchases)
            {
                m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            string transaction = "standin." + (++s_Transactions);
            string inner = JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "orderId", transaction }, { "packageName", Application.identifier }, { "productId", product.definition.storeSpecificId },
                { "purchaseTime", System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }, { "purchaseState", 0 }, { "purchaseToken", transaction }
            });
            string payload = JsonSerializer.Serialize(new Dictionary<string, string> { { "json", inner }, { "signature", "stand-in" } });
            string receipt = JsonSerializer.Serialize(new Dictionary<string, string> { { "Store", "StandIn" }, { "TransactionID", transaction }, { "Payload", payload } });
            s_Issued[receipt] = s_Issued[inner] = (product.definition.storeSpecificId, transaction);
            product.receipt = receipt;
            product.transactionID = transaction;
            m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public T GetExtension<T>()
        {
            return this is T extension ? extension : default;
        }

        public string GetTransactionReceiptForProduct(Product product)
        {
            return product.receipt;
        }

        // Whether this text is a receipt (or a receipt's inner purchase data) that the stand-in issued.
        internal static bool Issued(string text, out (string productId, string transactionId) purchase)
        {
            purchase = default;
            return text != null && s_Issued.TryGetValue(text, out purchase);
        }
    }
}
