using System;
using System.Collections.Generic;
using System.Linq;
using Big;
using UniRx;
using Zenject;

/// <summary>
/// One lot's rules. Per second the lot earns its economy's profit per cycle times the construction
/// level over the cycle time, multiplied by the blueprint level, the power milestones reached, the
/// coin, love and character upgrades, the city multiplier and a running BonusBuilding news event's
/// multiplier when its building is on the lot; short of power it earns half. It needs
/// powerPerLevel power levels per construction level (rounded down).
/// </summary>
public class LotEconomyRunner
{
    [Inject] private PlayerData player;
    [Inject] private Economies economies;
    [Inject] private PlayerUpgrades upgrades;
    [Inject] private CharacterRunner characterRunner;
    [Inject] private BlueprintLevels blueprintLevels;
    [Inject] private NewsEventRunner newsEvents;

    public LotState myState;
    public ReadOnlyReactiveProperty<BuildingState> BuildingState;
    public ReadOnlyReactiveProperty<BuildingEconomy> Economy;
    public ReadOnlyReactiveProperty<bool> PowerShortage;
    public IObservable<bool> Automated;
    public ReadOnlyReactiveProperty<long> PowerRequirement;
    public ReadOnlyReactiveProperty<BigDouble> PowerUnlockPrice;
    /// <summary>Price of the next planted power level; the unlock (level 1) is PowerUnlockPrice.</summary>
    public ReadOnlyReactiveProperty<BigDouble> CurrentPowerPrice;
    public IObservable<IEnumerable<MilestoneLevel>> PowerMilestones;
    public IObservable<IEnumerable<MilestoneLevel>> AquiredPowerMilestones;
    public ReadOnlyReactiveProperty<BigDouble> EarnigsPerSecond;
    /// <summary>Gold the lot has taken: its structure cost and its construction levels above the first.</summary>
    public IObservable<BigDouble> InvestedCoins;

    [Inject]
    private void Init(LotState lot)
    {
        myState = lot;
        Automated = myState.Automated;
        BuildingState = myState.Building.Select(b => player.BuildingStates.Find(bs => bs.Building == b)).ToReadOnlyReactiveProperty();
        Economy = myState.Building.Select(b => economies.BuildingEconomies.First(e => e.economyID == b.economyID)).ToReadOnlyReactiveProperty();

        PowerRequirement = Economy.CombineLatest(myState.ConstructionLevel, (e, l) => (long)Math.Floor(l * e.powerPerLevel)).ToReadOnlyReactiveProperty();
        PowerShortage = myState.PowerLevel.CombineLatest(PowerRequirement, (p, r) => p < r).ToReadOnlyReactiveProperty();
        PowerUnlockPrice = Economy.Select(e => e.powerUnlockCost).ToReadOnlyReactiveProperty();
        CurrentPowerPrice = Economy.CombineLatest(myState.PowerLevel, (e, p) => e.powerCost * BigDouble.Pow(e.powerCostMultiplier, Math.Max(p - 1, 0))).ToReadOnlyReactiveProperty();

        PowerMilestones = Observable.Return<IEnumerable<MilestoneLevel>>(economies.PowerMilestones);
        AquiredPowerMilestones = myState.PowerLevel.Select(p => economies.PowerMilestones.Where(m => m.level <= p).ToList());

        var blueprintMultiplier = BuildingState
            .Select(bs => bs.Level.AsObservable()).Switch()
            .Select(l => (BigDouble)blueprintLevels.CurrentLevel(l).ProfitMultiplier);
        var newsMultiplier = newsEvents.ActiveNewsEvent.CombineLatest(newsEvents.BonusBuildingOrUnusedBuilding, myState.Building,
            (e, id, b) => e.NewsType == NewsEventType.BonusBuilding && b.id == id ? e.BonusBuildingMultiplier : 1f);
        var milestoneMultiplier = AquiredPowerMilestones.Select(ms => ms.Aggregate(new BigDouble(1), (a, m) => a * m.multiplier));
        EarnigsPerSecond = Economy
            .CombineLatest(myState.ConstructionLevel, (e, l) => e.profit * l / e.cycleSeconds)
            .CombineLatest(upgrades.ProductionTimeMultiplier, (a, b) => a / b)
            .CombineLatest(blueprintMultiplier, (a, b) => a * b)
            .CombineLatest(milestoneMultiplier, (a, b) => a * b)
            .CombineLatest(upgrades.ProfitMultiplier, (a, b) => a * b)
            .CombineLatest(upgrades.CurrentLoveMultiplier, (a, b) => a * b)
            .CombineLatest(characterRunner.ProfitMultiplier, (a, b) => a * b)
            .CombineLatest(player.CityGlobalMultiplier, (a, b) => a * b)
            .CombineLatest(newsMultiplier, (a, m) => a * m)
            .CombineLatest(PowerShortage, (a, shortage) => shortage ? a * 0.5f : a)
            .ToReadOnlyReactiveProperty();

        InvestedCoins = Economy.CombineLatest(myState.ConstructionLevel, (e, l) => l == 0 ? BigDouble.ZERO
            : e.structureCost + series(e.constructionCost, e.constructionCostMultiplier, l - 1));
    }

    /// <summary>Opens a locked lot at construction level 1; its price is paid by the caller.</summary>
    public void UnlockLot()
    {
        if (myState.ConstructionLevel.Value == 0) myState.ConstructionLevel.Value = 1;
    }

    /// <summary>Credits the income the lot makes in the given time.</summary>
    public void TimeSkip(long ticks)
    {
        var earned = EarnigsPerSecond.Value * ((double)ticks / TimeSpan.TicksPerSecond);
        player.Money.Value += earned;
        player.LifetimeMoney.Value += earned;
    }

    /// <summary>Construction level that money reaches from level 1.</summary>
    public long affordsConstructionLevel(BuildingEconomy economy, BigDouble money)
    {
        return 1 + termsCovered(economy.constructionCost, economy.constructionCostMultiplier, money);
    }

    /// <summary>Power level that money reaches from level 0, the unlock first.</summary>
    public long affordsPowerLevel(BuildingEconomy economy, BigDouble money)
    {
        return money < economy.powerUnlockCost ? 0 : 1 + termsCovered(economy.powerCost, economy.powerCostMultiplier, money - economy.powerUnlockCost);
    }

    /// <summary>Sum of the first n prices first, first·growth, first·growth²…</summary>
    private static BigDouble series(BigDouble first, float growth, long n)
    {
        return first * (BigDouble.Pow(growth, n) - 1) / (growth - 1);
    }

    /// <summary>How many of those prices money covers: the n with 1 + money·(growth−1)/first ≥ growthⁿ.</summary>
    private static long termsCovered(BigDouble first, float growth, BigDouble money)
    {
        if (money < first) return 0;
        var x = 1 + money * (growth - 1) / first;
        return (long)Math.Floor((x.exponent + Math.Log10((float)x.mantissa)) / Math.Log10(growth));
    }

    public class Factory : Factory<LotState, LotEconomyRunner> { }
}
