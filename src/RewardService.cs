/*
 * Applies rewards to player state and returns RewardGiven records of what changed. Completed
 * in-app purchases arrive through the subscription made in Init and are routed by reward group to
 * the resource, booster or unique handlers, which other callers may also use directly. Resource
 * amounts come from RewardAmount, which for some types scales with current balances or prestige
 * figures. The private helpers read a value around each change, so a record can carry both before
 * and after.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Big;
using UnityEngine;
using UniRx;
using Zenject;

public class RewardService
{
    /// <summary>
    /// Both playerData and Player request PlayerData from the container.
    /// </summary>
    [Inject]
    private PlayerData playerData;

    [Inject]
    private GameService gameService;

    [Inject]
    private PrestigeRunner prestigeRunner;

    [Inject(Id = "Root")]
    private GameObject root;

    [Inject]
    private PlayerData Player;

    [Inject]
    private IAPService iaps;

    [Inject]
    private GameSettings settings;

    [Inject]
    private VisualRewardRunner Rewards;

    [Inject]
    private Economies Economy;

    [Inject]
    private NewBuildingFoundRunner FoundRunner;

    /// <summary>
    /// Zenject calls this after injecting fields. AddTo disposes the purchase subscription when the
    /// root object is destroyed.
    /// </summary>
    [Inject]
    private void Init() {
        iaps.IAPCompleted.Subscribe(iap => {
            AddIAPReward(iap.Item, IncomeType.IAP);
        }).AddTo(root);
    }

    /// <summary>
    /// Pays the main reward first, then each extra one, skipping null entries.
    /// </summary>
    private void AddIAPReward(IAPItem item, IncomeType incomeType) {
        AddOneIAPReward(item.Reward, incomeType);
        foreach(Reward extraReward in item.ExtraReward) {
            if (extraReward == null) continue;
            AddOneIAPReward(extraReward, incomeType);
        }
    }

    /// <summary>
    /// Only resource results are sent to the visual reward stream. Other results are dropped, and a
    /// reward that belongs to no group is ignored rather than throwing.
    /// </summary>
    private void AddOneIAPReward(Reward reward, IncomeType incomeType) {
        if (reward.isResourceReward()) {
            RewardGiven res = AddResourceReward(reward, incomeType);
            Rewards.RewardGiven.OnNext(res);
        } else if(reward.isBoosterReward()) {
            AddBoosterReward(reward, incomeType);
        } else if(reward.isUniqueReward()) {
            AddUniqueReward(reward, incomeType);
        }
    }

    public RewardGiven AddUniqueReward(Reward reward, IncomeType incomeType) {
        switch(reward.Type) {
            case RewardType.UniqueBlueprintLegendary:
                bool isUnique;
                // When every legendary is already owned, a random owned one is levelled instead,
                // isUnique is false, and no new-building event fires.
                BuildingState state = UniqueLegendaryBuildingOrRandom(out isUnique);
                if (isUnique) {
                    FoundRunner.NewBuildingFound.Value = state;
                }
                return AddUniqueBuildingReward(reward, state, () => state.Level.Value, 
                    () => state.Level.Value += reward.IntAmount());
            default: throw new SystemException("Don't know what to do with reward: " + reward.Type);
        }
    }

    public RewardGiven AddResourceReward(Reward reward, IncomeType incomeType) {
        // Only the current value is needed, so the live property is disposed at once to release
        // its subscription.
        var amountProperty = RewardAmount(reward, incomeType);
        BigDouble amount = amountProperty.Value;
        amountProperty.Dispose();
        switch(reward.Type) {
            // Gems, suitcases and experience are paid as integers via ToInt, while coins, love and
            // keys keep the full BigDouble. Both coin types pay gold and differ only in how
            // RewardAmount computes the amount.
            case RewardType.addToGems:         return AddResourceReward(reward, () => playerData.Gems.Value,               () => gameService.AddFundsGems(amount.ToInt(), incomeType.ToString()));
            case RewardType.addToKeys:         return AddResourceReward(reward, () => playerData.PrestigeMoney.Value,      () => gameService.AddFundsPrestigeMoney(amount, incomeType.ToString()));
            case RewardType.multiplyCoins:     return AddResourceReward(reward, () => playerData.Money.Value,              () => gameService.AddFundsGold(amount));
            case RewardType.multiplyCoinRate:  return AddResourceReward(reward, () => playerData.Money.Value,              () => gameService.AddFundsGold(amount));
            case RewardType.multiplyLove:      return AddResourceReward(reward, () => playerData.Love.Value,               () => gameService.AddFundsLove(amount));
            case RewardType.addToSuitcases:    return AddResourceReward(reward, () => playerData.UnopenedSuitcases.Value,  () => gameService.AddNormalSuitcase(amount.ToInt()));
            case RewardType.addToSilverSuitcases:        return AddResourceReward(reward, () => playerData.UnopenedSilverSuitcases.Value, () => gameService.AddSilverSuitcase(amount.ToInt()));
            case RewardType.addToGoldenSuitcases:        return AddResourceReward(reward, () => playerData.UnopenedGoldenSuitcases.Value, () => gameService.AddGoldenSuitcase(amount.ToInt()));
            case RewardType.addToDiamondSuitcases:       return AddResourceReward(reward, () => playerData.UnopenedDiamondSuitcases.Value, () => gameService.AddDiamondSuitcase(amount.ToInt()));
            case RewardType.addToExp:          return AddResourceReward(reward, () => playerData.Experience.Value,         () => gameService.AddXP(amount.ToInt()));
            default: throw new SystemException("Don't know what to do with reward: " + reward.Type);
        }
    }

    /// <summary>
    /// Returns a live property so displays can follow balance changes. Types without a case here
    /// get their fixed Amount, rounded by RoundSmall.
    /// </summary>
    public ReadOnlyReactiveProperty<BigDouble> RewardAmount(Reward reward, IncomeType incomeType) {
        switch(reward.Type) {
            case RewardType.multiplyCoinRate:
                // The reward is minutes of earnings: 10 coins per second with Amount 5 gives 10 ×
                // 60 × 5 = 3000.
                return gameService.TotalEarningsPerSecond
                    .Select(s => s * 60 * reward.Amount)
                    .Select(a => a.RoundSmall())
                    .ToReadOnlyReactiveProperty();
            case RewardType.multiplyCoins:
                BigDouble minCoins = 1;
                // Gifts and suitcases use the configured floor; other sources floor at 1.
                if (incomeType == IncomeType.GIFT || incomeType == IncomeType.SUITCASE) {
                    minCoins = settings.GiftMinCoins;
                }
                IObservable<BigDouble> rawCoins;
                // Purchases scale the coins needed for the love required to prestige. Other
                // sources add (Amount − 1) times current money, so Amount 1.5 on 1000 coins adds
                // 500.
                if (incomeType == IncomeType.IAP) {
                    rawCoins = prestigeRunner.LoveRequiredToPrestige
                        .Select(l => prestigeRunner.coinsRequiredForLoveAmount(l))
                        .Select(l => l * reward.Amount);
                } else {
                    rawCoins = playerData.Money.Select(m => m * (reward.Amount - 1f));
                }
                return rawCoins
                    .Select(c => c.RoundSmall())
                    .Select(c => BigDouble.Max(c, minCoins))
                    .ToReadOnlyReactiveProperty();
            case RewardType.multiplyLove:
                BigDouble minLove = 1;
                if (incomeType == IncomeType.GIFT || incomeType == IncomeType.SUITCASE) {
                    minLove = settings.GiftMinLove;
                }
                IObservable<BigDouble> rawLove;
                // Purchases and daily rewards scale the love required to prestige. Other sources
                // add (Amount − 1) times current love.
                if (incomeType == IncomeType.IAP || incomeType == IncomeType.DAILY) {
                    rawLove = prestigeRunner.LoveRequiredToPrestige
                        .Select(l => l * reward.Amount);
                } else {
                    rawLove = playerData.Love.Select(l => l * (reward.Amount - 1f));
                }
                return rawLove
                    .Select(l => l.RoundSmall())
                    .Select(l => BigDouble.Max(l, minLove))
                    .ToReadOnlyReactiveProperty();
            case RewardType.addToKeys:
                BigDouble minKeys = 1;
                // Pays the relics a prestige would yield now, times Amount, floored at 1 without
                // rounding.
                return prestigeRunner.LoveRequiredToPrestige
                    .Select(l => prestigeRunner.calculateRelicsGained(l))
                    .Select(k => k * reward.Amount)
                    .Select(k => BigDouble.Max(k, minKeys))
                    .ToReadOnlyReactiveProperty();
        }
        return Observable.Return(new BigDouble(reward.Amount).RoundSmall()).ToReadOnlyReactiveProperty();
    }

    public RewardGiven AddBoosterReward(Reward reward, IncomeType incomeType) {
        switch(reward.Type) {
            case RewardType.addToHours:              return AddBoosterReward(reward, () => TimeSkip(reward.IntAmount()));
            // Converts at 24 hours per day, then applies the same skip as addToHours.
            case RewardType.addToDays:               return AddBoosterReward(reward, () => TimeSkip(24 * reward.IntAmount()));
            case RewardType.multiplyGlobal:
                // At the neutral value 1, the amount replaces the multiplier, so a first 2 gives
                // 2, not 3. Later rewards add, so another 2 gives 4.
                if (Player.CityGlobalMultiplier.Value == 1) {
                    return AddBoosterReward(reward, () => Player.CityGlobalMultiplier.Value = reward.IntAmount());
                } else {
                    return AddBoosterReward(reward, () => Player.CityGlobalMultiplier.Value += reward.IntAmount());
                }
            case RewardType.deliveriesMultiplier:    return AddBoosterReward(reward, () => gameService.IncreaseDurableTaxbreaksTo(reward.IntAmount()));
            // The amount is a percentage: 25 becomes 0.25.
            case RewardType.suitcaseFromAdChanceTo:  return AddBoosterReward(reward, () => gameService.IncreaseAdChanceTo(reward.Amount / 100f));
            // Switches the better carnival on, whatever the amount.
            case RewardType.addToCarnivalRewards:    return AddBoosterReward(reward, () => gameService.SetBetterCarnival(true));
            default: throw new SystemException("Don't know what to do with reward: " + reward.Type);
        }
    }

    /// <summary>
    /// Unique rewards are not routed here and throw like unknown types.
    /// </summary>
    public RewardGiven AddBoosterOrResourceReward(Reward reward, IncomeType incomeType) {
        if(reward.isResourceReward()) {
            return AddResourceReward(reward, incomeType);
        } else if(reward.isBoosterReward()) {
            return AddBoosterReward(reward, incomeType);
        } else {
            throw new SystemException("Don't know what to do with reward: " + reward.Type);
        }
    }

    private void TimeSkip(int hours) {
        foreach(LotEconomyRunner r in gameService.EconomyRunners.Values) {
            // All lot economies advance by the same span in ticks: 2 hours is 2 × 36,000,000,000.
            r.TimeSkip(hours * TimeSpan.TicksPerHour);
        }
    }

    /// <summary>
    /// Reading the value before and after the action records the balance change that actually
    /// happened, not the computed amount.
    /// </summary>
    private RewardGiven AddResourceReward(Reward reward, Func<BigDouble> getter, Action rewardAction) {
        BigDouble before = getter();
        rewardAction();
        BigDouble after = getter();
        return new RewardGiven {
            Reward = reward,
            Before = before,
            After = after
        };
    }

    private RewardGiven AddBoosterReward(Reward reward, Action rewardAction) {
        rewardAction();
        return new RewardGiven {
            Reward = reward
        };
    }

    /// <summary>
    /// Before and after are the building's level, read around the action.
    /// </summary>
    private BuildingRewardedSuitcase AddUniqueBuildingReward(Reward reward, BuildingState state, Func<BigDouble> getter, Action rewardAction) {
        int before = state.Level.Value;
        rewardAction();
        int after = state.Level.Value;

        return new BuildingRewardedSuitcase {
            BuildingState = state,
            Reward = reward,
            Before = before,
            After = after
        };
    }

    /// <summary>
    /// Prefers unowned legendaries in a category active in the city, then any unowned legendary,
    /// then any legendary, picking at random within the first non-empty group. isUnique turns false
    /// only in the last case. With no legendaries, the result is null.
    /// </summary>
    public BuildingState UniqueLegendaryBuildingOrRandom(out bool isUnique) {
        isUnique = true;
        BuildingState newState = null;
        
        // Collects the categories of buildings on active city lots.
        HashSet<BuildingCategory> unlockedCategories = playerData.CityState.Where(ls => ls.Active.Value).Select(ls => ls.Building.Value.category).ToSet();
        BuildingState[] options = Player.BuildingStates
            .Where(bs => bs.Building.Rarity == BuildingRarity.Legendary)
            .ToArray();
        BuildingState[] unownedOptions = options
            .Where(bs => bs.Level.Value == 0)
            .ToArray();
        BuildingState[] unlockedUnownedOptions = unownedOptions
            .Where(bs => unlockedCategories.Contains(bs.Building.category))
            .ToArray();

        if (unlockedUnownedOptions.Length > 0) {
            // Int Random.Range excludes the upper bound, so indices run from 0 to Length − 1.
            newState = unlockedUnownedOptions[UnityEngine.Random.Range(0, unlockedUnownedOptions.Length)];
        } else if (unownedOptions.Length > 0) {
            newState = unownedOptions[UnityEngine.Random.Range(0, unownedOptions.Length)];
        } else if (options.Length > 0) {
            newState = options[UnityEngine.Random.Range(0, options.Length)];
            isUnique = false;
        }
        return newState;
    }
}
