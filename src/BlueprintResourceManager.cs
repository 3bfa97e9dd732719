using Big;
using UnityEngine;
using UnityEngine.UI;

/// <summary>A resource card of the suitcase card screen: the amount gained.</summary>
public class BlueprintResourceManager : MonoBehaviour
{
    [SerializeField] private Text Amount;

    public void Setup(RewardGiven rewardGiven)
    {
        Amount.text = "+" + BigString.ToString(rewardGiven.After - rewardGiven.Before, 2);
    }
}
