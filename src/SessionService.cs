using System;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// Counts sessions: one when the game starts and one after every pause longer than LongPause; adds play
/// time to the save while the game runs. The game is saved when paused; a session after time away
/// credits each lot's income for that time to its AccumulatedProfit, for the welcome back to offer.
/// </summary>
public class SessionService : IInitializable
{
    private static readonly long LongPause = TimeSpan.TicksPerMinute * 10;

    [Inject] private PlayerData player;
    [Inject] private TimeService time;
    [Inject] private SaveLoad saveLoad;
    [Inject] private GameService game;
    [Inject] private UIState ui;
    [Inject(Id = "Root")] private GameObject root;

    private readonly Subject<Unit> sessions = new Subject<Unit>();
    private long sessionStart, pausedAt;

    public IObservable<Unit> newSession => sessions;

    public void Initialize()
    {
        // A frame later, so that everything initialised with the scene sees the new session.
        // Away since the last save; none if that save's clock ran ahead of this start's.
        Observable.NextFrame().Subscribe(_ => StartSession(Math.Max(0, time.NowTicks() - player.LastSavedTicks))).AddTo(root);
        // Frames stop while the game is paused, so a pause adds no play time.
        Observable.Interval(TimeSpan.FromSeconds(1)).Subscribe(_ => player.TicksPlayed += TimeSpan.TicksPerSecond).AddTo(root);
        Observable.EveryApplicationPause().Where(p => p).Subscribe(_ => {
            pausedAt = time.NowTicks();
            saveLoad.Save(player, "pause");
        }).AddTo(root);
        // Two frames after resuming, once the time service has re-anchored its clock.
        Observable.EveryApplicationPause().Where(p => !p).DelayFrame(2).Select(_ => time.NowTicks() - pausedAt)
            .Where(away => away > LongPause).Subscribe(StartSession).AddTo(root);
    }

    private void StartSession(long away)
    {
        foreach (var runner in game.EconomyRunners.Values)
            runner.myState.AccumulatedProfit.Value += runner.EarnigsPerSecond.Value * ((double)away / TimeSpan.TicksPerSecond);
        sessionStart = time.NowTicks();
        player.SessionNumber.Value++;
        sessions.OnNext(default(Unit));
    }

    /// <summary>The welcome back's collect button: the lots' accumulated profit goes to the coins and the popup closes.</summary>
    public void CollectAccumulatedProfit()
    {
        foreach (var runner in game.EconomyRunners.Values)
        {
            game.AddFundsGold(runner.myState.AccumulatedProfit.Value);
            runner.myState.AccumulatedProfit.Value = 0;
        }
        ui.CloseMenus("WelcomeBackCollected");
    }

    public long TicksPlayedInLifetime()
    {
        return player.TicksPlayed;
    }

    public long TicksInCurrentSession()
    {
        return time.NowTicks() - sessionStart;
    }
}
