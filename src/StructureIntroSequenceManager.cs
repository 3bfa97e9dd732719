/*
 * Shows a newly available building's icon in a pop-up. There are two triggers: a NewBuildingFound
 * event, or an economy runner's Active flag turning true after its starting value. Both paths end
 * in SetupSequence, which flags a sequence as showing, parents the icon under BuildingNode and
 * activates this object. The heading text is localized separately for each trigger.
 * SequenceComplete undoes that state and destroys the icons, so each shown sequence needs it
 * called to close.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Linq;
using Zenject;

public class StructureIntroSequenceManager : MonoBehaviour
{
  [Inject]
  GameInstantiator instantiator;
  [Inject]
  LocalizationService localization;
  [Inject]
  SuitcaseRunner sRunner;
  [Inject]
  BlueprintLevels blueprintlevels;
  [Inject]
  GameService gameService;
  [Inject]
  UIState uiState;
  [Inject]
  NewBuildingFoundRunner FoundRunner;

  public GameObject BuildingNode;
  public Text BusinessFoundText;

  [Inject]
  void Init()
  {
    // Skip(1) drops each runner's current Active value, so only later changes that are true count.
    // Merge joins all runners into one stream, and the building state is read when each change
    // fires.
    var newBuildingUnlocked = 
      gameService.EconomyRunners.Values
      .Select(runner => 
        runner.myState.Active
        .Skip(1)
        .Where(a => a)
        .Select(_ => runner.BuildingState.Value)
      )
      .Merge();

    FoundRunner.NewBuildingFound
      .Subscribe( state => 
        {
        SetupSequence(state);
        }
      ).AddTo(this);

    // HasBeenUsed is set before the sequence starts, so a building that turns active again later
    // is filtered out here. The menu switch and the text below run for every unlock, whatever
    // HasBeenUsed holds.
    newBuildingUnlocked
      .Where( state => !state.HasBeenUsed.Value)
      .Subscribe( state => 
        {
          state.HasBeenUsed.Value = true;
          SetupSequence(state);
        }
      ).AddTo(this);

    // One second after an unlock, the menu moves to structure select, but only if the
    // empty-sequence popup is still open then.
    newBuildingUnlocked
      .Delay(TimeSpan.FromSeconds(1))
      .Where(_ => uiState.MenuOpen.Value == Menu.EmptySequencePopup)
      .Subscribe( _ => 
        {
          uiState.MenuOpen.Value = Menu.StructureSelect;
        }
      ).AddTo(this);

    newBuildingUnlocked
      .Select( state => localization.Text("business.Found", localization.Text("businessName." + state.Building.id)) )
      .SubscribeToText(BusinessFoundText).AddTo(this);

    FoundRunner.NewBuildingFound
      .Select( state => localization.Text("business.CardFound", localization.Text("businessName." + state.Building.id)) )
      .SubscribeToText(BusinessFoundText).AddTo(this);
  }

  void SetupSequence(BuildingState state)
  {
    uiState.ShowingSequence.Value = true;
    Building building = state.Building;
    int currentLevel = blueprintlevels.CurrentLevel(state.Level.Value).CurrentVisualLevel();
    GameObject buildingUI = instantiator.Instantiate(StructureUpgradeSequenceManager.IconPath(building, currentLevel));
    buildingUI.transform.SetParent(BuildingNode.transform, false);
    this.gameObject.SetActive(true);
  }

  public void SequenceComplete()
  {
    uiState.ShowingSequence.Value = false;
    this.gameObject.SetActive(false);
    BuildingNode.DestroyAndNotifyChildren();
  }
}
