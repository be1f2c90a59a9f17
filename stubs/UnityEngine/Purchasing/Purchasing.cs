// Stand-in for Unity IAP (UnityEngine.Purchasing, UnityEngine.Purchasing.Extension): a billing stand-in that
// answers unpaid. Initialization succeeds with the products the game added (no prices: 0 and empty strings), but
// every purchase ends in OnPurchaseFailed (PaymentDeclined), nothing is owned and a restore restores nothing.
// Only a test may approve one purchase, through UnityPurchasing.ApproveNextPurchaseForTest.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule { }

    public interface IStoreExtension { }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, PaymentDeclined, UserCancelled, Unknown }

    public enum PurchaseProcessingResult { Complete, Pending }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }

        internal ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            storeSpecificId = id;
            this.type = type;
        }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get { return 0m; } }
        public string localizedPriceString { get { return ""; } }
        public string isoCurrencyCode { get { return ""; } }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get { return true; } }
        /// <summary>Null: nothing is owned. Only a purchase a test approved carries a receipt.</summary>
        public string receipt { get; internal set; }

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata();
        }
    }

    public class ProductCollection
    {
        readonly List<Product> m_products;

        internal ProductCollection(List<Product> products) { m_products = products; }

        public Product WithID(string id) { return m_products.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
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

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> m_products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (m_products.Find(p => p.id == id) == null) m_products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Stand-in only, set by a test and by nothing else: the next purchase is paid. InitiatePurchase then hands it
        /// to ProcessPurchase with a receipt that CrossPlatformValidator accepts once, and clears this switch.
        /// </summary>
        public static bool ApproveNextPurchaseForTest;

        /// <summary>Receipts of approved purchases not yet validated, with their product and transaction ids.</summary>
        internal static readonly Dictionary<string, (string productId, string transactionId)> s_approvedReceipts =
            new Dictionary<string, (string, string)>();

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store(listener, builder.m_products);
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener m_listener;

            public ProductCollection products { get; private set; }

            public Store(IStoreListener listener, List<ProductDefinition> definitions)
            {
                m_listener = listener;
                products = new ProductCollection(definitions.ConvertAll(d => new Product(d)));
            }

            public void InitiatePurchase(Product product)
            {
                if (product == null) return;
                if (!ApproveNextPurchaseForTest)
                {
                    Console.WriteLine("Unity IAP: the purchase of " + product.definition.id + " is declined (billing stand-in)");
                    m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                ApproveNextPurchaseForTest = false;
                string transactionId = Guid.NewGuid().ToString("N");
                string receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + transactionId + "\",\"Payload\":\"" + product.definition.id + "\"}";
                lock (s_approvedReceipts) s_approvedReceipts[receipt] = (product.definition.id, transactionId);
                product.receipt = receipt;
                if (m_listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
                    product.receipt = null;
            }

            public T GetExtension<T>() where T : IStoreExtension { return this is T extension ? extension : default(T); }

            public void RestoreTransactions(Action<bool> callback) { callback?.Invoke(true); }
        }
    }
}
