/*
 * Marks a reward grant as a resource kind, adding nothing to RewardGiven.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ResourceRewardGiven : RewardGiven
{

}
