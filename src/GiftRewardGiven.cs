/*
 * A reward grant that also carries a transform and a SlerpManager reference.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GiftRewardGiven : RewardGiven
{
    public Transform SlerpTransform;
    public SlerpManager SlerpManager;
}
