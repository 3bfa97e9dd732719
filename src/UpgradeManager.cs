using UnityEngine;

public static class UpgradeManager
{
    /// <summary>The boost of a profit multiplier in whole percent: 1.5 gives 50.</summary>
    public static int seedBoostPercentage(float multiplier)
    {
        return Mathf.RoundToInt((multiplier - 1) * 100);
    }
}
