/*
 * Describes a reward as a type, an amount and a filter over building states, parsed from a text
 * token. parseReward splits the token into type, amount and optional conditions, and parseFilters
 * joins those conditions from parseFilter results. isApplicable tests a building state against
 * level, rarity and that filter. The is...Reward switches sort types into the groups that
 * RewardService pays out.
 */
using System;
using System.Linq;
using Big;
using UnityEngine;
using UniRx;
using Zenject;

public class Reward
{
    public RewardType Type;
    public float Amount;
    /// <summary>
    /// The default accepts every state, leaving only isApplicable's level and rarity checks.
    /// </summary>
    public Func<BuildingState, bool> CustomRewardFilter = PASS_ALL_FILTER;

    public static readonly Func<BuildingState, bool> PASS_ALL_FILTER = bs => true;
    public static readonly Func<BuildingState, bool> PASS_NONE_FILTER = bs => false;

    public static Reward NOT_IMPLEMENTED = new Reward {
        Type = RewardType.BlueprintCommon,
        Amount = 0
    };

    /// <summary>
    /// Returns a new reward with the same type and filter; e.g. amount 4 with multiplier 2.5 gives
    /// 10.
    /// </summary>
    public Reward MultiplyAmount(float multiplier) {
        return new Reward {
            Type = Type,
            Amount = multiplier * Amount,
            CustomRewardFilter = CustomRewardFilter
        };
    }

    /// <summary>
    /// The format is type X amount, optionally followed by X conditions. An unparseable condition
    /// part becomes PASS_NONE_FILTER, and an absent one becomes PASS_ALL_FILTER.
    /// </summary>
    public static Reward parseReward(string raw) {
        string[] split = raw.Split("X".ToCharArray());
        RewardType type = TSVExtracting.asEnum<RewardType>(split, 0, TSVExtracting.toError<RewardType>(split));
        float amount = TSVExtracting.asFloat(split, 1, TSVExtracting.toError<float>(split));
        Func<BuildingState, bool> customFilter = TSVExtracting.nonEmpty(split, 2) 
            ? TSVExtracting.asCustom(split, 2, parseFilters, _ => PASS_NONE_FILTER) // if parsing fails, take none
            : PASS_ALL_FILTER;
        return new Reward {
            Type=type,
            Amount=amount,
            CustomRewardFilter = customFilter
        };
    }

    public bool isApplicable(BuildingState state) {
        // The != works as an exclusive-or: owned buildings (level above 0) pass only for rewards
        // not marked for locked buildings, and level-0 ones pass only for rewards that are.
        bool levelFilter = (state.Level.Value > 0) != SuitcaseExt.isForLocked(this);
        bool rarityFilter = state.Building.Rarity == SuitcaseExt.rarity(this);
        bool customFilter = CustomRewardFilter(state);
        if (!levelFilter || !rarityFilter) {
            return false;
        } else {
            return customFilter;
        }
    }

    /// <summary>
    /// Conditions are separated by | and all must hold. Empty segments are dropped, so an empty
    /// string accepts everything. E.g. level&gt;2|level&lt;5 accepts levels 3 and 4.
    /// </summary>
    public static Func<BuildingState, bool> parseFilters(string raw) {
        char[] separators = "|".ToCharArray();
        return raw.Split(separators, StringSplitOptions.RemoveEmptyEntries)
            .Select(parseFilter)
            .Aggregate(PASS_ALL_FILTER, (a, f) => bs => a(bs) && f(bs));
    }

    public static Func<BuildingState, bool> parseFilter(string raw) {
        // An unknown prefix logs an error and accepts every building, which widens the filter.
        if (raw.StartsWith("building=")) {
            string id = raw.Split("=".ToCharArray())[1];
            return bs => bs.Building.id == id;
        } else if (raw.StartsWith("category=")) {
            BuildingCategory category = Building.toBuildingCategory(raw.Split("=".ToCharArray())[1]);
            return bs => bs.Building.category == category;
        } else if (raw.StartsWith("level")) {
            // One operator character follows level, then an integer: level>3 gives > and 3, while
            // level>=3 leaves =3, which int.Parse rejects.
            Func<int, int, bool> op = toComparator(raw.Substring("level".Length, 1));
            int target = int.Parse(raw.Substring("level".Length + 1));
            return bs => op(bs.Level.Value, target);
        } else {
            Debug.LogError("Invalid filter for reward: " + raw);
            return PASS_ALL_FILTER;
        }
    }
    public static Func<int, int, bool> toComparator(string op) {
        if (op == "<") return (a, b) => a < b;
        if (op == ">") return (a, b) => a > b;
        if (op == "=") return (a, b) => a == b;
        // Any other character yields a comparison that always passes.
        return (a, b) => true;
    }

    public int IntAmount() {
        // RoundToInt rounds halves to even: 2.5 gives 2 and 3.5 gives 4.
        return Mathf.RoundToInt(Amount);
    }
    /// <summary>
    /// Suitcase types also count as resource rewards.
    /// </summary>
    public bool isSuitcaseReward() {
        switch(Type) {
            case RewardType.addToSuitcases:
            case RewardType.addToSilverSuitcases:
            case RewardType.addToGoldenSuitcases:
            case RewardType.addToDiamondSuitcases:
                return true;
            default:
                return false;
        }
    }
    public bool isResourceReward() {
        switch(Type) {
            case RewardType.addToGems:
            case RewardType.multiplyLove:
            case RewardType.multiplyCoins:
            case RewardType.addToExp:
            case RewardType.addToSuitcases:
            case RewardType.addToSilverSuitcases:
            case RewardType.addToGoldenSuitcases:
            case RewardType.multiplyCoinRate:
            case RewardType.addToKeys:
            case RewardType.addToDiamondSuitcases:
                return true;
            default:
                return false;
        }
    }
    public bool isUniqueReward() {
        switch(Type) {
            case RewardType.UniqueBlueprintLegendary: return true;
            default: return false;
        }
    }
    public bool isBoosterReward() {
        switch(Type) {
            case RewardType.addToHours:
            case RewardType.addToDays:
            case RewardType.multiplyGlobal:
            case RewardType.deliveriesMultiplier:
            case RewardType.addToCarnivalRewards:
            case RewardType.suitcaseFromAdChanceTo:
                return true;
            default:
                return false;
        }
    }
}
