/*
 * Drives the started game through its screen and its data to check how lots, power and earnings
 * trade money and gems. Each test starts with a fresh container from the field initializer,
 * because xUnit builds a new class instance for every test. Changes are made by setting reactive
 * values or clicking found objects, and then `Engine.Step` lets a frame pass so the screen can
 * catch up. The helpers resolve the player on every use, so they always read the current
 * container's data.
 */
using System;
using Big;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;
using static TestGame;

public class EconomyTests
{
    /// <summary>
    /// Runs once per test instance, so no state carries over from one test to the next.
    /// </summary>
    readonly DiContainer game = TestGame.Start();
    PlayerData Player => game.Resolve<PlayerData>();
    /// <summary>
    /// Returns the first lot whose `BlockSpot` equals `spot`.
    /// </summary>
    LotState Lot(int spot) => Player.CityState.Find(l => l.BlockSpot == spot);

    /// <summary>Gives the player money and lets a frame pass for the screen to follow.</summary>
    void Pay(BigDouble money)
    {
        // Replaces the balance rather than adding to it, so each test knows exactly what the
        // player holds.
        Player.Money.Value = money;
        Engine.Step();
    }

    /// <summary>Construction level 4 needs 2 power levels: the bakery of lot 0 runs short.</summary>
    void RaiseBakery()
    {
        Lot(0).ConstructionLevel.Value = 4;
        Engine.Step();
    }

    [Fact]
    public void UnlockingALotPaysItsPrice()
    {
        // The price shows two decimals, so 500 reads "500.00".
        Assert.Equal("500.00", Text("Lot1/UnlockButton/Price"));
        // With 499 the player is one coin short of 500, and the click must leave lot 1 locked.
        Pay(499);
        Engine.Click(Find("Lot1/UnlockButton"));
        Assert.False(Lot(1).Active.Value);
        // 600 minus the 500 price leaves 100, which is why the later check uses `< 101`.
        Pay(600);
        Engine.Click(Find("Lot1/UnlockButton"));
        Engine.Step();
        Assert.True(Lot(1).Active.Value);
        Assert.True(Player.Money.Value < 101);
        Assert.False(Find("Lot1/UnlockButton").activeSelf);
        Assert.True(Find("Lot1/PowerUnlockButton").activeSelf);
        Assert.False(Find("Lot1/PlantPower").activeSelf);
    }

    [Fact]
    public void UnlockingPowerAutomatesTheLot()
    {
        // With no money, the power unlock button exists but cannot be clicked.
        Assert.False(Find("Lot0/PowerUnlockButton").GetComponent<Button>().interactable);
        // 50 is exactly the power unlock price, so this buys level 1 with nothing left over.
        Pay(50);
        Engine.Click(Find("Lot0/PowerUnlockButton"));
        Engine.Step();
        Assert.Equal(1, Lot(0).PowerLevel.Value);
        Assert.False(Find("Lot0/PowerUnlockButton").activeSelf);
        // After the unlock, the next power level costs 20.
        Assert.Equal("20.00", Text("Lot0/PlantPower/Price"));
    }

    [Fact]
    public void PlantingPowerBuysLevelsUntilTheShortageEnds()
    {
        RaiseBakery();
        Assert.True(Find("Lot0/PlantPower/ShortageSlider").activeSelf);
        // 70 covers the 50 unlock plus the 20 first planted level, so the balance drops below 1.
        Pay(70);
        Engine.Click(Find("Lot0/PowerUnlockButton"));
        Engine.Step();
        Engine.Click(Find("Lot0/PlantPower"));
        Engine.Step();
        Assert.Equal("2", Text("Lot0/PlantPower/Level"));
        // The counter reads 1 after both the unlock and one planted level.
        Assert.Equal(1, Player.LifetimePowers.Value);
        Assert.True(Player.Money.Value < 1);
        Assert.False(Find("Lot0/PlantPower/ShortageSlider").activeSelf);
    }

    [Fact]
    public void ShortageNoticeShowsAndPlaysClearedWhenPowered()
    {
        Assert.False(Find("Lot0/ShortageNotice").activeSelf);
        RaiseBakery();
        Engine.Step();
        var notice = Find("Lot0/ShortageNotice");
        Assert.True(notice.activeSelf);
        // No animator trigger has fired yet while the lot is short of power.
        Assert.Null(notice.GetComponent<Animator>().lastTrigger);
        var runner = game.Resolve<GameService>().EconomyRunners[0];
        Assert.Equal(2, runner.PowerRequirement.Value);
        // No frame passes here: the runner updates `PowerShortage` as soon as the power level
        // changes.
        Lot(0).PowerLevel.Value = 1;
        Assert.True(runner.PowerShortage.Value);
        // Reaching the requirement of 2 ends the shortage and fires "ShortageCleared" on the
        // notice.
        Lot(0).PowerLevel.Value = 2;
        Assert.Equal("ShortageCleared", notice.GetComponent<Animator>().lastTrigger);
        Assert.False(runner.PowerShortage.Value);
    }

    [Fact]
    public void WarningBadgeShowsForAffordablePowerOrAShortage()
    {
        Assert.False(Find("PowerWarning").activeSelf);
        // 50 makes the power unlock affordable, which is enough to raise the badge.
        Pay(50);
        Assert.True(Find("PowerWarning").activeSelf);
        Engine.Click(Find("Lot0/PowerUnlockButton"));
        Engine.Step();
        // Buying the unlock spends all 50, so nothing is affordable and the badge drops.
        Assert.False(Find("PowerWarning").activeSelf);
        RaiseBakery();
        // A shortage raises the badge again even though no power level can be afforded.
        Assert.True(Find("PowerWarning").activeSelf);
    }

    [Fact]
    public void FixButtonFixesEveryShortageForGems()
    {
        var messages = Notes();
        RaiseBakery();
        // The fix panel appears only while the Power menu is open.
        Assert.False(Find("InstaFix").activeSelf);
        game.Resolve<UIState>().MenuOpen.Value = Menu.Power;
        Assert.True(Find("InstaFix").activeSelf);
        Engine.Click(Find("InstaFix/FixButton"));
        // With no gems, the click posts a single message and buys nothing.
        Assert.Single(messages);
        Assert.Equal(0, Lot(0).PowerLevel.Value);
        // 7 gems pay the fix price of 5 (see the next test) and leave 2.
        Player.Gems.Value = 7;
        Engine.Click(Find("InstaFix/FixButton"));
        Assert.Equal(2, Lot(0).PowerLevel.Value);
        Assert.Equal(2, Player.Gems.Value);
        Assert.False(Find("InstaFix").activeSelf);
    }

    [Fact]
    public void InstaFixCostsAtLeastTheMinimum()
    {
        game.Resolve<UIState>().MenuOpen.Value = Menu.Power;
        RaiseBakery();
        // At construction level 4 the price is the minimum of 5 gems.
        Assert.Equal("5", Text("InstaFix/FixButton/GemAmount"));
        // 200 levels need 100 power: the unlock (level 1, 50 gold) and 99 levels from 20 gold (x1.1 each), 2505410 gold at 100 a second.
        Lot(0).ConstructionLevel.Value = 200;
        Assert.Equal("418", Text("InstaFix/FixButton/GemAmount"));
    }

    [Fact]
    public void EarningsAccrueOverFrames()
    {
        var runner = game.Resolve<GameService>().EconomyRunners[0];
        // `EarnigsPerSecond` is the rate of lot 0's runner.
        var perSecond = runner.EarnigsPerSecond.Value.ToFloat();
        Assert.True(perSecond > 0);
        // Zeroing the money here makes the later balance equal to what ten seconds earned.
        Pay(0);
        // Lifetime money is read after `Pay`'s frame, so only the frames of `Run` add to it.
        var lifetime = Player.LifetimeMoney.Value.ToFloat();
        Engine.Run(10);
        // The balance must equal ten seconds of earnings within a tolerance of 0.1.
        Assert.Equal(10 * perSecond, Player.Money.Value.ToFloat(), 0.1);
        Assert.Equal(lifetime + 10 * perSecond, Player.LifetimeMoney.Value.ToFloat(), 0.1);
    }
}
