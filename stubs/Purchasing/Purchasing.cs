// Stand-in for Unity IAP's UnityEngine.Purchasing: a billing stand-in. The store initialises with the products it
// is given (in a later frame, as Unity IAP does) and every purchase ends in OnPurchaseFailed as unpaid
// (PaymentDeclined); only a test's own call (StandIn.Billing.NextPurchaseSucceeds) lets the next purchase through to
// ProcessPurchase.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;
using UnityEngine.StandIn;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable
    }

    /// <summary>Store-specific ids of a product: store name to the id in that store.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> m_Ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores) m_Ids[store] = id;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => m_Ids.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; } = "";
        public string isoCurrencyCode { get; } = "";
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly Product[] m_Products;

        internal ProductCollection(Product[] products)
        {
            m_Products = products;
        }

        public Product[] all => m_Products;

        public Product WithID(string id) => m_Products.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider
    {
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        void OnInitializeFailed(InitializationFailureReason error, string message);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IDetailedStoreListener : IStoreListener
    {
        void OnPurchaseFailed(Product product, PurchaseFailureDescription failureDescription);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule s_Instance = new StandardPurchasingModule();

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance() => s_Instance;
    }

    public class ConfigurationBuilder
    {
        private readonly List<(string id, ProductType type, IDs ids)> m_Products = new List<(string, ProductType, IDs)>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            m_Products.RemoveAll(p => p.id == id);
            m_Products.Add((id, type, storeIDs));
            return this;
        }

        internal IEnumerable<(string id, ProductType type, IDs ids)> Products => m_Products;
    }

    public static class UnityPurchasing
    {
        /// <summary>Initialises the store with the builder's products; the listener hears of it in a later frame.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = builder.Products.Select(p =>
            {
                // The Windows player has no app store of its own: the product's own id is the store id.
                string storeId = p.id;
                return new Product(new ProductDefinition(p.id, storeId, p.type), new ProductMetadata());
            }).ToArray();
            Frames.RunOnMainThread(() =>
            {
                if (products.Length == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable, "No product is available for purchase.");
                    return;
                }
                var controller = new StoreController(listener, new ProductCollection(products));
                global::StandIn.Billing.Controller = controller;
                listener.OnInitialized(controller, controller);
            });
        }
    }

    internal sealed class StoreController : IStoreController, IExtensionProvider
    {
        private readonly IStoreListener m_Listener;
        private Product m_InFlight;

        internal StoreController(IStoreListener listener, ProductCollection products)
        {
            m_Listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; }

        internal readonly List<Product> Pending = new List<Product>();

        public void InitiatePurchase(Product product)
        {
            if (product == null || !product.availableToPurchase || products.WithID(product.definition.id) == null)
            {
                Fail(product, PurchaseFailureReason.ProductUnavailable);
                return;
            }
            if (m_InFlight != null || Pending.Contains(product))
            {
                Fail(product, PurchaseFailureReason.ExistingPurchasePending);
                return;
            }
            bool paid = global::StandIn.Billing.TakePayment(product.definition.id);
            m_InFlight = product;
            Frames.RunOnMainThread(() =>
            {
                m_InFlight = null;
                if (!paid)
                {
                    Fail(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.transactionID = "standin-" + Guid.NewGuid().ToString("N");
                product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"\"}";
                global::StandIn.Billing.Record(product.definition.id, product.transactionID);
                if (m_Listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending)
                    Pending.Add(product);
                else
                    global::StandIn.Billing.Confirm(product.transactionID);
            });
        }

        public void ConfirmPendingPurchase(Product product)
        {
            if (product != null && Pending.Remove(product))
                global::StandIn.Billing.Confirm(product.transactionID);
        }

        private void Fail(Product product, PurchaseFailureReason reason)
        {
            Frames.RunOnMainThread(() =>
            {
                if (m_Listener is IDetailedStoreListener detailed)
                    detailed.OnPurchaseFailed(product, new PurchaseFailureDescription());
                else
                    m_Listener.OnPurchaseFailed(product, reason);
            });
        }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }

    public class PurchaseFailureDescription
    {
    }
}
