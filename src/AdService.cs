using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Zenject;

public interface AdProvider
{
    ReactiveProperty<bool> AdsReady();
    AdNetwork GetId();
    void Init();
    void TryToCache();
    IObservable<AdService.V2PShowResult> Show();
}

/// <summary>
/// Shows rewarded ads through the Chartboost provider. A finished ad pays its placement; a failed or
/// skipped one goes to UIState.FailedAds.
/// </summary>
public class AdService
{
    public enum V2PShowResult { Finished, Failed, Skipped }

    [Inject] private UIState uiState;
    [Inject] private PlayerData player;
    [Inject] private NewsEventRunner newsRunner;
    [Inject] private FrequencyCaps caps;
    [Inject] private DiContainer container;
    [Inject(Id = "Root")] private GameObject root;

    private AdProvider provider;

    /// <summary>
    /// False until the provider reports readiness.
    /// </summary>
    public ReactiveProperty<bool> AdReady = new ReactiveProperty<bool>(false);

    [Inject]
    private void Init()
    {
        // Created through the container so its injected fields are filled. The provider is always
        // Chartboost.
        provider = container.Instantiate<ChartboostProvider>();
        provider.Init();
        // Init runs before subscribing and caching. The subscription lives until root is
        // destroyed.
        provider.AdsReady().Subscribe(r => AdReady.Value = r).AddTo(root);
        provider.TryToCache();
    }

    public void ShowAd(AdPlacement placement)
    {
        // Every call adds a subscription that lasts until root is destroyed.
        provider.Show().Subscribe(result => {
            if (result == V2PShowResult.Finished) {
                player.AdsInSession++;
                player.AdsInLifetime++;
                // Only finished ads count toward caps; skipped and failed ones never do.
                caps.Count(placement);
                if (placement == AdPlacement.NewsEvent) newsRunner.ActivateAvailable();
            } else {
                uiState.FailedAds.OnNext(result);
            }
            // A new cache is requested after every result, whatever its outcome.
            provider.TryToCache();
        }).AddTo(root);
    }
}

/// <summary>Caps how often a placement may show an ad: at most its cap within a day of the game's clock.</summary>
public class FrequencyCaps
{
    /// <summary>
    /// Only dailydouble is capped, at 1 per day. Every other placement is always enabled.
    /// </summary>
    private static readonly Dictionary<AdPlacement, int> DailyCaps = new Dictionary<AdPlacement, int> { { AdPlacement.dailydouble, 1 } };

    [Inject] private TimeService time;

    private readonly Dictionary<AdPlacement, List<long>> shows = new Dictionary<AdPlacement, List<long>>();
    private readonly Subject<AdPlacement> counted = new Subject<AdPlacement>();

    public IObservable<bool> placementEnabledByCapping(AdPlacement placement)
    {
        // Rechecked at subscribe time, whenever this placement is counted, and every minute, so a
        // show leaving the 24-hour window re-enables the placement within a minute. Only changes
        // are emitted.
        return counted.Where(p => p == placement).Merge(Observable.Interval(TimeSpan.FromMinutes(1)).Select(_ => placement))
            .StartWith(placement).Select(Enabled).DistinctUntilChanged();
    }

    public void Count(AdPlacement placement)
    {
        if (!shows.ContainsKey(placement)) shows[placement] = new List<long>();
        shows[placement].Add(time.NowTicks());
        counted.OnNext(placement);
    }

    private bool Enabled(AdPlacement placement)
    {
        int cap;
        if (!DailyCaps.TryGetValue(placement, out cap)) return true;
        List<long> times;
        // A show counts while its tick is later than exactly one day ago. A show 23 h 59 m old
        // still blocks, but one exactly 24 h old does not.
        long dayAgo = time.NowTicks() - TimeSpan.TicksPerDay;
        // A capped placement with no recorded shows is enabled.
        return !shows.TryGetValue(placement, out times) || times.FindAll(t => t > dayAgo).Count < cap;
    }
}
