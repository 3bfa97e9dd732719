using System;
using Big;
using UniRx;
using Zenject;

/// <summary>
/// Makes the live goal of a goal row; progress is the player's lifetime count for its task:
/// buildings erected (Build), money (Profits), power levels planted (Power), suitcases opened, tax breaks.
/// </summary>
public class PlayerGoalItemFactory
{
    [Inject] private PlayerData player;

    public PlayerGoalItem Create(PlayerGoalData data)
    {
        return new PlayerGoalItem(data, progress(data.Requirement.Type));
    }

    private IObservable<BigDouble> progress(PlayerGoalTaskType type)
    {
        switch (type)
        {
            case PlayerGoalTaskType.Build: return player.BuildingsErected.Select(n => new BigDouble(n));
            case PlayerGoalTaskType.Profits: return player.LifetimeMoney;
            case PlayerGoalTaskType.Power: return player.LifetimePowers.Select(n => new BigDouble(n));
            case PlayerGoalTaskType.Suitcases: return player.LifetimeSuitcases.Select(n => new BigDouble(n));
            default: return player.LifetimeTaxbreaks.Select(n => new BigDouble(n));
        }
    }
}
