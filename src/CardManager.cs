/*
 * Fills the card once from a building state, keeping only the level text in step with later
 * changes.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>The card of the building now on the lot: its name, structure level and icon.</summary>
public class CardManager : MonoBehaviour
{
    [Inject] private LocalizationService localization;
    [Inject] private BlueprintLevels blueprintLevels;
    [Inject] private GameInstantiator instantiator;

    public Text BusinessName;
    public Text Level;
    public GameObject IconContainer;

    public void Init(BuildingState state)
    {
        BusinessName.text = localization.Text("businessName." + state.Building.id);
        // Level holds a blueprint count, shown as its structure level; the subscription ends with
        // this component.
        state.Level.Select(l => blueprintLevels.CurrentLevel(l).StructureLevel).SubscribeToText(Level).AddTo(this);
        // The icon uses the level at Init and is never replaced afterwards.
        var icon = instantiator.Instantiate(StructureUpgradeSequenceManager.IconPath(state.Building, blueprintLevels.CurrentLevel(state.Level.Value).CurrentVisualLevel()));
        icon.transform.SetParent(IconContainer.transform, false);
    }
}
