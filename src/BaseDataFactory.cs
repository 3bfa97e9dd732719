using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Assets.Scripts.Renrebex.Game;
using Big;
using Zenject;

/// <summary>The saved player, or a new game that is saved at once so every scene loads the same player.</summary>
public class BaseDataFactory : IFactory<BaseData>
{
    [Inject] private SaveLoad saveLoad;

    public BaseData Create()
    {
        // A null load means there is no save yet. The new game is saved before it is returned, so
        // the next Load finds the same player.
        BaseData data = saveLoad.Load();
        if (data == null)
        {
            data = NewGame(DateTime.UtcNow.Ticks);
            saveLoad.Save(data, "new_game");
        }
        return data;
    }

    /// <summary>
    /// The lots, buildings and characters of the tables; the buildings that start on a lot are
    /// owned (blueprint level 1).
    /// </summary>
    public static PlayerData NewGame(long nowUtcTicks)
    {
        // Buildings are read before lots because each lot looks up its Building by id. First
        // throws if a lot names an id missing from the buildings table.
        var buildings = Economies.Table("buildings").Select(r => new Building
        {
            id = r[0],
            category = Building.toBuildingCategory(r[1]),
            Rarity = r.asEnum(2, r.toError<BuildingRarity>()),
            economyID = r[3]
        }).ToList();
        // ErectedTimes is 1 when the lot starts with a construction level above 0, and 0
        // otherwise.
        var lots = Economies.Table("lots").Select(r => new LotState
        {
            BlockSpot = r.asInt(0, r.toError<int>()),
            Building = { Value = buildings.First(b => b.id == r[1]) },
            ConstructionLevel = { Value = long.Parse(r[2]) },
            ErectedTimes = { Value = long.Parse(r[2]) > 0 ? 1 : 0 }
        }).ToList();
        // A blueprint starts at level 1 when some lot already holds that building. The match is by
        // reference to the same Building object from the list above.
        return new PlayerData(nowUtcTicks)
        {
            FBPlayers = new Dictionary<string, FBPlayer>(),
            CityState = lots,
            BuildingStates = buildings.Select(b => new BuildingState
            {
                Building = b,
                Level = { Value = lots.Any(l => l.Building.Value == b) ? 1 : 0 }
            }).ToList(),
            CharacterStates = Economies.Table("characters").Select(r => new CharacterState
            {
                data = new CharacterData
                {
                    id = r.asInt(0, r.toError<int>()),
                    gender = r.asEnum(1, r.toError<CharacterGender>()),
                    maxLevel = long.Parse(r[2]),
                    baseUpgradeCost = BigDouble.Parse(r[3]),
                    upgradeCostMultiplier = double.Parse(r[4], CultureInfo.InvariantCulture),
                    effect = r[5],
                    effectPerLevel = r.asFloat(6, r.toError<float>())
                }
            }).ToList()
        };
    }
}
