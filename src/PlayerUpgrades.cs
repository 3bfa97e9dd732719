/*
 * Derives the player's upgrade effects as reactive values from the owned coin and love upgrade
 * levels. These are the next item in each track with its price scaled by a runner-supplied
 * multiplier, whether it can be bought, the cumulative profit, production-time and love-bonus
 * multipliers, and the resulting prestige multiplier. Everything is wired once in the injected
 * Init, where later properties are built from earlier ones, so the order of assignments there
 * matters.
 */
using System;
using System.Linq;
using UniRx;
using Zenject;

public class PlayerUpgrades
{
    [Inject] private PlayerData playerData;
    [Inject] private Economies economies;
    [Inject] private GameSettings gameSettings;
    [Inject] private CharacterRunner characterRunner;

    public ReactiveProperty<Big.BigDouble> ProfitMultiplier;

    private ReactiveProperty<Big.BigDouble> ProfitMultiplierFromCoinUpgrades;
    private ReactiveProperty<Big.BigDouble> ProfitMultiplierFromLoveUpgrades;
    public ReactiveProperty<Big.BigDouble> ProductionTimeMultiplier;

    public ReactiveProperty<UpgradeItem> NextCoinItem;
    public IObservable<bool> CanAffordNextCoinItem;

    public ReactiveProperty<UpgradeItem> NextLoveItem;
    public IObservable<bool> IsAllowedToBuyNextLoveItem;

    public ReactiveProperty<int> LovePercentageBonus;

    private ReactiveProperty<int> LovePercentageBonusFromCoinUpgrades;
    private ReactiveProperty<int> LovePercentageBonusFromLoveUpgrades;
    public ReactiveProperty<int> CurrentLovePercentage;
    public ReactiveProperty<Big.BigDouble> CurrentLoveMultiplier;

    /// <summary>
    /// Multiplies the profit boosters among the first level items, starting from 1. For example,
    /// level 3 over items profit x2, cutTime x0.5, profit x3 gives 6, and level 0 gives 1.
    /// </summary>
    private Big.BigDouble acquiredMultiplier(int level, System.Collections.Generic.IEnumerable<UpgradeItem> items)
    {
        return items
            .Take(level)
            .Where(i => i.booster.Type == BoosterType.profit)
            .Select(i => i.booster.Multiplier)
            .Aggregate(new Big.BigDouble(1), (a, b) => a * b);
    }

    /// <summary>
    /// Run by Zenject after field injection, so the injected fields are already set when the
    /// streams are built.
    /// </summary>
    [Inject]
    void Init()
    {
        // Skip(lvl).First() throws once the level reaches the end of the item list. CombineLatest
        // emits only after both the level and the cost multiplier have produced a value.
        NextCoinItem = playerData.CoinUpgrades
            .CombineLatest(characterRunner.CoinUpgradeCostMultiplier, (lvl, multiplier) => economies.CoinUpgrades.upgradeItems().Skip(lvl).First().MultiplyPrice(multiplier))
            .ToReactiveProperty();

        NextLoveItem = playerData.LoveUpgrades
            .CombineLatest(characterRunner.LoveUpgradeCostMultiplier, (lvl, multiplier) => economies.LoveUpgrades.upgradeItems().Skip(lvl).First().MultiplyPrice(multiplier))
            .ToReactiveProperty();

        ProfitMultiplierFromCoinUpgrades = playerData.CoinUpgrades
            .Select(lvl => acquiredMultiplier(lvl, economies.CoinUpgrades.upgradeItems()))
            .ToReactiveProperty();

        ProfitMultiplierFromLoveUpgrades = playerData.LoveUpgrades
            .Select(lvl => acquiredMultiplier(lvl, economies.LoveUpgrades.upgradeItems()))
            .ToReactiveProperty();

        // Must come after the two per-track properties above; if assigned earlier, those fields
        // would still be null here.
        ProfitMultiplier = ProfitMultiplierFromCoinUpgrades
            .CombineLatest(ProfitMultiplierFromLoveUpgrades, (a, b) => a * b)
            .ToReactiveProperty();

        // Same fold as acquiredMultiplier but for cutTime boosters, and from coin upgrades only.
        ProductionTimeMultiplier = playerData.CoinUpgrades
            .Select(lvl => economies.CoinUpgrades.upgradeItems()
                        .Take(lvl)
                        .Where(i => i.booster.Type == BoosterType.cutTime)
                        .Select(i => i.booster.Multiplier)
                        .Aggregate(new Big.BigDouble(1), (a, b) => a * b))
            .ToReactiveProperty();

        CanAffordNextCoinItem = playerData.Money
            .CombineLatest(NextCoinItem, (m, item) => m >= item.price)
            .DistinctUntilChanged();

        // If no goal has this ID, FindIndex yields -1 and the step check below passes for any step
        // of -1 or more.
        int tutorialStep = economies.PlayerGoals
            .FindIndex(goal => goal.ID == "LoveUpgrade1");

        IsAllowedToBuyNextLoveItem = playerData.Love
            .CombineLatest(NextLoveItem, (m, item) => m >= item.price)
            .CombineLatest(playerData.TutorialStep, (canAfford, step) => canAfford && step >= tutorialStep)
            .DistinctUntilChanged();

        LovePercentageBonusFromCoinUpgrades = playerData.CoinUpgrades
            .Select(lvl => acquiredLoveBonus(lvl, economies.CoinUpgrades.upgradeItems()))
            .ToReactiveProperty();

        LovePercentageBonusFromLoveUpgrades = playerData.LoveUpgrades
            .Select(lvl => acquiredLoveBonus(lvl, economies.LoveUpgrades.upgradeItems()))
            .ToReactiveProperty();

        LovePercentageBonus = LovePercentageBonusFromCoinUpgrades
            .CombineLatest(LovePercentageBonusFromLoveUpgrades, (a, b) => a + b)
            .ToReactiveProperty();

        CurrentLovePercentage = LovePercentageBonus
            .Select(b => b + gameSettings.PrestigeProfitMultiplierBasePercentage)
            .ToReactiveProperty();

        CurrentLoveMultiplier = playerData.Love.CombineLatest(CurrentLovePercentage, (amount, bonus) => PrestigeMultiplier(amount, bonus)).ToReactiveProperty();
    }

    /// <summary>
    /// Sums each love booster as whole percentage points of its multiplier above 1. For example,
    /// multipliers 1.25 and 1.1 give 25 + 10 = 35.
    /// </summary>
    private int acquiredLoveBonus(int level, System.Collections.Generic.IEnumerable<UpgradeItem> items)
    {
        return items
            .Take(level)
            .Where(i => i.booster.Type == BoosterType.love)
            .Select(i => i.booster.Multiplier)
            .Aggregate(0, (a, b) => a + Convert.ToInt32((b - 1) * 100));
    }

    /// <summary>
    /// Linear in love: 200 love at 3 percent gives 1 + 0.01 * 200 * 3 = 7.
    /// </summary>
    public Big.BigDouble PrestigeMultiplier(Big.BigDouble loveAmount, float lovePercentage)
    {
        return 1 + 0.01 * loveAmount * lovePercentage;
    }
}
