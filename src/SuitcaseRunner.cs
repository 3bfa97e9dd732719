using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using Zenject;

/// <summary>
/// Opens suitcases: takes one from the player, grants everything the suitcases table lists for its kind
/// (blueprints go to a random building the reward applies to) and emits the rewards as one opening.
/// </summary>
public class SuitcaseRunner
{
    [Inject] private PlayerData player;
    [Inject] private Economies economies;
    [Inject] private RewardService rewards;
    [Inject] private BlueprintLevels levels;
    [Inject] private NewBuildingFoundRunner foundRunner;
    [Inject] private NewsEventRunner news;
    [Inject] private TutorialRunner tutorial;
    [Inject] private GameService gameService;
    [Inject(Id = "Root")] private UnityEngine.GameObject root;

    /// <summary>A suitcase the tutorial finds is added to the player's unopened ones.</summary>
    [Inject]
    private void Init()
    {
        tutorial.TutorialSuitcaseFound.Subscribe(_ => gameService.AddNormalSuitcase(1)).AddTo(root);
    }

    private readonly Subject<IEnumerable<RewardGiven>> openings = new Subject<IEnumerable<RewardGiven>>();
    private readonly Subject<BuildingRewardedSuitcase> upgrades = new Subject<BuildingRewardedSuitcase>();

    public IObservable<IEnumerable<RewardGiven>> SuitcaseOpenings => openings;
    /// <summary>Blueprints that raised an owned building's level.</summary>
    public IObservable<BuildingRewardedSuitcase> BuildingUpgradeFound => upgrades;

    public void StartOpeningSequenceNormal()
    {
        Open(player.UnopenedSuitcases, "Normal");
    }

    /// <summary>The first suitcase: a normal one with the tutorial's contents.</summary>
    public void StartOpeningSequenceTutorial()
    {
        Open(player.UnopenedSuitcases, "Tutorial");
    }

    public void StartOpeningFoundSilverSequence()
    {
        Open(player.UnopenedSilverSuitcases, "Silver");
    }

    public void StartOpeningFoundDiamondSequence()
    {
        Open(player.UnopenedDiamondSuitcases, "Diamond");
    }

    private void Open(ReactiveProperty<int> unopened, string kind)
    {
        if (unopened.Value <= 0) return;
        unopened.Value--;
        player.LifetimeSuitcases.Value++;
        var given = economies.SuitcaseContents[kind].Select(r => Grant(Boosted(r))).Where(g => g != null).ToList();
        openings.OnNext(given);
        foreach (var b in given.OfType<BuildingRewardedSuitcase>().Where(b => b.Before > 0 &&
                     levels.CurrentLevel(b.Before.ToInt()).StructureLevel < levels.CurrentLevel(b.After.ToInt()).StructureLevel)) {
            upgrades.OnNext(b);
        }
    }

    /// <summary>A running rare or legendary blueprint event doubles the blueprints of its rarity.</summary>
    private Reward Boosted(Reward reward)
    {
        var type = news.ActiveNewsEvent.Value.NewsType;
        bool boost = reward.isBuildingReward() && (type == NewsEventType.RareBlueprints && reward.rarity() == BuildingRarity.Rare
            || type == NewsEventType.LegendaryBlueprints && reward.rarity() == BuildingRarity.Legendary);
        return boost ? reward.MultiplyAmount(2) : reward;
    }

    /// <summary>Null when no building can take the blueprints.</summary>
    private RewardGiven Grant(Reward reward)
    {
        if (reward.isUniqueReward()) {
            var unique = (BuildingRewardedSuitcase) rewards.AddUniqueReward(reward, IncomeType.SUITCASE);
            // Shown as the legendary blueprints they are, new to the player or not.
            unique.Reward = new Reward { Type = unique.Before == 0 ? RewardType.FirstBlueprintLegendary : RewardType.BlueprintLegendary, Amount = reward.Amount };
            return unique;
        }
        if (!reward.isBuildingReward()) return rewards.AddResourceReward(reward, IncomeType.SUITCASE);
        var options = player.BuildingStates.Where(reward.isApplicable).ToArray();
        if (options.Length == 0 && reward.isForLocked()) {
            // Every building of the rarity is owned already: the blueprints go to an owned one.
            var owned = (RewardType) Enum.Parse(typeof(RewardType), reward.Type.ToString().Replace("First", ""));
            return Grant(new Reward { Type = owned, Amount = reward.Amount, CustomRewardFilter = reward.CustomRewardFilter });
        }
        if (options.Length == 0) return null;
        var state = options[UnityEngine.Random.Range(0, options.Length)];
        int before = state.Level.Value;
        state.Level.Value += reward.IntAmount();
        if (before == 0) foundRunner.NewBuildingFound.Value = state;
        return new BuildingRewardedSuitcase { Reward = reward, BuildingState = state, Before = before, After = state.Level.Value };
    }
}

public static class SuitcaseExt
{
    /// <summary>Blueprints meant for buildings the player does not own yet.</summary>
    public static bool isForLocked(this Reward reward)
    {
        return reward.Type == RewardType.FirstBlueprintCommon || reward.Type == RewardType.FirstBlueprintRare || reward.Type == RewardType.FirstBlueprintLegendary;
    }

    public static BuildingRarity rarity(this Reward reward)
    {
        switch (reward.Type) {
            case RewardType.BlueprintRare:
            case RewardType.FirstBlueprintRare:
                return BuildingRarity.Rare;
            case RewardType.BlueprintLegendary:
            case RewardType.FirstBlueprintLegendary:
            case RewardType.UniqueBlueprintLegendary:
                return BuildingRarity.Legendary;
            default:
                return BuildingRarity.Common;
        }
    }

    public static bool isBuildingReward(this Reward reward)
    {
        return reward.Type == RewardType.BlueprintCommon || reward.Type == RewardType.BlueprintRare || reward.Type == RewardType.BlueprintLegendary || reward.isForLocked();
    }
}
