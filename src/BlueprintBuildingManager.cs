using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>A blueprint card of the suitcase card screen: building, blueprints found, level and progress to the next.</summary>
public class BlueprintBuildingManager : MonoBehaviour
{
    [Inject] private LocalizationService localization;
    [Inject] private BlueprintLevels levels;

    [SerializeField] private Text Title;
    [SerializeField] private Text Amount;
    [SerializeField] private Text Level;
    [SerializeField] private Text Progress;

    public void Setup(BuildingRewardedSuitcase suitcase, string titleKey)
    {
        int blueprints = suitcase.After.ToInt();
        Title.text = localization.Text(titleKey);
        Amount.text = "x" + suitcase.Reward.Amount();
        Level.text = levels.CurrentLevel(blueprints).StructureLevel.ToString();
        Progress.text = blueprints + "/" + levels.NextLevel(blueprints).BlueprintRequirement;
    }
}
