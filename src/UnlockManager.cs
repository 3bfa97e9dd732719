/*
 * Drives a lot's unlock button. The button shows the lot's structure cost and is visible only
 * while the lot is inactive. Clicking it buys the unlock with gold, then tells the economy runner
 * to unlock the lot. The button is interactable only with enough money, no carnival and no
 * empty-sequence popup open.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using UniRx;
using Big;

public class UnlockManager : LotSpecificManager
{
	public Text UnlockPrice;

	[Inject] protected PlayerData player;
	[Inject] private CarnivalRunner carnivalRunner;
	[Inject] private UIState uiState;

	protected override void bindSubscriptions ()
	{
		bindUnlockVisibility ();
	}

	void Start ()
	{
		economy.Select (e => BigString.ToString (e.structureCost, 2))
			.SubscribeToText (UnlockPrice).AddTo (this);

		bindUnlocking ();
		bindUnlockEnabled ();
	}

	void bindUnlocking ()
	{
		gameObject.GetComponent<Button> ()
			.OnClickAsObservable ()
			.Subscribe (_ => {
				// Reads the cost at click time, so a changed economy is charged at its current
				// value.
				var unlockCost = economy.Value.structureCost;
				TransactionService.BuyWithGold(unlockCost, () =>{
					economyRunner.UnlockLot ();
				});
			}).AddTo (this);
	}

	void bindUnlockVisibility ()
	{
		myState.Active
			.Select (a => !a)
			.SubscribeToActive (gameObject)
			.AddTo (this);
	}

	void bindUnlockEnabled ()
	{
		// DistinctUntilChanged keeps the button from being reset when the combined condition stays
		// the same.
		player.Money
			.CombineLatest (economy, (m, e) => m >= e.structureCost)
			.And (carnivalRunner.CarnivalEventOn.Select (isOn => !isOn))
			.And (uiState.MenuOpen.Select (menu => menu != Menu.EmptySequencePopup))
			.DistinctUntilChanged ()
			.SubscribeToInteractable (gameObject.GetComponent<Button> ())
			.AddTo (this);
	}
}
