/*
 * At injection it loads the IAP items by product id, registers each with Unity Purchasing as
 * consumable or not, and starts initialization. OnInitialized keeps the controller and copies the
 * localized prices and titles. BuyIAP marks a purchase as in progress, then fails at once if the
 * store is not ready or starts the store purchase, whose answer arrives through ProcessPurchase or
 * OnPurchaseFailed. Every outcome passes through Finish. IAPBundleRunner follows completed
 * purchases and refreshes the offered bundle every second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using Zenject;

/// <summary>
/// In-app purchases through Unity Purchasing. A paid purchase counts only when its receipt passes the
/// validator built from the tangles' data; every other answer ends in IAPNotCompleted.
/// </summary>
public class IAPService : IStoreListener
{
    /// <summary>The iap_items table by product id.</summary>
    public static Dictionary<string, IAPItem> Items = new Dictionary<string, IAPItem>();

    /// <summary>The application id the store's receipts name.</summary>
    private const string BundleId = "com.example.idlecity";

    [Inject] private Economies economies;
    [Inject] private PlayerData player;

    private readonly CrossPlatformValidator validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), BundleId);
    private IStoreController store;
    private IExtensionProvider extensions;
    private readonly ReactiveProperty<bool> productDataFetched = new ReactiveProperty<bool>(false);
    private readonly Subject<bool> purchaseInProgress = new Subject<bool>();
    private readonly Subject<IAPTransactionState> completed = new Subject<IAPTransactionState>();
    private readonly Subject<IAPTransactionState> notCompleted = new Subject<IAPTransactionState>();
    private readonly Subject<IAPTransactionState> validated = new Subject<IAPTransactionState>();

    public bool HasSale => Items.Values.Any(i => i.OnSale);
    public IObservable<bool> ProductDataFetched => productDataFetched;
    public IObservable<bool> PurchaseInProgress => purchaseInProgress;
    public IObservable<IAPTransactionState> IAPCompleted => completed;
    public IObservable<IAPTransactionState> IAPNotCompleted => notCompleted;
    public IObservable<IAPTransactionState> IAPValidated => validated;

    [Inject]
    private void Init()
    {
        // Replaces the static table wholesale; a duplicate product id makes ToDictionary throw.
        Items = economies.IAPItems.ToDictionary(i => i.ProductID);
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (var item in Items.Values) {
            builder.AddProduct(item.ProductID, item.IAPType == IAPType.CONSUMABLE ? ProductType.Consumable : ProductType.NonConsumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        store = controller;
        this.extensions = extensions;
        foreach (var product in controller.products.all.Where(p => p.availableToPurchase)) {
            Items[product.definition.id].PriceStringOrNull = product.metadata.localizedPriceString;
            Items[product.definition.id].TitleOrNull = product.metadata.localizedTitle;
        }
        // Only success sets this; after a failed init, store stays null and each BuyIAP fails at
        // once.
        productDataFetched.Value = true;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("IAP init failed: " + error);
    }

    public void BuyIAP(IAPItem item, string source)
    {
        Debug.Log("BuyIAP " + item.ProductID + " from " + source);
        purchaseInProgress.OnNext(true);
        // Without a controller the purchase ends as Failed at once, still clearing the in-progress
        // flag.
        if (store == null) {
            Finish(notCompleted, new IAPTransactionState { Item = item, Status = "Failed" });
        } else {
            store.InitiatePurchase(item.ProductID);
        }
    }

    public void RestorePurchases()
    {
        extensions.GetExtension<IAppleExtensions>().RestoreTransactions(ok => Debug.Log("Restore purchases: " + ok));
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        var state = new IAPTransactionState { Item = Items[e.purchasedProduct.definition.id], Product = e.purchasedProduct };
        try {
            // Validate throws IAPSecurityException on a refused receipt; that path reports Failed
            // but still returns Complete, so the store does not deliver the transaction again.
            validator.Validate(e.purchasedProduct.receipt);
        } catch (IAPSecurityException ex) {
            Debug.Log("Receipt refused: " + ex.Message);
            state.Status = "Failed";
            Finish(notCompleted, state);
            return PurchaseProcessingResult.Complete;
        }
        state.Status = "Completed";
        // Only validated purchases count, and IAPValidated fires before IAPCompleted.
        player.PurchasesMade++;
        validated.OnNext(state);
        Finish(completed, state);
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Finish(notCompleted, new IAPTransactionState { Item = Items[product.definition.id], Product = product,
            Status = reason == PurchaseFailureReason.UserCancelled ? "Cancelled" : "Failed" });
    }

    private void Finish(Subject<IAPTransactionState> outcome, IAPTransactionState state)
    {
        // The flag clears first, so outcome subscribers already see no purchase running.
        purchaseInProgress.OnNext(false);
        outcome.OnNext(state);
    }
}

/// <summary>
/// Product is null when BuyIAP found the store not ready.
/// </summary>
public class IAPTransactionState
{
    public IAPItem Item;
    public Product Product;
    /// <summary>"Completed", "Failed" (declined, unavailable or receipt refused) or "Cancelled".</summary>
    public string Status;
}

/// <summary>
/// The special offer: the first bundle not bought yet, offered for its Hours; when the time is up the
/// offer starts again.
/// </summary>
public class IAPBundleRunner
{
    [Inject] private PlayerData player;
    [Inject] private Economies economies;
    [Inject] private TimeService time;
    [Inject] private IAPService iaps;
    [Inject(Id = "Root")] private GameObject root;

    private readonly ReactiveProperty<long> timeLeft = new ReactiveProperty<long>(0);

    /// <summary>Ticks left of the offer.</summary>
    public IObservable<long> OfferTimeLeft => timeLeft;

    [Inject]
    private void Init()
    {
        // Only a purchase of the bundle now on offer counts: it is recorded, the offer is cleared,
        // and Tick picks the next unbought bundle.
        iaps.IAPCompleted.Where(s => s.Item.ProductID == player.NextIAPBundleID.Value).Subscribe(s => {
            player.PurchasedIAPBundleIDs.Add(s.Item.ProductID);
            player.LastIAPBundlePurchased.Value = true;
            player.NextIAPBundleID.Value = null;
            Tick();
        }).AddTo(root);
        // Runs once now so the time left is right before the first interval.
        Tick();
        Observable.Interval(TimeSpan.FromSeconds(1)).Subscribe(_ => Tick()).AddTo(root);
    }

    private void Tick()
    {
        long now = time.NowTicks();
        var bundle = economies.IAPBundles.Find(b => b.ID == player.NextIAPBundleID.Value);
        // The next offer is the first unbought bundle in table order, so an expired, unbought
        // bundle comes back with a fresh timestamp.
        if (bundle == null || now >= End(bundle)) {
            bundle = economies.IAPBundles.Find(b => !player.PurchasedIAPBundleIDs.Contains(b.ID));
            if (bundle == null) {
                // Once every bundle is bought, no offer runs.
                timeLeft.Value = 0;
                return;
            }
            player.NextIAPBundleID.Value = bundle.ID;
            player.IAPBundleTimeStamp.Value = now;
            player.LastIAPBundlePurchased.Value = false;
        }
        // A 2-hour bundle started 30 minutes ago leaves 54,000,000,000 ticks.
        timeLeft.Value = End(bundle) - now;
    }

    private long End(IAPBundle bundle)
    {
        // For example, 0.5 hours adds 18,000,000,000 ticks to the timestamp.
        return player.IAPBundleTimeStamp.Value + (long) (bundle.Hours * TimeSpan.TicksPerHour);
    }
}
