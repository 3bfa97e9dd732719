/*
 * At injection it builds one runner per lot of the player's city, keyed by block spot, and feeds
 * every runner's earnings per second into one total. Each frame that total, scaled by the frame's
 * length, is credited as gold for as long as the root object lives. The runners' Active flags
 * drive the open-plot counts and the erected-buildings count. A purchase checks the balance,
 * debits it, logs a Firebase spend event and only then runs the caller's callback. A credit raises
 * both a balance and its lifetime total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Big;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// The player's data and settings, one economy runner per lot of the city, the money the lots earn
/// as frames pass, and every payment and credit of the game's currencies.
/// </summary>
public class GameService
{
    [Inject] public PlayerData Player;
    [Inject] public GameSettings settings;
    [Inject] private GameAnalyticsParameters analytics;
    [Inject] private LotEconomyRunner.Factory runnerFactory;
    [Inject(Id = "Root")] private GameObject root;

    public ReactiveProperty<bool> SceneStarted = new ReactiveProperty<bool>(false);
    public Dictionary<int, LotEconomyRunner> EconomyRunners;
    public ReadOnlyReactiveProperty<BigDouble> TotalEarningsPerSecond;
    public ReactiveProperty<int> MaxPlotsOpened = new ReactiveProperty<int>(0);
    public ReactiveProperty<int> CurrentlyUnlockedPlots = new ReactiveProperty<int>(0);

    [Inject]
    private void Init()
    {
        // ToDictionary throws if two lots share a BlockSpot; the factory hands each lot to its
        // runner's injected Init.
        EconomyRunners = Player.CityState.ToDictionary(lot => lot.BlockSpot, lot => runnerFactory.Create(lot));

        // For example, runners earning 2 and 3 per second give a total of 5.
        TotalEarningsPerSecond = EconomyRunners.Values
            .Select(r => r.EarnigsPerSecond)
            .CombineLatest((a, b) => a + b)
            .ToReadOnlyReactiveProperty();

        // Each active lot counts 1; the peak only rises, so 3 open lots falling to 2 leaves
        // current 2 and max 3.
        EconomyRunners.Values
            .Select(r => r.myState.Active.Select(a => a ? 1 : 0))
            .CombineLatest((a, b) => a + b)
            .Subscribe(open =>
            {
                CurrentlyUnlockedPlots.Value = open;
                MaxPlotsOpened.Value = Math.Max(MaxPlotsOpened.Value, open);
            }).AddTo(root);

        // Every lot that turns active later (unlocked, or rebuilt after a replacement) counts as an
        // erected building.
        EconomyRunners.Values
            .Select(r => r.myState.Active.Skip(1).Where(a => a))
            .Merge()
            .Subscribe(_ => Player.BuildingsErected.Value++)
            .AddTo(root);

        // At 10 per second, a 0.02 s frame credits 0.2 gold; frames without positive income never
        // reach AddFundsGold.
        Observable.EveryUpdate()
            .Select(_ => TotalEarningsPerSecond.Value * Time.deltaTime)
            .Where(earned => earned > 0)
            .Subscribe(AddFundsGold)
            .AddTo(root);
    }

    /// <summary>One gem per started minute of income.</summary>
    public int SecondsToGems(float seconds)
    {
        // Rounds up: 61 seconds gives 2 gems, 60 gives 1.
        return (int)Math.Ceiling(seconds / 60f);
    }

    public void BuyWithGold(BigDouble price, Action onSuccess)
    {
        // A balance below the price returns without debiting, logging or calling onSuccess; an
        // equal balance is enough.
        if (Player.Money.Value < price) return;
        Player.Money.Value -= price;
        logEvent("spend_virtual_currency", "gold", "Gold", price.ToString(), null);
        onSuccess();
    }

    public void BuyWithGems(long price, string shopEvent, Action onSuccess, Dictionary<string, string> parameters = null)
    {
        if (Player.Gems.Value < price) return;
        Player.Gems.Value -= price;
        logEvent("spend_virtual_currency", shopEvent, "Gems", price.ToString(), parameters);
        onSuccess();
    }

    public void BuyWithPrestigeMoney(BigDouble price, string shopEvent, Action onSuccess, Dictionary<string, string> parameters)
    {
        if (Player.PrestigeMoney.Value < price) return;
        Player.PrestigeMoney.Value -= price;
        // Prestige money is logged under the currency name "Keys".
        logEvent("spend_virtual_currency", shopEvent, "Keys", price.ToString(), parameters);
        onSuccess();
    }

    /// <summary>
    /// Gold credits log no event, and spending in this class never lowers a lifetime total.
    /// </summary>
    public void AddFundsGold(BigDouble amount)
    {
        Player.Money.Value += amount;
        Player.LifetimeMoney.Value += amount;
    }

    public void AddFundsLove(BigDouble amount)
    {
        Player.Love.Value += amount;
        Player.LifetimeLove.Value += amount;
    }

    public void AddFundsGems(long amount, string source, Dictionary<string, string> parameters = null)
    {
        Player.Gems.Value += amount;
        Player.LifetimeGems.Value += amount;
        logEvent("earn_virtual_currency", source, "Gems", amount.ToString(), parameters);
    }

    public void AddFundsPrestigeMoney(BigDouble amount, string source, Dictionary<string, string> parameters = null)
    {
        Player.PrestigeMoney.Value += amount;
        Player.LifetimePrestigeMoney.Value += amount;
        logEvent("earn_virtual_currency", source, "Keys", amount.ToString(), parameters);
    }

    public void AddNormalSuitcase(int amount) => addSuitcases(Player.UnopenedSuitcases, amount);

    public void AddSilverSuitcase(int amount) => addSuitcases(Player.UnopenedSilverSuitcases, amount);

    public void AddGoldenSuitcase(int amount) => addSuitcases(Player.UnopenedGoldenSuitcases, amount);

    public void AddDiamondSuitcase(int amount) => addSuitcases(Player.UnopenedDiamondSuitcases, amount);

    /// <summary>
    /// Each suitcase kind keeps its own unopened count, but all kinds add to one lifetime total.
    /// </summary>
    private void addSuitcases(ReactiveProperty<int> unopened, int amount)
    {
        unopened.Value += amount;
        Player.LifetimeSuitcasesFound.Value += amount;
    }

    public void AddXP(long amount)
    {
        Player.Experience.Value += amount;
    }

    public void IncreaseDurableTaxbreaksTo(int multiplier)
    {
        // Keeps the larger value, so granting 2 after 3 leaves 3.
        Player.DurableTaxbreakMultiplier.Value = Math.Max(Player.DurableTaxbreakMultiplier.Value, multiplier);
    }

    public void IncreaseAdChanceTo(float chance)
    {
        Player.IAPBundleSuitcaseAdChance.Value = Math.Max(Player.IAPBundleSuitcaseAdChance.Value, chance);
    }

    public void SetBetterCarnival(bool better)
    {
        Player.IAPBetterCarnivalBoosters.Value = better;
    }

    /// <summary>Sends the event with the caller's parameters and the game's global ones.</summary>
    private void logEvent(string name, string item, string currency, string value, Dictionary<string, string> parameters)
    {
        // Copies the caller's dictionary so theirs stays unchanged; the three fixed keys overwrite
        // same-named entries, and the global parameters are added after them.
        var p = parameters == null ? new Dictionary<string, string>() : new Dictionary<string, string>(parameters);
        p["item_name"] = item;
        p["virtual_currency_name"] = currency;
        p["value"] = value;
        analytics.AddFirebaseParameters(p);
        Firebase.Analytics.FirebaseAnalytics.LogEvent(name, p.Select(kv => new Firebase.Analytics.Parameter(kv.Key, kv.Value)).ToArray());
    }
}
