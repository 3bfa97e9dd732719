/*
 * Pairs a booster with a price; MultiplyPrice returns a new scaled item.
 */
using UnityEngine;

public class UpgradeItem {
	public Booster booster;
	public Big.BigDouble price;

	public UpgradeItem MultiplyPrice(Big.BigDouble multiplier){
		return new UpgradeItem {
			booster = booster,
			price = price * multiplier
		};
	}
}
