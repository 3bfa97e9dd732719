using Assets.Scripts.Renrebex.Game;
using Big;
using UniRx;

/// <summary>A row of the characters table (a VIP).</summary>
public class CharacterData
{
    public int id;
    public CharacterGender gender;
    public long maxLevel;
    public BigDouble baseUpgradeCost;
    public double upgradeCostMultiplier;
    /// <summary>What the character improves per level: coinUpgradeCost, loveUpgradeCost or profit.</summary>
    public string effect;
    /// <summary>Factor per level: coinUpgradeCost 0.95 makes coin upgrades 5% cheaper per level.</summary>
    public float effectPerLevel;

    /// <summary>Keys price of upgrade number level (1 for the first): the base cost times the multiplier per step.</summary>
    public BigDouble upgradeCost(int level)
    {
        return baseUpgradeCost * BigDouble.Pow(upgradeCostMultiplier, level - 1);
    }
}

/// <summary>The player's state of one character; Level 0 means not unlocked.</summary>
public class CharacterState
{
    public CharacterData data;
    public ReactiveProperty<long> Level = new ReactiveProperty<long>(0);
}
