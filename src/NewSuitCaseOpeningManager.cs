/*
 * Runs the suitcase-opening screen. Each batch of suitcase rewards is copied into a local reactive
 * list, and each hold on the touch button takes the first reward, removes it from the list and
 * spawns a card for it. Resource rewards also go to the visual reward runner and, after a short
 * delay, to the coin or gem rolling text or the love stream. Building rewards get a card by
 * rarity. When the list is empty, the screen plays the exit animation and later shows the close
 * button, which leads to CloseSequenceCompleted.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

public class NewSuitCaseOpeningManager : MonoBehaviour {

    [Inject]
    private SuitcaseRunner suitcaseRunner;
    [Inject]
    private UIState uiState;
    [Inject]
    private GameInstantiator instantiator;
    [Inject]
    private PlayerData player;
    [Inject]
    private VisualRewardRunner Rewards;
    [SerializeField]
    private Button TouchController;
    [SerializeField]
    private Text ItemsLeft;
    [SerializeField]
    private Transform BluePrintContentTransform;
    [SerializeField]
    private GameObject BluePrintKeysPrefab;
    [SerializeField]
    private GameObject BluePrintLovePrefab;
    [SerializeField]
    private GameObject BluePrintCoinPrefab;
    [SerializeField]
    private GameObject BluePrintGemPrefab;
    [SerializeField]
    private GameObject BluePrintCommonPrefab;
    [SerializeField]
    private GameObject BluePrintRarePrefab;
    [SerializeField]
    private GameObject BluePrintLegendaryPrefab;
    [SerializeField]
    private GameObject CloseSequenceButton;
    [SerializeField]
    private GameObject FingerNode;
    [SerializeField]
    private Animator SuitcaseAnimator;
    [SerializeField]
    [Header("Rolling Texts")]
    private RollingTextManager VisualCoinText;
    [SerializeField]
    private RollingTextManager VisualGemText;

    /// <summary>
    /// Every card spawned in the current sequence, kept so CloseSequenceCompleted can destroy them.
    /// </summary>
    private List<GameObject> m_rewardCards = new List<GameObject>();
    /// <summary>
    /// True once the rolling texts hold their starting values for this sequence; reset on close.
    /// </summary>
    private bool m_visualTextsSet = false;

    [Inject]
    protected void Init() {
        // Clone
        var rewards = suitcaseRunner.SuitcaseOpenings.TakeUntilDestroy(this).ToReactiveProperty();
        // Handle events
        rewards.Subscribe(
            r => {
                TouchController.interactable = true;
                uiState.MenuOpen.Value = Menu.SuitcaseOpening;
                CloseSequenceButton.SetActive(false);
                // rewards is reassigned after every pull, so this handler runs again each time;
                // the flag stops the texts from being reset to the Before values partway through.
                if (!m_visualTextsSet) SetupVisualCurrencies(r.ToList());
            }
        );
        // Handle Interaction
        var onButtonHeld = TouchController.OnButtonHeldAsObservable().TakeUntilDestroy(this);
        // Each hold yields the current first reward, or null once the list is empty; the
        // sequential property passes on every value, not only changes.
        var response = onButtonHeld.Select(_ => rewards.Value.FirstOrDefault()).ToSequentialReadOnlyReactiveProperty();
        // Nulls from holds on an empty list are dropped, so only real rewards reach the handlers
        // below.
        var rewardIterator = response.Where(s => (s != null)).ToSequentialReadOnlyReactiveProperty();
        // Count() walks the chain of Skip calls, so this check sees the list as it is after the
        // latest pull.
        rewards
            .Where(r => r.Count() == 0)
            .Subscribe(_ => {
                TouchController.interactable = false;
                ShowContinueButtonWithDelay();
                FingerNode.SetActive(false);
                SuitcaseAnimator.SetTrigger("SuitcaseExit");
            })
            .AddTo(this);
        // Each pulled reward shortens the list by one. This subscription comes before the card
        // handlers, and the new value updates the items-left text and the empty check.
        rewardIterator
            .Subscribe(_ => rewards.Value = rewards.Value.Skip(1))
            .AddTo(this);
        // Instantiate cards
        var buildingRewards = rewardIterator.Where(r => r.Reward.isBuildingReward()).Select(s => (BuildingRewardedSuitcase)s);
        var resourceRewards = rewardIterator.Where(r => r.Reward.isResourceReward());
        resourceRewards.Subscribe(r => InstantiateRewardCard(r)).AddTo(this);
        buildingRewards.Subscribe(r => InstantiateBuildingRewardCard(r)).AddTo(this);
        // Update items left
        rewards.Select(Enumerable.Count).SubscribeToText(ItemsLeft).AddTo(this);
    }

    private void ShowContinueButtonWithDelay() {
        // Shows the close button 1.5 seconds after the list empties; AddTo(this) drops the pending
        // call if this object is destroyed first.
        Observable.Return(true).Delay(System.TimeSpan.FromSeconds(1.5)).Subscribe(_ => {
            CloseSequenceButton.SetActive(true);
        }).AddTo(this);
    }


    public void CloseSequenceCompleted() {
        uiState.CloseMenus("SuitcaseSequenceFinished");
        // Clearing the flag lets the next batch seed the rolling texts again.
        m_visualTextsSet = false;
        for (var i = 0; i < m_rewardCards.Count; i++) {
            m_rewardCards[i].DestroyAndNotify();
        }
        m_rewardCards.Clear();
        // Snaps the texts to the player's real gems and money, whatever rolling is still pending.
        EndRollingCurrencies();
    }

    private void EndRollingCurrencies() {
        VisualGemText.SetValue(player.Gems.Value);
        VisualCoinText.SetValue(player.Money.Value);
    }

    /// <summary>
    /// Picks a prefab by reward type. Gems and both coin types also pick a rolling text to advance,
    /// while love and keys leave it null. Any other type throws.
    /// </summary>
    private void InstantiateRewardCard(RewardGiven rewardGiven) {
        var card = default(GameObject);
        var rollTextToTouch = default(RollingTextManager);
        switch (rewardGiven.Reward.Type) {
            case RewardType.addToGems:
                card = instantiator.Instantiate(BluePrintGemPrefab);
                rollTextToTouch = VisualGemText;
                break;
            case RewardType.multiplyCoins:
            case RewardType.multiplyCoinRate:
                card = instantiator.Instantiate(BluePrintCoinPrefab);
                rollTextToTouch = VisualCoinText;
                break;
            case RewardType.multiplyLove:
                card = instantiator.Instantiate(BluePrintLovePrefab);
                break;
            case RewardType.addToKeys:
                card = instantiator.Instantiate(BluePrintKeysPrefab);
                break;
            default:
                throw new System.SystemException("Unknown Reward: " + rewardGiven.Reward.Type);
        }
        var bpContentHandler = card.GetComponent<BlueprintResourceManager>();
        bpContentHandler.Setup(rewardGiven);
        // Passing false keeps the prefab's local layout rather than its world position.
        card.transform.SetParent(BluePrintContentTransform, false);
        m_rewardCards.Add(card);
        // SlerpTransform is set before the reward is pushed, so the reward runner receives the
        // card's transform.
        rewardGiven.SlerpTransform = card.transform;
        Rewards.RewardGiven.OnNext(rewardGiven);
        // Example: Before 100 and After 250 give 150, which is added to the rolling text's target
        // 0.7 seconds later.
        var slerpAmount = rewardGiven.After - rewardGiven.Before;
        var waitTime = System.TimeSpan.FromSeconds(.7f);

        // The null filter skips rolling for love and keys cards.
        Observable.Return(rollTextToTouch).Where(r => r != null).Delay(waitTime).Subscribe(roller => roller.AddToTarget(slerpAmount)).AddTo(this);
        // Only love rewards push their After total to the UI state, after the same delay.
        Observable.Return(rewardGiven).Where(r => r.Reward.Type == RewardType.multiplyLove).Delay(waitTime).Subscribe(r => uiState.SuitcaseOpeningLove.OnNext(r.After)).AddTo(this);
    }

    /// <summary>
    /// Picks the card prefab by blueprint rarity; first-blueprint types share the prefab of their
    /// rarity, and other types throw.
    /// </summary>
    private void InstantiateBuildingRewardCard(BuildingRewardedSuitcase b) {
        var card = default(GameObject);
        switch (b.Reward.Type) {
            case RewardType.BlueprintCommon:
            case RewardType.FirstBlueprintCommon:
                card = instantiator.Instantiate(BluePrintCommonPrefab);
                break;
            case RewardType.BlueprintRare:
            case RewardType.FirstBlueprintRare:
                card = instantiator.Instantiate(BluePrintRarePrefab);
                break;
            case RewardType.BlueprintLegendary:
            case RewardType.FirstBlueprintLegendary:
                card = instantiator.Instantiate(BluePrintLegendaryPrefab);
                break;
            default:
                throw new System.SystemException("Unknown Reward: " + b.Reward.Type);
        }
        var bpContentHandler = card.GetComponent<BlueprintBuildingManager>();
        bpContentHandler.Setup(b, buildingTitleKey(b));
        card.transform.SetParent(BluePrintContentTransform, false);
        m_rewardCards.Add(card);
    }

    /// <summary>
    /// Builds the title key from the building id, for example id shop gives businessName.shop;
    /// non-building rewards throw.
    /// </summary>
    private string buildingTitleKey(RewardGiven suitcase) {
        if (suitcase.Reward.isBuildingReward()) {
            var buildingState = ((BuildingRewardedSuitcase)suitcase).BuildingState;
            return "businessName." + buildingState.Building.id;
        } else {
            throw new System.SystemException("Unknown Reward: " + suitcase.Reward.Type);
        }
    }

    /// <summary>
    /// Starts each rolling text at the Before value of the first matching reward, so it shows the
    /// pre-reward total and rolls up as cards arrive. If no reward of that kind exists, the
    /// player's current total is used.
    /// </summary>
    private void SetupVisualCurrencies(List<RewardGiven> rewards) {
        var coins = rewards.Select(r => r).Where(r => r.Reward.Type == RewardType.multiplyCoins || r.Reward.Type == RewardType.multiplyCoinRate).FirstOrDefault();
        var gems = rewards.Select(r => r).Where(r => r.Reward.Type == RewardType.addToGems).FirstOrDefault();
        var love = rewards.Select(r => r).Where(r => r.Reward.Type == RewardType.multiplyLove).FirstOrDefault();
        VisualGemText.SetValue(gems != null ? gems.Before : player.Gems.Value);
        VisualCoinText.SetValue(coins != null ? coins.Before : player.Money.Value);
        m_visualTextsSet = true;
    }
}
