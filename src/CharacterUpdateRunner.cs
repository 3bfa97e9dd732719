/*
 * Derives upgrade and reroll figures for one character from its reactive state: the next upgrade
 * price, whether it is affordable, whether max level is reached and whether upgrading is possible,
 * plus the keys a reroll returns and the gems it costs. Every property is built once in Init and
 * keeps following the character, the prestige money and the unlocked-character count.
 * UpgradeCharacter spends prestige money on the current price and raises the level in the purchase
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Renrebex.Game;
using Big;
using UniRx;
using Zenject;

public class CharacterUpdateRunner
{
    [Inject]
    private ReactiveProperty<CharacterState> CharacterStates;

    [Inject]
    private CharacterRunner characterRunner;

    [Inject]
    private PrestigeRunner prestigeRunner;

    [Inject]
    private PlayerData playerData;

    [Inject]
    private GameService gameService;

    [Inject]
    private GameSettings gameSettings;

    [Inject]
    private Economies economies;

    public ReadOnlyReactiveProperty<BigDouble> NextUpgradePrice;
    public ReadOnlyReactiveProperty<bool> CanAffordUpgrade;
    public ReadOnlyReactiveProperty<bool> Upgradeable;
    public ReadOnlyReactiveProperty<bool> MaxLevelReached;
    public ReadOnlyReactiveProperty<BigDouble> KeysAvailableFromReroll;
    public ReadOnlyReactiveProperty<long> GemsRequiredToReRoll;

    [Inject]
    private void Init()
    {
        NextUpgradePrice = CharacterStates
                .Select(cs => characterRunner.CharacterUpgradeCosts[cs.data.id].AsObservable())
                .Switch().ToReadOnlyReactiveProperty();

        CanAffordUpgrade = playerData.PrestigeMoney.CombineLatest(NextUpgradePrice, (m, p) => m >= p)
                .DistinctUntilChanged()
                .ToReadOnlyReactiveProperty();

        MaxLevelReached = CharacterStates.Select(cs => cs.Level.Select(l => l >= cs.data.maxLevel))
                .Switch().DistinctUntilChanged().ToReadOnlyReactiveProperty();

        Upgradeable = CanAffordUpgrade.CombineLatest(MaxLevelReached, (canAfford, reached) => canAfford && !reached)
                .DistinctUntilChanged()
                .ToReadOnlyReactiveProperty();

        // Sums upgradeCost over levels 1 through l-1, which are the keys spent reaching level l.
        // For example, level 4 adds the costs at 1, 2 and 3, while level 0 or 1 gives zero.
        var spentKeysFromUpgraded = CharacterStates.Select(cs =>
            cs.Level.Select(l => l != 0 ?
                Enumerable.Range( 1, (int)l - 1).Aggregate(BigDouble.ZERO, (a,ll) => a + cs.data.upgradeCost(ll)) :
                0)
        ).Switch();

        // Reads the unlock cost at the unlocked count minus one, clamped at zero. With 5 unlocked
        // characters it reads CharacterUnlockCosts[4]; with 0 or 1 it reads index 0.
        var smallestFifthCharacterPrice = prestigeRunner.UnlockedCharacters
            .Select(count => Math.Max(0, count - 1))
            .Select(count => economies.CharacterUnlockCosts[count]);

        KeysAvailableFromReroll = spentKeysFromUpgraded
            .CombineLatest(smallestFifthCharacterPrice, (a,b) => a + b)
            .Select(k => k.RoundSmall(200))
            .ToReadOnlyReactiveProperty();

        // Converts the key total to float, passes it to KeysToGems.Evaluate and truncates the
        // result to long.
        GemsRequiredToReRoll = KeysAvailableFromReroll
            .Select(keys => keys.ToFloat())
            .Select(keys => (long)gameSettings.KeysToGems.Evaluate(keys))
            .ToReadOnlyReactiveProperty();

    }

    public void UpgradeCharacter()
    {
        // The analytics dictionary is built before the purchase runs, so Level records the level
        // being bought, which is the current level plus one.
        gameService.BuyWithPrestigeMoney(
            NextUpgradePrice.Value,
            "upgrade_character",
            () => CharacterStates.Value.Level.Value++,
            new Dictionary<string, string> {
                {"Character", CharacterStates.Value.data.id.ToString() },
                {"Level", (CharacterStates.Value.Level.Value + 1).ToString() }
            }
        );
    }
}
