/*
 * Exposes a purchase property that emits nothing until its Value is set.
 */
using UnityEngine;
using UniRx;
using Zenject;

public class GemBoosterService {

    public ReactiveProperty<Reward> GemBoosterPurchased =
        Observable.Never<Reward>().ToReactiveProperty();
}
