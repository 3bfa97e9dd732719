/*
 * Covers the game's side systems, audio events, analytics parameters, the debug menu, the postcard
 * render and skeleton animation, each through a freshly started game. The `Audio` helper records
 * the audio events that a single action and one frame produce. Skeleton states are read from
 * `SkeletonAnimationController` and clip names from the Spine track, while the engine clock is
 * advanced with `Engine.Run`. Debug tests switch the build on through remote config and check that
 * the language change and the save reset replace the scene container.
 */
using System;
using System.IO;
using System.Linq;
using Common;
using Firebase.Analytics;
using Spine.Unity;
using UnityEngine;
using Xunit;
using Zenject;
using static TestGame;

public class MiscTests
{
    /// <summary>
    /// Clears the recorded events first, so the returned list holds only what `act` and one frame
    /// produced.
    /// </summary>
    static string[] Audio(Action act)
    {
        AudioController.Events.Clear();
        act();
        Engine.Step();
        return AudioController.Events.Select(e => e.ToString()).ToArray();
    }

    static SkeletonAnimationController Skeleton(string name) => Find(name).GetComponent<SkeletonAnimationController>();

    static string Clip(string name) => Find(name).GetComponent<SkeletonAnimation>().state.GetCurrent(0).Animation.name;

    static UnityEngine.UI.Dropdown Language() => Find("DebugMenu/DebugPanel/LanguageDropdown").GetComponent<UnityEngine.UI.Dropdown>();

    [Fact]
    public void AudioFollowsTouchesMenusAndSwitches()
    {
        var c = TestGame.Start();
        var player = c.Resolve<PlayerData>();
        var ui = c.Resolve<UIState>();
        // Ten idle seconds lower the activity level in two steps, from 0.5 to 0.
        Assert.Equal(new[] { "PlayerActivity 0.5", "PlayerActivity 0" }, Audio(() => Engine.Run(10)));
        Assert.Equal(new[] { "PlayerActivity 1" }, Audio(() => Click("Car")));
        Assert.Contains("City 0", Audio(() => Click("HUD/SettingsButton")));
        Assert.Contains("Music 0", Audio(() => Click("HUD/Settings/MusicToggle")));
        Assert.Contains("Sounds 0", Audio(() => Click("HUD/Settings/SoundToggle")));
        // Several events arrive in one frame, so the list is sorted before it is compared.
        Assert.Equal(new[] { "City 1", "ReturnToCity Play" }, Audio(() => Click("HUD/Settings/CloseButton")).OrderBy(e => e));
        Assert.Equal(new[] { "City 0.5", "ConstructToggle Play" }, Audio(() => ui.MenuOpen.Value = Menu.Construct).OrderBy(e => e));
        Assert.Equal(new[] { "ButtonBasic Play", "City 1", "ReturnToCity Play" }, Audio(() => ui.MenuOpen.Value = Menu.None).OrderBy(e => e));
        Assert.Equal(new[] { "CarnivalMusic Play" }, Audio(() => c.Resolve<CarnivalRunner>().CarnivalEventOn.Value = true));
        // Moving to prestige index 1 fades the Beach track in and the Classic track out.
        Assert.Equal(new[] { "Beach 1", "Classic 0" }, Audio(() => player.EpicPrestigeIndex.Value = 1).OrderBy(e => e));
        Assert.Equal(new[] { "BlocksOpen 0.5" }, Audio(() => c.Resolve<GameService>().EconomyRunners[1].UnlockLot()));
    }

    [Fact]
    public void MenuVolumeDimsForCityMenusAndMutesForOthers()
    {
        var ui = TestGame.Start().Resolve<UIState>();
        Assert.Equal(new[] { "City 0.5" }, Audio(() => ui.MenuOpen.Value = Menu.StructureSelect));
        Assert.Equal(new[] { "City 0" }, Audio(() => ui.MenuOpen.Value = Menu.Settings));
        // While a parent menu stays open, closing the child menu must not bring the city back to
        // full volume.
        ui.ParentMenuOpen.Value = Menu.TownUpgrades;
        Assert.DoesNotContain("City 1", Audio(() => ui.MenuOpen.Value = Menu.None));
        Assert.Equal(new[] { "City 1" }, Audio(() => ui.ParentMenuOpen.Value = Menu.None));
    }

    [Fact]
    public void AnalyticsEventsCarryTheGlobalParameters()
    {
        var c = TestGame.Start();
        var player = c.Resolve<PlayerData>();
        // 61 seconds of play count as one minute of lifetime and one minute of session.
        Engine.Run(61);
        player.Love.Value = 2e7;
        player.CharacterStates[0].Level.Value = 3;
        // The buy produces the last analytics event, whose parameters are read next.
        c.Resolve<GameService>().BuyWithGold(0, () => { });
        var p = FirebaseAnalytics.Events.Last().Parameters.ToDictionary(x => x.Name, x => x.Value);
        Assert.Equal(("gold", "Gold"), (p["item_name"], p["virtual_currency_name"]));
        Assert.Equal(("1", "1", "1"), (p["Minutes_In_Lifetime"], p["Minutes_In_Session"], p["Session_Number"]));
        // Setting one character to level 3 reports 1 character and 3 total upgrades.
        Assert.Equal(("7", "1", "1", "3"), (p["Current_Love"], p["Max_Plots_Opened"], p["Characters"], p["Total_Char_Upgrades"]));
    }

    [Fact]
    public void DebugMenuInDebugBuildsChangesTheGame()
    {
        var dir = NewDataDir();
        // The remote config turns `DebugBuild` on; without it the debug button stays hidden, as
        // the postcard test checks.
        var c = TestGame.Start(dir, RemoteConfig(NewDataDir(), "{\"debug\": {\"Settings\": {\"DebugBuild\": true}}}"));
        var player = c.Resolve<PlayerData>();
        Assert.Equal("Default", Language().captionText.text);
        Click("DebugMenu/DebugButton");
        player.Money.Value = 1000;
        Click("DebugMenu/DebugPanel/AddMoneyButton");
        // A player with 1000 ends up with 5000 after the money button.
        Assert.Equal(5000, player.Money.Value.ToLong());
        player.Love.Value = 90;
        Click("DebugMenu/DebugPanel/AddLoveButton");
        // A player with 90 love ends at 100.
        Assert.Equal(100, player.Love.Value.ToLong());
        var time = c.Resolve<ServerTimeService>();
        var before = time.NowTicks();
        Click("DebugMenu/DebugPanel/AddHourButton");
        // The hour button moves server time forward by one hour, with up to one second of slack.
        Assert.InRange(time.NowTicks() - before, TimeSpan.TicksPerHour, TimeSpan.TicksPerHour + TimeSpan.TicksPerSecond);
        foreach (var b in new[] { "AddGems", "AddKeys", "AddSuitcase", "AddXp", "AddGlobalMultiplier", "OpenAllPlots", "PowerAll", "UpgradeCharacter", "SkipTutorial" })
            Click("DebugMenu/DebugPanel/" + b + "Button");
        // Each button in the loop is checked here in one tuple, in the same order.
        Assert.Equal((50L, 50L, 1, 50L, 3), (player.Gems.Value, player.PrestigeMoney.Value.ToLong(), player.UnopenedSuitcases.Value, player.Experience.Value, player.CityGlobalMultiplier.Value));
        Assert.All(player.CityState, lot => Assert.Equal((1L, 1L), (lot.ConstructionLevel.Value, lot.PowerLevel.Value)));
        Assert.Equal(1, player.CharacterStates.Find(s => s.data.id == 1).Level.Value);
        // Skipping the tutorial puts the player on the last goal's index.
        Assert.Equal(c.Resolve<Economies>().PlayerGoals.Count - 1, player.TutorialStep.Value);
        Click("DebugMenu/DebugPanel/OpenUrlButton");
        Assert.Contains("https://example.com/", Application.OpenedURLs);

        Language().value = 0;
        // The change handler is called directly, because setting `value` in the test does not
        // invoke it.
        Find("DebugMenu").GetComponent<DebugManager>().LanguageDropDownChanged();
        Engine.Step();
        // Changing the language reloads the scene, so a new container replaces `c`.
        Assert.NotSame(c, SceneContext.Current.Container);
        Assert.Equal(("English", "English"), (SceneContext.Current.Container.Resolve<PlayerData>().Language, Language().captionText.text));
        // The game saved before the reload, which is how the new player has the English language.
        Assert.True(File.Exists(dir + "/saveGameBak.idl"));
        Click("DebugMenu/DebugButton");
        Click("DebugMenu/DebugPanel/ResetSaveButton");
        Engine.Step();
        // Resetting the save deletes the backup file, so the new player starts with no language
        // and 0 gems.
        Assert.False(File.Exists(dir + "/saveGameBak.idl"));
        Assert.Null(SceneContext.Current.Container.Resolve<PlayerData>().Language);
        Assert.Equal(0, SceneContext.Current.Container.Resolve<PlayerData>().Gems.Value);
    }

    [Fact]
    public void DebugLoveStopsAtThePrestigeThreshold()
    {
        var player = TestGame.Start().Resolve<PlayerData>();
        player.Love.Value = 24;
        // Starting from 24, one step of love still ends at 100.
        Find("DebugMenu").GetComponent<DebugManager>().AddLove(1);
        Assert.Equal(100, player.Love.Value.ToLong());
    }

    [Fact]
    public void PostcardWritesTheScreenshotAndRestoresTheScene()
    {
        TestGame.Start();
        Assert.False(Find("DebugMenu/DebugButton").activeSelf);
        var postcard = Find("Postcard").GetComponent<PostcardRenderer>();
        File.Delete(PostcardRenderer.Filename);
        // Rendering is spread over frames, so it is not done right after the call.
        postcard.RenderToJpeg();
        Assert.False(postcard.RenderingDone.Value);
        // The debug menu is hidden while the postcard renders.
        Assert.False(Find("DebugMenu").activeSelf);
        Engine.RunFrames(2);
        Assert.True(postcard.RenderingDone.Value);
        // 0xFF 0xD8 is the JPEG start-of-image marker.
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(PostcardRenderer.Filename).Take(2));
        Assert.Equal(256, PostcardRenderer.PreviewTexture.width);
        Assert.True(Find("DebugMenu").activeSelf);
        // After two frames the debug menu is back and the postcard object is switched off again.
        Assert.False(postcard.gameObject.activeSelf);
    }

    [Fact]
    public void HelpersAnimateFollowAndOpenLinks()
    {
        TestGame.Start();
        // With the path off, the car stays still and only its facing logic runs.
        Find("Car").GetComponent<StreetPath>().enabled = false;
        Assert.Equal("Appear", Skeleton("Car").state.Value);
        Engine.Run(1);
        Assert.Equal(("DR", "dr"), (Skeleton("Car").state.Value, Clip("Car")));
        Input.touches = new[] { new Touch { phase = TouchPhase.Began, position = new Vector2(3, 4) } };
        Engine.Step();
        Input.touches = new[] { new Touch { phase = TouchPhase.Ended, position = new Vector2(9, 9) } };
        Engine.Step();
        // The sickle stays at the position where the touch began, (3, 4), not where it ended.
        Assert.Equal((3f, 4f), (Find("Sickle").transform.position.x, Find("Sickle").transform.position.y));
        // Adds a popup under the root, and after one frame the debug menu must still be the last
        // child, drawn on top.
        Scenes.Node(Find(""), "Popup");
        Engine.Step();
        Assert.Equal("DebugMenu", Find("").transform.GetChild(Find("").transform.childCount - 1).name);
        Click("CommunityButton");
        Assert.Contains("https://example.com/community", XPromoPlugin.OpenedUrls);
    }

    [Fact]
    public void TriggersPreferTheExactFromStateOverTheWildcard()
    {
        TestGame.Start();
        var mascot = Skeleton("Mascot");
        Assert.Equal("Idle", mascot.state.Value);
        // From Idle, "Tap" must take the transition written for Idle instead of the wildcard one.
        mascot.SetTrigger("Tap");
        Assert.Equal(("Wave", "wave"), (mascot.state.Value, Clip("Mascot")));
        mascot.SetTrigger("Tap");
        mascot.SetTrigger("Jump");
        // A second "Tap" and a "Jump" while in Wave lead to Cheer within 1.5 seconds, then back to
        // Idle after another 0.5.
        Engine.Run(1.5f);
        Assert.Equal("Cheer", mascot.state.Value);
        Engine.Run(0.5f);
        Assert.Equal(("Idle", "idle"), (mascot.state.Value, Clip("Mascot")));
    }

    [Fact]
    public void VehicleFacesItsMovementAndTiesCountAsNeitherUpNorRight()
    {
        TestGame.Start();
        var car = Find("Car");
        car.GetComponent<StreetPath>().enabled = false;
        // One second lets the Appear state finish before movement is read.
        Engine.Run(1);
        string Move(float x, float y)
        {
            car.transform.position = new Vector3(car.transform.position.x + x, car.transform.position.y + y);
            Engine.Run(0.1f);
            return Skeleton("Car").state.Value;
        }
        // A zero change on an axis counts as neither right nor up: (0, 1) gives UL, (1, 0) gives
        // DR and (0, 0) gives DL.
        Assert.Equal(new[] { "UR", "UL", "DR", "DL", "DL", "UL" }, new[] { Move(1, 1), Move(0, 1), Move(1, 0), Move(0, -1), Move(0, 0), Move(-1, 1) });
    }
}
