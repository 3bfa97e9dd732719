/*
 * Binds the prestige panel to PrestigeRunner at injection. The progress slider follows the
 * requirement percentage, and CanPrestige drives both buttons' interactable state and the currency
 * notifier's visibility.
 */
using Zenject;
using UnityEngine;
using UniRx;
using UnityEngine.UI;

public class PrestigeManager : MonoBehaviour
{
    [Inject]
    private PrestigeRunner prestigeRunner;

    [Inject]
    private UIState uiState;

    public Slider PrestigeProgress;
    public Button PrestigeButton;
    public Button PrestigeInfoButton;
    public GameObject PrestigeCurrencyNotifier;

    [Inject]
    private void Init()
    {
        prestigeRunner.PrestigeRequirementReachedPercentage
                      .Subscribe(p =>
            {
                // Slider.value is clamped to the slider's min and max, so a percentage outside
                // that range pins the bar at an end.
                PrestigeProgress.value = p;
            }).AddTo(this);

        prestigeRunner.CanPrestige.SubscribeToInteractable(PrestigeButton).AddTo(this);
        prestigeRunner.CanPrestige.SubscribeToInteractable(PrestigeInfoButton).AddTo(this);
        prestigeRunner.CanPrestige.SubscribeToActive(PrestigeCurrencyNotifier).AddTo(this);
    }
}
