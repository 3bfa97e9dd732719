using System;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// News events from the news_events table, on the game's clock: Cooldown after an event ends the next
/// one is offered; activating it runs it for its Minutes. Only its end time is saved, so the running
/// event is the one its end time names (EventAt).
/// </summary>
public class NewsEventRunner
{
    private static readonly long Cooldown = TimeSpan.TicksPerHour;
    private static readonly NewsEvent NoEvent = new NewsEvent { NewsType = NewsEventType.None, BonusBuildingMultiplier = 1 };

    [Inject] private PlayerData player;
    [Inject] private Economies economies;
    [Inject] private TimeService time;
    [Inject(Id = "Root")] private GameObject root;

    private readonly ReactiveProperty<long> now = new ReactiveProperty<long>();

    public ReadOnlyReactiveProperty<NewsEvent> ActiveNewsEvent;
    public ReadOnlyReactiveProperty<NewsEvent> AvailableNewsEvent;
    /// <summary>Id of the bonus building, chosen when a bonus-building event is offered.</summary>
    public ReadOnlyReactiveProperty<string> BonusBuildingOrUnusedBuilding;
    public IObservable<float> SecondsToNextEvent;
    /// <summary>Ticks left of the running event.</summary>
    public IObservable<long> EventTimeLeft;
    public ReactiveProperty<bool> ActivateWithoutAd = new ReactiveProperty<bool>(false);

    [Inject]
    private void Init()
    {
        now.Value = time.NowTicks();
        Observable.Interval(TimeSpan.FromSeconds(1)).Subscribe(_ => now.Value = time.NowTicks()).AddTo(root);
        var end = player.NewsEventEndTime;
        ActiveNewsEvent = now.CombineLatest(end, (n, e) => n < e ? EventAt(e) : NoEvent).ToReadOnlyReactiveProperty();
        AvailableNewsEvent = now.CombineLatest(end, (n, e) => n >= e + Cooldown || e == 0 ? Offer(e) : NoEvent).ToReadOnlyReactiveProperty();
        SecondsToNextEvent = now.CombineLatest(end, (n, e) => e == 0 ? 0 : (float) TimeSpan.FromTicks(Math.Max(0, e + Cooldown - n)).TotalSeconds);
        EventTimeLeft = now.CombineLatest(end, (n, e) => Math.Max(0, e - n));
        AvailableNewsEvent.Where(e => e.NewsType == NewsEventType.BonusBuilding)
            .Subscribe(_ => player.NewsEventUnusedBuilding.Value = UnusedBuilding()).AddTo(root);
        BonusBuildingOrUnusedBuilding = player.NewsEventUnusedBuilding.ToReadOnlyReactiveProperty();
        ActivateWithoutAd.Where(a => a).Subscribe(_ => ActivateAvailable()).AddTo(root);
    }

    /// <summary>Starts the offered event, if there is one.</summary>
    public void ActivateAvailable()
    {
        var offered = AvailableNewsEvent.Value;
        if (offered.NewsType == NewsEventType.None) return;
        long start = time.NowTicks();
        long endTime = start + (long) (offered.Minutes * TimeSpan.TicksPerMinute);
        // Ends up to a few seconds early, on a second that names this event.
        while (EventAt(endTime) != offered) endTime -= TimeSpan.TicksPerSecond;
        player.NewsEventEndTime.Value = endTime;
        now.Value = start;
    }

    private NewsEvent EventAt(long endTime)
    {
        return economies.NewsEvents[(int) (endTime / TimeSpan.TicksPerSecond % economies.NewsEvents.Count)];
    }

    /// <summary>The event offered after the one that ended at endTime, the same until it is taken.</summary>
    private NewsEvent Offer(long endTime)
    {
        return economies.NewsEvents[new System.Random((int) (endTime / TimeSpan.TicksPerSecond)).Next(economies.NewsEvents.Count)];
    }

    /// <summary>An owned building on no lot, else any owned one, else any.</summary>
    private string UnusedBuilding()
    {
        var onLots = player.CityState.Select(l => l.Building.Value).ToList();
        var owned = player.BuildingStates.Where(b => b.Level.Value > 0).ToList();
        var pool = new[] { owned.Where(b => !onLots.Contains(b.Building)).ToList(), owned, player.BuildingStates }.First(p => p.Count > 0);
        return pool[UnityEngine.Random.Range(0, pool.Count)].Building.id;
    }
}
