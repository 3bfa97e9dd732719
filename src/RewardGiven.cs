using Big;
using UnityEngine;

/// <summary>A granted reward with the balance before and after it.</summary>
public class RewardGiven
{
    public Reward Reward;
    public BigDouble Before;
    public BigDouble After;
    /// <summary>Where the particles start; null means from the HUD.</summary>
    public Transform SlerpTransform;
    public bool SlerpFromHud;
}

/// <summary>Blueprints found for a building; Before and After are its blueprint counts.</summary>
public class BuildingRewardedSuitcase : RewardGiven
{
    public BuildingState BuildingState;
}
