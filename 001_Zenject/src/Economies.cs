using System;
using System.Collections.Generic;
using System.Globalization;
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
    public List<int> BuildingSpots = Table("lots").Select(r => int.Parse(r[0])).ToList();
    public List<BuildingEconomy> BuildingEconomies = Table("building_economies").Select(r => new BuildingEconomy
    {
        economyID = r[0],
        structureCost = BigDouble.Parse(r[1]),
        constructionCost = BigDouble.Parse(r[2]),
        constructionCostMultiplier = Float(r[3]),
        profit = BigDouble.Parse(r[4]),
        cycleSeconds = Float(r[5]),
        powerUnlockCost = BigDouble.Parse(r[6]),
        powerCost = BigDouble.Parse(r[7]),
        powerCostMultiplier = Float(r[8]),
        powerPerLevel = Float(r[9])
    }).ToList();
    /// <summary>Power milestones by ascending level.</summary>
    public List<MilestoneLevel> PowerMilestones = Table("milestone_levels")
        .Select(r => new MilestoneLevel { level = long.Parse(r[0]), multiplier = Float(r[1]) }).ToList();
    /// <summary>By ascending BlueprintRequirement, the first one requiring 0.</summary>
    public List<BluePrintLevel> BluePrintLevels = Table("blueprint_levels").Select(r => new BluePrintLevel
    {
        StructureLevel = int.Parse(r[0]),
        BlueprintRequirement = int.Parse(r[1]),
        ProfitMultiplier = Float(r[2]),
        VisualLevel = int.Parse(r[3]),
        PreviousVisual = int.Parse(r[4]),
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
            Type = (PlayerGoalTaskType)Enum.Parse(typeof(PlayerGoalTaskType), r[2]),
            Amount = BigDouble.Parse(r[3])
        },
        Rewards = Rewards(r[4]).ToList(),
        CompletedPopup = (Menu)Enum.Parse(typeof(Menu), r[5])
    }).ToList();
    public List<IAPItem> IAPItems = Table("iap_items").Select(r => new IAPItem
    {
        ProductID = r[0],
        Name = r[1],
        IAPType = (IAPType)Enum.Parse(typeof(IAPType), r[2]),
        Reward = Reward.parseReward(r[3]),
        ExtraReward = Rewards(r[4]).ToArray(),
        OnSale = bool.Parse(r[5])
    }).ToList();
    public List<IAPBundle> IAPBundles = Table("iap_bundles")
        .Select(r => new IAPBundle { ID = r[0], LocThankYou = r[1], Hours = Float(r[2]) }).ToList();
    public List<NewsEvent> NewsEvents = Table("news_events").Select(r => new NewsEvent
    {
        NewsType = (NewsEventType)Enum.Parse(typeof(NewsEventType), r[0]),
        BonusBuildingMultiplier = Float(r[1]),
        Minutes = Float(r[2])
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

    public static float Float(string cell)
    {
        return float.Parse(cell, CultureInfo.InvariantCulture);
    }

    private static IEnumerable<Reward> Rewards(string cell)
    {
        return cell.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(s => Reward.parseReward(s.Trim()));
    }
}
