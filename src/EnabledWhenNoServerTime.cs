/*
 * Active while server time is not synced, and hidden once it is synced.
 */
using UnityEngine;
using System.Linq;
using Zenject;
using UniRx;
using Common;

public class EnabledWhenNoServerTime : MonoBehaviour {
  [Inject]
  private ServerTimeService serverTime;

  [Inject]
  void Init () {
    serverTime.IsSynced.Select(s => !s).SubscribeToActive(gameObject).AddTo (this);
  }
}
