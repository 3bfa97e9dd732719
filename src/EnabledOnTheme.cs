/*
 * Active only while the player's epic prestige index, read as an EpicLocation, is one of the
 * listed locations.
 */
using UnityEngine;
using System.Linq;
using Zenject;
using UniRx;

public class EnabledOnTheme : MonoBehaviour {
  [Inject]
  private PlayerData playerData;

  public EpicLocation[] locations;

  [Inject]
  void Init () {
    playerData.EpicPrestigeIndex.Select(i => (EpicLocation) i).Select(epic => locations.ToSet().Contains(epic)).SubscribeToActive(gameObject).AddTo (this);
  }
}
