// Stands in for Unity IAP: a store that initialises with the registered products and declines every purchase unless a test approves the next one.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public class StandardPurchasingModule
    {
        // Every product's price in the stand-in store.
        public const string DefaultPrice = "$0.99";

        // Set only by a test: the next purchase of a known product is approved (ProcessPurchase) instead of declined.
        public static bool TestApprovesNextPurchase;

        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        /// <summary>
        /// The module argument is ignored, unlike Unity, whose builder takes its store
        /// configuration from the module.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.Add(new ProductDefinition { id = id, type = type });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store { listener = listener };
            // Every product gets the fixed price at once and no store is asked, unlike Unity,
            // which fetches each product's metadata from the store.
            store.products.all = builder.definitions.ConvertAll(d => new Product { definition = d, metadata = new ProductMetadata { localizedPriceString = StandardPurchasingModule.DefaultPrice } }).ToArray();
            Engine.Later(() => listener.OnInitialized(store, store));
        }

        class Store : IStoreController, IExtensionProvider
        {
            internal IStoreListener listener;
            public ProductCollection products { get; } = new ProductCollection();

            public void InitiatePurchase(string productId)
            {
                var product = Array.Find(products.all, p => p.definition.id == productId);
                Engine.Later(() =>
                {
                    if (product == null)
                        listener.OnPurchaseFailed(new Product { definition = new ProductDefinition { id = productId }, metadata = new ProductMetadata() }, PurchaseFailureReason.ProductUnavailable);
                    else if (StandardPurchasingModule.TestApprovesNextPurchase)
                    {
                        StandardPurchasingModule.TestApprovesNextPurchase = false;
                        // The returned PurchaseProcessingResult is ignored, so a Pending purchase
                        // is never delivered again, unlike Unity, which repeats it until it is
                        // confirmed.
                        listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                    }
                    else
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                });
            }
        }
    }
}
