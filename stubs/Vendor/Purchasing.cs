// Stand-in for Unity IAP, UnityEngine.Purchasing (plain: the store initialises at once and declines every purchase,
// answering OnPurchaseFailed(product, PaymentDeclined) on the next frame). There is no switch that makes it pay:
// another store can only come in through the public types, as a module of one's own (IPurchasingModule) handed
// to ConfigurationBuilder.Instance, whose IStoreController then answers the purchases.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }

    /// <summary>
    /// Unity IAP also has Pending, for a purchase finished later with ConfirmPendingPurchase; this
    /// stub has only Complete.
    /// </summary>
    public enum PurchaseProcessingResult { Complete }

    public enum PurchaseFailureReason
    {
        ProductUnavailable = 2, PaymentDeclined = 5
    }

    /// <summary>
    /// Empty in this stub, and the listener has no OnInitializeFailed, so initialisation cannot
    /// fail here; Unity IAP reports failures such as NoProductsAvailable.
    /// </summary>
    public enum InitializationFailureReason { }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IExtensionProvider
    {
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        /// <summary>
        /// Unity IAP's controller also takes a Product and has ConfirmPendingPurchase; this stub
        /// has only the id overload.
        /// </summary>
        void InitiatePurchase(string productId);
    }

    // A store: gives the controller that answers the listener's purchases of these products.
    public interface IPurchasingModule
    {
        /// <summary>
        /// Unity IAP's modules instead register a store through Configure(IPurchasingBinder); only
        /// this stub has a module build the controller itself.
        /// </summary>
        IStoreController CreateController(IStoreListener listener, ProductCollection products);
    }

    public class ProductDefinition
    {
        public string id { get; }
        public ProductType type { get; }

        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public bool availableToPurchase { get; }

        internal Product(ProductDefinition definition, bool availableToPurchase)
        {
            this.definition = definition;
            this.availableToPurchase = availableToPurchase;
        }
    }

    public class ProductCollection
    {
        public Product[] all { get; }

        internal ProductCollection(Product[] all)
        {
            this.all = all;
        }

        public Product WithID(string id)
        {
            foreach (var p in all)
                if (p.definition.id == id) return p;
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly IPurchasingModule module;
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        private ConfigurationBuilder(IPurchasingModule module)
        {
            this.module = module;
        }

        public static ConfigurationBuilder Instance(IPurchasingModule module)
        {
            return new ConfigurationBuilder(module);
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.RemoveAll(d => d.id == id);
            definitions.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Initialises at once: the builder's module makes the store controller and the listener gets it.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // Every product is marked available here; in Unity IAP, availability comes from the
            // store's answer.
            var products = builder.definitions.ConvertAll(d => new Product(d, true)).ToArray();
            var controller = builder.module.CreateController(listener, new ProductCollection(products));
            Debug.Log("UnityPurchasing: initialised with " + products.Length + " products");
            listener.OnInitialized(controller, new Extensions());
        }

        private class Extensions : IExtensionProvider
        {
        }
    }

    // The store of this build: it declines every purchase.
    public class StandardPurchasingModule : IPurchasingModule
    {
        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }

        public IStoreController CreateController(IStoreListener listener, ProductCollection products)
        {
            return new DecliningStore(listener, products);
        }

        private class DecliningStore : IStoreController
        {
            private readonly IStoreListener listener;

            public ProductCollection products { get; }

            public DecliningStore(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public void InitiatePurchase(Product product)
            {
                if (product == null) return;
                Debug.Log("Store: purchase of " + product.definition.id + " declined");
                VendorCallbacks.NextFrame(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
            }

            public void InitiatePurchase(string productId)
            {
                var product = products.WithID(productId);
                if (product != null)
                {
                    InitiatePurchase(product);
                    return;
                }
                Debug.Log("Store: unknown product " + productId);
                var unknown = new Product(new ProductDefinition(productId, ProductType.Consumable), false);
                VendorCallbacks.NextFrame(() => listener.OnPurchaseFailed(unknown, PurchaseFailureReason.ProductUnavailable));
            }
        }
    }
}
