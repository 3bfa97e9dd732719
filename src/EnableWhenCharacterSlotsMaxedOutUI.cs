/*
 * Toggles this object's active state from the unlocked character count, turning it on once that
 * count reaches the player's character total.
 */
using UnityEngine;
using Zenject;
using UniRx;

public class EnableWhenCharacterSlotsMaxedOutUI : MonoBehaviour {
  [Inject]
  private PlayerData playerData;

  [Inject]
  private PrestigeRunner prestigeRunner;

  [Inject]
  void Init () {
    // Counted once at injection, so later changes to the character list do not move the threshold.
    var maxSlots = playerData.CharacterStates.Count;
    // Active once every character is unlocked.
    prestigeRunner.UnlockedCharacters.Select(c => c >= maxSlots).SubscribeToActive(gameObject).AddTo(this);
  }
}
