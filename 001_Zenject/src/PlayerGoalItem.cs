using System;
using Big;
using UniRx;

/// <summary>A tutorial goal under way: its progress, capped at the goal, and its completion.</summary>
public class PlayerGoalItem
{
    public PlayerGoalData GoalData;
    public IObservable<BigDouble> Progress;
    public IObservable<PlayerGoalItem> Completed;

    public PlayerGoalItem(PlayerGoalData data, IObservable<BigDouble> progress)
    {
        GoalData = data;
        // Ends with the goal, so a finished goal stops feeding the progress of the ones after it.
        Progress = Observable.Create<BigDouble>(o => progress.Subscribe(p => {
            o.OnNext(BigDouble.Min(p, data.Requirement.Amount));
            if (p >= data.Requirement.Amount) o.OnCompleted();
        }, o.OnError, o.OnCompleted));
        Completed = progress.Where(p => p >= data.Requirement.Amount).Take(1).Select(_ => this);
    }
}
