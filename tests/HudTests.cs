using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;
using static TestGame;

public class HudTests
{
    /// <summary>
    /// Resolves from the current scene on each call, so it follows restarts.
    /// </summary>
    static T R<T>() => SceneContext.Current.Container.Resolve<T>();
    static string Trigger(string path) => Find(path).GetComponent<Animator>().lastTrigger;
    static Transform Banners => Find("HUD/Notifications").transform;
    /// <summary>
    /// The text of the first banner.
    /// </summary>
    static string Banner => Banners.GetChild(0).GetChild(0).GetComponent<Text>().text;

    [Fact]
    public void HudMenusAndPopups()
    {
        var ui = TestGame.Start().Resolve<UIState>();
        var hud = Find("HUD").GetComponent<HudManager>();
        hud.OpenMenu("Power");
        Assert.True(Shown("HUD/Power"));
        hud.CloseMenus("Test");
        Assert.False(Shown("HUD/Power"));
        Click("HUD/PlantToggleGroup/ConstructToggle");
        Assert.True(Shown("HUD/Construct"));
        // Clicking the open menu's toggle again closes it.
        Click("HUD/PlantToggleGroup/ConstructToggle");
        Assert.Equal(Menu.None, ui.MenuOpen.Value);
        ui.FailedAds.OnNext(AdService.V2PShowResult.Skipped);
        Assert.True(Shown("HUD/AdSkippedPopUp"));
        // A failed ad replaces the skipped-ad popup.
        ui.FailedAds.OnNext(AdService.V2PShowResult.Failed);
        Assert.True(Shown("HUD/AdFailedPopUp") && !Shown("HUD/AdSkippedPopUp"));
    }

    [Fact]
    public void SettingsPopup()
    {
        var player = TestGame.Start().Resolve<PlayerData>();
        const string S = "HUD/Settings/";
        Click("HUD/SettingsButton");
        Assert.Equal("id: " + player.playerId, Text(S + "PlayerId"));
        Assert.Equal("Version " + Application.version, Text(S + "Version"));
        Click(S + "SoundToggle");
        Assert.False(player.SoundsOn.Value);
        Click(S + "SoundToggle");
        Assert.True(player.SoundsOn.Value);
        Assert.True(Shown(S + "CloudSyncButtonOffline") && Shown(S + "TutorialCloudSyncButtonOffline"));
        Assert.False(Shown(S + "CloudSyncButton") || Shown(S + "FacebookLogOutButton") || Shown(S + "RestorePurchasesButton"));
        Facebook.Unity.FB.TestLogIn("7");
        // The settings buttons follow the login only after a frame.
        Engine.Step();
        Assert.True(Shown(S + "CloudSyncButton") && Shown(S + "FacebookLogOutButton") && !Shown(S + "CloudSyncButtonOffline"));
        Click(S + "FacebookLogOutButton");
        Assert.True(Shown(S + "CloudSyncButtonOffline"));
    }

    [Fact]
    public void ReviewPopupAtTheThirdBuilding()
    {
        var player = TestGame.Start().Resolve<PlayerData>();
        R<GameService>().AddFundsGold(1e6);
        Assert.Contains("rate the game", Text("HUD/ReviewPopup/Text"));
        // With 1e6 gold, lots 1, 2 and 3 are unlocked, and the third building brings up the review
        // popup.
        foreach (var lot in "123")
            Click("Lot" + lot + "/UnlockButton");
        Assert.Equal(3, player.BuildingsErected.Value);
        Click("HUD/ReviewPopup/ReviewButton");
        Assert.Contains(R<GameSettings>().AndroidUpdateUrl, Application.OpenedURLs);
        Assert.True(player.HasReviewed.Value && !Shown("HUD/ReviewPopup"));
        // After reviewing, the popup asks to update the rating instead.
        Assert.Contains("update your rating", Text("HUD/ReviewPopup/Text"));
    }

    /// <summary>
    /// Makes the change, pauses to save and starts a new session from the same data.
    /// </summary>
    static PlayerData Restart(Action<PlayerData> change)
    {
        var dir = TestGame.NewDataDir();
        var player = TestGame.Start(dir).Resolve<PlayerData>();
        change(player);
        EngineHooks.ApplicationPause(true);
        return TestGame.Start(dir).Resolve<PlayerData>();
    }

    [Fact]
    public void SessionStartPopups()
    {
        var player = Restart(p =>
        {
            p.TutorialStep.Value = 1;
            p.LastSeenGameVersion.Value = "1.3.9";
            p.PrestigeHappened.Value = true;
            p.CityState[0].AccumulatedProfit.Value = 5000;
        });
        // The update popup comes first and consumes the prestige flag. The welcome-back popup
        // waits until it is closed.
        Assert.True(Shown("HUD/NewUpdate") && !player.PrestigeHappened.Value);
        Assert.True(Shown("FullScreenLoading") && Trigger("FullScreenLoading") == "Open");
        Assert.Equal(2, player.SessionNumber.Value);
        Click("HUD/NewUpdate/CloseButton");
        Assert.True(Shown("HUD/WelcomeBackPopup"));
        // Each condition alone also brings up its popup.
        Restart(p => p.PrestigeHappened.Value = true);
        Assert.True(Shown("HUD/PrestigeNewCity"));
        Restart(p => p.CityState[0].AccumulatedProfit.Value = 5000);
        Assert.True(Shown("HUD/WelcomeBackPopup"));
    }

    [Fact]
    public void WelcomeBackOffersAndCollectsTheProfitMadeAway()
    {
        var player = TestGame.Start().Resolve<PlayerData>();
        var time = R<Common.ServerTimeService>();
        var perSecond = R<GameService>().TotalEarningsPerSecond.Value.ToFloat();
        void Away(int seconds)
        {
            EngineHooks.ApplicationPause(true);
            time.DebugSetTime(time.NowTicks() + seconds * TimeSpan.TicksPerSecond);
            EngineHooks.ApplicationPause(false);
            Engine.Run(0.1f);
        }
        // 660 s earns under 1000 coins, which shows no popup. 7200 s more does.
        Away(660);
        Assert.True(player.SessionNumber.Value == 2 && 660 * perSecond < 1000 && !Shown("HUD/WelcomeBackPopup"));
        Away(7200);
        Assert.True(Shown("HUD/WelcomeBackPopup"));
        var coins = player.Money.Value.ToFloat();
        Click("HUD/WelcomeBackPopup/CollectButton");
        // The collected profit covers both absences, 660 + 7200 = 7860 s, within 1%.
        Assert.Equal(7860 * perSecond, player.Money.Value.ToFloat() - coins, 7860 * perSecond / 100);
        Assert.False(Shown("HUD/WelcomeBackPopup"));
    }

    [Fact]
    public void TutorialGoal()
    {
        var player = TestGame.Start().Resolve<PlayerData>();
        const string G = "HUD/Tutorial/Goal";
        Engine.Run(1);
        Assert.Equal("Build a business", Text(G + "/GoalText"));
        Assert.Equal("0.00/1.00", Text(G + "/ProgressText"));
        Assert.Equal("GoalEntry", Trigger(G));
        var gems = player.Gems.Value;
        R<GameService>().AddFundsGold(1000);
        Click("Lot1/UnlockButton");
        Assert.Equal(1, Find(G + "/ProgressSlider").GetComponent<Slider>().value);
        Assert.Equal("GoalExit", Trigger(G));
        // The first goal pays 5 gems.
        Assert.Equal(gems + 5, player.Gems.Value);
        Engine.Run(1.1f);
        Assert.StartsWith("Earn 100.00 coins", Text(G + "/GoalText"));
        Click("StructureIntro/ContinueButton");
        Engine.Run(2.2f);
        Assert.Equal("Buy a power level", Text(G + "/GoalText"));
        Assert.Equal("0.00/1.00", Text(G + "/ProgressText"));
        Assert.Equal(1, player.UnopenedSuitcases.Value);
        R<CarnivalRunner>().CarnivalEventOn.Value = true;
        Assert.False(Shown(G));
    }

    [Fact]
    public void SkippedGoalPaysNothingLater()
    {
        var player = TestGame.Start().Resolve<PlayerData>();
        Engine.Run(1);
        Find("DebugMenu").GetComponent<DebugManager>().SkipOneTutorial();
        Engine.Run(1.1f);
        R<GameService>().AddFundsGold(1000);
        Click("Lot1/UnlockButton");
        Engine.Run(1.1f);
        // A skipped goal pays no gems, but the step still advances to 2.
        Assert.Equal((0, 2), (player.Gems.Value, player.TutorialStep.Value));
    }

    [Fact]
    public void ZaltatiaLink()
    {
        var players = TestGame.Start().Resolve<PlayerData>().ZaltatiaPlayers;
        R<UIState>().MenuOpen.Value = Menu.Settings;
        Engine.LaunchUrl("x://zaltatia/anna");
        Assert.Equal(new[] { ZaltatiaPlayer.anna }, players);
        // The banner is held while a menu is open.
        Engine.Run(1.5f);
        Assert.Equal(0, Banners.childCount);
        R<UIState>().CloseMenus("Test");
        Assert.Equal("Anna arrived by helicopter!", Banner);
        Engine.LaunchUrl("x://zaltatia/anna");
        // A second link for the same player only gives a banner, and an unknown name adds nobody.
        Engine.LaunchUrl("x://zaltatia/zed");
        Engine.Run(1.1f);
        Assert.Equal("Anna is already in your city.", Banner);
        Assert.Equal(2, Banners.childCount);
        Assert.Single(players);
    }

    [Fact]
    public void ParentMenuNames()
    {
        var ui = TestGame.Start().Resolve<UIState>();
        var hud = Find("HUD").GetComponent<HudManager>();
        // Power is not a parent menu, so nothing opens.
        hud.OpenParentMenu("Power");
        Assert.Equal(Menu.None, ui.ParentMenuOpen.Value);
        // OpenMenu throws on a name it does not know.
        Assert.Throws<ArgumentException>(() => hud.OpenMenu("Shop"));
        hud.OpenParentMenu("TownUpgrades");
        // The toggle group is still shown at 0.9 s and hidden by 1.1 s.
        Engine.Run(0.9f);
        Assert.True(Shown("HUD/PlantToggleGroup"));
        Engine.Run(0.2f);
        Assert.False(Shown("HUD/PlantToggleGroup"));
        hud.CloseParentMenu("Test");
        Engine.Step();
        Assert.True(Shown("HUD/PlantToggleGroup"));
    }

    [Fact]
    public void ReviewCadence()
    {
        var erected = TestGame.Start().Resolve<PlayerData>().BuildingsErected;
        var opened = new List<int>();
        R<UIState>().MenuOpen.Where(m => m == Menu.ReviewPopup).Subscribe(_ => opened.Add(erected.Value));
        for (var i = 1; i <= 13; i++)
        {
            erected.Value = i;
            if (Shown("HUD/ReviewPopup"))
                Click("HUD/ReviewPopup/" + (i == 3 ? "CloseButton" : "NeedsImprovementButton"));
        }
        Assert.Equal(new[] { 3, 8 }, opened);
    }

    [Fact]
    public void TutorialWaitsForPopupAndSequence()
    {
        var ui = TestGame.Start().Resolve<UIState>();
        var step = R<PlayerData>().TutorialStep;
        Engine.Run(1);
        ui.MenuOpen.Value = Menu.EmptySequencePopup;
        R<PlayerData>().BuildingsErected.Value = 1;
        // The tutorial step waits while a popup is open.
        Assert.Equal(0, step.Value);
        ui.ShowingSequence.Value = true;
        ui.CloseMenus("Test");
        // It also waits while a sequence is showing.
        Assert.Equal(0, step.Value);
        ui.ShowingSequence.Value = false;
        Assert.Equal(1, step.Value);
    }

    [Fact]
    public void GemsCounterShowsAWholeBigDoubleAsThatNumber()
    {
        TestGame.Start();
        R<GameService>().AddFundsGems(115, "Test");
        // The counter needs time to reach the new value, and 0.6 s is enough.
        Engine.Run(0.6f);
        Assert.Equal("115", Text("Currencies/Gems"));
    }
}
