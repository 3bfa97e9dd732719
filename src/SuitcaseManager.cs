/*
 * Keeps the suitcase button in step with the unopened suitcase count. The button is interactable
 * and the badge is visible only while the count is above zero, and the badge text shows the count.
 * Open starts the tutorial opening sequence while LifetimeSuitcases is 0, and the normal sequence
 * otherwise. UnopenedSuitcases is virtual, so a subclass can supply a different count to all three
 * bindings.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.EventSystems;
using Zenject;

/// <summary>
/// Manager for the singular suitcase button
/// </summary>
public class SuitcaseManager : MonoBehaviour
{
  [Inject]
  protected SuitcaseRunner sRunner;
  [Inject]
  protected PlayerData player;

  [SerializeField]
  private Button OpenSuitcaseButton;
  [SerializeField]
  private Text SuitcaseAmountBadgeText;
  [SerializeField]
  private GameObject SuitcaseAmountBadgeGameObject;

  void Start ()
  {
    UnopenedSuitcases()
      .Select( count => count > 0)
      .SubscribeToInteractable(OpenSuitcaseButton).AddTo(this);

    UnopenedSuitcases()
      .SubscribeToText(SuitcaseAmountBadgeText).AddTo(this);

    UnopenedSuitcases()
      .Select( count => count > 0)
      .SubscribeToActive(SuitcaseAmountBadgeGameObject).AddTo(this);
  }

  protected virtual IObservable<int> UnopenedSuitcases()
  {
    return player.UnopenedSuitcases;
  }

  public virtual void Open()
  {
    // This guard reads player.UnopenedSuitcases directly, so an override of UnopenedSuitcases()
    // does not change when opening is refused.
    if (player.UnopenedSuitcases.Value <= 0)
      {
        return;
      }

    if (player.LifetimeSuitcases.Value == 0)
      {
        sRunner.StartOpeningSequenceTutorial();
      }
      else
      {
        sRunner.StartOpeningSequenceNormal();
      }
  }
}
