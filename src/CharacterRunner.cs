/*
 * Everything is built once, on injection, from the player's character states, and all of it
 * follows their Level properties; a later change to the character list is not picked up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Big;
using UniRx;
using Zenject;

/// <summary>
/// Characters' upgrade prices and effects: each level of a character multiplies what its effect
/// names (coinUpgradeCost, loveUpgradeCost or profit) by its effectPerLevel.
/// </summary>
public class CharacterRunner
{
    [Inject] private PlayerData player;

    public Dictionary<int, ReactiveProperty<BigDouble>> CharacterUpgradeCosts;
    public IObservable<BigDouble> CoinUpgradeCostMultiplier;
    public IObservable<BigDouble> LoveUpgradeCostMultiplier;
    public IObservable<BigDouble> ProfitMultiplier;
    public Subject<CharacterRetirement> CharacterRetirements = new Subject<CharacterRetirement>();

    [Inject]
    private void Init()
    {
        // Keyed by character id, so duplicate ids make ToDictionary throw; each price is
        // recomputed whenever that character's level changes.
        CharacterUpgradeCosts = player.CharacterStates.ToDictionary(
            cs => cs.data.id,
            cs => cs.Level.Select(l => cs.data.upgradeCost((int)l)).ToReactiveProperty());
        CoinUpgradeCostMultiplier = effect("coinUpgradeCost");
        LoveUpgradeCostMultiplier = effect("loveUpgradeCost");
        ProfitMultiplier = effect("profit");
    }

    private IObservable<BigDouble> effect(string name)
    {
        // Each character gives effectPerLevel^level when its effect matches name, else 1, and
        // these multiply together; the leading 1 gives a value with no characters. Example:
        // coinUpgradeCost characters at 0.95 with levels 2 and 1 give 0.95^3 ≈ 0.857.
        return player.CharacterStates
            .Select(cs => cs.Level.Select(l => cs.data.effect == name ? BigDouble.Pow(cs.data.effectPerLevel, l) : new BigDouble(1)))
            .Prepend(Observable.Return(new BigDouble(1)))
            .CombineLatest((x, y) => x * y)
            .ToReadOnlyReactiveProperty();
    }
}
