using System;
using System.Collections.Generic;
using System.Linq;
using Big;
using Zenject;

/// <summary>
/// The design tables, parsed when made from the TSV resources "Config/&lt;name&gt;" (first row a
/// header; cells with several rewards separate them by commas). The buildings, lots and characters
/// tables become the player's state in BaseDataFactory.NewGame.
/// </summary>
public class Economies
{
    /// <summary>The BlockSpot of every lot.</summary>
    public List<int> BuildingSpots = Table("lots").Select(r => r.asInt(0, r.toError<int>())).ToList();
    public List<BuildingEconomy> BuildingEconomies = Table("building_economies").Select(r => new BuildingEconomy
    {
        economyID = r[0],
        structureCost = BigDouble.Parse(r[1]),
        constructionCost = BigDouble.Parse(r[2]),
        constructionCostMultiplier = r.asFloat(3, r.toError<float>()),
        profit = BigDouble.Parse(r[4]),
        cycleSeconds = r.asFloat(5, r.toError<float>()),
        powerUnlockCost = BigDouble.Parse(r[6]),
        powerCost = BigDouble.Parse(r[7]),
        powerCostMultiplier = r.asFloat(8, r.toError<float>()),
        powerPerLevel = r.asFloat(9, r.toError<float>())
    }).ToList();
    /// <summary>Power milestones by ascending level.</summary>
    public List<MilestoneLevel> PowerMilestones = Table("milestone_levels")
        .Select(r => new MilestoneLevel { level = long.Parse(r[0]), multiplier = r.asFloat(1, r.toError<float>()) }).ToList();
    /// <summary>By ascending BlueprintRequirement, the first one requiring 0.</summary>
    public List<BluePrintLevel> BluePrintLevels = Table("blueprint_levels").Select(r => new BluePrintLevel
    {
        StructureLevel = r.asInt(0, r.toError<int>()),
        BlueprintRequirement = r.asInt(1, r.toError<int>()),
        ProfitMultiplier = r.asFloat(2, r.toError<float>()),
        VisualLevel = r.asInt(3, r.toError<int>()),
        PreviousVisual = r.asInt(4, r.toError<int>()),
        Platinum = bool.Parse(r[5])
    }).ToList();
    /// <summary>Keys price of the n-th character unlock.</summary>
    public List<BigDouble> CharacterUnlockCosts = Table("character_unlock_costs").Select(r => BigDouble.Parse(r[1])).ToList();
    public List<PlayerGoalData> PlayerGoals = Table("player_goals").Select(r => new PlayerGoalData
    {
        ID = r[0],
        GoalText = r[1],
        Requirement = new PlayerGoalRequirement
        {
            Type = r.asEnum(2, r.toError<PlayerGoalTaskType>()),
            Amount = BigDouble.Parse(r[3])
        },
        Rewards = Rewards(r[4]).ToList(),
        CompletedPopup = r.asEnum(5, r.toError<Menu>())
    }).ToList();
    public List<IAPItem> IAPItems = Table("iap_items").Select(r => new IAPItem
    {
        ProductID = r[0],
        Name = r[1],
        IAPType = r.asEnum(2, r.toError<IAPType>()),
        Reward = Reward.parseReward(r[3]),
        ExtraReward = Rewards(r[4]).ToArray(),
        OnSale = bool.Parse(r[5])
    }).ToList();
    public List<IAPBundle> IAPBundles = Table("iap_bundles")
        .Select(r => new IAPBundle { ID = r[0], LocThankYou = r[1], Hours = r.asFloat(2, r.toError<float>()) }).ToList();
    public List<NewsEvent> NewsEvents = Table("news_events").Select(r => new NewsEvent
    {
        NewsType = r.asEnum(0, r.toError<NewsEventType>()),
        BonusBuildingMultiplier = r.asFloat(1, r.toError<float>()),
        Minutes = r.asFloat(2, r.toError<float>())
    }).ToList();
    /// <summary>Reward of each day of the daily calendar, day 1 first.</summary>
    public List<Reward> DailyRewards = Table("daily_rewards").Select(r => Reward.parseReward(r[1])).ToList();
    /// <summary>Possible contents by suitcase: Tutorial, Normal, Silver, Golden, Diamond.</summary>
    public Dictionary<string, List<Reward>> SuitcaseContents = Table("suitcases")
        .GroupBy(r => r[0], r => Reward.parseReward(r[1])).ToDictionary(g => g.Key, g => g.ToList());
    public CycledUpgrade CoinUpgrades;
    public CycledUpgrade LoveUpgrades;

    [Inject]
    private void Init(DiContainer container)
    {
        var parser = container.Instantiate<UpgradeParser>();
        CoinUpgrades = parser.parseCoinUpgrades();
        LoveUpgrades = parser.parseLoveUpgrades();
    }

    /// <summary>The rows of a table after its header.</summary>
    public static IEnumerable<string[]> Table(string name)
    {
        return TSVParser.parser.parseResource(name).Skip(1);
    }

    private static IEnumerable<Reward> Rewards(string cell)
    {
        return cell.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(s => Reward.parseReward(s.Trim()));
    }
}
