using Zenject;

/// <summary>Tells the player how many gems a purchase lacks.</summary>
public class NotEnoughGemsRunner
{
    [Inject] private UIState uiState;
    [Inject] private LocalizationService localization;

    public void NotEnoughGems(long missingGems)
    {
        uiState.Notifications.OnNext(localization.Text("NotEnoughGems.Text", missingGems));
    }
}
