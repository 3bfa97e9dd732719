/*
 * Active while a daily reward is available, or, when invert is set, while none is.
 */
using UnityEngine;
using Zenject;
using UniRx;

public class EnabledWhenDailyRewardAvailable : MonoBehaviour {
  public bool invert;

  [Inject]
  private DailyRewardsRunner dailyRunner;

  [Inject]
  void Init () {
    dailyRunner.RewardAvailable.Select (a => a != invert).SubscribeToActive (gameObject).AddTo (this);
  }
}
