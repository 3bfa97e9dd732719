/*
 * Marks a reward grant as a booster kind, adding nothing to RewardGiven.
 */
using UnityEngine.Events;
using UnityEngine.UI;

public class BoosterRewardGiven : RewardGiven
{
}
