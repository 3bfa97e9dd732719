/*
 * Boots the whole game in fresh data folders and checks start-up: the bar, the scene switch, the
 * player id, server-time sync, remote tables, the update dialog, a hanging cloud sync and a cloud
 * save that is ahead. Boot caches Settings pointing TimeServiceUrl at the unreachable Down address
 * or at a local TimeServer on Up before the first scene loads. Tests that boot one folder several
 * times rely on what earlier boots saved there.
 */
using System;
using System.IO;
using System.Linq;
using Common;
using Facebook.Unity;
using Fabric.Crashlytics;
using Firebase.Analytics;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zenject;

public class StartupTests
{
    /// <summary>
    /// Default time server; booting with it, the tests expect the no-server-time badge and a zero
    /// offset.
    /// </summary>
    const string Down = "http://127.0.0.1:9/time";
    /// <summary>A port of this process's own, so test runs side by side don't meet.</summary>
    static readonly string Up = $"http://127.0.0.1:{20000 + Environment.ProcessId % 40000}/time";
    const long Hour = TimeSpan.TicksPerHour, Second = TimeSpan.TicksPerSecond;
    /// <summary>
    /// Set during each Boot, so after Boot returns it holds the last start-up's Initialize slider.
    /// </summary>
    static Slider bar;

    /// <summary>Starts the game in dir as the example does, the cached settings pointing at the given time server.</summary>
    static DiContainer Boot(string dir, string timeUrl = Down, string remoteConfig = null) => TestGame.Start(dir, remoteConfig, () =>
    {
        // Doubled braces escape the interpolation, so the cached value is a one-key JSON object
        // holding timeUrl.
        new StringCache().Cache("Settings", $"{{\"TimeServiceUrl\":\"{timeUrl}\"}}");
        // The Initialize scene is gone once Main is up: its bar is taken in the first frame.
        Observable.EveryUpdate().Take(1).Subscribe(_ => bar = TestGame.Find("InitializationManager/ProgressSlider", "Initialize").GetComponent<Slider>());
    });

    /// <summary>The clock synced to a time server an hour behind.</summary>
    static void AnHourBehind(ServerTimeService time)
    {
        // A server an hour behind gives an offset of +1 hour (±5 s) and a NowUTC an hour behind
        // local UTC (±1 min).
        Assert.InRange(time.ServerUtcOffset(), Hour - 5 * Second, Hour + 5 * Second);
        Assert.InRange(time.NowUTC(), DateTime.UtcNow.AddMinutes(-61), DateTime.UtcNow.AddMinutes(-59));
    }

    static bool NoServerTimeBadge => TestGame.Find("NoServerTimeBadge").activeSelf;

    /// <summary>
    /// The bar ends at least halfway, the player id reaches Crashlytics and Firebase, this is
    /// session 1, and the saved offset file does not hold the offset's decimal text as is.
    /// </summary>
    [Fact]
    public void StartUpFillsTheBarSyncsServerTimeAndLoadsMain()
    {
        var dir = TestGame.NewDataDir();
        using (new TimeServer(Up) { OffsetTicks = -Hour })
        {
            var main = Boot(dir, Up);
            Assert.Equal("Main", SceneManager.GetActiveScene().name);
            Assert.InRange(bar.value, 0.5f, 1f);
            var player = main.Resolve<PlayerData>();
            Assert.Equal(player.playerId, Crashlytics.UserIdentifier);
            Assert.Equal(player.playerId, FirebaseAnalytics.UserId);
            Assert.Equal(1, player.SessionNumber.Value);
            var time = main.Resolve<ServerTimeService>();
            AnHourBehind(time);
            Assert.DoesNotContain(time.ServerUtcOffset().ToString(), File.ReadAllText(dir + "/serverUtcOffset.txt"));
            Assert.False(NoServerTimeBadge);
        }
    }

    /// <summary>
    /// With no server the badge shows and the offset is 0; a boot with the server saves its hour,
    /// which a third, serverless boot of the same folder reloads with the badge hidden.
    /// </summary>
    [Fact]
    public void WithoutTheTimeServerMainStillLoadsAndASavedOffsetIsReloaded()
    {
        var dir = TestGame.NewDataDir();
        var time = Boot(dir).Resolve<ServerTimeService>();
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        Assert.True(NoServerTimeBadge);
        Assert.Equal(0, time.ServerUtcOffset());
        using (new TimeServer(Up) { OffsetTicks = -Hour })
            Boot(dir, Up);
        time = Boot(dir).Resolve<ServerTimeService>();
        Assert.False(NoServerTimeBadge);
        AnHourBehind(time);
    }

    /// <summary>
    /// Levels 0 and 50 replace the table; xp_sources, a number rather than table text, stays out of
    /// configCache.json and the xp sources still parse to a non-empty list. Once the file is gone
    /// the fetch fails, and the cached levels stay.
    /// </summary>
    [Fact]
    public void RemoteTablesReplaceTheShippedOnesSkippingBadEntriesAndSurviveAFailedFetch()
    {
        var dir = TestGame.NewDataDir();
        var file = TestGame.RemoteConfig(dir, "{\"xp\": {\"Config\": {\"player_xp\": \"level\\treward\\n0\\taddToGemsX0\\n50\\taddToGemsX7\", \"xp_sources\": 5}}}");
        Boot(dir, remoteConfig: file);
        Assert.Equal(new long[] { 0, 50 }, PlayerXPParser.parseLevels().Select(l => l.level));
        Assert.DoesNotContain("xp_sources", File.ReadAllText(dir + "/configCache.json"));
        Assert.NotEmpty(PlayerXPParser.ParseXPSources());
        File.Delete(file);
        Boot(dir, remoteConfig: file);
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        Assert.Equal(new long[] { 0, 50 }, PlayerXPParser.parseLevels().Select(l => l.level));
    }

    /// <summary>
    /// A minimum version of 99.0 raises the update dialog; pressing it opens AndroidUpdateUrl once,
    /// the dialog returns, and Main never loads, so the engine is reset here.
    /// </summary>
    [Fact]
    public void TooOldVersionShowsTheUpdateDialogAgainAndNeverLoadsMain()
    {
        var dir = TestGame.NewDataDir();
        Boot(dir, remoteConfig: TestGame.RemoteConfig(dir, "{\"s\": {\"Settings\": {\"MinimumSupportedVersion\": \"99.0\"}}}"));
        var dialog = MobileNativeMessage.Current;
        Assert.NotNull(dialog);
        dialog.Press();
        Assert.Equal(new GameSettings().AndroidUpdateUrl, Application.OpenedURLs.Single());
        Assert.NotNull(MobileNativeMessage.Current);
        Engine.Run(60);
        Assert.Equal("Initialize", SceneManager.GetActiveScene().name);
        Engine.Reset();
    }

    [Fact]
    public void ACloudSyncThatNeverAnswersIsGivenUpAndMainLoads()
    {
        // In the first frame cloudSyncResolved becomes a Subject that never emits.
        TestGame.Start(beforeLoad: () => Observable.EveryUpdate().Take(1).Subscribe(_ =>
            SceneContext.Current.Container.Resolve<CloudInit>().cloudSyncResolved = new Subject<float>()));
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// The copy, saved an hour ahead, has 400 experience. Logged out, it is ignored and left as it
    /// is; logged in, it is taken with its event end moved back by that hour (within 10 s), and the
    /// next boot uploads a copy stamped now.
    /// </summary>
    [Fact]
    public void CloudCopyAheadIsTakenWithItsClockOffsetOnlyWhenLoggedIn()
    {
        CloudSaveStore.Folder = TestGame.NewDataDir();
        var ahead = BaseDataFactory.NewGame(0);
        ahead.Experience.Value = 400;
        var end = DateTime.UtcNow.Ticks + 2 * Hour;
        ahead.NewsEventEndTime.Value = end;
        var copy = new CloudCopy { SavedTicks = DateTime.UtcNow.Ticks + Hour, Data = new BaseDataConverterImpl().ToJSON(ahead) };
        CloudSaveStore.Upload("fb1", copy);
        var dir = TestGame.NewDataDir();
        Assert.Equal(0, Boot(dir).Resolve<PlayerData>().Experience.Value);
        Assert.Equal(copy.SavedTicks, CloudSaveStore.Download("fb1").SavedTicks);
        FB.TestLogIn("fb1");
        try
        {
            var player = Boot(dir).Resolve<PlayerData>();
            Assert.Equal(400, player.Experience.Value);
            Assert.InRange(player.NewsEventEndTime.Value, end - Hour, end - Hour + 10 * Second);
            Assert.True(FacebookService.ResourcesUnsynced);
            Assert.Equal("Main", SceneManager.GetActiveScene().name);
            Boot(dir);
            Assert.InRange(CloudSaveStore.Download("fb1").SavedTicks, DateTime.UtcNow.Ticks - 10 * Second, DateTime.UtcNow.Ticks);
        }
        finally
        {
            // Both are static, so they are reset even if an assert fails.
            FB.LogOut();
            FacebookService.ResourcesUnsynced = false;
        }
    }
}
