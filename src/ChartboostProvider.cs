/*
 * Adapts the Chartboost SDK to the ad provider interface, tracking interstitial readiness in a
 * reactive flag and showing interstitials as observables. Init must run first: it turns off
 * auto-caching, so TryToCache has to request ads, and it keeps the flag updated until the injected
 * root object is destroyed. Show pauses game time and audio while the ad is on screen.
 */
using UnityEngine;
using UniRx;
using UnityEngine.Advertisements;
using System;
using ChartboostSDK;
using Zenject;
using CBLocation = ChartboostSDK.CBLocation;

public class ChartboostProvider : AdProvider
{
    ReactiveProperty<bool> adsReady = new ReactiveProperty<bool>(false);

    [Inject(Id = "Root")] GameObject root;
    
    public ReactiveProperty<bool> AdsReady()
    {
        return this.adsReady;
    }

    public AdNetwork GetId()
    {
        return AdNetwork.ChartBoost;
    }

    public void Init()
    {
        Chartboost.setAutoCacheAds(false);

        Chartboost.didCacheInterstitial += (CBLocation location) =>
        {
            adsReady.Value = true;
        };

        // Polls every two seconds so the flag also drops back to false once the cached ad is gone;
        // only changes are pushed.
        Observable.Interval(TimeSpan.FromSeconds(2l))
            .Select(_ => Chartboost.hasInterstitial(CBLocation.Default))
            .DistinctUntilChanged()
            .Subscribe(rdy => adsReady.Value = rdy)
            .AddTo(root);
    }

    public void TryToCache()
    {
        Chartboost.cacheInterstitial(CBLocation.Default);
    }

    public IObservable<AdService.V2PShowResult> Show()
    {
        // Availability is checked when Show is called, not on subscription; with no cached ad the
        // result is an immediate Failed.
        return Chartboost.hasInterstitial(CBLocation.Default) 
            ? Observable.Create<AdService.V2PShowResult>((IObserver<AdService.V2PShowResult> subscriber) =>
            {
                Action<CBLocation> listener = null;
                // Restores time and audio, reports Finished, then detaches itself so a later close
                // does not reach this subscriber.
                listener = (CBLocation location) => {
                    Time.timeScale = 1;
                    AudioListener.pause = false;
                    subscriber.OnNext(AdService.V2PShowResult.Finished);
                    subscriber.OnCompleted();
                    if (listener != null)
                        Chartboost.didCloseInterstitial -= listener;
                };
                Chartboost.didCloseInterstitial += listener;
                Time.timeScale = 0;
                AudioListener.pause = true;
                adsReady.Value = false;
                Chartboost.showInterstitial(CBLocation.Default);
                // Disposing this does not cancel the ad or remove the close listener.
                return new BooleanDisposable();
            })
            : Observable.Return(AdService.V2PShowResult.Failed);
    }
}
