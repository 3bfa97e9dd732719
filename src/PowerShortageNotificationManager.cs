/*
 * Shows this notification when the lot's power shortage turns on. After each shortage turns off,
 * it fires the animator trigger "ShortageCleared". The subscription only ever activates the
 * object; hiding happens through Disable.
 */
using Zenject;
using UnityEngine;
using UniRx;
using Big;
using UnityEngine.UI;

public class PowerShortageNotificationManager: LotSpecificManager
{
    [Inject]
    private UIState uiState;

    public Animator ShortageAnimator;

    protected override void bindSubscriptions()
    {
        gameObject.SetActive(false);
        economyRunner.PowerShortage.Where(active => active).SubscribeToActive(gameObject).AddTo(this);
    }

    private void Start()
    {
        // Each true starts a wait for the next false, taken once, so each shortage episode fires
        // the trigger at most once.
        economyRunner.PowerShortage.Where(active => active).SelectMany(_ => economyRunner.PowerShortage.Where(active => !active).Take(1)).Subscribe(_ =>
            {
                ShortageAnimator.SetTrigger("ShortageCleared");
            }).AddTo(this);
    }

    public void Disable()
    {
        gameObject.SetActive(false);
    }
}
