using System;
using Big;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// The daily calendar: one day's reward can be claimed per UTC day of the game's clock, the days in
/// turn; after the last day a new cycle starts. The reward is claimed when the calendar opens.
/// </summary>
public class DailyRewardsRunner
{
    [Inject] private PlayerData player;
    [Inject] private Economies economies;
    [Inject] private TimeService time;
    [Inject] private RewardService rewardService;
    [Inject] private UIState uiState;
    [Inject(Id = "Root")] private GameObject root;

    private readonly ReactiveProperty<long> now = new ReactiveProperty<long>();
    private readonly Subject<RewardGiven> rewardsGiven = new Subject<RewardGiven>();

    public IObservable<int> ActiveDay;
    public IObservable<bool> RewardAvailable;
    public IObservable<RewardGiven> RewardsGiven => rewardsGiven;

    [Inject]
    private void Init()
    {
        now.Value = time.NowTicks();
        Observable.Interval(TimeSpan.FromSeconds(1)).Subscribe(_ => now.Value = time.NowTicks()).AddTo(root);
        // The claimed day is written before the claim time, so one change covers both.
        var changes = now.CombineLatest(player.DailyGiftClaimedTime, (n, t) => n);
        RewardAvailable = changes.Select(_ => Available()).DistinctUntilChanged();
        ActiveDay = changes.Select(_ => Today()).DistinctUntilChanged();
        uiState.MenuOpen.Where(m => m == Menu.DailyRewards).Subscribe(_ => Claim()).AddTo(root);
    }

    public int MaxDays()
    {
        return economies.DailyRewards.Count;
    }

    public Reward Reward(int day)
    {
        return economies.DailyRewards[day];
    }

    private bool Available()
    {
        long claimed = player.DailyGiftClaimedTime.Value;
        return claimed == 0 || time.NowTicks() / TimeSpan.TicksPerDay > claimed / TimeSpan.TicksPerDay;
    }

    /// <summary>The day to claim next, or the day claimed today.</summary>
    private int Today()
    {
        if (player.DailyGiftClaimedTime.Value == 0) return 0;
        return Available() ? (player.DailyGiftClaimedDay.Value + 1) % MaxDays() : player.DailyGiftClaimedDay.Value;
    }

    private void Claim()
    {
        if (!Available()) return;
        int day = Today();
        if (day == 0 && player.DailyGiftClaimedTime.Value != 0) player.DailyGiftCycleIndex.Value++;
        var given = rewardService.AddBoosterOrResourceReward(Reward(day), IncomeType.DAILY);
        player.DailyGiftClaimedDay.Value = day;
        player.DailyGiftClaimedTime.Value = time.NowTicks();
        rewardsGiven.OnNext(given);
    }
}

public static class DailyRewardAmountText
{
    public static string RewardAmountText(BigDouble amount, Reward reward)
    {
        switch (reward.Type) {
            case RewardType.addToHours: return BigString.ToString(amount) + "h";
            case RewardType.addToDays: return BigString.ToString(amount) + "d";
            case RewardType.multiplyGlobal: return "x" + BigString.ToString(amount);
            case RewardType.multiplyCoins:
            case RewardType.multiplyCoinRate:
            case RewardType.multiplyLove:
            case RewardType.addToKeys:
                return BigString.ToString(amount, 2);
            default: return BigString.ToString(amount);
        }
    }
}
