using System;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// Counts sessions: one when the game starts and one after every pause longer than LongPause; adds play
/// time to the save while the game runs.
/// </summary>
public class SessionService : IInitializable
{
    private static readonly long LongPause = TimeSpan.TicksPerMinute * 10;

    [Inject] private PlayerData player;
    [Inject] private TimeService time;
    [Inject(Id = "Root")] private GameObject root;

    private readonly Subject<Unit> sessions = new Subject<Unit>();
    private long sessionStart, pausedAt;

    public IObservable<Unit> newSession => sessions;

    public void Initialize()
    {
        // A frame later, so that everything initialised with the scene sees the new session.
        Observable.NextFrame().Subscribe(_ => StartSession()).AddTo(root);
        // Frames stop while the game is paused, so a pause adds no play time.
        Observable.Interval(TimeSpan.FromSeconds(1)).Subscribe(_ => player.TicksPlayed += TimeSpan.TicksPerSecond).AddTo(root);
        Observable.EveryApplicationPause().Where(p => p).Subscribe(_ => pausedAt = time.NowTicks()).AddTo(root);
        // Two frames after resuming, once the time service has re-anchored its clock.
        Observable.EveryApplicationPause().Where(p => !p).DelayFrame(2)
            .Where(_ => time.NowTicks() - pausedAt > LongPause).Subscribe(_ => StartSession()).AddTo(root);
    }

    private void StartSession()
    {
        sessionStart = time.NowTicks();
        player.SessionNumber.Value++;
        sessions.OnNext(default(Unit));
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
