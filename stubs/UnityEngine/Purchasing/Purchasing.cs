// Stand-in for Unity IAP (UnityEngine.Purchasing): the store answers unpaid. It initializes with the products
// it is given, and every purchase asked of it fails; only a test's own call (UnityPurchasing.RaisePurchase) raises one.
// Callbacks come on the player loop.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Only Consumable exists here; Unity IAP also has NonConsumable and Subscription.
    /// </summary>
    public enum ProductType { Consumable }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason { PaymentDeclined }

    public interface IPurchasingModule { }

    public interface IExtensionProvider { }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
        void InitiatePurchase(Product product);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

        /// <summary>
        /// The modules are ignored here; in Unity IAP they decide which store the configuration
        /// targets.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule module, params IPurchasingModule[] modules)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public ProductType type { get; private set; }

        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
        }
    }

    public class ProductCollection
    {
        public Product[] all { get; private set; }

        internal ProductCollection(Product[] all)
        {
            this.all = all;
        }

        public Product WithID(string id)
        {
            return all.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }
    }

    public class UnityPurchasing : IStoreController, IExtensionProvider
    {
        private static UnityPurchasing _Store;
        private readonly IStoreListener _listener;

        public ProductCollection products { get; private set; }

        private UnityPurchasing(IStoreListener listener, ConfigurationBuilder builder)
        {
            _listener = listener;
            products = new ProductCollection(builder.Products.Select(d => new Product(d)).ToArray());
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            _Store = new UnityPurchasing(listener, builder);
            EngineHost.RunOnMainThread(() => listener.OnInitialized(_Store, _Store));
        }

        public void InitiatePurchase(string productId)
        {
            InitiatePurchase(products.WithID(productId));
        }

        public void InitiatePurchase(Product product)
        {
            Debug.Log("Store: purchase of " + (product == null ? "an unknown product" : product.definition.id) + " is not paid.");
            EngineHost.RunOnMainThread(() => _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
        }

        // Only a test calls this: the store itself never completes a purchase.
        public static PurchaseProcessingResult RaisePurchase(string productId, string transactionID, string receipt)
        {
            Product product = _Store.products.WithID(productId);
            product.transactionID = transactionID;
            product.receipt = receipt;
            // The listener's answer only goes back to the test: a Pending result is not held and
            // delivered again, as Unity IAP does on its next initialization.
            return _Store._listener.ProcessPurchase(new PurchaseEventArgs(product));
        }
    }
}
