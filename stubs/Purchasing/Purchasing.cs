// Stands in for Unity IAP (UnityEngine.Purchasing): a store that prices the products it knows and answers every purchase unpaid unless a test pays.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using UniRx;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Lacks Subscription, which Unity IAP's ProductType also has.
    /// </summary>
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }

    /// <summary>
    /// Only NoProductsAvailable is defined here; Unity IAP also reports PurchasingUnavailable and
    /// AppNotKnown.
    /// </summary>
    public enum InitializationFailureReason
    {
        NoProductsAvailable
    }

    /// <summary>
    /// A subset: Unity IAP also has reasons such as PurchasingUnavailable, SignatureInvalid,
    /// DuplicateTransaction and Unknown.
    /// </summary>
    public enum PurchaseFailureReason
    {
        ExistingPurchasePending,
        ProductUnavailable,
        UserCancelled,
        PaymentDeclined
    }

    /// <summary>
    /// Pending is absent, so a listener cannot hold a purchase open; in Unity IAP, returning
    /// Pending keeps the transaction until ConfirmPendingPurchase is called.
    /// </summary>
    public enum PurchaseProcessingResult
    {
        Complete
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

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; } = "";
        public string localizedTitle { get; internal set; } = "";
        public decimal localizedPrice { get; internal set; }
        public string isoCurrencyCode { get; internal set; } = "";
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
        public bool hasReceipt => receipt != null;
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }

        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        public HashSet<ProductDefinition> products { get; } = new HashSet<ProductDefinition>();

        /// <summary>
        /// Both module arguments are ignored; in Unity IAP the modules choose the store
        /// implementation.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>The store answers on the next frame.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener, builder.products);
            Observable.NextFrame().Subscribe(_ =>
            {
                if (store.products.all.Any(p => p.availableToPurchase))
                {
                    listener.OnInitialized(store, store);
                }
                else
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                }
            });
        }
    }

    /// <summary>
    /// The store behind UnityPurchasing: products in Catalog are on sale (USD), others unavailable. A purchase is
    /// answered on the next frame, unpaid (PaymentDeclined) unless PayNextPurchase was set; a paid one goes to
    /// ProcessPurchase with a receipt (which no validator accepts).
    /// </summary>
    public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        public static readonly Dictionary<string, (decimal Price, string Title)> Catalog = new Dictionary<string, (decimal, string)>
        {
            ["com.selnevan.city.iap1"] = (0.99m, "100 Gems"),
            ["com.selnevan.city.iap2"] = (1.99m, "250 Gems"),
            ["com.selnevan.city.iap3"] = (4.99m, "600 Gems"),
            ["com.selnevan.city.iap4"] = (9.99m, "1400 Gems"),
            ["com.selnevan.city.iap5"] = (19.99m, "4000 Gems"),
            ["com.selnevan.city.bundle1"] = (2.99m, "Starter Bundle"),
        };

        /// <summary>Test-only: the next purchase is paid (then it resets).</summary>
        public static bool PayNextPurchase;

        static int transactions;
        readonly IStoreListener listener;
        Product inProgress;

        public ProductCollection products { get; }

        internal StandInStore(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
        {
            this.listener = listener;
            // The price string is built here as a dollar sign and two decimals, whatever the
            // device culture; Unity IAP takes localizedPriceString as the store formats it.
            products = new ProductCollection { all = definitions.Select(d => Catalog.TryGetValue(d.id, out var entry)
                ? new Product { definition = d, availableToPurchase = true, metadata = new ProductMetadata
                {
                    localizedPrice = entry.Price,
                    localizedPriceString = "$" + entry.Price.ToString("0.00", CultureInfo.InvariantCulture),
                    localizedTitle = entry.Title,
                    isoCurrencyCode = "USD"
                } }
                : new Product { definition = d, metadata = new ProductMetadata() }).ToArray() };
        }

        public void InitiatePurchase(string productId) => InitiatePurchase(products.WithID(productId));

        public void InitiatePurchase(Product product)
        {
            if (inProgress != null)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
                return;
            }
            inProgress = product;
            Observable.NextFrame().Subscribe(_ =>
            {
                inProgress = null;
                if (!product.availableToPurchase || !PayNextPurchase)
                {
                    listener.OnPurchaseFailed(product, product.availableToPurchase ? PurchaseFailureReason.PaymentDeclined : PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                PayNextPurchase = false;
                product.transactionID = "standin-" + ++transactions;
                product.receipt = JsonSerializer.Serialize(new { Store = "StandInStore", TransactionID = product.transactionID, Payload = product.definition.id });
                listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            });
        }

        public T GetExtension<T>() where T : IStoreExtension => (T)(IStoreExtension)this;

        /// <summary>On the next frame, paid products that are not consumables go to ProcessPurchase again.</summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            Observable.NextFrame().Subscribe(_ =>
            {
                foreach (var product in products.all.Where(p => p.hasReceipt && p.definition.type != ProductType.Consumable))
                {
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                }
                callback(true);
            });
        }
    }
}
