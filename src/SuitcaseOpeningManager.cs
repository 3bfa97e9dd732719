/*
 * Runs the suitcase-opening screen from button holds. Each hold moves the animator one step along
 * a fixed sequence, and each step into "BlueprintMove" takes the next queued reward or, if the
 * queue is empty, closes the screen. Init builds every UniRx stream once, from the shared trigger
 * stream and the presented suitcase. Building rewards count blueprints up step by step, fill the
 * slider and show level-up or new-card badges. Resource rewards show their card and fly icons to
 * the HUD. When counting ends, or a resource reward times out, "BlueprintFinished" fires on its
 * own.
 */
using System;
using UnityEngine;
using Zenject;
using UnityEngine.UI;
using UniRx;
using Big;
using System.Linq;

public class SuitcaseOpeningManager : MonoBehaviour
{
    public Text BusinessNameText;
    public Text BusinessNameRarityText;
    public Text BlueprintAmountText;
    public Text BlueprintRequirementText;
    public Text ItemsLeft;
    public Slider BlueprintAmountSlider;
    public Animator animator;
    public Button TouchController;
    public Text CurrentBlueprintLevel;
    public Text LevelUpProfitText;
    public GameObject LevelUpObject;
    public GameObject NewCardObject;
    public GameObject[] ShowOnlyOnBuildingCard;
    public GameObject GemCard;
    public Text GemAmount;
    public SlerpManager GemSlerps;
    public GameObject GoldCard;
    public Text GoldAmount;
    public SlerpManager GoldSlerps;
    public GameObject LoveCard;
    public Text LoveAmount;
    public SlerpManager LoveSlerps;
    public GameObject BuildingIconContainer;
    /// <summary>
    /// Seconds between count steps: step n lands n times this after the initial delay.
    /// </summary>
    public float LevelIncrementDelay = 0.1f;
    /// <summary>
    /// Seconds before counting starts; also the wait before resource rewards finish on their own
    /// and before their icons fly.
    /// </summary>
    public float LevelIncrementDelayInitial = 1f;

    [Inject] private LocalizationService Localization;
    [Inject] private SuitcaseRunner suitcaseRunner;
    [Inject] private UIState uiState;
    [Inject] private BlueprintLevels blueprintLevels;
    [Inject] private GameInstantiator instantiator;

    /// <summary>
    /// The order is the tap sequence: each hold moves to the entry after the animator's current
    /// state.
    /// </summary>
    private static string[] animationStates = new string[] { "SuitcaseEntry", "BlueprintMove", "BlueprintApply", "BlueprintLevels", "BlueprintFinished" };
    /// <summary>
    /// The "Base Layer." prefix makes these hashes comparable with fullPathHash in
    /// nextAnimationStateIndex.
    /// </summary>
    private static int[] animationStateHashes = animationStates.Select(s => Animator.StringToHash("Base Layer."+s)).ToArray();

    private string nextAnimationState ()
    {
        return animationStates[nextAnimationStateIndex()];
    }

    /// <summary>
    /// Finds the current layer-0 state in the sequence and returns the next index. The last state,
    /// or any state not in the list, wraps to 0, so the result is always 1 to 4 and "SuitcaseEntry"
    /// is never returned. For example, from "BlueprintLevels" (3) it returns 4, and from
    /// "BlueprintFinished" it returns 1, "BlueprintMove".
    /// </summary>
    private int nextAnimationStateIndex()
    {
        var index = Array.IndexOf(animationStateHashes, animator.GetCurrentAnimatorStateInfo(0).fullPathHash);
        if (index == animationStates.Length - 1 || index < 0)
        {
            index = 0;
        }
        return index+1;
    } 

    [PostInject]
    protected void Init()
    {
        // Holds on this controller drive every transition, and they stop once the object is
        // destroyed.
        var touched = TouchController.OnButtonHeldAsObservable()
                        .TakeUntilDestroy(this);

        // Holds the suitcases still to show. Every value sets this menu as open again, whether it
        // comes from the runner or from the pop below.
        var suitcases = suitcaseRunner.SuitcaseOpenings.TakeUntilDestroy(this).ToReactiveProperty();
        suitcases.Subscribe(_ => uiState.MenuOpen.Value = Menu.SuitcaseOpening);

        var animationTriggers = touched.Select(_ => nextAnimationState());

        // Only a move to "BlueprintMove" takes a suitcase from the queue; null means the queue is
        // empty.
        var selectedSuitcase = animationTriggers.Where(s => s == "BlueprintMove").Select(_ => suitcases.Value.FirstOrDefault()).ToReadOnlyReactiveProperty();
        var presentSuitcase = selectedSuitcase.Where(s => s != null).ToReadOnlyReactiveProperty();
        var completedSuitcase = selectedSuitcase.Where(s => s == null);
        
        // On an empty queue the exit animation plays, and the menus close half a second later.
        completedSuitcase.Subscribe(_ => animator.SetTrigger("SuitcaseExit"));
        completedSuitcase
            .Delay(TimeSpan.FromSeconds(0.5))
            .Subscribe(_ => uiState.CloseMenus("SuitcaseSequenceFinished"))
            .AddTo (this);

        animationTriggers.Subscribe(trigger => animator.SetTrigger(trigger));

        // Drops the presented suitcase, so the next "BlueprintMove" reads the one after it and
        // ItemsLeft counts down.
        presentSuitcase.Subscribe(_ => suitcases.Value = suitcases.Value.Skip(1));

        suitcases.Select(sc => sc.Count()).SubscribeToText (ItemsLeft).AddTo (this);

        var isBuildingSuitcase = presentSuitcase.Select(s => s.Reward.isBuildingReward()).DistinctUntilChanged();

        ShowOnlyOnBuildingCard.ToList().ForEach(go => isBuildingSuitcase.SubscribeToActive(go));

        presentSuitcase.Select (suitcase => suitcaseTitleKey(suitcase))
                 .Select (nameKey => Localization.Text(nameKey))
                 .SubscribeToText (BusinessNameText).AddTo (this);

        presentSuitcase.Select (suitcase => suitcaseRarityKey(suitcase.Reward))
                            .Select(rarityKey => Localization.Text (rarityKey))
                            .SubscribeToText (BusinessNameRarityText).AddTo (this);

        var buildingSuitcase = presentSuitcase.Where(s => s.Reward.isBuildingReward()).Select(s => (BuildingRewardedSuitcase) s);
        var resourceSuitcase = presentSuitcase.Where(s => !s.Reward.isBuildingReward());

        buildingSuitcase.Select(suitcase => "x"+suitcase.Reward.Amount()).SubscribeToText(BlueprintAmountText);

        // Switch drops the last suitcase's count when a new one is presented. The first
        // "BlueprintFinished" cuts the gradual count short and emits the final After count
        // instead.
        var blueprintLevelSteps = buildingSuitcase.Select(s => suitcaseLevels(s, levelSkip(animationTriggers, s))).Switch().TakeUntilDestroy(this);

        // A second, separate count run that passes only the final After value, marking the end of
        // counting.
        var oldLevelSteps = buildingSuitcase.Select(s => suitcaseLevels(s, levelSkip(animationTriggers, s)).Where(l => l == s.After.ToInt())).Switch();
        // Resource rewards have no count, so they finish after the initial delay unless the user
        // has already reached "BlueprintFinished".
        var resourceLevelSteps = resourceSuitcase.Select(rs => Observable.Timer(TimeSpan.FromSeconds(LevelIncrementDelayInitial)).TakeUntil(animationTriggers.Where(t => t == "BlueprintFinished"))).Switch();

        // Fires "BlueprintFinished" when counting ends, unless the animator is already in that
        // last state.
        Observable.Merge(oldLevelSteps, resourceLevelSteps.Select(_ => 1))
            .Where(_ => animator.GetCurrentAnimatorStateInfo(0).fullPathHash != animationStateHashes[animationStateHashes.Length-1]).Subscribe(_ => animator.SetTrigger("BlueprintFinished"));

        // The count before this suitcase, used to pick the level the animation starts from.
        var previousLevelSteps = buildingSuitcase.Select(s => s.Before.ToInt());
        // Starting level for the building, looked up from its count before this reward; level-ups
        // replace it later.
        var blueprintLevel = previousLevelSteps.Select(level => this.blueprintLevels.CurrentLevel(level)).ToReactiveProperty();

        // These two requirements bound the current level and set the counter text and the slider
        // range.
        var previousLevel = blueprintLevel.Select(level => level.BlueprintRequirement).ToReadOnlyReactiveProperty();
        var nextLevel = previousLevel.Select(level => this.blueprintLevels.NextLevel(level).BlueprintRequirement).ToReadOnlyReactiveProperty();

        var calculatedCurrentBlueprintLevel = blueprintLevel.Select(l => l.StructureLevel);

        // Swaps the icon only when the building changes. Old children are destroyed first, then
        // the new icon is parented without keeping its world position.
        buildingSuitcase.Select(s => StructureUpgradeSequenceManager.IconPath(s.BuildingState.Building, 1)).DistinctUntilChanged().Subscribe(iconPath => {
            var icon = this.instantiator.Instantiate(iconPath);
            BuildingIconContainer.DestroyAndNotifyChildren();
            icon.transform.SetParent(BuildingIconContainer.transform, false);
        }).AddTo(this);

        calculatedCurrentBlueprintLevel.SubscribeToText(CurrentBlueprintLevel);
        blueprintLevelSteps.Select (level => level + "/" + nextLevel.Value).SubscribeToText (BlueprintRequirementText);

        // The slider shows the count's share of the way between the two requirements. For example,
        // previous 2, next 6 and count 4 give (4-2)/(6-2) = 0.5.
        blueprintLevelSteps.Select (level => (float)(level-previousLevel.Value) / (float)(nextLevel.Value-previousLevel.Value))
                                .Subscribe (sliderLevel => BlueprintAmountSlider.value = sliderLevel);

        // True only when the count goes from 0 to 1, that is, the building's first blueprint; it
        // starts false.
        var newCardFounds = blueprintLevelSteps.CombineLatest(blueprintLevelSteps.Previous(), (current, previous) => current == 1 && previous == 0)
                                        .DistinctUntilChanged()
                                        .ToReadOnlyReactiveProperty(false);

        // A level-up is the count reaching the next requirement, unless this is the new-card step.
        // Setting blueprintLevel moves both requirements up, so the slider and the text start
        // again for the next level.
        var levelUps = blueprintLevelSteps.Where(level => level == nextLevel.Value && !newCardFounds.Value).ToSequentialReadOnlyReactiveProperty();
        levelUps.Subscribe(l => blueprintLevel.Value = this.blueprintLevels.CurrentLevel(l));

        // Emits false once, at the next move to a card, to hide a badge shown for the current one.
        var hideOnNextCard = animationTriggers.Where(s => s == "BlueprintMove" || s == "SuitcaseEntry").Take(1).Select(_ => false);

        levelUps.Select(up => Observable.Concat(Observable.Return(true), hideOnNextCard)).Switch().SubscribeToActive(LevelUpObject);
        newCardFounds.Select(up => Observable.Concat(Observable.Return(up), hideOnNextCard)).Switch().SubscribeToActive(NewCardObject);
        // The boost is this level's ProfitMultiplier divided by that of the level found for one
        // blueprint less than this level's requirement. It is turned into a percentage for the
        // localized text.
        blueprintLevel.Select(bl => bl.ProfitMultiplier / this.blueprintLevels.CurrentLevel(bl.BlueprintRequirement - 1).ProfitMultiplier)
            .Select(multiplier => UpgradeManager.seedBoostPercentage(multiplier))
            .Select (percentage => Localization.Text("Suitcase.Blueprint.ProfitBoost", percentage)).SubscribeToText(LevelUpProfitText);

        // Each resource type gets its own card, text and slerp set, all bound to the same
        // presented suitcase.
        bindResourceCard(RewardType.addToGems, GemCard, GemAmount, GemSlerps, presentSuitcase, animationTriggers);
        bindResourceCard(RewardType.multiplyCoins, GoldCard, GoldAmount, GoldSlerps, presentSuitcase, animationTriggers);
        bindResourceCard(RewardType.multiplyLove, LoveCard, LoveAmount, LoveSlerps, presentSuitcase, animationTriggers);

    }

    /// <summary>
    /// The card is active only while the presented suitcase has this reward type. Its text shows
    /// After minus Before, and icons fly from it to the HUD.
    /// </summary>
    private void bindResourceCard(RewardType rewardType, GameObject card, Text amount, SlerpManager slerps, IObservable<RewardGiven> suitcase, IObservable<string> triggers)
    {
        var suitCaseFoundTrigger = suitcase.Select(s => s.Reward.Type == rewardType).DistinctUntilChanged();
        
        var suitCaseFounds = suitcase.Where(s => s.Reward.Type == rewardType);

        var resourceSuitcase = suitCaseFounds
                                .Select(s => s.After - s.Before);


        resourceSuitcase.Select(a => BigString.ToString(a, 2))
                            .SubscribeToText(amount);

        // Take(1) fires once per suitcase: after the initial delay or on "BlueprintLevels",
        // whichever comes first.
        var resourceLevelSteps = resourceSuitcase.SelectMany(a => Observable.Timer(TimeSpan.FromSeconds(LevelIncrementDelayInitial)).Select(_ => a).Merge(triggers.Where(t => t == "BlueprintLevels").Select(_ => a)).Take(1));

        // Flies at most ten icons, 0.05 s apart. For example, an amount of 25 gives ten icons from
        // 0 to 0.45 s, and an amount of 3 gives three.
        resourceLevelSteps.SelectMany(amnt => Enumerable.Range(0, BigDouble.Min(10, amnt).ToInt())).SelectMany(i => Observable.Timer(TimeSpan.FromSeconds(i*0.05)))
            .Subscribe(_ => slerps.SlerpFromHud(card.transform.position)).AddTo(this);

        suitCaseFoundTrigger.SubscribeToActive(card);
    }

    /// <summary>
    /// Building rewards use the building id; each resource type has a fixed key; any other type
    /// throws.
    /// </summary>
    private string suitcaseTitleKey(RewardGiven suitcase)
    {
        if (suitcase.Reward.isBuildingReward())
        {
            var buildingSuitcase = (BuildingRewardedSuitcase)suitcase;
            var buildingState = buildingSuitcase.BuildingState;
            return "businessName." + buildingState.Building.id;
        } else if (suitcase.Reward.Type == RewardType.addToGems) {
            return "Suitcase.Reward.Gems";
        } else if (suitcase.Reward.Type == RewardType.multiplyCoins) {
            return "Suitcase.Reward.Coins";
        } else if (suitcase.Reward.Type == RewardType.multiplyLove) {
            return "Suitcase.Reward.Love";
        }
        throw new SystemException("Unknown Reward: " + suitcase.Reward.Type);
    }

    /// <summary>
    /// Building rewards use their rarity; every other reward shares one resource label.
    /// </summary>
    private string suitcaseRarityKey(Reward reward)
    {
        if (reward.isBuildingReward())
        {
            return "Building.Rarity." + reward.rarity();
        }
        return "Suitcase.RewardType.Resource";
    }

    /// <summary>
    /// Emits the suitcase's final After count on the first "BlueprintFinished", then completes.
    /// </summary>
    private IObservable<int> levelSkip(IObservable<string> animationTriggers, RewardGiven s)
    {
        return animationTriggers.Where(a => a == "BlueprintFinished").Select(_ => s.After.ToInt())
                        .Take(1);
    }

    /// <summary>
    /// Emits Before at once, then, after the initial delay, one higher value every
    /// LevelIncrementDelay up to Before plus amount. For example, Before 3, amount 2 and delays 1
    /// and 0.1 give 3 at once, 4 at 1.1 s and 5 at 1.2 s. endTrigger stops that run and, through
    /// the merge, supplies the final value.
    /// </summary>
    private IObservable<int> suitcaseLevels(RewardGiven suitcase, IObservable<int> endTrigger)
    {
        var amount = suitcase.Reward.Amount();
        var startingLevel = suitcase.Before.ToInt();
        return Observable.Merge(
                Observable.Timer(TimeSpan.FromSeconds(LevelIncrementDelayInitial))
                    .SelectMany(_ => Enumerable.Range(1, (amount)))
                    .Select(increment => Observable.Return(startingLevel + increment).Delay(TimeSpan.FromSeconds(increment * LevelIncrementDelay))).SelectMany(l => l)
                    .StartWith(startingLevel).TakeUntil(endTrigger),
                endTrigger
                );
    }
}
