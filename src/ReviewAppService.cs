using System;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>Store review prompt: offered at most until the player answers it in this session.</summary>
public class ReviewAppService
{
    [Inject] private PlayerData player;
    [Inject] private GameSettings settings;
    [Inject] private UIState uiState;

    private readonly ReactiveProperty<bool> ready = new ReactiveProperty<bool>(true);

    public IObservable<bool> ReadyForReview => ready;

    /// <summary>Opens the store page; the source names the prompt for the log.</summary>
    public void ReviewGame(string source)
    {
        Debug.Log("Review from " + source);
        Application.OpenURL(settings.AndroidUpdateUrl);
        player.HasReviewed.Value = true;
        Answered();
    }

    public void NeedsImprovement()
    {
        Answered();
    }

    private void Answered()
    {
        ready.Value = false;
        uiState.CloseMenus("ReviewAnswered");
    }
}
