using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// A building's blueprints from its level's requirement to the next one's, as a slider and
/// "blueprints/next" text; a platinum container shows only at platinum levels, the other only below.
/// </summary>
public class CardSliderManager : MonoBehaviour
{
    [Inject] private BlueprintLevels blueprintLevels;

    public bool Platinum;
    public Slider Slider;
    public Text Amount;

    public void Init(BuildingState state, object a, object b, object c)
    {
        state.Level.Subscribe(blueprints =>
        {
            var current = blueprintLevels.CurrentLevel(blueprints);
            int next = blueprintLevels.NextLevel(blueprints).BlueprintRequirement;
            gameObject.SetActive(current.isPlatinumLevel() == Platinum);
            Slider.value = next > current.BlueprintRequirement ? (float)(blueprints - current.BlueprintRequirement) / (next - current.BlueprintRequirement) : 1f;
            Amount.text = blueprints + "/" + next;
        }).AddTo(this);
    }
}
