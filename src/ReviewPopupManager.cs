/*
 * Opens a review popup after certain building counts. The description switches between first-time
 * and update text according to HasReviewed. The trigger is true when the erected count reaches the
 * first threshold and at every delay step after it. The popup opens only while the review service
 * is also ready.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;

public class ReviewPopupManager : MonoBehaviour
{
    #region Injects

    [Inject]
    GameService game;
    [Inject]
    LocalizationService loc;
    [Inject]
    ReviewAppService reviewService;
    [Inject]
    BaseData Data;
    [Inject]
    UIState uiState;

    #endregion

    #region Public Variables

    public GameObject ReviewMenu;
    public Text ReviewText;

    public ReadOnlyReactiveProperty<bool> GameReviewTrigger;

    #endregion

    #region Private Variables

    string NewReview = "HUD.Popups.ReviewPopup.PopupTable.EntryContent.DescriptionText.firstTimeDesc";
    string UpdateReview = "HUD.Popups.ReviewPopup.PopupTable.EntryContent.DescriptionText.updateDesc";

    #endregion

    [Inject]
    void Init()
    {
        Data.HasReviewed.Select(b => !b ? loc.Text(NewReview) : loc.Text(UpdateReview)).SubscribeToText(ReviewText).AddTo(this);

        // Skip(1) drops the value current at subscription, so loading a count does not trigger a
        // review. For example, with a first threshold of 5 and a delay of 3, the trigger is true
        // at 5, 8, 11 and so on.
        GameReviewTrigger = game.Player.BuildingsErected.Skip(1).Select(erections => erections >= game.settings.FirstPrestigeNumberForReview && (erections - game.settings.FirstPrestigeNumberForReview) % game.settings.DelayInPrestigesForReview == 0).ToSequentialReadOnlyReactiveProperty<bool>();
        // CombineLatest re-evaluates when either input changes, so the popup can also open when
        // the service becomes ready while the trigger is still true.
        GameReviewTrigger.CombineLatest(reviewService.ReadyForReview, (reviewTriggered, reviewReady) => reviewTriggered && reviewReady).Where(showPopup => showPopup).Subscribe(_ => ShowReviewPopUp()).AddTo(this);
    }

    public void ShowReviewPopUp()
    {
        uiState.MenuOpen.Value = Menu.ReviewPopup;
    }

    public void ReviewGame()
    {
        reviewService.ReviewGame("BUILDAWAY");
    }

    public void NeedsImprovement()
    {
        reviewService.NeedsImprovement();
    }
}
