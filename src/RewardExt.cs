/*
 * Extension helpers that round a reward's amount and sort reward types into resource, booster and
 * multiply groups. The groups overlap: each multiply type also belongs to one of the other two, so
 * callers test them independently.
 */
using UnityEngine;

public static class RewardExt
{
    public static int Amount(this Reward reward)
    {
        // This reads the Reward's own Amount member, not this method; Mathf.RoundToInt rounds
        // halves to even, so 2.5 gives 2.
        return Mathf.RoundToInt(reward.Amount);
    }

    public static bool isResourceReward(this Reward reward)
    {
        switch (reward.Type)
        {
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
    
    public static bool isBoosterReward(this Reward reward)
    {
        switch (reward.Type)
        {
            case RewardType.addToHours:
            case RewardType.addToDays:
            case RewardType.multiplyGlobal:
            case RewardType.deliveriesMultiplier:
            case RewardType.addToCarnivalRewards:
            case RewardType.suitcaseFromAdChanceTo:
                return true;
            // Any type not listed here returns false, including every type that isResourceReward
            // accepts.
            default:
                return false;
        }
    }

    /// <summary>
    /// CurrencyRunner uses this to show these types with two decimals and all others as whole
    /// numbers.
    /// </summary>
    public static bool isMultiplyReward(this Reward reward)
    {
        switch (reward.Type)
        {
            case RewardType.multiplyLove:
            case RewardType.multiplyCoins:
            case RewardType.multiplyGlobal:
                return true;
            default:
                return false;
        }
    }
}
