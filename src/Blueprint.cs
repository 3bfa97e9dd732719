/*
 * Pairs a reward with a building, and holds a reactive slot that publishes newly found building
 * states.
 */
using Big;
using UnityEngine;
using UniRx;
using Zenject;

public class BlueprintReward
{
    public Reward Reward;
    public Building Building;
}

public class NewBuildingFoundRunner
{
    public ReactiveProperty<BuildingState> NewBuildingFound = Observable.Never<BuildingState>().ToReactiveProperty();
}
