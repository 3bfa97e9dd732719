/*
 * Ignores the first emission, then activates this object on any later extra-slot change; nothing
 * here hides it.
 */
using UnityEngine;
using System.Linq;
using Zenject;
using UniRx;

public class EnableWhenCharacterSlotsIncreasedUI : MonoBehaviour {
  [Inject]
  private PlayerData playerData;

  [Inject]
  void Init () {
    playerData.ExtraCharacterSlots.Skip(1).Select(_ => true).SubscribeToActive(gameObject).AddTo(this);
  }
}
