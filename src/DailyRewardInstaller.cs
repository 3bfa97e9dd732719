/*
 * Holds a card's day index, derives its Reward from it, and binds both so the card's components
 * get them injected.
 */
using UnityEngine;
using Zenject;
using UniRx;

public class DailyRewardInstaller : MonoInstaller {
  [Inject]
  private DailyRewardsRunner dailyRewards;

  public ReactiveProperty<int> RewardDay = new ReactiveProperty<int> (1);

  public ReadOnlyReactiveProperty<Reward> Reward;

  [Inject]
  void Init () {
    // Recomputed whenever RewardDay changes, such as when the collection manager assigns the
    // card's index.
    this.Reward = this.RewardDay.Select (d => dailyRewards.Reward (d)).ToReadOnlyReactiveProperty();
  }

  public override void InstallBindings() {
    Container.Bind<ReactiveProperty<int>>().FromInstance (RewardDay);
    Container.Bind<ReadOnlyReactiveProperty<Reward>>().FromInstance (Reward);
  }
}
