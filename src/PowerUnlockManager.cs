/*
 * Drives the button that buys a lot's first power level. The button shows the unlock price and is
 * visible only while the lot is active and not automated. It is interactable only while the
 * player's money covers the price. A click calls BuyWithGold with a callback that sets PowerLevel
 * to 1.
 */
using Zenject;
using Big;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class PowerUnlockManager : LotSpecificManager
{
    [Inject]
    protected PlayerData player;

    [Inject]
    private GameService gameService;
    
	public Text UnlockPrice;

    protected override void bindSubscriptions ()
    {
        bindUnlockVisibility();
    }

    private void Start()
    {
        // The price is formatted with BigString.ToString using 2 as its second argument.
        economyRunner.PowerUnlockPrice
                     .Select(p => BigString.ToString(p, 2))
                     .SubscribeToText(UnlockPrice)
                     .AddTo(this);
        bindUnlocking();
        bindUnlockEnabled();
    }

    private void bindUnlocking()
    {
	    var button = gameObject.GetComponent<Button>();
        button.OnClickAsObservable().Subscribe(_ =>
            {
                // The price is read at click time, so it always matches the current unlock price.
                gameService.BuyWithGold(economyRunner.PowerUnlockPrice.Value, () => 
                    {
                        myState.PowerLevel.Value = 1;
                    });
            }).AddTo(this);
    }

    private void bindUnlockVisibility()
    {
        // Visibility is bound in bindSubscriptions, while price, click and enabled state are bound
        // in Start.
        myState.Active.And(myState.Automated.Select(auto => !auto)).SubscribeToActive(gameObject).AddTo(this);
    }

    private void bindUnlockEnabled()
    {
        player.Money
              .CombineLatest(economyRunner.PowerUnlockPrice, (m, p) => m >= p)
              .DistinctUntilChanged()
              .SubscribeToInteractable(gameObject.GetComponent<Button>()).AddTo(this);
    }
}
