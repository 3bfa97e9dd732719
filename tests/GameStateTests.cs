/*
 * Checks that a new game is built from the economy tables, that saving and loading reproduce it,
 * and that the table parsers read the shipped data. Several tests give `TestGame.Start` a fresh
 * data directory, so a second `Start` on the same directory loads what the first one saved. State
 * is changed through the resolved `PlayerData` and compared after `Save`/`Load`, after a pause
 * hook, or after a new start. The reward tests run filter strings against the buildings of a new
 * city to fix which buildings each filter accepts.
 */
using System;
using System.IO;
using System.Linq;
using Big;
using Xunit;

public class GameStateTests
{
    [Fact]
    public void NewGameComesFromTheTablesAndLoadsBackAsSaved()
    {
        // A fresh directory keeps this test's save file away from the others.
        var dir = TestGame.NewDataDir();
        var c = TestGame.Start(dir);
        var player = c.Resolve<PlayerData>();
        // Each row of "lots" holds the spot, the building id and an active flag, where "0" means
        // locked.
        var lots = Economies.Table("lots").ToList();
        // Lots must follow the table order, with each spot paired with its building id.
        Assert.Equal(lots.Select(r => r[0] + r[1]), player.CityState.Select(l => l.BlockSpot + l.Building.Value.id));
        Assert.Equal(lots.Select(r => r[2] != "0"), player.CityState.Select(l => l.Active.Value));
        // Building states follow the "buildings" table row by row.
        Assert.Equal(Economies.Table("buildings").Select(r => r[0]), player.BuildingStates.Select(b => b.Building.id));
        // The buildings with a level above zero must be exactly the ones placed on lots, compared
        // as sorted lists so order does not matter.
        Assert.Equal(lots.Select(r => r[1]).OrderBy(id => id),
            player.BuildingStates.Where(b => b.Level.Value > 0).Select(b => b.Building.id).OrderBy(id => id));
        // Characters are matched on their id and gender columns joined together.
        Assert.Equal(Economies.Table("characters").Select(r => r[0] + r[1]), player.CharacterStates.Select(s => s.data.id + "" + s.data.gender));

        // Builds a large BigDouble from 2.5 and 400, so the save round trip is checked with a big
        // number.
        player.Money.Value = BigDouble.create(2.5, 400);
        player.Gems.Value = 77;
        player.CityState[1].ConstructionLevel.Value = 3;
        player.BuildingStates[4].Level.Value = 2;
        player.CharacterStates[2].Level.Value = 4;
        player.FBPlayers["friend"] = new FBPlayer { GiftTimeStamp = 99 };
        player.ZaltatiaPlayers.Add(ZaltatiaPlayer.anna);
        c.Resolve<SaveLoad>().Save(player, "test");
        var converter = c.Resolve<BaseDataConverterImpl>();
        // The loaded player must serialize to the same JSON as the saved one.
        Assert.Equal(converter.ToJSON(player), converter.ToJSON(c.Resolve<SaveLoad>().Load()));
        // Saving also leaves "saveGameBak.idl" in the data directory.
        Assert.True(File.Exists(dir + "/saveGameBak.idl"));

        // A new start on the same directory reads the save written above.
        var loaded = TestGame.Start(dir).Resolve<PlayerData>();
        Assert.Equal(BigDouble.create(2.5, 400), loaded.Money.Value);
        Assert.Equal(77, loaded.Gems.Value);
        Assert.True(loaded.CityState[1].Active.Value);
        Assert.Equal(3, loaded.CityState[1].ConstructionLevel.Value);
        // After loading, a lot and its building state share one building object rather than equal
        // copies.
        Assert.Same(loaded.BuildingStates[0].Building, loaded.CityState[0].Building.Value);
        Assert.Equal(2, loaded.BuildingStates[4].Level.Value);
        Assert.Equal(4, loaded.CharacterStates[2].Level.Value);
        Assert.Equal(99, loaded.FBPlayers["friend"].GiftTimeStamp);
        Assert.Equal(new[] { ZaltatiaPlayer.anna }, loaded.ZaltatiaPlayers);
    }

    [Fact]
    public void PausingSavesWhatThePlayerDid()
    {
        var dir = TestGame.NewDataDir();
        var c = TestGame.Start(dir);
        c.Resolve<GameService>().AddFundsGold(1000);
        TestGame.Click("Lot1/UnlockButton");
        var coins = c.Resolve<PlayerData>().Money.Value;
        // The pause hook alone must persist the unlock, since nothing here calls `Save`.
        UniRx.EngineHooks.ApplicationPause(true);
        var player = TestGame.Start(dir).Resolve<PlayerData>();
        // The money check uses `>=` because earnings can add coins between the read and the save.
        Assert.True(player.CityState[1].Active.Value && player.Money.Value >= coins);
    }

    [Fact]
    public void ParsersReadTheShippedTables()
    {
        var c = TestGame.Start();
        var player = c.Resolve<PlayerData>();

        var levels = PlayerXPParser.parseLevels();
        // The level thresholds are cumulative XP values.
        Assert.Equal(new long[] { 0, 100, 300, 700, 1500 }, levels.Select(l => l.level));
        Assert.Equal(RewardType.addToSuitcases, Reward.parseReward(levels[2].reward).Type);
        Assert.Equal("Custom10,Construction1,Power1,Upgrade5,Suitcase3", string.Join(",", PlayerXPParser.ParseXPSources().Select(kv => kv.Key + "" + kv.Value)));
        player.Experience.Value = 699;
        // 699 XP is at least 300 but below 700, so the player is at level 3.
        Assert.Equal(3, PlayerData.GetXpLevel(player, levels));

        var economies = c.Resolve<Economies>();
        var coins = economies.CoinUpgrades.upgradeItems().Take(5).ToList();
        // `ToString(0)` prints the prices with no decimals.
        Assert.Equal(new[] { "100", "600", "1800", "3600", "10800" }, coins.Select(u => u.price.ToString(0)));
        Assert.Equal("profit,profit,cutTime,love,profit", string.Join(",", coins.Select(u => u.booster.Type)));
        // The third coin upgrade, cutTime, has a multiplier of 0.9.
        Assert.Equal(0.9f, coins[2].booster.Multiplier);
        var love = economies.LoveUpgrades.upgradeItems().Take(5).ToList();
        Assert.Equal(new[] { "10", "40", "80", "240", "480" }, love.Select(u => u.price.ToString(0)));
        Assert.Equal(1.25f, love[3].booster.Multiplier);
    }

    [Fact]
    public void RewardFiltersPickBuildingsOfTheNewGame()
    {
        var player = TestGame.Start().Resolve<PlayerData>();
        // Lists, in building-state order, the ids of the buildings the parsed reward accepts.
        string Pick(string raw) => string.Join(",", player.BuildingStates.Where(Reward.parseReward(raw).isApplicable).Select(s => s.Building.id));
        BuildingState State(string id) => player.BuildingStates.Single(s => s.Building.id == "Bsns_" + id);
        bool Applies(string reward, string id) => Reward.parseReward(reward).isApplicable(State(id));
        // The expected lists show that plain "Blueprint" rewards accept owned buildings of their
        // rarity, and the filters after the second "X" narrow them.
        Assert.Equal("Bsns_Bakery,Bsns_Kiosk,Bsns_Arcade", Pick("BlueprintCommonX2"));
        Assert.Equal("Bsns_Arcade", Pick("BlueprintCommonX2Xcategory=Fun"));
        // "|" joins conditions, and all of them must hold: owned rare Food leaves only the
        // Pizzeria.
        Assert.Equal("Bsns_Pizzeria", Pick("BlueprintRareX1Xlevel>0|category=Food"));
        // A "First" reward accepts unowned buildings of its rarity.
        Assert.Equal("Bsns_Boutique", Pick("FirstBlueprintRareX1Xcategory=Shop"));
        Assert.Equal("Bsns_Mall", Pick("FirstBlueprintLegendaryX1Xbuilding=Bsns_Mall|level=0"));
        Assert.Equal("", Pick("BlueprintLegendaryX1"));
        // A filter key with no operator or value accepts nothing.
        Assert.Equal("", Pick("BlueprintCommonX1Xlevel"));
        Assert.Equal("Bsns_Sushi,Bsns_Mall,Bsns_Casino,Bsns_Zaltatia_", Pick("FirstBlueprintLegendaryX1Xcolor=red"));
        Assert.Equal(2.5f, Reward.parseReward("multiplyCoinsX2.5").Amount);
        // An unknown reward type and a type with no amount both throw `FormatException`.
        Assert.Throws<FormatException>(() => Reward.parseReward("treasureX1"));
        Assert.Throws<FormatException>(() => Reward.parseReward("addToGems"));
        var food = "BlueprintCommonX2Xcategory=Food|level<2";
        // A new city owns the commons and the Pizzeria.
        Assert.Equal(new[] { true, false, false, true, true, false, true },
            new[] { Applies("BlueprintCommonX2", "Kiosk"), Applies("BlueprintCommonX2", "Pizzeria"), Applies("FirstBlueprintCommonX2", "Kiosk"),
                Applies("FirstBlueprintRareX1", "Cinema"), Applies(food, "Bakery"), Applies(food, "Kiosk"), Applies("BlueprintCommonX1Xbuilding=Bsns_Arcade", "Arcade") });
        State("Bakery").Level.Value = 2;
        // At level 2 the Bakery fails "level<2", so the food reward no longer applies.
        Assert.False(Applies(food, "Bakery"));
    }
}
