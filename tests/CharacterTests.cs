/*
 * Tests of the character collection, rolls, upgrades, retiring, extra slots, the character
 * indicator and prestige, all driven through the scene's UI. xUnit builds a fresh instance for
 * each test, so every test gets its own container from TestGame.Start in c. player and game are
 * resolved from c on each use, which is why the prestige test points c at SceneContext.Current's
 * container once the new city has loaded. Buttons are pressed with Engine.Click or Click, time
 * moves on with Engine.Step or Engine.Run, and results are read from UI texts, active flags and
 * PlayerData.
 */
using System;
using System.Linq;
using Big;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;
using static TestGame;

public class CharacterTests
{
    DiContainer c = TestGame.Start();
    PlayerData player => c.Resolve<PlayerData>();
    GameService game => c.Resolve<GameService>();

    /// <summary>
    /// path is resolved below go and may cross several levels, as in "UpgradeButton/Price".
    /// </summary>
    static string Text(GameObject go, string path) => go.transform.Find(path).GetComponent<Text>().text;

    /// <summary>The card of the state, the normal or the locked one.</summary>
    static GameObject Card(CharacterState state, bool locked = false) => Find("Characters/Cards").transform.Cast<Transform>()
        .Select(t => t.gameObject).First(g => g.name.Contains("Locked") == locked && g.GetComponent<CharacterStateInstaller>().CharacterStates.Value == state);

    /// <summary>Rolls a character and dismisses its intro; gives the one unlocked.</summary>
    CharacterState Roll()
    {
        // These are the states still at level 0 before the roll; exactly one of them must reach
        // level 1 or more, or Single throws.
        var locked = player.CharacterStates.Where(s => s.Level.Value == 0).ToList();
        Engine.Click(Find("Characters/RollPanel/RollButton"));
        Engine.Step();
        Engine.Click(Find("CharacterIntro/ContinueButton"));
        return locked.Single(s => s.Level.Value > 0);
    }

    [Fact]
    public void CollectionHasTwoCardsPerCharacterShowingIt()
    {
        var ada = player.CharacterStates[0];
        Assert.Equal(2 * player.CharacterStates.Count, Find("Characters/Cards").transform.childCount);
        Assert.Equal("Makes coin upgrades cheaper.", Text(Card(ada, true), "Description"));
        // The locked picture holds a prefab clone as its first child; for the first character that
        // clone is CharacterProfileLocked1.
        Assert.Equal("CharacterProfileLocked1(Clone)", Card(ada, true).transform.Find("LockedPicture").GetChild(0).name);
        Assert.Equal("0/3 characters unlocked", Text(Find("Characters"), "CharactersUnlocked"));
    }

    [Fact]
    public void RollPaysKeysUnlocksAndIntroducesACharacter()
    {
        game.AddFundsPrestigeMoney(15, "test");
        Engine.Click(Find("Characters/RollPanel/RollButton"));
        Engine.Step();
        var unlocked = player.CharacterStates.Single(s => s.Level.Value == 1);
        // 15 keys added and 5 left shows that the first roll costs 10, the figure Roll relies on
        // when a test adds exactly 10.
        Assert.Equal(new BigDouble(5), player.PrestigeMoney.Value);
        Assert.True(Find("CharacterIntro").activeSelf);
        Assert.Equal(Text(Card(unlocked), "Name"), Text(Find("CharacterIntro"), "Name"));
        Engine.Click(Find("CharacterIntro/ContinueButton"));
        Assert.False(Find("CharacterIntro").activeSelf);
        // 5 keys remain here, less than the 50 that the second unlock costs in the reroll test.
        Assert.False(Find("Characters/RollPanel/RollButton").GetComponent<Button>().interactable);
    }

    [Fact]
    public void UpgradePaysKeysUpToMaxLevel()
    {
        game.AddFundsPrestigeMoney(10, "test");
        var state = Roll();
        var card = Card(state);
        // The 10 keys went on the roll, so the balance is exactly the level-2 price and falls to
        // zero on the upgrade.
        game.AddFundsPrestigeMoney(state.data.upgradeCost(1), "test");
        Engine.Step();
        Assert.Equal(BigString.ToString(state.data.upgradeCost(1), 2), Text(card, "UpgradeButton/Price"));
        Assert.True(card.transform.Find("UpgradeAvailable").gameObject.activeSelf);
        Engine.Click(card.transform.Find("UpgradeButton").gameObject);
        Engine.Step();
        Assert.Equal("2", Text(card, "Level"));
        Assert.Equal(BigDouble.ZERO, player.PrestigeMoney.Value);
        Assert.False(card.transform.Find("UpgradeAvailable").gameObject.activeSelf);

        // These are far more keys and clicks than the remaining levels need; clicks past maxLevel
        // must leave the level at maxLevel.
        game.AddFundsPrestigeMoney(1e6, "test");
        for (var i = 0; i < 20; i++)
            Engine.Click(card.transform.Find("UpgradeButton").gameObject);
        Assert.Equal(state.data.maxLevel, state.Level.Value);
        Assert.False(card.transform.Find("UpgradeButton").gameObject.activeSelf);
        Assert.True(card.transform.Find("MaxLevelReached").gameObject.activeSelf);
    }

    [Fact]
    public void RetireRefundsKeysForGemsOrReportsTheShortfall()
    {
        game.AddFundsPrestigeMoney(10, "test");
        var state = Roll();
        var notes = Notes();
        // With no gems the retire must fail; the popup's refund of 10 equals the 10-key unlock
        // price, since no upgrades were bought.
        player.Gems.Value = 0;
        Card(state).GetComponent<CharacterInfoManager>().Retire();
        var popup = Find("CharacterInfoNode/RetirePopup");
        Engine.Step();
        Assert.True(popup.activeSelf);
        Assert.Equal(Text(Card(state), "Name"), Text(popup, "Name"));
        Assert.Equal("10", Text(popup, "RerollKeys"));
        Engine.Click(popup.transform.Find("RetireButton").gameObject);
        // There is exactly one notification, and it shows that retiring costs 1 gem here.
        Assert.Equal("You need 1 more gems.", notes.Single());
        Assert.Equal(1, state.Level.Value);

        game.AddFundsGems(3, "test");
        Engine.Click(popup.transform.Find("RetireButton").gameObject);
        Assert.Equal(0, state.Level.Value);
        // 3 gems added minus the 1 paid leaves 2, and the refunded 10 keys restore the balance
        // that the roll emptied.
        Assert.Equal(2, player.Gems.Value);
        Assert.Equal(new BigDouble(10), player.PrestigeMoney.Value);
        Assert.False(popup.activeSelf);
    }

    [Fact]
    public void FullSlotsOfferOneMoreForGems()
    {
        var notes = Notes();
        // 60 keys pay for both rolls: 10 for the first unlock and 50 for the second.
        game.AddFundsPrestigeMoney(60, "test");
        Roll();
        Roll();
        Engine.Step();
        // Two unlocked characters fill the slots, so after a step the roll panel gives way to the
        // slot offer.
        Assert.False(Find("Characters/RollPanel").activeSelf);
        Assert.True(Find("Characters/SlotOffer").activeSelf);
        player.Gems.Value = 30;
        Engine.Click(Find("Characters/SlotOffer/BuySlotButton"));
        // Being 70 short with 30 gems puts the slot at 100; after 100 more the balance is 130, and
        // paying leaves 30.
        Assert.Equal("You need 70 more gems.", notes.Single());
        game.AddFundsGems(100, "test");
        Engine.Click(Find("Characters/SlotOffer/BuySlotButton"));
        Assert.Equal(1, player.ExtraCharacterSlots.Value);
        Assert.Equal(30, player.Gems.Value);
        Assert.False(Find("Characters/SlotOffer").activeSelf);
        Assert.True(Find("Characters/SlotsIncreased").activeSelf);
        Assert.True(Find("Characters/RollPanel").activeSelf);
    }

    [Fact]
    public void IndicatorShowsThePortraitThenGoes()
    {
        var indicator = Find("CharacterIndicator");
        // Index 2 selects the CharacterProfile2 prefab; after 1.3 seconds the indicator is
        // expected to be destroyed.
        indicator.GetComponent<CharacterIndicatorManager>().Init(2);
        Assert.Equal("CharacterProfile2(Clone)", indicator.transform.Find("Image").GetChild(0).name);
        Engine.Run(1.3f);
        Assert.Null(Find("CharacterIndicator"));
    }

    [Fact]
    public void PrestigeProgressesWithLoveAndShowsTheKeysEarned()
    {
        var slider = Find("Prestige/Progress").GetComponent<Slider>();
        var button = Find("Prestige/PrestigeButton");
        game.AddFundsLove(50);
        // 50 love gives 0.5, so the prestige requirement is 100 love; the 99 used in a later test
        // falls just short.
        Assert.Equal(0.5f, slider.value);
        Assert.False(button.GetComponent<Button>().interactable);
        game.AddFundsLove(50);
        Assert.Equal(1f, slider.value);
        Assert.True(button.GetComponent<Button>().interactable);
        Assert.Equal("1", Text(Find("Prestige"), "CitiesBuilt"));
        Assert.True(Find("Prestige/ThemeClassic").activeSelf);
        Assert.False(Find("Prestige/ThemeBeach").activeSelf);

        Engine.Click(button);
        var popup = Find("PrestigePopup");
        // The keys count up from 0.00 while the popup runs and reach 3.00 after three seconds.
        Assert.Equal("0.00", Text(popup, "Keys"));
        Assert.Equal("Move0", popup.transform.Find("Car").GetComponent<Animator>().lastTrigger);
        Engine.Run(3);
        Assert.Equal("3.00", Text(popup, "Keys"));
        Assert.Equal("Coinhit", popup.transform.Find("Keys").GetComponent<Animator>().lastTrigger);
    }

    [Fact]
    public void PrestigeCreditsKeysAndStartsANewCityKeepingTheRest()
    {
        game.AddFundsGems(50, "test");
        game.AddFundsPrestigeMoney(60, "test");
        var state = Roll();
        game.AddFundsGold(1000);
        Click("Lot1/UnlockButton");
        game.AddFundsLove(100);
        Click("Prestige/PrestigeButton");
        Click("PrestigePopup/ConfirmButton");
        // The short run lets the scene load requested by the prestige take place; SceneManager
        // loads it at the start of the next frame.
        Engine.Run(0.1f);
        c = SceneContext.Current.Container;
        Assert.True(Shown("HUD/PrestigeNewCity"));
        Assert.Equal("2", Text(Find("Prestige"), "CitiesBuilt"));
        // 60 keys minus 10 for the roll plus the 3 earned gives 53; love drops to 0 and is
        // recorded as the 100 of the last prestige.
        Assert.Equal((53L, 1L, 1, 100L, 0L), (player.PrestigeMoney.Value.ToLong(), player.LifetimePrestiges.Value, player.SubPrestigeIndex.Value, player.LastPrestigeLifetimeLove.Value.ToLong(), player.Love.Value.ToLong()));
        Assert.True(player.Money.Value < 1 && !player.CityState[1].Active.Value);
        // Gems and character levels survive the prestige.
        Assert.Equal((50L, 1L), (player.Gems.Value, player.CharacterStates.Single(s => s.data.id == state.data.id).Level.Value));
    }

    [Fact]
    public void PrestigeBelowTheRequirementDoesNothing()
    {
        game.AddFundsLove(99);
        // The popup is forced open because the prestige button is not interactable below 100 love.
        Find("PrestigePopup").SetActive(true);
        Click("PrestigePopup/ConfirmButton");
        Engine.Step();
        // The same container shows that no new scene was loaded.
        Assert.Same(c, SceneContext.Current.Container);
        Assert.Equal((0L, 0L, 99L), (player.LifetimePrestiges.Value, player.PrestigeMoney.Value.ToLong(), player.Love.Value.ToLong()));
    }

    [Fact]
    public void RerollKeysAndGemsSlotsAndMaxLevelRules()
    {
        game.AddFundsPrestigeMoney(60, "test");
        var state = Roll();
        state.Level.Value = 3;
        Assert.Equal("3", Text(Card(state), "Level"));
        // The card has its own child container from its CharacterStateInstaller, so the runner is
        // resolved from there.
        var updater = Card(state).GetComponent<CharacterStateInstaller>().Container.Resolve<CharacterUpdateRunner>();
        // Upgrades 1 and 2 spent, plus the price of the last unlock.
        var keys = state.data.upgradeCost(1) + state.data.upgradeCost(2) + c.Resolve<Economies>().CharacterUnlockCosts[0];
        Assert.Equal(keys.RoundSmall(200), updater.KeysAvailableFromReroll.Value);
        // The gem price is the KeysToGems curve at the rounded key refund, truncated to a whole
        // number by the cast.
        Assert.Equal((long)c.Resolve<GameSettings>().KeysToGems.Evaluate(keys.RoundSmall(200).ToFloat()), updater.GemsRequiredToReRoll.Value);
        // With two unlocked, the second unlock's price counts instead.
        Roll();
        // As a worked case, the 10 of the first unlock leaves the sum and the 50 of the second
        // joins it.
        Assert.Equal((keys - 10 + 50).RoundSmall(200), updater.KeysAvailableFromReroll.Value);

        player.CharacterStates.ForEach(s => s.Level.Value = s.data.maxLevel);
        Engine.Step();
        Assert.False(Find("Characters/SlotOffer").activeSelf);
        Assert.True(Find("Characters/SlotsMaxedOut").activeSelf);
        Assert.False(updater.Upgradeable.Value);
        Assert.True(updater.MaxLevelReached.Value);
    }
}
