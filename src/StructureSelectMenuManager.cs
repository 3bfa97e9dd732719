/*
 * Replace-structures menu, active only while MenuOpen is ReplaceStructures. It follows the chosen
 * lot and then that lot's current building, so it rebuilds when either of them changes. On each
 * rebuild it shows the current building's card and refills the inventory with cards for other
 * same-category buildings, sorted by cost. It also updates the unlocked-over-total label.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.EventSystems;
using Zenject;

public class StructureSelectMenuManager : MonoBehaviour
{
  [Inject] UIState uiState;
  [Inject] LocalizationService localization;
  [Inject] PlayerData playerData;
  [Inject] GameInstantiator instantiator;
  [Inject] GameService gameService;
  [Inject] Economies economies;

  public GameObject BusinessInventory;
  public Text UnlockedAmount;
  public GameObject ReplacingCardContainer;

  [Inject]
  void Init()
  {
    // Caches the latest lot so that every inventory card can be given it in InitSingle.
    var replacingLot = uiState.BuildingToBeReplaced.ToReadOnlyReactiveProperty();
    // Switch drops the previous lot's building stream, so only the chosen lot's changes drive the
    // menu.
    var replacingBuilding = uiState.BuildingToBeReplaced.Select( s => s.Building.AsObservable()).Switch();

    uiState.MenuOpen
      .Select( m => m == Menu.ReplaceStructures)
      .SubscribeToActive(this.gameObject).AddTo(this);

    replacingBuilding
      .Select( b => playerData.BuildingStates.Find( bs => bs.Building == b) )
      .Subscribe( bs => 
        {
          // The old card is destroyed first, so the container holds only the card for the current
          // building.
          ReplacingCardContainer.DestroyAndNotifyChildren();

          string cardPath = CardPath(bs);
          GameObject cardGO = instantiator.Instantiate(cardPath);
          cardGO.transform.SetParent(ReplacingCardContainer.transform, false);
          CardManager card = cardGO.GetComponent<CardManager>();
          card.Init(bs);
        }
    ).AddTo(this);

    // This uses the same same-category, different-id filter as StructureSelectInfo. ToList fixes
    // the order and contents for both subscribers below.
    var playerCards = replacingBuilding
     .Select(existingBuilding =>
        playerData.BuildingStates.Where(b =>
          (b.Building.category == existingBuilding.category) && 
          (b.Building.id != existingBuilding.id)
        )
       .OrderBy(c => orderCards(c))
       .ToList()
     )
     .ToReadOnlyReactiveProperty();

    playerCards.Subscribe( a => 
      {
        BusinessInventory.DestroyAndNotifyChildren();
        a.ForEach( b => InitSingle(b, replacingLot.Value));
      }
    ).AddTo(this);

    // Counts cards with level above 0 against all cards. For example, 3 unlocked out of 5 passes 3
    // and 5 to the localized text.
    playerCards.Select( cards => localization.Text("Cards.Unlocked.Amount", cards.Count(c => c.Level.Value > 0), cards.Count()) )
    .SubscribeToText(UnlockedAmount).AddTo(this);
  }

  Big.BigDouble orderCards(BuildingState s)
  {
    // First throws if no building economy has the state's economyID.
    var eco = economies.BuildingEconomies.First(e => e.economyID == s.Building.economyID);
    // The sort key is structureCost times a factor that depends only on the level: create(1,1000)
    // when the level is 0 and create(1,1) otherwise.
    var lockedPenalty = s.Level.Value == 0 ? Big.BigDouble.create(1,1000) : Big.BigDouble.create(1,1);
    return lockedPenalty * eco.structureCost;
  }

  public static string CardPath(BuildingState state)
  {
    // A level of 0 picks the locked card, whatever the rarity. For example, level 2 with rarity X
    // gives "StructuresUI/CardX", and level 0 gives "StructuresUI/CardLocked".
    var rarityCheck = state.Level.Value == 0 ? "Locked" : state.Building.Rarity.ToString();
    return "StructuresUI/Card" + rarityCheck;
  }

  void InitSingle(BuildingState state, LotState lotState)
  {
    // Uses the same rarity or locked suffix as CardPath, but on the StructureCard prefix, and the
    // card is given the lot as well.
    var rarityCheck = state.Level.Value == 0 ? "Locked" : state.Building.Rarity.ToString();
    string cardPath = "StructuresUI/StructureCard" + rarityCheck;
    GameObject cardGO = instantiator.Instantiate(cardPath);
    cardGO.transform.SetParent(BusinessInventory.transform, false);
    ICardManager card = cardGO.GetComponent<ICardManager>();
    card.Init(state, lotState);
  }
}
