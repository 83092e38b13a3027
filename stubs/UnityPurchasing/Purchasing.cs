// Stand-in for Unity IAP (UnityEngine.Purchasing), which is not available here: a plain billing stand-in that answers unpaid.
// Initialize builds the configured products and reports them on the next frame; every InitiatePurchase fails on the next
// frame with PaymentDeclined. A purchase is delivered only when a test calls StoreStandIn.DeliverPurchase.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription,
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown,
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown,
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending,
    }

    /// <summary>
    /// Empty here, unlike Unity IAP, whose extension provider offers GetExtension to reach
    /// store-specific extensions, so nothing can be asked of the store through it.
    /// </summary>
    public interface IExtensionProvider
    {
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }

        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public bool availableToPurchase { get; internal set; }
        public string receipt { get; internal set; }

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
        }
    }

    public class ProductCollection
    {
        readonly List<Product> _products;

        internal ProductCollection(List<Product> products)
        {
            _products = products;
        }

        public Product[] all { get { return _products.ToArray(); } }

        public Product WithID(string id)
        {
            return _products.Find(p => p.definition.id == id) ?? _products.Find(p => p.definition.storeSpecificId == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public class IDs
    {
        internal readonly Dictionary<string, string> byStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (var store in stores) byStore[store] = id;
        }
    }

    public class StandardPurchasingModule
    {
        // The store this stand-in plays: store-specific ids are taken from this store's entry.
        public const string StoreName = "GooglePlay";

        static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return _instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            // The module argument is ignored and a fresh empty builder is returned; in Unity IAP
            // the module decides which stores are configured.
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            return AddProduct(id, type, null);
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeId;
            if (storeIDs == null || !storeIDs.byStore.TryGetValue(StandardPurchasingModule.StoreName, out storeId)) storeId = id;
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, storeId, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var definitions = new List<ProductDefinition>(builder.products);
            StoreStandIn.NextFrame(() => StoreStandIn.CompleteInitialize(listener, definitions));
        }
    }

    public static class StoreStandIn
    {
        sealed class Controller : IStoreController, IExtensionProvider
        {
            public ProductCollection products { get; set; }

            public void InitiatePurchase(Product product)
            {
                _initiated.Add(product == null ? null : product.definition.id);
                var listener = _listener;
                NextFrame(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
            }

            public void ConfirmPendingPurchase(Product product)
            {
                _pending.Remove(product.definition.id);
                _confirmed.Add(product.definition.id);
            }
        }

        sealed class FrameRunner : MonoBehaviour
        {
        }

        static IStoreListener _listener;
        static Controller _controller;
        static FrameRunner _runner;
        static readonly List<string> _initiated = new List<string>();
        static readonly List<string> _pending = new List<string>();
        static readonly List<string> _confirmed = new List<string>();

        public static bool IsInitialized { get { return _controller != null; } }
        public static IReadOnlyList<string> InitiatedPurchases { get { return _initiated; } }
        public static IReadOnlyList<string> PendingPurchases { get { return _pending; } }
        public static IReadOnlyList<string> ConfirmedPurchases { get { return _confirmed; } }

        // Test-only: the store delivers a purchase of productId carrying receipt to the listener, as after a real payment.
        public static PurchaseProcessingResult DeliverPurchase(string productId, string receipt)
        {
            if (_controller == null) throw new InvalidOperationException("the store is not initialized");
            var product = _controller.products.WithID(productId);
            if (product == null) throw new ArgumentException("unknown product: " + productId);
            product.receipt = receipt;
            var result = _listener.ProcessPurchase(new PurchaseEventArgs(product));
            if (result == PurchaseProcessingResult.Pending && !_pending.Contains(product.definition.id)) _pending.Add(product.definition.id);
            return result;
        }

        public static void Reset()
        {
            _listener = null;
            _controller = null;
            _initiated.Clear();
            _pending.Clear();
            _confirmed.Clear();
        }

        internal static void CompleteInitialize(IStoreListener listener, List<ProductDefinition> definitions)
        {
            if (definitions.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            // Every configured product is marked purchasable and gets no metadata, price or
            // transaction id, unlike Unity IAP, where products carry localized metadata fetched
            // from the store.
            var products = definitions.ConvertAll(d => new Product(d) { availableToPurchase = true });
            _listener = listener;
            _controller = new Controller { products = new ProductCollection(products) };
            // The same object is handed over as both controller and extension provider, so
            // listeners receive an extension provider with no extensions.
            listener.OnInitialized(_controller, _controller);
        }

        internal static void NextFrame(Action action)
        {
            if (_runner == null)
            {
                var go = new GameObject("UnityPurchasing");
                Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<FrameRunner>();
            }
            _runner.StartCoroutine(RunNextFrame(action));
        }

        static IEnumerator RunNextFrame(Action action)
        {
            yield return null;
            action();
        }
    }
}
