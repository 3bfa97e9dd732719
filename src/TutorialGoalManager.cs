/*
 * Shows the current tutorial goal in a HUD panel, with its localized text, a
 * "progress/requirement" label and a progress slider. All of it is driven by the runner's
 * TutorialItem stream once Zenject calls Init. Each item's Progress and Completed streams are
 * switched, so only the newest goal's values reach the UI. The panel is hidden for goals whose
 * text is "None" and while a carnival event is on. Completion plays the exit animation and sends
 * an XP collect from this object's position.
 */
using Big;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Zenject;
using System;

public class TutorialGoalManager : MonoBehaviour
{
    [Inject] TutorialRunner m_tutorialRunner;
    [Inject] Economies m_economies;
    [Inject] LocalizationService m_localizationService;
    [Inject] PlayerXpRunner m_playerXpRunner;
    [Inject] UIState m_uiState;
    [Inject] CarnivalRunner m_carnivalRunner;
    [Inject] GameSettings m_gameSettings;

    [SerializeField] GameObject Panel;
    [SerializeField] Text GoalText;
    [SerializeField] Slider ProgressSlider;
    [SerializeField] Text ProgressText;
    [SerializeField] Animator EntryAnimator;

    /// <summary>
    /// Runs after field injection, so every injected stream is available here; subscriptions are
    /// tied to this component's lifetime by AddTo(this).
    /// </summary>
    [Inject]
    protected void Init()
    {
        var incompleteItem = m_tutorialRunner.TutorialItem
            .Where(item => item != null);
        
        var progress = incompleteItem
            .Select(item => item.Progress).Switch();

        var completed = incompleteItem
            .Select(item => item.Completed).Switch();

        // Visibility is re-evaluated whenever either the item or the carnival flag changes; every
        // true result fires "GoalEntry" again, even if the panel was already shown.
        incompleteItem.Select(item => item.GoalData.GoalText != "None")
            .CombineLatest(m_carnivalRunner.CarnivalEventOn, (hasGoal, carnival) => hasGoal && !carnival)
            .Subscribe(visible =>
            {
                Panel.SetActive(visible);
                if (visible)
                {
                    EntryAnimator.SetTrigger("GoalEntry");
                }
            }).AddTo(this);

        completed.Subscribe(_ =>
        {
            EntryAnimator.SetTrigger("GoalExit");
            m_playerXpRunner.XpCollects.OnNext(new PlayerXpCollect(transform.position, PlayerXpSource.Custom, FlyType.HudToHud));
        }).AddTo(this);

        incompleteItem.Where(item => item.GoalData.GoalText != "None")
            .Select(item => GetLocalizedStringForGoalType(item.GoalData))
            .SubscribeToText(GoalText).AddTo(this);

        // CombineLatest emits only after both progress and an item have arrived, then on every
        // change of either, e.g. progress 50 of requirement 200 shows as "50/200" in BigString
        // format.
        progress.CombineLatest(incompleteItem, (pgr, item) => new { Progress = pgr, Data = item.GoalData })
            .Select(pair => BigString.ToString(pair.Progress.Floor(2), 2) + "/" + BigString.ToString(pair.Data.Requirement.Amount, 2))
            .SubscribeToText(ProgressText).AddTo(this);

        // The slider takes the raw ratio, e.g. 50 / 200 gives 0.25.
        progress.CombineLatest(incompleteItem, (pgr, item) => new { Progress = pgr, Data = item.GoalData })
            .Select(pair => pair.Progress.ToFloat() / pair.Data.Requirement.Amount.ToFloat())
            .Subscribe(val => { ProgressSlider.value = val; }).AddTo(this);
    }

    /// <summary>
    /// Chooses the localization arguments by requirement type. Profits passes the amount as a
    /// 2-place BigString; Taxbreaks passes TaxbreakDuration as whole hours, truncated by the int
    /// cast, so 5400 seconds gives 1; any other type passes none.
    /// </summary>
    private string GetLocalizedStringForGoalType(PlayerGoalData data)
    {
        string output = string.Empty;
        switch (data.Requirement.Type)
        {
            case PlayerGoalTaskType.Profits:
                output = m_localizationService.Text(data.GoalText, BigString.ToString(data.Requirement.Amount, 2));
                break;
            case PlayerGoalTaskType.Taxbreaks:
                output = m_localizationService.Text(data.GoalText, (int)TimeSpan.FromSeconds(m_gameSettings.TaxbreakDuration).TotalHours);

                break;
            default:
                output = m_localizationService.Text(data.GoalText);
                break;
        }

        return output;
    }
}
