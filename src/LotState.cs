using System;
using Big;
using UniRx;

/// <summary>
/// One lot of the city. Active follows ConstructionLevel above 0 and Automated follows PowerLevel
/// above 0, so raising a level from 0 opens the lot or its power.
/// </summary>
public class LotState
{
    public int BlockSpot;
    public ReactiveProperty<Building> Building = new ReactiveProperty<Building>(null);
    public ReactiveProperty<bool> Active = new ReactiveProperty<bool>(false);
    public ReactiveProperty<bool> Automated = new ReactiveProperty<bool>(false);
    public ReactiveProperty<long> ConstructionLevel = new ReactiveProperty<long>(0);
    public ReactiveProperty<long> PowerLevel = new ReactiveProperty<long>(0);
    public LongReactiveProperty ErectedTimes = new LongReactiveProperty(0);
    /// <summary>UTC ticks when the running tax break started, 0 for none.</summary>
    public ReactiveProperty<long> Started = new ReactiveProperty<long>(0);
    public ReactiveProperty<BigDouble> AccumulatedProfit = new ReactiveProperty<BigDouble>(0);

    public LotState()
    {
        ConstructionLevel.Subscribe(level => Active.Value = level > 0);
        PowerLevel.Subscribe(level => Automated.Value = level > 0);
    }

    public JSONObject toJSON()
    {
        return JSONObject.Create(BaseDataConverterImpl.Write(this).ToJsonString());
    }
}
