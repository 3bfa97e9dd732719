/*
 * Offers a gem-paid fix for power shortages across all economy runners. It shows itself only while
 * some runner is short and the Power menu is open. It sums the coin cost of raising each short
 * runner's power to its requirement and converts that cost into gems through total earnings per
 * second. It then shows either the price or a free label. A click either buys the fix, which sets
 * each short runner's power level to its requirement, or reports the gem shortfall.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UniRx;
using Zenject;
using Big;
using System.Linq;
using System;

public class InstaShortageManager : MonoBehaviour
{

    [Inject] private GameService gameService;

    [Inject] private PlayerData playerData;

    [Inject] private UIState uiState;

    [Inject] private GameSettings gameSettings;

    [Inject] private NotEnoughGemsRunner GemsRunner;

    public Text GemAmount;
    public Button FixButton;
    public GameObject PriceIsFree;

    ReadOnlyReactiveProperty<int> PriceInGems;

    IEnumerable<LotEconomyRunner> shortagedRunners()
    {
        return gameService.EconomyRunners.Values
            .Where(e => e.PowerShortage.Value);
    }

    [Inject]
    private void Init()
    {
        var anyShortage = gameService.EconomyRunners.Values.Select(r => r.PowerShortage.AsObservable())
                .CombineLatest((a, b) => a ? true : b);
        anyShortage
            .CombineLatest(uiState.MenuOpen.Select(m => m == Menu.Power), (hasShortage, isMenu) => hasShortage ? isMenu : false)
            .DistinctUntilChanged()
            .SubscribeToActive(gameObject);

        // A runner that is not short contributes zero, and Switch replaces its price stream
        // whenever its shortage flag flips.
        var totalShortage = gameService.EconomyRunners.Values
                .Select(r =>
                    r.PowerShortage.Select(isShort =>
                        isShort ? powerUpgradePrice(r) : Observable.Return(BigDouble.ZERO)).Switch())
                .CombineLatest((a, b) => a + b);

        // For example, a shortage costing 600 coins at 10 coins per second equals 60 seconds of
        // earnings, which are converted to gems and then raised to at least InstaFixMinimumPrice.
        PriceInGems = totalShortage
            .CombineLatest(gameService.TotalEarningsPerSecond, (coins, rate) => coins / rate)
            .Select(secs => gameService.SecondsToGems(secs.ToFloat()))
            .Select(price => Math.Max(gameSettings.InstaFixMinimumPrice, price))
            .ToReadOnlyReactiveProperty();

        FixButton.OnClickAsObservable()
            .Select(_ => PriceInGems.Value <= playerData.Gems.Value)
            .Subscribe((canAfford) =>
            {
                if (canAfford)
                {
                    // InstaFix runs only through the purchase's success callback.
                    gameService.BuyWithGems(PriceInGems.Value, shopEvent: "InstaShortageFix", onSuccess: InstaFix);
                }
                else
                {
                    GemsRunner.NotEnoughGems(PriceInGems.Value - playerData.Gems.Value);
                }
            })
            .AddTo(this);

        PriceInGems
            .Select(c => BigString.ToString(c))
            .SubscribeToText(GemAmount)
            .AddTo(this);

        // A price above zero shows the amount; otherwise the free label shows instead. This stream
        // ends when the component is destroyed.
        var gemCostObservable = PriceInGems.Select(price => price > 0).DistinctUntilChanged().TakeUntilDestroy(this);
        gemCostObservable.SubscribeToActive(GemAmount.gameObject);
        gemCostObservable.Select(costs => !costs).SubscribeToActive(PriceIsFree);
    }

    IObservable<BigDouble> powerUpgradePrice(LotEconomyRunner runner)
    {
        // Needed upgrades are the requirement minus the current level, with levels below 1 counted
        // as 1, so level 3 with requirement 5 needs 2. The unlock price is added only when the
        // runner is not automated.
        return runner.myState.PowerLevel
            .CombineLatest(runner.PowerRequirement, (powerLevel, requirement) => requirement - Math.Max(powerLevel, 1))
            .Select(neededUpgrades => geometricSequence(runner.Economy.Value.powerCostMultiplier, neededUpgrades) * runner.CurrentPowerPrice.Value)
            .CombineLatest(runner.myState.Automated.Select(a => a ? Observable.Return(BigDouble.ZERO) : runner.PowerUnlockPrice).Switch(), (a, b) => a + b);
    }

    /// <summary>
    /// Sums 1 + m + … + m^(n-1). Scaled by the current price, this gives the cost of n upgrades
    /// that each cost m times the previous one, so m=2 and n=3 give (1-8)/(1-2)=7.
    /// </summary>
    BigDouble geometricSequence(float multiplier, long n)
    {
        return (1 - BigDouble.Pow(multiplier, n)) / (1 - multiplier);
    }

    /// <summary>
    /// The short runners are collected into a list before any power level is changed.
    /// </summary>
    public void InstaFix()
    {
        shortagedRunners().ToList().ForEach(r => r.myState.PowerLevel.Value = r.PowerRequirement.Value);
    }

}
