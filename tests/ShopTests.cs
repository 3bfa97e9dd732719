/*
 * Exercises purchases, offers, news events and daily rewards, most of which run on server time.
 * `Jump` moves the server clock forward and then runs a little over a second, so time-driven
 * checks see the new time. Store results reach the game through `IAPService` streams; one test
 * pushes completions straight into `IAPCompleted` to test reward granting without a store. News
 * events and sale badges are driven by ad readiness, remote config and the saved event end time,
 * and the daily calendar is claimed by opening and closing its menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using TuneSDK;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static TestGame;

public class ShopTests
{
    static void Jump(Zenject.DiContainer c, TimeSpan by)
    {
        var clock = c.Resolve<ServerTimeService>();
        clock.DebugSetTime(clock.NowTicks() + by.Ticks);
        // Running 1.1 seconds after moving the clock gives the time checks a chance to run.
        Engine.Run(1.1f);
    }

    [Fact]
    public void ShopListsPacksAndNoPurchasePassesTheReceiptCheck()
    {
        var c = TestGame.Start();
        var iaps = c.Resolve<IAPService>();
        var gems = c.Resolve<PlayerData>().Gems;
        var items = Find("Shop/Content").transform;
        var progress = new List<bool>();
        var failed = new List<string>();
        var validated = 0;
        // The subscriptions record every progress flag, failure status and validation the two
        // purchases produce.
        iaps.PurchaseInProgress.Subscribe(progress.Add);
        iaps.IAPNotCompleted.Subscribe(s => failed.Add(s.Status));
        iaps.IAPValidated.Subscribe(_ => validated++);
        var before = gems.Value;
        var measured = Tune.Events.Count(e => e.name == "purchase");

        items.GetChild(0).GetComponent<IAPShopItem>().Buy();
        Engine.RunFrames(2);
        // The flag covers only the next purchase: it is cleared afterwards, yet that purchase
        // still fails.
        StandInStore.PayNextPurchase = true;
        items.GetChild(4).GetComponent<IAPShopItem>().Buy();
        Engine.RunFrames(2);

        Assert.False(StandInStore.PayNextPurchase);
        // Each purchase sets the progress flag on and then off, giving two true/false pairs.
        Assert.Equal(new[] { true, false, true, false }, progress);
        Assert.Equal(new[] { "Failed", "Failed" }, failed);
        Assert.Equal(0, validated);
        Assert.Equal(before, gems.Value);
        // A failed purchase sends no "purchase" event to Tune.
        Assert.Equal(measured, Tune.Events.Count(e => e.name == "purchase"));
    }

    [Fact]
    public void CompletedPurchaseGrantsPackAndBundleRewards()
    {
        var c = TestGame.Start();
        var player = c.Resolve<PlayerData>();
        // The cast lets the test push completed transactions into the stream directly.
        var completed = (Subject<IAPTransactionState>)c.Resolve<IAPService>().IAPCompleted;
        // After 31 seconds the bundle offer is already on screen.
        Engine.Run(31);
        Assert.True(Shown("BundleButton"));
        var (gems, golden) = (player.Gems.Value, player.UnopenedGoldenSuitcases.Value);

        completed.OnNext(new IAPTransactionState { Item = IAPService.Items["com.selnevan.city.iap2"], Status = "Completed" });
        // One gem pack adds 250 gems.
        Assert.Equal(gems + 250, player.Gems.Value);
        completed.OnNext(new IAPTransactionState { Item = IAPService.Items["com.selnevan.city.bundle1"], Status = "Completed" });
        Engine.Step();

        // The bundle adds 500 more gems, for 750 in all, plus one golden suitcase.
        Assert.Equal(gems + 750, player.Gems.Value);
        Assert.Equal(golden + 1, player.UnopenedGoldenSuitcases.Value);
        Assert.Contains("com.selnevan.city.bundle1", player.PurchasedIAPBundleIDs);
        // A bought bundle is recorded and its button hides.
        Assert.False(Shown("BundleButton"));
    }

    [Fact]
    public void NewsEventActivatesThroughAdOrWithout()
    {
        var c = TestGame.Start();
        var runner = c.Resolve<NewsEventRunner>();
        var offered = runner.AvailableNewsEvent.Value.NewsType;
        Engine.Run(2.1f);
        Assert.True(c.Resolve<AdService>().AdReady.Value);
        Assert.True(Shown("NewsPanel/" + offered));

        Engine.Click(Find("NewsPanel/ActivateButton"));
        // With an ad ready, the click alone does not start the event.
        Assert.Equal(NewsEventType.None, runner.ActiveNewsEvent.Value.NewsType);
        Engine.RunFrames(2);
        // The event starts two frames later, once the ad has played and been counted.
        Assert.Equal(offered, runner.ActiveNewsEvent.Value.NewsType);
        Assert.Equal(1, c.Resolve<PlayerData>().AdsInLifetime);
        Assert.True(Shown("NewsPanel/" + offered));
        Assert.False(Shown("NewsPanel/ActivateButton"));
        var left = Text("Shop/GemPackDealText");
        Engine.Run(2);
        // The deal text counts down while the event runs.
        Assert.NotEqual(left, Text("Shop/GemPackDealText"));

        Jump(c, TimeSpan.FromHours(3));
        offered = runner.AvailableNewsEvent.Value.NewsType;
        // With no ad ready, the click starts the newly offered event at once.
        c.Resolve<AdService>().AdReady.Value = false;
        Engine.Click(Find("NewsPanel/ActivateButton"));
        Assert.Equal(offered, runner.ActiveNewsEvent.Value.NewsType);
    }

    [Fact]
    public void DailyCalendarClaimsTodaysCard()
    {
        var c = TestGame.Start();
        var player = c.Resolve<PlayerData>();
        Engine.Run(2.5f);
        Assert.Equal(7, Find("DailyRewards/Calendar").transform.childCount);
        Assert.True(Shown("DailyRewards/RewardAvailable"));
        var money = player.Money.Value;
        var flying = new List<RewardGiven>();
        c.Resolve<VisualRewardRunner>().RewardGiven.Subscribe(flying.Add);

        c.Resolve<UIState>().MenuOpen.Value = Menu.DailyRewards;
        Engine.Step();

        var card = Find("DailyRewards/Calendar").transform.GetChild(0);
        Assert.Equal("CoinsCard(Clone)", card.name);
        Assert.Equal("DailyrewardCollected", card.GetComponent<Animator>().lastTrigger);
        // Opening the menu claims today's card, which at least doubles the money.
        Assert.True(player.Money.Value >= money + money);
        // One reward animation flies from the claimed card.
        Assert.Same(card, flying.Single().SlerpTransform);
        // The floating text reads "+", digits and two decimals.
        Assert.Matches(@"^\+\d+\.\d\d$", Find("PlusTexts").transform.GetChild(0).GetComponent<Text>().text);
        Assert.True(Shown("DailyRewards/ComeBackTomorrow"));
        Assert.False(Shown("DailyRewards/RewardAvailable"));
    }

    [Fact]
    public void BundleButtonShowsOnlyAfterTheOfferDelay()
    {
        var c = TestGame.Start();
        var delay = c.Resolve<GameSettings>().OfferDelaySecs;
        // One second before the delay ends, the bundle button is still hidden.
        Engine.Run(delay - 1);
        Assert.False(Shown("BundleButton"));
        Engine.Run(1.1f);
        Assert.True(Shown("BundleButton"));
        // The offer timer starts just under 24 hours.
        Assert.Equal("23h 59m ", Text("BundleButton/Timer"));
    }

    [Fact]
    public void SaleBadgesFollowSaleFlagAndGemPackDeals()
    {
        var c = TestGame.Start();
        var items = Find("Shop/Content").transform.Cast<Transform>().ToList();
        // At first only the fourth shop item has a sale badge.
        Assert.Equal(new[] { false, false, false, true, false }, items.Select(i => i.Find("SaleBadge").gameObject.activeSelf));
        Assert.True(Shown("Shop/SaleBadge"));

        // A saved event end time names the running event: second 1 of 4 is GemPackDeals.
        var now = c.Resolve<ServerTimeService>().NowTicks() / TimeSpan.TicksPerSecond;
        // Integer division rounds `now + 600` down to a multiple of 4, and adding 1 lands on
        // second 1: with now = 1000 that gives 1601, and the event ends about ten minutes ahead.
        c.Resolve<PlayerData>().NewsEventEndTime.Value = ((now + 600) / 4 * 4 + 1) * TimeSpan.TicksPerSecond;
        Engine.Run(1.1f);
        // During GemPackDeals every shop item shows a sale badge.
        Assert.True(items.All(i => i.Find("SaleBadge").gameObject.activeSelf));
        Assert.True(Shown("NewsPanel/GemPackDeals"));
    }

    [Fact]
    public void DailyDaysAdvanceOncePerDayAndCycle()
    {
        var c = TestGame.Start();
        var player = c.Resolve<PlayerData>();
        var runner = c.Resolve<DailyRewardsRunner>();
        var ui = c.Resolve<UIState>();
        var days = new List<int>();
        runner.ActiveDay.Subscribe(days.Add);
        // Opening the daily menu claims, and closing it lets the next claim open the menu again.
        void Claim()
        {
            ui.MenuOpen.Value = Menu.DailyRewards;
            ui.MenuOpen.Value = Menu.None;
        }
        Claim();
        var (gems, golden) = (player.Gems.Value, player.UnopenedGoldenSuitcases.Value);
        Claim();
        // Moves to one minute before the next multiple of a day, so this claim still falls on the
        // current day and `DailyGiftClaimedDay` stays 0.
        Jump(c, TimeSpan.FromTicks(TimeSpan.TicksPerDay - c.Resolve<ServerTimeService>().NowTicks() % TimeSpan.TicksPerDay) - TimeSpan.FromMinutes(1));
        Claim();
        Assert.Equal(0, player.DailyGiftClaimedDay.Value);
        for (var day = 1; day <= 7; day++)
        {
            Jump(c, TimeSpan.FromDays(1));
            Claim();
            // The second claim on the same day must do nothing.
            Claim();
        }
        Assert.Equal(gems + 10, player.Gems.Value);
        // Seven day changes from day 0 run through days 1 to 6 and wrap back to 0, which moves the
        // cycle index to 1.
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6, 0 }, days);
        Assert.Equal(1, player.DailyGiftCycleIndex.Value);
        Assert.Equal(golden + 1, player.UnopenedGoldenSuitcases.Value);
    }

    [Fact]
    public void BonusBuildingEventMultipliesItsLotsEarnings()
    {
        var c = TestGame.Start(remoteConfig: RemoteConfig(NewDataDir(),
            "{\"news\": {\"Config\": {\"news_events\": \"NewsType\\tBonusBuildingMultiplier\\tMinutes\\nBonusBuilding\\t2\\t30\"}}}"));
        // Lot 0 holds the Bakery, so the bonus doubles its runner's earnings.
        c.Resolve<PlayerData>().NewsEventUnusedBuilding.Value = "Bsns_Bakery";
        var earnings = c.Resolve<GameService>().EconomyRunners[0].EarnigsPerSecond;
        var before = earnings.Value.ToFloat();
        c.Resolve<AdService>().AdReady.Value = false;
        Click("NewsPanel/ActivateButton");
        Assert.Equal(2 * before, earnings.Value.ToFloat());
        // 31 minutes is past the 30-minute event, so earnings return to the earlier rate.
        Jump(c, TimeSpan.FromMinutes(31));
        Assert.Equal(before, earnings.Value.ToFloat());
    }

    [Fact]
    public void NewsEventEndsThenNextScoopCountsDown()
    {
        var c = TestGame.Start();
        var runner = c.Resolve<NewsEventRunner>();
        c.Resolve<AdService>().AdReady.Value = false;
        Engine.Click(Find("NewsPanel/ActivateButton"));
        var ev = runner.ActiveNewsEvent.Value;
        // Five seconds before the end, the event is still active.
        Jump(c, TimeSpan.FromMinutes(ev.Minutes) - TimeSpan.FromSeconds(5));
        Assert.Equal(ev, runner.ActiveNewsEvent.Value);

        Jump(c, TimeSpan.FromSeconds(6));
        Assert.Equal(NewsEventType.None, runner.ActiveNewsEvent.Value.NewsType);
        Assert.Equal(NewsEventType.None, runner.AvailableNewsEvent.Value.NewsType);
        Assert.True(Shown("NewsPanel/NextScoop"));
        Assert.False(Shown("NewsPanel/" + ev.NewsType));
        // Once the event ends, the next one is about an hour away, so the timer starts with "59m
        // ".
        Assert.StartsWith("59m ", Text("NewsPanel/NextScoopTimer"));

        Jump(c, TimeSpan.FromHours(1));
        Assert.NotEqual(NewsEventType.None, runner.AvailableNewsEvent.Value.NewsType);
        Assert.True(Shown("NewsPanel/ActivateButton"));
    }
}
