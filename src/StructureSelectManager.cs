/*
 * Per-lot button that is visible only while three things hold: the structure select menu is open,
 * the lot is active, and at least one compatible building is unlocked. Clicking it marks this lot
 * for replacement and opens the replace menu. Its label shows the highest affordable love,
 * formatted with ToString(2).
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.EventSystems;
using Zenject;

/// <summary>
/// The Select Structure Button on each Lot
/// </summary>
public class StructureSelectManager : LotSpecificManager
{
  [Inject]
  UIState uiState;
  [Inject]
  PlayerData playerData;

  public Button MenuButton;
  public Text MaximumLove;

  StructureSelectInfo info;

	protected override void bindSubscriptions ()
  {
    // Start reads info, so it relies on this lookup having run first.
    info = infos.StructureSelectInfos[myState.BlockSpot];
    bindEnabled();
	}
 
  void bindEnabled()
  {
    uiState.MenuOpen
      .Select( m => m == Menu.StructureSelect)
      .And(myState.Active)
      .And(info.AvailableBuildings.Select( count => count > 0))
      .SubscribeToActive(this.gameObject).AddTo(this);
  }

  void Start()
  {
    MenuButton.OnClickAsObservable().Subscribe( _ => 
      {
        // Force-notify makes subscribers react even when the same lot is picked twice in a row.
        uiState.BuildingToBeReplaced.SetValueAndForceNotify(this.myState);
        uiState.MenuOpen.Value = Menu.ReplaceStructures;
      }
    ).AddTo(this);

    info.MaxLove
      .Select( love => love.ToString(2) )
      .SubscribeToText(MaximumLove).AddTo(this);
  }
}
