/*
 * Shows this object while unlocked characters fill the available slots and more can still be
 * unlocked; it also buys an extra slot with gems.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenject;
using UniRx;

public class EnableWhenCharacterSlotsAvailableUI : MonoBehaviour {
  [Inject]
  private PlayerData playerData;

  [Inject]
  private PrestigeRunner prestigeRunner;

  [Inject]
  private GameService gameService;

  [Inject]
  private NotEnoughGemsRunner GemsRunner;

  [Inject]
  void Init () {
    var maxSlots = playerData.CharacterStates.Count;
    // maxSlots is fixed at Init: 3 unlocked of 3 slots among 10 characters shows the object.
    var slotsToShow = Observable.CombineLatest (prestigeRunner.UnlockedCharacters, prestigeRunner.AvailableSlots, (c, max) => c >= max && c < maxSlots); 
    slotsToShow.SubscribeToActive(gameObject).AddTo(this);
  }

  public void IncreaseCapacity () {
    var cost = prestigeRunner.GemsRequiredToIncreaseSlots.Value;
    if (playerData.Gems.Value >= cost) {
      // Slots reports the count after this purchase; when gems are short, the shortfall goes to
      // the gems runner.
      gameService.BuyWithGems (cost, "increase slot capacity", () => 
        playerData.ExtraCharacterSlots.Value += 1, new Dictionary<string, string>() { {"Slots", (playerData.ExtraCharacterSlots.Value + 1).ToString() } } );
    } else {
      GemsRunner.NotEnoughGems(cost - playerData.Gems.Value);
    }
  }
}
