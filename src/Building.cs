using System;
using Big;
using UniRx;

/// <summary>A row of the buildings table; one instance per id, compared by reference.</summary>
public class Building
{
    public string id;
    public BuildingCategory category;
    public BuildingRarity Rarity;
    public string economyID;

    public static BuildingCategory toBuildingCategory(string raw)
    {
        return (BuildingCategory)Enum.Parse(typeof(BuildingCategory), raw, true);
    }
}

/// <summary>The player's blueprints of one building; Level 0 means not owned.</summary>
public class BuildingState
{
    public Building Building;
    public ReactiveProperty<int> Level = new ReactiveProperty<int>(0);
    public ReactiveProperty<int> InfoSeen = new ReactiveProperty<int>(0);
    public ReactiveProperty<bool> HasBeenUsed = new ReactiveProperty<bool>(false);
    public ReactiveProperty<BigDouble> LifetimeLove = new ReactiveProperty<BigDouble>(0);
}

/// <summary>A row of the building_economies table: the prices and yields of a lot with this building.</summary>
public class BuildingEconomy
{
    public string economyID;
    /// <summary>Gold price of unlocking a lot with this building.</summary>
    public BigDouble structureCost;
    /// <summary>Price of construction level 2; each further level costs constructionCostMultiplier times more.</summary>
    public BigDouble constructionCost;
    public float constructionCostMultiplier;
    /// <summary>Profit of one production cycle per construction level.</summary>
    public BigDouble profit;
    public float cycleSeconds;
    /// <summary>Gold price of unlocking power (power level 1).</summary>
    public BigDouble powerUnlockCost;
    /// <summary>Price of power level 2; each further level costs powerCostMultiplier times more.</summary>
    public BigDouble powerCost;
    public float powerCostMultiplier;
    /// <summary>Power levels needed per construction level.</summary>
    public float powerPerLevel;
}
