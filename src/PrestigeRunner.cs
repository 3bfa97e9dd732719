using System;
using System.Linq;
using Big;
using UniRx;
using UnityEngine.SceneManagement;
using Zenject;

/// <summary>
/// Prestige and characters. A character is unlocked while its level is above 0; two slots plus
/// the bought ones hold them. Prestige needs the love earned since the last one to reach 100·3ⁿ
/// after n prestiges; keys for love are √(love/10), and love for coins is √(coins/100). Each theme
/// has three cities (the prestige popup's locations).
/// </summary>
public class PrestigeRunner
{
    private const int BaseSlots = 2;
    private const long SlotGems = 100;
    private const int CitiesPerTheme = 3;

    [Inject] private PlayerData player;
    [Inject] private Economies economies;
    [Inject] private GameService game;
    [Inject] private SaveLoad saveLoad;

    public ReadOnlyReactiveProperty<int> UnlockedCharacters;
    public IObservable<int> AvailableSlots;
    public ReadOnlyReactiveProperty<long> GemsRequiredToIncreaseSlots;
    public IObservable<CharacterState> CharacterUnlocked;
    public Subject<CharacterState> CharacterIntroductionDone = new Subject<CharacterState>();
    public ReadOnlyReactiveProperty<BigDouble> PrestigeMoneyAvailableFromPrestige;
    public ReadOnlyReactiveProperty<BigDouble> LoveRequiredToPrestige;
    public IObservable<BigDouble> NextCharacterUnlockPrice;
    public IObservable<float> PrestigeRequirementReachedPercentage;
    public ReadOnlyReactiveProperty<bool> CanPrestige;

    private Subject<CharacterState> characterUnlocked = new Subject<CharacterState>();

    [Inject]
    private void Init()
    {
        CharacterUnlocked = characterUnlocked;
        UnlockedCharacters = player.CharacterStates
            .Select(cs => cs.Level.Select(l => l > 0 ? 1 : 0))
            .CombineLatest((a, b) => a + b)
            .ToReadOnlyReactiveProperty();
        AvailableSlots = player.ExtraCharacterSlots.Select(extra => BaseSlots + extra);
        GemsRequiredToIncreaseSlots = player.ExtraCharacterSlots.Select(extra => SlotGems * (extra + 1)).ToReadOnlyReactiveProperty();
        NextCharacterUnlockPrice = UnlockedCharacters.Select(unlocked => economies.CharacterUnlockCosts[Math.Min(unlocked, economies.CharacterUnlockCosts.Count - 1)]);

        LoveRequiredToPrestige = player.LifetimePrestiges.Select(n => 100 * BigDouble.Pow(3, n)).ToReadOnlyReactiveProperty();
        var loveEarned = player.LifetimeLove.CombineLatest(player.LastPrestigeLifetimeLove, (lifetime, last) => lifetime - last);
        PrestigeMoneyAvailableFromPrestige = loveEarned.Select(calculateRelicsGained).ToReadOnlyReactiveProperty();
        PrestigeRequirementReachedPercentage = loveEarned.CombineLatest(LoveRequiredToPrestige, (earned, required) => Math.Min(1f, (earned / required).ToFloat()));
        CanPrestige = loveEarned.CombineLatest(LoveRequiredToPrestige, (earned, required) => earned >= required).ToReadOnlyReactiveProperty();
    }

    /// <summary>Pays the next unlock price in keys for a random locked character and unlocks it at level 1.</summary>
    public void BuyRandomArtifact()
    {
        var locked = player.CharacterStates.Where(cs => cs.Level.Value == 0).ToList();
        if (locked.Count == 0 || UnlockedCharacters.Value >= economies.CharacterUnlockCosts.Count) return;
        var character = locked[UnityEngine.Random.Range(0, locked.Count)];
        game.BuyWithPrestigeMoney(economies.CharacterUnlockCosts[UnlockedCharacters.Value], "unlock_character", () =>
        {
            character.Level.Value = 1;
            characterUnlocked.OnNext(character);
        }, new System.Collections.Generic.Dictionary<string, string> { { "Character", character.data.id.ToString() } });
    }

    /// <summary>
    /// Credits the keys on offer and moves to the next city (the next theme after its third): the
    /// city starts anew as in a new game, all else stays. Saves and loads Main again.
    /// </summary>
    public void Prestige()
    {
        if (!CanPrestige.Value) return;
        game.AddFundsPrestigeMoney(PrestigeMoneyAvailableFromPrestige.Value, "Prestige");
        player.LastPrestigeLifetimeLove.Value = player.LifetimeLove.Value;
        player.LifetimePrestiges.Value++;
        player.SubPrestigeIndex.Value = (player.SubPrestigeIndex.Value + 1) % CitiesPerTheme;
        if (player.SubPrestigeIndex.Value == 0)
            player.EpicPrestigeIndex.Value = (player.EpicPrestigeIndex.Value + 1) % Enum.GetValues(typeof(EpicLocation)).Length;
        var fresh = BaseDataFactory.NewGame(0);
        player.CityState = fresh.CityState;
        player.Money.Value = fresh.Money.Value;
        player.Love.Value = fresh.Love.Value;
        player.CoinUpgrades.Value = fresh.CoinUpgrades.Value;
        player.LoveUpgrades.Value = fresh.LoveUpgrades.Value;
        player.PrestigeHappened.Value = true;
        saveLoad.Save(player, "prestige");
        SceneManager.LoadScene("Main");
    }

    public BigDouble loveForCoins(BigDouble coins)
    {
        return BigDouble.Pow(coins / 100, 0.5);
    }

    public BigDouble coinsRequiredForLoveAmount(BigDouble love)
    {
        return love * love * 100;
    }

    public BigDouble calculateRelicsGained(BigDouble love)
    {
        return BigDouble.Pow(love / 10, 0.5).Floor(0);
    }
}
