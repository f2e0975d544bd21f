// Stand-in for Unity In-App Purchasing (UnityEngine.Purchasing and .Extension). The store
// initialises with the products the game adds, priced from its price list (TestStore.Prices), and
// answers unpaid: every purchase fails and no product holds a receipt. Only a test's own call to
// TestStore.CompletePurchase makes one succeed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule { }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, Subscription }
    public enum InitializationFailureReason { }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum PurchaseProcessingResult { Complete }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
        internal ProductDefinition(string id, ProductType type) { this.id = id; storeSpecificId = id; this.type = type; }
    }

    public class ProductMetadata
    {
        private readonly string _id;
        internal ProductMetadata(string id) { _id = id; }
        /// <summary>The price the store's price list holds for the product; "" for a product it does not list.</summary>
        public string localizedPriceString => TestStore.Prices.TryGetValue(_id, out var price) ? price : "";
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase => true;
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
        internal DateTime purchaseTime;
        internal Product(ProductDefinition definition) { this.definition = definition; metadata = new ProductMetadata(definition.id); }
    }

    public class ProductCollection
    {
        private readonly List<Product> _products = new List<Product>();
        public Product[] all => _products.ToArray();
        public Product WithID(string id) => _products.FirstOrDefault(p => p.definition.id == id);
        internal void Add(ProductDefinition d) { if (WithID(d.id) == null) _products.Add(new Product(d)); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void FetchAdditionalProducts(HashSet<ProductDefinition> additionalProducts, Action successCallback, Action<InitializationFailureReason> failCallback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule Module = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() => Module;
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new TestStore(listener, builder.Products);
            Console.WriteLine("[Purchasing] store initialised with " + store.products.all.Length + " products");
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>
    /// The stand-in store that UnityPurchasing.Initialize hands to the game. A purchase it is asked
    /// for fails as unpaid. CompletePurchase is for tests alone: nothing in the game calls it.
    /// </summary>
    public class TestStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        public static TestStore Current { get; private set; }
        /// <summary>The store's price list (product id to the price it shows), as its console holds it for the
        /// app: the start fills it from the game's own package data; a test may set one.</summary>
        public static readonly Dictionary<string, string> Prices = new Dictionary<string, string>();

        private readonly IStoreListener _listener;
        public ProductCollection products { get; } = new ProductCollection();

        internal TestStore(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
        {
            _listener = listener;
            foreach (var d in definitions) products.Add(d);
            Current = this;
        }

        public void InitiatePurchase(Product product)
        {
            Console.WriteLine("[Purchasing] purchase of " + product?.definition.id + ": not paid");
            _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }

        public void FetchAdditionalProducts(HashSet<ProductDefinition> additionalProducts, Action successCallback, Action<InitializationFailureReason> failCallback)
        {
            foreach (var d in additionalProducts) products.Add(d);
            successCallback?.Invoke();
        }

        public T GetExtension<T>() where T : IStoreExtension => this is T extension ? extension : default;

        /// <summary>Nothing was bought, so there is nothing to restore; the restore itself succeeds.</summary>
        public void RestoreTransactions(Action<bool> callback) => callback?.Invoke(true);

        /// <summary>Test hook: the product is bought as if paid and handed to the game's listener.</summary>
        public PurchaseProcessingResult CompletePurchase(string productId)
        {
            var product = products.WithID(productId) ?? throw new ArgumentException("No product " + productId);
            product.transactionID = "test-" + Guid.NewGuid().ToString("N");
            product.purchaseTime = DateTime.UtcNow;
            product.receipt = "{\"Store\":\"TestStore\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"\"}";
            return _listener.ProcessPurchase(new PurchaseEventArgs(product));
        }
    }

    public enum Result { True, False }

    /// <summary>Reads a subscription from its product: a product without a receipt was never bought.</summary>
    public class SubscriptionManager
    {
        private readonly Product _product;
        public SubscriptionManager(Product product, string introPriceJson) { _product = product; }
        public SubscriptionInfo getSubscriptionInfo() => new SubscriptionInfo(_product.receipt != null, _product.purchaseTime);
    }

    public class SubscriptionInfo
    {
        private readonly bool _bought;
        private readonly DateTime _purchased;
        internal SubscriptionInfo(bool bought, DateTime purchased) { _bought = bought; _purchased = purchased; }

        public Result getEntitlementStatus() => _bought ? Result.True : Result.False;
        public Result isExpired() => _bought ? Result.False : Result.True;
        public Result isCancelled() => Result.False;
        public Result isFreeTrial() => Result.False;
        public DateTime getPurchaseDate() => _purchased;
        /// <summary>The store gives no period, so the expiry reads as the purchase date.</summary>
        public DateTime getExpireDate() => _purchased;
    }
}
