using System;
using System.Collections.Generic;
using Big;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// A lot's button that buys the next level with gold. The subclass names what is planted: price,
/// level, milestones and the lifetime counter to raise; the button shows the price and level, a
/// slider the way from the last milestone to the next, and is shown for active lots with power unlocked.
/// </summary>
[RequireComponent(typeof(Button))]
public abstract class PlantingManager : LotSpecificManager
{
    public Text PriceText;
    public Text LevelText;
    public Slider MilestoneSlider;

    [Inject] protected PlayerData player;

    protected string plantingAudioEventName;
    protected IObservable<BigDouble> Price;
    protected ReactiveProperty<long> Level;
    protected IObservable<IEnumerable<MilestoneLevel>> Milestones;
    protected IObservable<IEnumerable<MilestoneLevel>> AquiredMilestones;
    protected ReactiveProperty<int> LifetimeUpgrade;

    protected abstract void bindPriceAndLevel();

    protected override void bindSubscriptions()
    {
        bindPriceAndLevel();
        myState.Active.And(myState.Automated).SubscribeToActive(gameObject).AddTo(this);

        var price = Price.ToReadOnlyReactiveProperty().AddTo(this);
        price.Select(p => BigString.ToString(p, 2)).SubscribeToText(PriceText).AddTo(this);
        Level.SubscribeToText(LevelText).AddTo(this);

        // With no milestone above, the next one is taken as twice the level.
        Level.CombineLatest(Milestones, (l, m) =>
            {
                var next = m.next(l);
                var previous = m.previous(l);
                long from = previous != null ? previous.level : 0;
                long to = next != null ? next.level : 2 * l;
                return to > from ? (float)(l - from) / (to - from) : 1f;
            })
            .Subscribe(v => MilestoneSlider.value = v).AddTo(this);

        var button = GetComponent<Button>();
        player.Money.CombineLatest(price, (m, p) => m >= p)
            .DistinctUntilChanged()
            .SubscribeToInteractable(button).AddTo(this);

        button.OnClickAsObservable()
            .Subscribe(_ => TransactionService.BuyWithGold(price.Value, () =>
            {
                Level.Value++;
                LifetimeUpgrade.Value++;
                AudioController.Instance.QueueEvent(new AudioEvent(plantingAudioEventName, AUDIOEVENTACTION.Play));
            })).AddTo(this);
    }
}
