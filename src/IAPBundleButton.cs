/*
 * Shows the bundle offer button only after a bundle has been available for OfferDelaySecs without
 * changing. It keeps the countdown text current, and Buy purchases the bundle the player is
 * currently offered.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Zenject;
using UniRx;

public class IAPBundleButton : MonoBehaviour
{
    [Inject(Id = "Root")]
    private GameObject Root;

    [Inject]
    private IAPBundleRunner BundleRunner;

    [Inject]
    private PlayerData Player;

    [Inject]
    private GameSettings Settings;

    [Inject]
    private IAPService IAPs;

    [SerializeField]
    private Text m_timerText;

    [Inject]
    protected void Init()
    {
        // Records the frame on which the bundle became available, or -1 when there is no bundle or
        // product data isn't fetched yet. The value arrives only after the delay.
        IObservable<int> offerIntent =
        Observable.CombineLatest(
            Player.NextIAPBundleID,
            IAPs.ProductDataFetched,
            (id, fetched) => fetched ? id : null
        )
        .Select(bundle => string.IsNullOrEmpty(bundle) ? -1 : Time.frameCount)
        .Delay(TimeSpan.FromSeconds(Settings.OfferDelaySecs));

        // The same signal without the delay, using -2 for "no bundle" so it can never equal the
        // delayed -1.
        IObservable<int> purchaseFrameIntent =
        Observable.CombineLatest(
            Player.NextIAPBundleID,
            IAPs.ProductDataFetched,
            (id, fetched) => fetched ? id : null
        )
        .Select(bundle => string.IsNullOrEmpty(bundle) ? -2 : Time.frameCount);

        // The button is active only when the delayed frame equals the latest undelayed one.
        // Example: a bundle appears on frame 100, and 100 arrives after the delay, so the button
        // shows. If the bundle changes on frame 150, 100 no longer matches 150, so the button
        // hides until 150 arrives.
        Observable.CombineLatest(
            purchaseFrameIntent,
            offerIntent,
            (a, b) => a == b
        )
        .TakeUntilDestroy(Root)
        .SubscribeToActive(gameObject)
        .AddTo(this);
    
        // Converts the remaining ticks into the short format, so 65 s shows "1m 5s ".
        BundleRunner.OfferTimeLeft
            .TakeUntilDestroy(Root)
            .Select(ticks => HudManager.formatSecondsShort((float)TimeSpan.FromTicks(ticks).TotalSeconds))
            .SubscribeToText(m_timerText)
            .AddTo(this);
    }

    public void Buy()
    {
        // Buys whichever bundle ID is current at click time and tags the purchase "bundle".
        IAPs.BuyIAP(IAPService.Items[Player.NextIAPBundleID.Value], "bundle");
    }
}
