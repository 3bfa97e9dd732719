/*
 * Fires the Animator's DailyrewardCollected trigger for each reward given while the runner's
 * active day equals this card's injected day.
 */
using UnityEngine;
using UniRx;
using Zenject;
using Common;
using System;
using System.Linq;

[RequireComponent (typeof (Animator))]
public class DailyRewardCollectTrigger : MonoBehaviour {
  [Inject]
  private ReactiveProperty<int> rewardDay;

  [Inject]
  private DailyRewardsRunner rewards;

  [Inject]
  void Init () {
    var itsToday = Observable.CombineLatest (rewards.ActiveDay, rewardDay, (a, rd) => a == rd);

    // Each switch to a matching day starts listening to RewardsGiven, and that listening stops as
    // soon as the days no longer match.
    itsToday
      .Where (m => m)
      .SelectMany (rewards.RewardsGiven.TakeUntil (itsToday.Where (d => !d)))
      .Subscribe (PlayCollected)
      .AddTo (this);
  }

  public void PlayCollected (RewardGiven given) {
    GetComponent<Animator>().SetTrigger ("DailyrewardCollected");
  }
}
