// Stand-in for the Unity IAP plug-in (UnityEngine.Purchasing): no store is reached. Initialize
// answers the listener's OnInitialized on the next frame with the products it was given (each
// available to purchase, without a receipt), and every purchase answers OnPurchaseFailed with
// PaymentDeclined on the next frame: nothing is ever paid, so ProcessPurchase is never called.
// Apple's RestoreTransactions answers false (no store) on the next frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, UserCancelled, PaymentDeclined, Unknown }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    /// <summary>What the game implements to hear from the store.</summary>
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    /// <summary>The platform stores' product ids: <c>new IDs { { "id", "GooglePlay" } }</c>.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> m_dStoreIds = new Dictionary<string, string>();

        /// <summary>The product is called id in each of the named stores.</summary>
        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores) m_dStoreIds[store] = id;
        }

        /// <summary>The id that the named store uses, or null.</summary>
        internal string this[string store] { get { string id; return m_dStoreIds.TryGetValue(store, out id) ? id : null; } }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return m_dStoreIds.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class StandardPurchasingModule
    {
        static readonly StandardPurchasingModule s_pInstance = new StandardPurchasingModule();
        StandardPurchasingModule() { }
        public static StandardPurchasingModule Instance() { return s_pInstance; }
    }

    /// <summary>The products the game asks the store for.</summary>
    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> m_lProducts = new List<ProductDefinition>();

        ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type) { return AddProduct(id, type, null); }

        /// <summary>Adds the product; its store-specific id is the one given for "GooglePlay" (the stand-in's platform is Android).</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeId = storeIDs == null ? null : storeIDs["GooglePlay"];
            m_lProducts.RemoveAll(p => p.id == id);
            m_lProducts.Add(new ProductDefinition(id, storeId ?? id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId ?? id;
            this.type = type;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class Product
    {
        public Product(ProductDefinition definition, bool availableToPurchase, string receipt = null)
        {
            this.definition = definition;
            this.availableToPurchase = availableToPurchase;
            this.receipt = receipt;
        }

        public ProductDefinition definition { get; private set; }
        public bool availableToPurchase { get; private set; }
        /// <summary>The store's receipt of a purchase; null unless the store paid (the stand-in's store never does).</summary>
        public string receipt { get; private set; }
    }

    public class ProductCollection
    {
        readonly Product[] m_aProducts;
        public ProductCollection(Product[] products) { m_aProducts = products ?? new Product[0]; }

        /// <summary>The product with this id, or null.</summary>
        public Product WithID(string id)
        {
            foreach (Product p in m_aProducts) if (p.definition.id == id) return p;
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public static class UnityPurchasing
    {
        /// <summary>On the next frame, hands the listener a controller holding the builder's products.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            List<Product> products = new List<Product>();
            foreach (ProductDefinition d in builder.m_lProducts) products.Add(new Product(d, true));
            StandInStore store = new StandInStore(listener, new ProductCollection(products.ToArray()));
            StandIn.Player.NextFrame(() => listener.OnInitialized(store, store));
        }
    }

    /// <summary>The store that answers every purchase as failed (unpaid).</summary>
    sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener m_pListener;

        internal StandInStore(IStoreListener listener, ProductCollection products)
        {
            m_pListener = listener;
            this.products = products;
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(Product product)
        {
            PurchaseFailureReason reason = product != null && products.WithID(product.definition.id) != null
                ? PurchaseFailureReason.PaymentDeclined : PurchaseFailureReason.ProductUnavailable;
            StandIn.Player.NextFrame(() => m_pListener.OnPurchaseFailed(product, reason));
        }

        /// <summary>Nothing is ever pending.</summary>
        public void ConfirmPendingPurchase(Product product) { }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T ? (T)(object)this : default(T);
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            if (callback != null) StandIn.Player.NextFrame(() => callback(false));
        }
    }
}
