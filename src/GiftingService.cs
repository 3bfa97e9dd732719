using System;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>Daily Facebook gifts between friends.</summary>
public class GiftingService
{
    [Inject] private FacebookService facebook;
    [Inject] private PlayerData player;
    [Inject] private TimeService time;
    [Inject(Id = "Root")] private GameObject root;

    /// <summary>Logged in and no gift sent within the last day.</summary>
    public ReactiveProperty<bool> DailyGiftingAvailable = new ReactiveProperty<bool>(false);

    /// <summary>No friend's gift arrives here: nothing hands one on.</summary>
    public IObservable<RewardGiven> GiftRewardGiven => Observable.Never<RewardGiven>();

    [Inject]
    private void Init()
    {
        facebook.IsLoggedToFacebook.CombineLatest(Observable.Interval(TimeSpan.FromSeconds(1)).StartWith(0L), (logged, _) =>
                logged && time.NowTicks() - player.GiftsPopUpTimeStamp >= TimeSpan.TicksPerDay)
            .Subscribe(a => DailyGiftingAvailable.Value = a).AddTo(root);
    }
}
