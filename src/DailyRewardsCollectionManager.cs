/*
 * Rebuilds the daily-reward card row ReInstantiateDelay seconds after each emission of the
 * player's daily gift cycle index. Old children are destroyed, then one card per day index from 0
 * to MaxDays()-1 is made from the prefab for its reward type. Each card is given its index and
 * switched on after a delay that grows with that index.
 */
using UnityEngine;
using UniRx;
using Zenject;
using Common;

public class DailyRewardsCollectionManager : MonoBehaviour {
  public GameObject multiplyCoinsPrefab;

  public GameObject multiplyLovePrefab;

  public GameObject addToGemsPrefab;

  public GameObject suitcaseNormalPrefab;

  public GameObject suitcaseSilverPrefab;

  public GameObject suitcaseGoldenPrefab;

  public GameObject addToHoursPrefab;

  public GameObject multiplierPrefab;

  [Inject]
  private DailyRewardsRunner dailyRewards;

  [Inject]
  private GameInstantiator instantiator;

  [Inject]
  private PlayerData playerData;

  public float ReInstantiateDelay = 1.5f;

  public float BetweenPrefabsInstantiateDelay = 0.1f;

  [Inject]
  void Init () {
    // The delay uses ReInstantiateDelay as read at Init; changing the field later has no effect on
    // this subscription.
    playerData.DailyGiftCycleIndex
      .Delay (System.TimeSpan.FromSeconds (ReInstantiateDelay))
      .Subscribe (_ => ReInstantiatePrefabs())
      .AddTo (this);
  }

  private void ReInstantiatePrefabs() {
    gameObject.DestroyAndNotifyChildren();

    for (int i = 0; i < dailyRewards.MaxDays(); i++) {
      instantiateReward (i);
    }
  }

  private void instantiateReward (int index) {
    Reward reward = dailyRewards.Reward (index);
    var prefab = rewardTypePrefab (reward.Type);
    var card = instantiator.Instantiate (prefab);
    card.SetActive (false);
    card.transform.SetParent (transform, false);

    var cardInstaller = card.GetComponent <DailyRewardInstaller>();
    if (cardInstaller != null) {
      cardInstaller.RewardDay.Value = index;
    }

    // The stagger grows linearly: with 0.1 s, card 0 shows at once and card 3 after 0.3 s. The
    // timer is tied to the card, so destroying the card cancels a pending activation.
    System.TimeSpan delay = System.TimeSpan.FromSeconds (BetweenPrefabsInstantiateDelay * index);
    Observable
      .Timer (delay)
      .Subscribe (_ => card.SetActive (true))
      .AddTo (card);
  }

  private GameObject rewardTypePrefab (RewardType type) {
    // Coin-rate and coin rewards share the coin prefab, and unknown types fall back to it as well.
    switch (type) {
      case RewardType.multiplyCoinRate:
        return multiplyCoinsPrefab;
      case RewardType.multiplyCoins:
        return multiplyCoinsPrefab;
      case RewardType.multiplyLove:
        return multiplyLovePrefab;
      case RewardType.addToGems:
        return addToGemsPrefab;
      case RewardType.addToSuitcases:
        return suitcaseNormalPrefab;
      case RewardType.addToSilverSuitcases:
        return suitcaseSilverPrefab;
      case RewardType.addToGoldenSuitcases:
        return suitcaseGoldenPrefab;
      case RewardType.addToHours:
        return addToHoursPrefab;
      case RewardType.multiplyGlobal:
        return multiplierPrefab;
      default:
        return multiplyCoinsPrefab;
    }
  }
}
