/*
 * Tests suitcases from button to reward: the button badge, the hold-driven SuitcaseOpening screen,
 * the CardOpening screen that deals a card per hold, silver and diamond contents, blueprints
 * landing on one building, RewardService amounts and category rules, and the rolling counters.
 * Open captures the rewards SuitcaseRunner emits for one click, so each test can match the screens
 * against what was given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Big;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;
using static IncomeType;
using static TestGame;
using static RewardType;

public class SuitcaseTests
{
    /// <summary>
    /// Path prefixes: S is the SuitcaseOpening screen, P its building panel, K the card screen, and
    /// B the suitcase buttons.
    /// </summary>
    const string S = "SuitcaseOpening/", P = S + "Building/", K = "CardOpening/", B = "Suitcases/";

    static C Get<C>(string path) => Find(path).GetComponent<C>();
    static Reward R(RewardType type, float amount) => new Reward { Type = type, Amount = amount };

    /// <summary>
    /// given stays null if the click starts no opening; the subscription ends right after the
    /// click, so later openings are not captured.
    /// </summary>
    static List<RewardGiven> Open(DiContainer c, string kind)
    {
        List<RewardGiven> given = null;
        using (c.Resolve<SuitcaseRunner>().SuitcaseOpenings.Subscribe(g => given = g.ToList()))
            Engine.Click(Find(B + kind + "SuitcaseButton"));
        Engine.Step();
        return given;
    }

    /// <summary>
    /// With no suitcases the button is disabled and the badge hidden; after two are added the
    /// button is enabled and the badge shows 2.
    /// </summary>
    [Fact]
    public void ButtonsShowSuitcaseCounts()
    {
        var c = TestGame.Start();
        Assert.Equal((false, false), (Get<Button>(B + "SuitcaseButton").interactable, Find(B + "SuitcaseButton/Badge").activeSelf));
        c.Resolve<GameService>().AddNormalSuitcase(2);
        Engine.Step();
        Assert.Equal((true, true, "2"), (Get<Button>(B + "SuitcaseButton").interactable, Find(B + "SuitcaseButton/Badge").activeSelf, Text(B + "SuitcaseButton/Badge/Count")));
    }

    [Fact]
    public void BlueprintScreenShowsARewardPerHold()
    {
        var c = TestGame.Start();
        var player = c.Resolve<PlayerData>();
        var ui = c.Resolve<UIState>();
        c.Resolve<GameService>().AddNormalSuitcase(2);
        var touch = Find(S + "TouchController");
        // The tutorial's: a blueprint (for an owned common, as all are) and coins.
        var given = Open(c, "");
        // Opening takes one of the two unopened suitcases, counts the first lifetime suitcase and
        // leaves two items to show.
        Assert.Equal((Menu.SuitcaseOpening, 1, 1, "2"), (ui.MenuOpen.Value, player.UnopenedSuitcases.Value, player.LifetimeSuitcases.Value, Text(S + "ItemsLeft")));
        // Each two-second hold reveals the next reward, first the blueprint, whose state count of
        // 2 shows as level 1 at 2/3.
        Engine.Hold(touch, 2);
        var b = (BuildingRewardedSuitcase)given[0];
        Assert.Equal(c.Resolve<LocalizationService>().Text("businessName." + b.BuildingState.Building.id), Text(S + "Title"));
        Assert.Equal(("Common", "x1", "2/3", "1", "1", 2), (Text(S + "Rarity"), Text(P + "Amount"),
            Text(P + "Blueprints"), Text(P + "Level"), Text(S + "ItemsLeft"), b.BuildingState.Level.Value));
        Engine.Hold(touch, 2);
        Assert.False(Find(S + "Building").activeSelf);
        Assert.Equal(("Coins", "100.00", "0", "Coinhit"), (Text(S + "Title"), Text(S + "CoinCard/Amount"), Text(S + "ItemsLeft"), Get<Animator>(S + "Coins").lastTrigger));
        // One more hold after the last item closes the screen into its exit animation.
        Engine.Hold(touch, 1);
        Assert.Equal(Menu.None, ui.MenuOpen.Value);
        Assert.Equal(Animator.StringToHash("Base Layer.SuitcaseExit"), Get<Animator>("SuitcaseOpening").GetCurrentAnimatorStateInfo(0).fullPathHash);

        // A normal one: two blueprints lift a level; the gems shown are the gems got.
        var upgrades = new List<BuildingRewardedSuitcase>();
        c.Resolve<SuitcaseRunner>().BuildingUpgradeFound.Subscribe(upgrades.Add);
        given = Open(c, "");
        Engine.Hold(touch, 2);
        // The second suitcase's blueprint shows the level-up, and BuildingUpgradeFound announced
        // exactly that reward.
        Assert.Equal((true, "2", given[0]), (Find(P + "LevelUp").activeSelf, Text(P + "Level"), upgrades.Single()));
        Engine.Hold(touch, 2);
        Engine.Hold(touch, 2);
        Assert.Equal(("2.00", "0", 2), (Text(S + "GemCard/Amount"), Text(S + "ItemsLeft"), player.Gems.Value));
    }

    /// <summary>
    /// Here the normal suitcase opens on the card screen, and each short hold deals one card.
    /// </summary>
    [Fact]
    public void CardScreenDealsACardPerHold()
    {
        var c = TestGame.Start();
        c.Resolve<PlayerData>().LifetimeSuitcases.Value = 1;
        c.Resolve<GameService>().AddNormalSuitcase(1);
        var given = Open(c, "");
        var touch = Find(K + "TouchController");
        Engine.Hold(touch, 0.1f);
        var card = K + "Cards/CommonCard(Clone)/";
        // Progress is the blueprint count after the reward, over 3 when below 3 and over 6
        // otherwise: an After of 2 shows 2/3, and an After of 4 shows 4/6.
        Assert.Equal(("x2", given[0].After + "/" + (given[0].After < 3 ? 3 : 6)), (Text(card + "Amount"), Text(card + "Progress")));
        Engine.Hold(touch, 0.1f);
        Assert.Equal("+100.00", Text(K + "Cards/CoinCard(Clone)/Amount"));
        // The longer hold deals the gem card and lets the counters reach their totals; the coin
        // counter shows its total floored to two decimals.
        Engine.Hold(touch, 1.3f);
        Assert.Equal(("+2.00", given[1].After.Floor(2).ToString(2), "2.00"), (Text(K + "Cards/GemCard(Clone)/Amount"), Text(K + "Coins"), Text(K + "Gems")));
        Assert.Equal(("0", false, "SuitcaseExit", false), (Text(K + "ItemsLeft"), touch.GetComponent<Button>().interactable,
            Get<Animator>(K + "Suitcase").lastTrigger, Find(K + "Continue").activeSelf));
        // Continue stays off while the exit plays. After 0.3 s it can be clicked, which clears the
        // dealt cards and closes the menu.
        Engine.Run(0.3f);
        Engine.Click(Find(K + "Continue"));
        Engine.Step();
        Assert.Equal((0, Menu.None), (Find(K + "Cards").transform.childCount, c.Resolve<UIState>().MenuOpen.Value));
    }

    /// <summary>
    /// In a silver suitcase the second blueprint card, x4, lifts its building to level 2 at 5/6 and
    /// shows its own level-up.
    /// </summary>
    [Fact]
    public void SecondCardShowsItsOwnLevelUp()
    {
        var c = TestGame.Start();
        c.Resolve<PlayerData>().UnopenedSilverSuitcases.Value = 1;
        Open(c, "Silver");
        Engine.Hold(Find(S + "TouchController"), 2);
        Engine.Hold(Find(S + "TouchController"), 2);
        Assert.Equal(("x4", "2", "5/6", true), (Text(P + "Amount"), Text(P + "Level"), Text(P + "Blueprints"), Find(P + "LevelUp").activeSelf));
    }

    [Fact]
    public void TwoBlueprintRewardsForOneBuildingEachStartFromTheirOwnCount()
    {
        var dir = NewDataDir();
        var c = TestGame.Start(dir, RemoteConfig(dir, "{\"s\": {\"Config\": {\"suitcases\": \"suitcase\\treward\\nNormal\\tBlueprintCommonX1\\nNormal\\tBlueprintCommonX2\"}}}"));
        var player = c.Resolve<PlayerData>();
        var commons = player.BuildingStates.Where(s => s.Building.Rarity == BuildingRarity.Common && s.Level.Value == 1).ToList();
        // Only the first owned common keeps level 1, so both blueprint rewards land on it.
        commons.Skip(1).ToList().ForEach(s => s.Level.Value = 0);
        player.LifetimeSuitcases.Value = 1;
        c.Resolve<GameService>().AddNormalSuitcase(1);
        Open(c, "");
        Engine.Hold(Find(S + "TouchController"), 2);
        // The first reveal shows its own step from 1 to 2 (level 1, 2/3), though the state already
        // ends at 1 + 1 + 2 = 4.
        Assert.Equal(("1", "2/3", 4), (Text(P + "Level"), Text(P + "Blueprints"), commons[0].Level.Value));
    }

    [Fact]
    public void SilverAndDiamondOpenTheirOwnContents()
    {
        var c = TestGame.Start();
        var player = c.Resolve<PlayerData>();
        player.UnopenedSilverSuitcases.Value = player.UnopenedDiamondSuitcases.Value = 1;
        // Silver yields a rare blueprint, a common blueprint and gems, in that order, and only the
        // silver count drops.
        Assert.Equal(new[] { BlueprintRare, BlueprintCommon, addToGems }, Open(c, "Silver").Select(g => g.Reward.Type));
        Assert.Equal((0, 1), (player.UnopenedSilverSuitcases.Value, player.UnopenedDiamondSuitcases.Value));
        // Diamond's first reward is a first legendary blueprint, which takes a legendary to 2 and
        // announces it as a new building; the card screen then deals a legendary card.
        var l = (BuildingRewardedSuitcase)Open(c, "Diamond")[0];
        Assert.Equal((FirstBlueprintLegendary, 2, l.BuildingState), (l.Reward.Type, l.BuildingState.Level.Value,
            c.Resolve<NewBuildingFoundRunner>().NewBuildingFound.Value));
        Engine.Hold(Find(K + "TouchController"), 0.1f);
        Assert.NotNull(Find(K + "Cards/LegendaryCard(Clone)"));
    }

    [Fact]
    public void RewardsFollowTypeAndIncome()
    {
        var c = TestGame.Start();
        var rewards = c.Resolve<RewardService>();
        var player = c.Resolve<PlayerData>();
        var prestige = c.Resolve<PrestigeRunner>();
        BigDouble Amount(RewardType t, float a, IncomeType i) => rewards.RewardAmount(R(t, a), i).Value;
        player.Money.Value = 500;
        player.Love.Value = 10;
        var love = prestige.LoveRequiredToPrestige.Value;
        // With Money 500 and Love 10, multiplyCoins gives 1000 for tutorial amount 3, 1 for amount
        // 1, 100 as a gift, and for IAP twice the coins needed for the prestige love. multiplyLove
        // 3 in the tutorial gives 20 and daily gives twice the prestige love. Keys are twice the
        // relics, at least 1, and multiplyCoinRate 10 gives 600 seconds of total earnings.
        Assert.Equal(new BigDouble[] { 1000, 1, 100, (prestige.coinsRequiredForLoveAmount(love) * 2).RoundSmall(), 20, (love * 2).RoundSmall(),
                BigDouble.Max(prestige.calculateRelicsGained(love) * 2, 1), (c.Resolve<GameService>().TotalEarningsPerSecond.Value * 600).RoundSmall() },
            new[] { Amount(multiplyCoins, 3, TUTORIAL), Amount(multiplyCoins, 1, TUTORIAL), Amount(multiplyCoins, 1, GIFT), Amount(multiplyCoins, 2, IAP),
                Amount(multiplyLove, 3, TUTORIAL), Amount(multiplyLove, 2, DAILY), Amount(addToKeys, 2, IAP), Amount(multiplyCoinRate, 10, IAP) });

        // The first global multiplier replaces 1; hours skip time on every lot.
        rewards.AddBoosterReward(R(multiplyGlobal, 2), IAP);
        var first = player.CityGlobalMultiplier.Value;
        rewards.AddBoosterReward(R(multiplyGlobal, 3), IAP);
        // The first multiplier sets 2 and the second adds 3, giving 5.
        Assert.Equal((2, 5), (first, player.CityGlobalMultiplier.Value));
        // Two hours of income: every runner's earnings per second, summed, times 7200 seconds,
        // added to the current money.
        var money = player.Money.Value + c.Resolve<GameService>().EconomyRunners.Values.Aggregate((BigDouble)0, (s, r) => s + r.EarnigsPerSecond.Value) * 7200;
        rewards.AddBoosterReward(R(addToHours, 2), IAP);
        rewards.AddBoosterReward(R(suitcaseFromAdChanceTo, 25), IAP);
        Assert.Equal((money, 0.25f), (player.Money.Value, player.IAPBundleSuitcaseAdChance.Value));

        // Unowned legendaries first, then an owned one levels up, unannounced.
        var found = c.Resolve<NewBuildingFoundRunner>().NewBuildingFound;
        // One unique legendary reward per legendary, each taking an unowned one from 0 to 2 and
        // announcing it. Once all are owned, the next raises an owned one to 4 without announcing
        // it.
        foreach (var _ in player.BuildingStates.Where(s => s.Building.Rarity == BuildingRarity.Legendary).ToList())
        {
            var given = (BuildingRewardedSuitcase)rewards.AddUniqueReward(R(UniqueBlueprintLegendary, 2), IAP);
            Assert.Equal((0, 2, given.BuildingState), (given.Before.ToInt(), given.After.ToInt(), found.Value));
        }
        var again = (BuildingRewardedSuitcase)rewards.AddUniqueReward(R(UniqueBlueprintLegendary, 2), IAP);
        Assert.Equal((4, false), (again.After.ToInt(), again.BuildingState == found.Value));

        // Each Add method throws SystemException for a reward type outside its category.
        Assert.Throws<SystemException>(() => rewards.AddResourceReward(R(addToHours, 1), IAP));
        Assert.Throws<SystemException>(() => rewards.AddUniqueReward(R(BlueprintRare, 1), IAP));
        Assert.Throws<SystemException>(() => rewards.AddBoosterOrResourceReward(R(UniqueBlueprintLegendary, 1), IAP));
    }

    [Fact]
    public void CountersRollUpJumpDownAndSnap()
    {
        TestGame.Start().Resolve<UIState>().MenuOpen.Value = Menu.SuitcaseOpening;
        var rolling = Get<RollingTextManager>(K + "Coins");
        rolling.SetValue(100);
        // The counter is partway after 0.25 s, reaches 300 by 0.55 s, and drops at once to a lower
        // target.
        rolling.SetTarget(300);
        Engine.Run(0.25f);
        Assert.DoesNotContain(Text(K + "Coins"), new[] { "100.00", "300.00" });
        Engine.Run(0.3f);
        Assert.Equal("300.00", Text(K + "Coins"));
        rolling.SetTarget(50);
        Assert.Equal("50.00", Text(K + "Coins"));

        var runner = Get<CurrencyRunner>(K + "Gems");
        // A currency roll from 0 to 100 is still short of 100 after 0.1 s, and ForceEnd snaps it
        // to the end value.
        runner.SetRollResourceText(new RewardGiven { Reward = R(addToGems, 1), Before = 0, After = 100 });
        Engine.Run(0.1f);
        Assert.NotEqual("100", Text(K + "Gems"));
        runner.ForceEnd();
        Assert.Equal("100", Text(K + "Gems"));
    }
}
