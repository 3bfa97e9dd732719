/*
 * Plays the upgrade animation when the suitcase runner reports a building upgrade whose new level
 * is not a platinum level. It shows the previous and current visual-level icons side by side, a
 * localized title and the level's profit multiplier. IconPath is public and static, and the intro
 * sequence uses it too. SequenceComplete hides the view and destroys both icons.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;

/// <summary>
/// Animation for winning a new rarity card
/// </summary>
public class StructureUpgradeSequenceManager : MonoBehaviour
{
  [Inject]
  GameInstantiator instantiator;
  [Inject]
  LocalizationService localization;
  [Inject]
  BlueprintLevels blueprintlevels;
  [Inject]
  SuitcaseRunner sRunner;
  [Inject]
  UIState uiState;

  public GameObject OldBuildingNode;
  public GameObject NewBuildingNode;
  public Text UpgradeValue;

  public Text BusinessUpgradedText;

  [Inject]
  void Init()
  {
    // Platinum levels are filtered out here, so none of the three subscriptions below react to
    // them.
    IObservable<BuildingState> upgrades = 
      sRunner.BuildingUpgradeFound
      .Where( p => !BluePrintLevelExt.isPlatinumLevel(blueprintlevels.CurrentLevel(p.BuildingState.Level.Value)) )
      .Select( current => current.BuildingState );

    upgrades
      .Subscribe( state => 
        {
        uiState.ShowingSequence.Value = true;
        Building building = state.Building;
        int currentLevel = state.Level.Value;
        // The old and new icons both come from the blueprint level of the current level value,
        // through its previous and current visual levels.
        GameObject oldIcon = instantiator.Instantiate(IconPath(building, blueprintlevels.CurrentLevel(currentLevel).PreviousVisualLevel()));
        oldIcon.transform.SetParent(OldBuildingNode.transform, false);
        GameObject newIcon = instantiator.Instantiate(IconPath(building, blueprintlevels.CurrentLevel(currentLevel).CurrentVisualLevel()));
        newIcon.transform.SetParent(NewBuildingNode.transform, false);
        this.gameObject.SetActive(true);
        }
      ).AddTo(this);

    // The localized building name is inserted into the title template.
    upgrades
      .Select( state => localization.Text("business.Upgraded.Title", localization.Text("businessName." + state.Building.id)))
      .SubscribeToText(BusinessUpgradedText).AddTo(this);

    upgrades
      .Select( state => blueprintlevels.CurrentLevel(state.Level.Value).ProfitMultiplier)
      .Select( multiplier => localization.Text("business.Upgraded.Value", multiplier))
      .SubscribeToText(UpgradeValue).AddTo(this);
  }

  /// <summary>
  /// For example, category 2, id "x" and level 3 give
  /// "StructuresUI/StructureIcons/Category2/x/xLvl3".
  /// </summary>
  public static string IconPath(Building building, int level)
  {
    return "StructuresUI/StructureIcons/Category" + building.category + "/" + building.id 
              + "/" + building.id + "Lvl" + level;
  }

  public static string IconPathLocked(Building building)
  {
    // Uses the grayscale folder and always level 1, whatever the building's level.
    return "StructuresUI/StructureIconsGrayscale/Category" + building.category + "/" + building.id 
              + "/" + building.id + "Lvl1";
  }

  public void SequenceComplete()
  {
    uiState.ShowingSequence.Value = false;
    this.gameObject.SetActive(false);
    // Init adds icons on every upgrade without clearing the nodes, so this cleanup is what stops
    // icons from piling up across sequences.
    OldBuildingNode.DestroyAndNotifyChildren();
    NewBuildingNode.DestroyAndNotifyChildren();
  }
}
