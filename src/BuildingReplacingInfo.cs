using System.Linq;
using Big;
using UniRx;
using Zenject;

/// <summary>
/// What replacing a lot's building with a candidate costs and brings: the candidate's structure
/// cost, and love for the coins the lot has taken so far (its building and construction levels).
/// </summary>
public class BuildingReplacingInfo
{
    [Inject] private Economies economies;
    [Inject] private PrestigeRunner prestigeRunner;

    public ReadOnlyReactiveProperty<BigDouble> Price;
    public ReadOnlyReactiveProperty<BigDouble> LoveGained;
    public BuildingEconomy replacingEconomy;

    public BuildingReplacingInfo Init(BuildingState state, LotEconomyRunner economyRunner)
    {
        replacingEconomy = economies.BuildingEconomies.First(e => e.economyID == state.Building.economyID);
        Price = Observable.Return(replacingEconomy.structureCost).ToReadOnlyReactiveProperty();
        LoveGained = economyRunner.InvestedCoins
            .Select(coins => prestigeRunner.loveForCoins(coins))
            .ToReadOnlyReactiveProperty();
        return this;
    }
}
