/*
 * Turns the player's saved TutorialStep into the current tutorial goal item, one second after each
 * change, and advances the step when that goal completes. Advancing waits until the empty-sequence
 * popup is closed and no sequence is showing. Then it grants the goal's rewards, bumps the step
 * and, if the goal names one, opens its completion popup. Suitcase rewards are not granted
 * directly; they are published on TutorialSuitcaseFound.
 */
using UnityEngine;
using Zenject;
using UniRx;
using UniRx.Triggers;

public class TutorialRunner
{
    [Inject(Id = "Root")] GameObject m_root;
    [Inject] PlayerData m_playerData;
    [Inject] Economies m_economies;
    [Inject] PlayerGoalItemFactory m_playerGoalItemFactory;
    [Inject] RewardService m_rewardService;
    [Inject] UIState m_uiState;

    public ReadOnlyReactiveProperty<PlayerGoalItem> TutorialItem;
    /// <summary>
    /// Built from Never, so it holds no value and subscribers get nothing until the first suitcase
    /// reward sets it.
    /// </summary>
    public ReactiveProperty<SuitcaseSource> TutorialSuitcaseFound = Observable.Never<SuitcaseSource>().ToReactiveProperty();

	[Inject]
    public void Init()
    {
        // Steps outside the PlayerGoals range are dropped, so TutorialItem keeps its previous
        // item; a fresh item is created through the factory for each valid step.
        TutorialItem = m_playerData.TutorialStep
            .Delay(System.TimeSpan.FromSeconds(1.0f))   
            .Where(step => step >= 0 && step < m_economies.PlayerGoals.Count)
            .Select(step => m_playerGoalItemFactory.Create(m_economies.PlayerGoals[step]))
            .ToReadOnlyReactiveProperty();

        // Each subscription to tappedNext runs this chain on its own, so the reward handler and
        // the popup handler each wait for the two UI conditions separately.
        var tappedNext = TutorialItem
            .Select(item => item.Completed).Switch()
            .SelectMany(item =>
            {
                if (m_uiState.MenuOpen.Value != Menu.EmptySequencePopup)
                    return Observable.Return(item);
                else
                    return m_uiState.MenuOpen
                        .Where(menu => menu != Menu.EmptySequencePopup)
                        .Take(1)
                        .Select(_ => item);
            })
            .SelectMany(item =>
            {
                if (!m_uiState.ShowingSequence.Value)
                    return Observable.Return(item);
                else
                    return m_uiState.ShowingSequence
                        .Where(showing => !showing)
                        .Take(1)
                        .Select(_ => item);
            })
            ;

        // Subscriptions live as long as the injected Root object, since this runner is not a
        // component.
        tappedNext
            .Subscribe(item =>
            {
                GiveRewards(item.GoalData);
                NextTutorialGoal();
            })
            .AddTo(m_root);

        tappedNext
            .Where(item => item.GoalData.CompletedPopup != Menu.None)
            .Subscribe(item =>
            {
                m_uiState.MenuOpen.Value = item.GoalData.CompletedPopup;
            })
            .AddTo(m_root);
    }

    public void GiveRewards(PlayerGoalData data)
    {
        // Each reward of type addToSuitcases sets the suitcase source to Collects instead of going
        // through the reward service.
        foreach (Reward reward in data.Rewards)
        {
            if (reward.Type == RewardType.addToSuitcases)
            {
                TutorialSuitcaseFound.Value = SuitcaseSource.Collects;
            }
            else
            {
                m_rewardService.AddResourceReward(reward, IncomeType.TUTORIAL);
            }       
        }
    }

    /// <summary>
    /// The new step reaches TutorialItem after the one-second delay above.
    /// </summary>
    public void NextTutorialGoal()
    {
        m_playerData.TutorialStep.Value = m_playerData.TutorialStep.Value + 1;
    }

    public void SkipAllTutorials()
    {
        // Jumps to the last goal's index, so the final goal becomes the current item.
        m_playerData.TutorialStep.Value = m_economies.PlayerGoals.Count - 1;
    }
}
