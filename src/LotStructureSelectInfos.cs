using System.Collections.Generic;
using System.Linq;
using Zenject;

/// <summary>The structure-select data of every lot, keyed by BlockSpot.</summary>
public class LotStructureSelectInfos
{
    public Dictionary<int, StructureSelectInfo> StructureSelectInfos;

    [Inject]
    private void Init(GameService game, StructureSelectInfo.Factory factory)
    {
        StructureSelectInfos = game.EconomyRunners.ToDictionary(kv => kv.Key, kv => factory.Create(kv.Value.myState, kv.Value));
    }
}
