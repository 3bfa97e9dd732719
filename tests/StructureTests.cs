/*
 * Drives a freshly started game's lot structure menus through its UI: unlocking a lot and its
 * introduction, the structure-select menu, the replace menu's cards, paying for a replacement, and
 * blueprint upgrade screens. Tests act through paths under Main or the game's services, then read
 * PlayerData, UIState and screen text back. Click steps the engine once, so the UI has reacted
 * before the asserts run, and ChooseBakery leaves the replace menu open on lot 0 for the card
 * tests.
 */
using System;
using System.Linq;
using Big;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;
using static TestGame;

public class StructureTests
{
    /// <summary>
    /// Pizzeria is the path of the unlocked rare candidate card shown when replacing lot 0's
    /// bakery.
    /// </summary>
    const string R = "ReplaceStructures/", Pizzeria = R + "Cards/StructureCardRare(Clone)/";
    /// <summary>
    /// xUnit makes a new instance per test, so each test gets its own started game.
    /// </summary>
    readonly DiContainer game = TestGame.Start();
    PlayerData Player => game.Resolve<PlayerData>();
    UIState Ui => game.Resolve<UIState>();
    /// <summary>
    /// Find yields null when no lot sits at that spot.
    /// </summary>
    LotState Lot(int spot) => Player.CityState.Find(l => l.BlockSpot == spot);
    BuildingState State(string id) => Player.BuildingStates.Find(b => b.Building.id == id);
    /// <summary>
    /// Names of the direct children in scene order, which the card-order asserts compare.
    /// </summary>
    static string[] Children(string path) => Find(path).transform.Cast<Transform>().Select(t => t.name).ToArray();

    void Click(string path)
    {
        Engine.Click(Find(path));
        Engine.Step();
    }

    /// <summary>Opens the structure-select menu as the HUD does and picks lot 0's bakery for replacing.</summary>
    void ChooseBakery()
    {
        Find("HUD").GetComponent<HudManager>().OpenMenu("StructureSelect");
        Engine.Step();
        Click("Lot0/SelectButton");
    }

    /// <summary>Opens a normal suitcase (its blueprints go to the only owned common: the bakery at that many).</summary>
    void UpgradeBakery(int blueprints)
    {
        State("Bsns_Kiosk").Level.Value = State("Bsns_Arcade").Level.Value = 0;
        // For example, 48 here plus the suitcase's blueprints ends at 50 in
        // UpgradeScreenSkipsPlatinumLevels.
        State("Bsns_Bakery").Level.Value = blueprints;
        Player.LifetimeSuitcases.Value = 1;
        game.Resolve<GameService>().AddNormalSuitcase(1);
        Click("Suitcases/SuitcaseButton");
    }

    /// <summary>
    /// 500 gold pays for lot 1. The intro names the kiosk, marks it used and holds the UI in a
    /// sequence, and its continue button hides the intro and removes the building model it showed.
    /// </summary>
    [Fact]
    public void UnlockingALotIntroducesItsBuilding()
    {
        Assert.False(Find("StructureIntro").activeSelf);
        game.Resolve<GameService>().AddFundsGold(500);
        Engine.Step();
        Click("Lot1/UnlockButton");
        Assert.Equal((true, "New business found: Kiosk", true, true), (Find("StructureIntro").activeSelf, Text("StructureIntro/Text"),
            State("Bsns_Kiosk").HasBeenUsed.Value, Ui.ShowingSequence.Value));
        Assert.Equal(new[] { "Bsns_KioskLvl1(Clone)" }, Children("StructureIntro/Building"));
        Click("StructureIntro/ContinueButton");
        Assert.Equal((false, false), (Find("StructureIntro").activeSelf, Ui.ShowingSequence.Value));
        Assert.Empty(Children("StructureIntro/Building"));
    }

    /// <summary>
    /// Select buttons appear only with the menu open. Lot 0 has an unlocked candidate, lot 1 has
    /// none and lot 3 is closed, and closing the menu hides the buttons again.
    /// </summary>
    [Fact]
    public void SelectMenuShowsActiveLotsWithAnUnlockedCandidate()
    {
        Assert.False(Find("Lot0/SelectButton").activeSelf);
        Find("HUD").GetComponent<HudManager>().OpenMenu("StructureSelect");
        Engine.Step();
        // The kiosk's lot is open, but no other shop is unlocked; the pizzeria's lot is closed.
        game.Resolve<GameService>().EconomyRunners[1].UnlockLot();
        Engine.Step();
        Assert.Equal((true, false, false, true), (Find("Lot0/SelectButton").activeSelf, Find("Lot1/SelectButton").activeSelf,
            Find("Lot3/SelectButton").activeSelf, Find("StructureSelect").activeSelf));
        Assert.Equal("0.00", Text("Lot0/SelectButton/MaxLove"));
        Click("StructureSelect/CloseButton");
        Assert.False(Find("Lot0/SelectButton").activeSelf);
    }

    /// <summary>
    /// The unlocked pizzeria card comes before the locked sushi card, which has no replace button,
    /// giving 1/2 unlocked.
    /// </summary>
    [Fact]
    public void ReplaceMenuListsTheCandidatesLockedLast()
    {
        ChooseBakery();
        Assert.Equal((Menu.ReplaceStructures, true, 0), (Ui.MenuOpen.Value, Find("ReplaceStructures").activeSelf, Ui.BuildingToBeReplaced.Value.BlockSpot));
        Assert.Equal("Bakery", Text(R + "CurrentCard/CardCommon(Clone)/Name"));
        Assert.Equal(new[] { "StructureCardRare(Clone)", "StructureCardLocked(Clone)" }, Children(R + "Cards"));
        Assert.Equal(("Pizzeria", "Sushi Bar", "1/2 cards unlocked"), (Text(Pizzeria + "Name"),
            Text(R + "Cards/StructureCardLocked(Clone)/Name"), Text(R + "UnlockedAmount")));
        Assert.False(Find(R + "Cards/StructureCardLocked(Clone)/ReplaceButton").activeSelf);
    }

    [Fact]
    public void ACardReplacesTheBuilding()
    {
        // Construction level 11 makes the love gained positive.
        Lot(0).ConstructionLevel.Value = 11;
        ChooseBakery();
        var love = game.Resolve<LotStructureSelectInfos>().StructureSelectInfos[0].ReplaceableInfos.Value[0].LoveGained.Value;
        Assert.True(love > 0);
        Assert.Equal(("2.00K", BigString.ToString(love, 2), "1/3"), (Text(Pizzeria + "Price"), Text(Pizzeria + "LoveGained"), Text(Pizzeria + "Blueprints/Amount")));
        Assert.NotEqual("", Text(Pizzeria + "DailyProfits"));
        // The 2.00K price is out of reach until money is raised to 2500.
        Assert.False(Find(Pizzeria + "ReplaceButton").GetComponent<Button>().interactable);
        Player.Money.Value = 2500;
        Engine.Step();
        Click(Pizzeria + "ReplaceButton");
        Assert.Equal(Menu.EmptySequencePopup, Ui.MenuOpen.Value);
        // The swap happens between 1.9 and 2.1 seconds after the click; the new building restarts
        // at construction level 1 with ErectedTimes 2.
        Engine.Run(1.9f);
        Assert.Equal("Bsns_Bakery", Lot(0).Building.Value.id);
        Engine.Run(0.2f);
        Assert.Equal(("Bsns_Pizzeria", 1L, 2L), (Lot(0).Building.Value.id, Lot(0).ConstructionLevel.Value, Lot(0).ErectedTimes.Value));
        // 2500 minus the 2000 price leaves 500, under the bound of 600.
        Assert.True(Player.Money.Value < 600);
        // The love is credited both to the player and to the replaced bakery's lifetime love.
        Assert.Equal((love, love), (Player.Love.Value, State("Bsns_Bakery").LifetimeLove.Value));
        // The new building is introduced, then the structure-select menu comes back.
        Assert.Equal("New business found: Pizzeria", Text("StructureIntro/Text"));
        Engine.Run(1);
        Assert.Equal(Menu.StructureSelect, Ui.MenuOpen.Value);
        // The bakery is now a candidate for the lot, shown as a common card.
        Assert.Equal(new[] { "StructureCardCommon(Clone)", "StructureCardLocked(Clone)" }, Children(R + "Cards"));
    }

    /// <summary>
    /// Four blueprints plus the suitcase's lift the bakery, and the screen shows the title, Profit
    /// x3, and the Lvl1 and Lvl2 models. Continuing hides the screen and clears the new model.
    /// </summary>
    [Fact]
    public void BlueprintLevelUpShowsOldAndNewIcons()
    {
        UpgradeBakery(4);
        Assert.True(Find("StructureUpgrade").activeSelf);
        Assert.Equal(("Bakery upgraded!", "Profit x3"), (Text("StructureUpgrade/Title"), Text("StructureUpgrade/Value")));
        Assert.Equal(new[] { "Bsns_BakeryLvl1(Clone)" }, Children("StructureUpgrade/OldBuilding"));
        Assert.Equal(new[] { "Bsns_BakeryLvl2(Clone)" }, Children("StructureUpgrade/NewBuilding"));
        Click("StructureUpgrade/ContinueButton");
        Assert.Equal((false, false), (Find("StructureUpgrade").activeSelf, Ui.ShowingSequence.Value));
        Assert.Empty(Children("StructureUpgrade/NewBuilding"));
    }

    [Fact]
    public void CandidatesAreTheOtherBuildingsOfTheCategoryLockedOnesLast()
    {
        // Unlocked cards sort before locked ones whatever their price.
        State("Bsns_Sushi").Level.Value = 1;
        State("Bsns_Pizzeria").Level.Value = 0;
        ChooseBakery();
        Assert.Equal(new[] { "Sushi Bar", "Pizzeria" }, Children(R + "Cards").Select(c => Text(R + "Cards/" + c + "/Name")));
        // Spot 3's candidates, compared without regard to order: the bakery and sushi economies.
        var infos = game.Resolve<LotStructureSelectInfos>().StructureSelectInfos[3].ReplaceableInfos.Value;
        Assert.Equal(new[] { "eco_bakery", "eco_sushi" }, infos.Select(i => i.replacingEconomy.economyID).OrderBy(e => e));
    }

    /// <summary>
    /// With a 2000 price, 1999 shows 0.00, and 2000 shows the pizzeria card's love to two places.
    /// </summary>
    [Fact]
    public void MaxLoveCountsOnlyAffordableCards()
    {
        Lot(0).ConstructionLevel.Value = 11;
        Find("HUD").GetComponent<HudManager>().OpenMenu("StructureSelect");
        Player.Money.Value = 1999;
        Engine.Step();
        Assert.Equal("0.00", Text("Lot0/SelectButton/MaxLove"));
        Player.Money.Value = 2000;
        Engine.Step();
        var love = game.Resolve<LotStructureSelectInfos>().StructureSelectInfos[0].ReplaceableInfos.Value[0].LoveGained.Value;
        Assert.Equal(love.ToString(2), Text("Lot0/SelectButton/MaxLove"));
    }

    [Fact]
    public void UpgradeScreenSkipsPlatinumLevels()
    {
        var found = 0;
        // The subscription is disposed once UpgradeBakery returns. One upgrade is announced and
        // the level ends at 50, yet no upgrade screen shows.
        using (game.Resolve<SuitcaseRunner>().BuildingUpgradeFound.Subscribe(_ => found++))
            UpgradeBakery(48);
        Assert.Equal((1, 50), (found, State("Bsns_Bakery").Level.Value));
        Assert.False(Find("StructureUpgrade").activeSelf);
    }
}
