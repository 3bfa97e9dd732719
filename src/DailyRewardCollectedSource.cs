/*
 * Shows a floating plus-text for each reward given while the active day matches this card's day,
 * then forwards the reward to the visual reward runner, marked to fly from this card.
 */
using UnityEngine;
using UniRx;
using Zenject;
using Big;
using System;
using System.Linq;

public class DailyRewardCollectedSource : MonoBehaviour {
  [Inject]
  private ReactiveProperty<int> rewardDay;

  [Inject]
  private DailyRewardsRunner rewards;

  [Inject(Id = "PlusTexts")]
  private PoolManager plusTexts;

  [Inject]
  private VisualRewardRunner visualRewards;

  [Inject]
  void Init () {
    var itsToday = Observable.CombineLatest (rewards.ActiveDay, rewardDay, (a, rd) => {

      return a == rd;
      });

    itsToday
      .Where (m => m)
      .SelectMany (rewards.RewardsGiven.TakeUntil (itsToday.Where (d => !d)))
      .Subscribe (Slerp)
      .AddTo (this);
  }

  public void Slerp (RewardGiven given) {
    FloatingText floating = plusTexts.GetPooledComponent<FloatingText>();

    floating.transform.position = transform.position;
    floating.FloatText (floatText (given));
    // These are set before OnNext so the visual reward stream's subscribers already see the source
    // transform.
    given.SlerpTransform = transform;
    given.SlerpFromHud = true;

    visualRewards.RewardGiven.OnNext (given);
  }

  private string floatText (RewardGiven given) {
    // Booster rewards show their own integer amount; others show the gain After minus Before,
    // passed through RoundSmall(200).
    var amount = given.Reward.isBoosterReward ()
      ? given.Reward.IntAmount ()
      : (given.After - given.Before).RoundSmall (200);
    return "+" + DailyRewardAmountText.RewardAmountText(amount, given.Reward);
  }
}
