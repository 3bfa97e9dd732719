/*
 * Fills caller-supplied string maps with player and game state for several analytics backends, one
 * method per backend, each writing its own key set. Injected services supply the values. Init runs
 * after injection and combines every character state's Level by addition into totalCharLevels,
 * which AddFirebaseParameters reads later. Large currency amounts are sent as their exponent,
 * clamped at zero. The Facebook, Flurry and Firebase methods call Add, so a key already present
 * throws, while AddOmniataParameters assigns by indexer.
 */
using Zenject;using System.Collections;using System.Collections.Generic;using UnityEngine;using UniRx; using System.Linq;using System; public class GlobalAnalyticsParameters: GameAnalyticsParameters { [Inject]FacebookService FBService;[Inject]GameService game;[Inject]PlayerData player;[Inject]TutorialRunner tutorialGoals;[Inject]PlayerXpRunner PlayerXp;[Inject]SessionService sessionService;[Inject]PrestigeRunner prestigeRunner;[Inject]AdService Ads;ReadOnlyReactiveProperty<long> totalCharLevels; [Inject]void Init(){ totalCharLevels = player.CharacterStates.Select(cs => cs.Level).CombineLatest((a, b) => a + b).ToReadOnlyReactiveProperty(); } public void AddFacebookParameters(Dictionary<string, object> p){ p.Add("fb_level", PlayerXp.PlayerLevel.Value.ToString());} public void AddFlurryParameters(Dictionary<string, string> p) {p.Add("Purchases", game.Player.PurchasesMade.ToString());p.Add("Logged_FB", FBService.IsLoggedToFacebook.Value.ToString());p.Add("Player_Level", PlayerXp.PlayerLevel.Value.ToString());}public void AddFirebaseParameters(Dictionary<string, string> p) {p.Add("Ads_Lifetime", player.AdsInLifetime.ToString());p.Add("Characters", prestigeRunner.UnlockedCharacters.ToString());p.Add("Current_Gems", player.Gems.Value.ToString());p.Add("Current_Love", Mathf.Max(player.Love.Value.exponent, 0).ToString());p.Add("Hard_Prestiges", player.LifetimePrestiges.Value.ToString());p.Add("Lifetime_Gems", player.LifetimeGems.Value.ToString());p.Add("Lifetime_Keys", Mathf.Max(player.LifetimePrestigeMoney.Value.exponent, 0).ToString());p.Add("Lifetime_Money", Mathf.Max(player.LifetimeMoney.Value.exponent, 0).ToString());p.Add("Max_Plots_Opened", game.MaxPlotsOpened.Value.ToString());p.Add("Minutes_In_Lifetime", ((int)TimeSpan.FromTicks(sessionService.TicksPlayedInLifetime()).TotalMinutes).ToString());p.Add("Minutes_In_Session", ((int)TimeSpan.FromTicks(sessionService.TicksInCurrentSession()).TotalMinutes).ToString());p.Add("Session_Number", player.SessionNumber.Value.ToString());p.Add("Total_Char_Upgrades", totalCharLevels.Value.ToString());}
        /// <summary>
        /// Because it assigns by indexer, calling it again on the same dictionary replaces earlier
        /// values instead of throwing.
        /// </summary>
        public void AddOmniataParameters(Dictionary<string, string> p){
            // With no active tutorial item the stage is the literal "None" rather than a goal ID.
            if (tutorialGoals.TutorialItem.Value == null) {
                p["FTUE_Stage"] = "None";
            } else {
                p["FTUE_Stage"] = tutorialGoals.TutorialItem.Value.GoalData.ID.ToString();
            }
            p["FTUE_Stage_ID"] = player.TutorialStep.Value.ToString();
            // Sends the exponent, not the amount, with negatives clamped; for example, an exponent
            // of -2 is sent as "0".
            p["Current_Money"] = Mathf.Max(player.Money.Value.exponent, 0).ToString();
            p["Lifetime_Love"] = Mathf.Max(player.LifetimeLove.Value.exponent, 0).ToString();
            p["Buildings_Erected"] = player.BuildingsErected.Value.ToString();
            p["Cash_Upgrades"] = player.CoinUpgrades.Value.ToString();
            p["Love_Upgrades"] = player.LoveUpgrades.Value.ToString();
            // This key reads MaxPlotsOpened, the same value Firebase sends as Max_Plots_Opened.
            p["Current_Plots_Unlocked"] = game.MaxPlotsOpened.Value.ToString();
            p["Current_Plots_Open"] = game.CurrentlyUnlockedPlots.Value.ToString();
            // True for any reachability other than NotReachable, so it reports whether a network
            // is available, not whether a request would succeed.
            p["Online"] = (Application.internetReachability != NetworkReachability.NotReachable).ToString();
            p["Sound"] = player.SoundsOn.ToString();
            p["Music"] = player.MusicOn.ToString();
            p["App_Version"] = Application.version;
            p["Days_Retained"] = player.DaysRetained.ToString();
            p["Ads_Session"] = player.AdsInSession.ToString();
            // Reflects ad readiness only at the moment this map is built.
            p["AdsReady"] = Ads.AdReady.Value.ToString();
        }
    
}
