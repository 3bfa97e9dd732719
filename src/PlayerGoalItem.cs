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
        Progress = progress.Select(p => BigDouble.Min(p, data.Requirement.Amount));
        Completed = progress.Where(p => p >= data.Requirement.Amount).Take(1).Select(_ => this);
    }
}
