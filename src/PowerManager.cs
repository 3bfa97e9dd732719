/*
 * Specializes the planting manager for power. bindPriceAndLevel points the base's properties at
 * the power price, level, milestones and lifetime counter, then binds a slider. The slider shows
 * where the power requirement sits between the milestones around the current level and is visible
 * only while a shortage is active.
 */
using Big;
using Zenject;
using UnityEngine;
using System.Collections.Generic;
using UniRx;
using UnityEngine.UI;

public class PowerManager : PlantingManager
{
	public Slider ShortageSlider;
	
	protected override void bindPriceAndLevel ()
	{
		plantingAudioEventName = "PlantingPower";
		Price = economyRunner.CurrentPowerPrice;
		Level = myState.PowerLevel;
		Milestones = economyRunner.PowerMilestones;
		AquiredMilestones = economyRunner.AquiredPowerMilestones;
		LifetimeUpgrade = player.LifetimePowers;
        bindShortageSlider();
	}

    private void bindShortageSlider()
    {
        Observable.CombineLatest(
				Level,
				Milestones,
				economyRunner.PowerRequirement,
				(long l, IEnumerable<MilestoneLevel> m, long requirement) =>
					{
					    var nextLevel = m.next(l);
					    // With no next milestone, twice the current level is the upper bound; with
					    // no previous one, 0 is the lower. If next is 50 and previous is 25 with
					    // requirement 40, the result is (40-25)/(50-25) = 0.6.
					    long nextLevelCount = nextLevel != null ? nextLevel.level : 2 * l;
					    var previousLevel = m.previous(l);
					    long previousLevelCount = previousLevel != null ? previousLevel.level : 0;
						return (float)(requirement - previousLevelCount)/(float)(nextLevelCount - previousLevelCount);
					}).Subscribe(v =>
        {
            ShortageSlider.value = v;
        }).AddTo(this);

        economyRunner.PowerShortage.SubscribeToActive(ShortageSlider.gameObject).AddTo(this);
    }
}
