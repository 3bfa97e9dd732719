/*
 * Builds cycled upgrade price ladders for coin and love upgrades from TSV resources and game
 * settings. parseCycledUpgrades skips the first two rows. It reads a booster from column 0 of
 * every remaining row and a multiplier from column 1 of rows where that column is non-empty.
 * CycledUpgrade.upgradeItems then yields an endless sequence of boosters with rising prices.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Big;
using Zenject;

public class UpgradeParser
{
	[Inject] GameSettings gameSettings;

	CycledUpgrade parseCycledUpgrades(string name, BigDouble initialCost, float costUpgradeMultiplier){
		var rows = TSVParser.parser.parseResource(name).Skip(2);

		Booster[] boosters = rows.Select(r => r.asCustom(0, Booster.parseBooster, r.toError<Booster>())).ToArray();
		// Rows with an empty column 1 add a booster but no multiplier, so the two arrays can
		// differ in length.
		float[] multipliers = rows.Where(r => r.nonEmpty(1)).Select(r => r.asFloat(1, _ => 1)).ToArray();

		return new CycledUpgrade {
			initialCost = initialCost,
			masterMultiplier = costUpgradeMultiplier,
			boosters = boosters,
			multipliers = multipliers,
		};
	}

	public CycledUpgrade parseCoinUpgrades(){
		return parseCycledUpgrades ("coin_priced_upgrades", gameSettings.CoinUpgradeInitialCost, gameSettings.CoinUpgradeCostMultiplier);
	}

	public CycledUpgrade parseLoveUpgrades(){
		return parseCycledUpgrades ("love_priced_upgrades", gameSettings.LoveUpgradeInitialCost, gameSettings.LoveUpgradeCostMultiplier);
	}
}

public class CycledUpgrade{
	public BigDouble initialCost;

	public float masterMultiplier;
	public float[] multipliers;
	public Booster[] boosters;

	/// <summary>
	/// Never ends, so callers must bound it. The first item costs initialCost, and the second costs
	/// initialCost times masterMultiplier times the first multiplier. Each later item multiplies in
	/// the next multiplier. For example, initialCost 100, masterMultiplier 2 and multipliers 1.5
	/// then 3 give 100, 300, 900.
	/// </summary>
	public IEnumerable<UpgradeItem> upgradeItems(){
		using (var ms = multipliers.InfiniteCycle ().GetEnumerator())
		using (var bs = boosters.InfiniteCycle ().GetEnumerator ()) {
			bs.MoveNext ();

			yield return new UpgradeItem {
				booster = bs.Current,
				price = initialCost
			};

			var currentPrice = initialCost * masterMultiplier;

			while (true) {
				ms.MoveNext ();
				bs.MoveNext ();

				currentPrice *= ms.Current;
				yield return new UpgradeItem {
					booster = bs.Current,
					price = currentPrice
				};
			}
		}
	}
}
