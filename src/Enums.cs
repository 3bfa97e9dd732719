public enum AdNetwork { ChartBoost, UnityAds }

/// <summary>Prestige themes in the order of PlayerData.EpicPrestigeIndex; names double as audio events.</summary>
public enum EpicLocation { Classic, Beach, Snow, Desert }

public enum FlyType { WorldToHud, HudToWorld, HudToHud }

/// <summary>Names go to analytics as the income source.</summary>
public enum IncomeType { DEBUG, IAP, GIFT, SUITCASE, DAILY, TUTORIAL, AD }

/// <summary>Names are also parsed from the menu strings that buttons pass to HudManager.OpenMenu.</summary>
public enum Menu
{
    None, Construct, Power, StructureSelect, ReplaceStructures, TownUpgrades, SuitcaseOpening, BriefcasePopup,
    PrestigeNewCity, EmptySequencePopup, BlockingPopUp, AdFailedPopUp, AdSkippedPopUp, NewUpdate, ReviewPopup,
    WelcomeBackPopup, Settings, IAPShop, Characters, DailyRewards, Debug
}

public enum NewsEventType
{
    None, Any, BonusBuilding, DailyTriple, DoubleSuitcaseFromAd, ExtraXpFromSwipesEtc, GemBoosterDeals, GemPackDeals,
    LegendaryBlueprints, RareBlueprints, Moose, Police, TopUpDeliveries, UFOs
}

/// <summary>Names are read from reward strings in the tables, so they must match the data exactly.</summary>
public enum RewardType
{
    addToGems, addToExp, addToKeys, addToHours, addToDays, addToSuitcases, addToSilverSuitcases,
    addToGoldenSuitcases, addToDiamondSuitcases, addToCarnivalRewards, multiplyCoins, multiplyCoinRate, multiplyLove,
    multiplyGlobal, deliveriesMultiplier, suitcaseFromAdChanceTo, BlueprintCommon, BlueprintRare, BlueprintLegendary,
    FirstBlueprintCommon, FirstBlueprintRare, FirstBlueprintLegendary, UniqueBlueprintLegendary
}

/// <summary>Besides Custom, the names in column 0 of the xp_sources table.</summary>
public enum PlayerXpSource { Custom, Construction, Power, Upgrade, Suitcase }

public enum SuitcaseSource { Collects, Ads, Gift }

/// <summary>Lower-case names are the deep-link segment of x://zaltatia/&lt;name&gt;; the order numbers the name texts.</summary>
public enum ZaltatiaPlayer { none, anna, boris, carla }

public enum BoosterType { profit, cutTime, love }

/// <summary>Names are part of the structure icon paths and of the reward filter category=&lt;name&gt;.</summary>
public enum BuildingCategory { Food, Shop, Service, Fun }

public enum BuildingRarity { Common, Rare, Legendary }

public enum IAPType { CONSUMABLE, NON_CONSUMABLE, Certain }

public enum PlayerGoalTaskType { Build, Profits, Power, Suitcases, Taxbreaks }

/// <summary>Names double as the ad networks' placement ids.</summary>
public enum AdPlacement { NewsEvent, dailydouble, suitcase }

namespace Assets.Scripts.Renrebex.Game
{
    public enum CharacterGender { Male, Female }
}
