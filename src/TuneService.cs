/*
 * Reports player identity, session starts and validated in-app purchases to the Tune SDK. Zenject
 * calls Initialize, which sets up the SDK and user IDs, then subscribes to three streams whose
 * subscriptions end with the root GameObject through AddTo. Each validated transaction becomes one
 * purchase event.
 */
using System;
using Zenject;
using UnityEngine;
using UnityEngine.Purchasing;
using TuneSDK;
using UniRx;

public class TuneService : IInitializable
{
    [Inject] BaseData baseData;
    [Inject] SessionService sessionService;
    [Inject] IAPService iap;
    [Inject("Root")] GameObject root;

    public void Initialize()
    {
        Tune.Init("YOUR_ADVERTISER_ID", "YOUR_CONVERSION_KEY");
        // The existing-user flag is set before the session subscription begins measuring.
        if(baseData.TuneIsOldUser)
            Tune.SetExistingUser(true);
        
        Tune.SetUserId(baseData.playerId);
        baseData.FBId.Subscribe(fbid => Tune.SetFacebookUserId(fbid)).AddTo(root);
        sessionService.newSession.Subscribe(_ => Tune.MeasureSession()).AddTo(root);
        iap.IAPValidated.Select(s => toTUNEPurchaseEvent(s)).Subscribe(t => Tune.MeasureEvent(t)).AddTo(root);
    }

    TuneEvent toTUNEPurchaseEvent(IAPTransactionState state)
    {
        var e = new TuneEvent("purchase");
        Product p = state.Product;
        e.eventItems = new TuneItem[] {
            new TuneItem {
                name = state.Item.Name,
                quantity = 1,
                unitPrice = (double)p.metadata.localizedPrice,
                revenue = (double)p.metadata.localizedPrice
            }
        };
        e.revenue = (double)p.metadata.localizedPrice;
        e.currencyCode = p.metadata.isoCurrencyCode;
        e.receipt = p.receipt;
        e.advertiserRefId = p.transactionID;
        return e;
    }
}
