using UnityEngine;
using Zenject;

/// <summary>Google Play achievements: the unlocked ids live in the save.</summary>
public class AchievementService
{
    [Inject] private PlayerData player;

    public void ShowAchievementsUI()
    {
        Debug.Log("Achievements: " + string.Join(", ", player.UnlockedAchievementIDs));
    }

    public void ResetAchievements()
    {
        player.UnlockedAchievementIDs.Clear();
    }
}
