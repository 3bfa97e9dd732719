/*
 * Builds reactive data for one lot's select button, based on the buildings that could replace the
 * lot's current one: those in the same category with a different id. The compatible set is
 * recomputed whenever the lot's building changes. From it come one replacing info per building, a
 * count of unlocked candidates and the best love the player can afford now.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.EventSystems;
using Zenject;

/// <summary>
/// Data behind the Select Structure Button on each Lot
/// </summary>
public class StructureSelectInfo
{
  [Inject] PlayerData playerData;
  [Inject] DiContainer Container;
  [Inject] GameSettings gameSettings;

  public ReadOnlyReactiveProperty<List<BuildingReplacingInfo>> ReplaceableInfos;
  public IObservable<Big.BigDouble> MaxLove;
  public IObservable<int> AvailableBuildings;

  [Inject]
  public StructureSelectInfo Init(LotState lotState, LotEconomyRunner economyRunner)
  {
    // Where is deferred, so each consumer reads playerData.BuildingStates when it enumerates, not
    // when the building changed.
    var buildingCompatibleState = lotState.Building
      .Select(existingBuilding =>
        playerData.BuildingStates.Where(b =>
          (b.Building.category == existingBuilding.category) && 
          (b.Building.id != existingBuilding.id)
        )
      )
      .ToReadOnlyReactiveProperty();

    ReplaceableInfos = buildingCompatibleState
      .Select(compatible => 
        compatible.Select(b => 
          Container.Instantiate<BuildingReplacingInfo>().Init(b, economyRunner)
        ).ToList()
      )
      .ToReadOnlyReactiveProperty();

    // Each candidate contributes min(level, 1), and the contributions are added. For example,
    // levels 0, 3 and 1 give 0 + 1 + 1 = 2 available buildings.
    AvailableBuildings = buildingCompatibleState
      .Select(compatible =>
        compatible.Select(
          s => s.Level.Select( l => Math.Min(l, 1) )
        ).CombineLatest( (a,b) => a + b )
      )
      .Switch();

    // Each info yields its love gained while its price is at most the player's money, and zero
    // otherwise; the maximum is then taken. Switch drops the old list's streams when the list is
    // rebuilt.
    MaxLove = ReplaceableInfos
      .Select(infos => 
        {
          var infoLoves = infos.Select( i =>
            i.Price.CombineLatest(playerData.Money, (price, money) => price <= money)
            .CombineLatest(i.LoveGained, (canAfford, love) => canAfford ? love : Big.BigDouble.ZERO)
          );
          return infoLoves.CombineLatest(Big.BigDouble.Max);
        })
      .Switch();

    return this;
  }

  public class Factory : Factory<LotState, LotEconomyRunner, StructureSelectInfo> { }
}
