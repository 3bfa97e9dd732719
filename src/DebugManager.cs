/*
 * Handlers for the debug menu, whose button is shown only in debug builds. Grants scale with
 * current balances and go through GameService or RewardService, while plot, building and character
 * cheats write player state directly; several of these then write the open menu back a frame
 * later. Other handlers shift server time, pick the language, delete saves and reload the Main
 * scene.
 */
using UnityEngine;
using UniRx;
using Big;
using System;
using System.IO;
using System.Linq;
using Zenject;
using UnityEngine.SceneManagement;
using Common;
using UnityEngine.UI;

public class DebugManager : MonoBehaviour {
  [Inject]
  private SaveLoad m_IO;

  [Inject]
  private PlayerData player;

  [Inject]
  private GameService game;

  [Inject]
  private RewardService rewardService;

  [Inject]
  private PlayerGoalsRunner goalsRunner;

  [Inject]
  private TutorialRunner tutorialRunner;

  [Inject]
  private AchievementService achis;

  [Inject]
  private FacebookService facebookService;

  public GameObject DebugButton;

  public Image ProfilePic;

  public Dropdown LanguageDropdown;

  public GameObject ResetAchisButton;

  public InputField UrlLocation;

  public InputField CharacterIdToUpgrade;

  [Inject]
  private GameSettings gameSettings;

  [Inject]
  private GameService gameService;

  [Inject]
  private UIState uiState;

  [Inject]
  private PrestigeRunner prestigeRunner;

  [Inject]
  private ServerTimeService serverTime;

  [Inject]
  void Init () {
    DebugButton.SetActive (gameSettings.DebugBuild);
  }

  void Start() {
    // With a stored language, this selects the option whose text matches it; with none, it selects
    // the last option.
    int value = game.Player.Language != null && game.Player.Language != string.Empty ? LanguageDropdown.options.FindIndex(od => od.text == game.Player.Language) : LanguageDropdown.options.Count - 1;
    LanguageDropdown.value = value;
    ResetAchisButton.SetActive (false);

  }

  public void LanguageDropDownChanged(){

      // The Default entry maps to a null language, which clears the stored choice.
      string lang = LanguageDropdown.captionText.text == "Default" ? null : LanguageDropdown.captionText.text;

          ChangeLanguage(lang);

  }

  public void AddMoney (long times) {
    // Grants times × max(50, 4 × money): with 100 money and times 2, that is 2 × 400 = 800.
    game.AddFundsGold (times * BigDouble.Max (50, player.Money.Value * 4));
  }

  public void AddLove (long times) {
    var add = times * BigDouble.Max (50, 4 * player.Love.Value);
    var loveLimit = prestigeRunner.LoveRequiredToPrestige.Value;
    // A grant that would cross the prestige threshold is clamped to land exactly on it: love 90,
    // limit 100, times 1 gives max(50, 360) = 360, cut to 10. If love is already at or past the
    // limit, no clamp applies.
    if (player.Love.Value < loveLimit && player.Love.Value + add > loveLimit) {
      add = loveLimit - player.Love.Value;
    }
    game.AddFundsLove (add);
  }

  public void AddGems (long times) {
    // The product is truncated to long: with 101 gems, 1.3 × 101 = 131.3 becomes 131 for times 1.
    game.AddFundsGems ((long)(times * Mathf.Max (50, 1.3f * player.Gems.Value)), "DebugMenu", null);
  }

  public void AddPrestigeMoney (long times) {
    game.AddFundsPrestigeMoney (times * BigDouble.Max (50, 1.3f * player.PrestigeMoney.Value), "DebugMenu", null);
  }

  public void AddSuitcase (int amount) {
    game.AddNormalSuitcase (amount);
  }

  public void AddSilverSuitcase (int amount) {
    game.AddSilverSuitcase (amount);
  }

  public void AddGoldenSuitcase (int amount) {
    game.AddGoldenSuitcase (amount);
  }

  public void AddSeconds (int secs) {
    var time = serverTime.NowTicks ();
    // Ticks are 100 ns, so 60 seconds moves the server clock 600,000,000 ticks; negative values
    // move it back.
    time += secs * TimeSpan.TicksPerSecond;
    serverTime.DebugSetTime (time);
  }

  public void AddXp (long times) {
    game.AddXP ((long)(times * Mathf.Max (50, 1.3f * player.Experience.Value)));
  }

  public void AddGlobalMultiplier() {
    Reward reward = new Reward();
    reward.Type = RewardType.multiplyGlobal;
    reward.Amount = 3f;

    rewardService.AddBoosterReward(reward, IncomeType.DEBUG);
  }

  public void ResetSave () {
    ResetSaveGame ();
    facebookService.Logout();
    SceneManager.LoadScene("Main");
  }

  public void ResetSaveGame () {
      try {
          // Both the main and the backup save are removed; an exception on the first skips the
          // second and is only logged.
          File.Delete (SaveLoad.GetPersistentDataPath() + "/saveGame.idl");
          File.Delete (SaveLoad.GetPersistentDataPath() + "/saveGameBak.idl");
          this.debug ("Save resetted.");
      } catch (System.Exception e) {
          this.debug ("Caught exception: " + e.Message + " while removing save game.");
      }
  }

  public void OpenAllPlots() {
    player.CityState.ForEach(lot => {
      lot.ConstructionLevel.Value = Math.Max(lot.ConstructionLevel.Value, 1);
      lot.ErectedTimes.Value = Math.Max (lot.ErectedTimes.Value, 1);

      // The building state for the lot's building is raised to at least level 1 too.
      var bs = player.BuildingStates.Find(b => b.Building == lot.Building.Value);
      bs.Level.Value = Math.Max(1, bs.Level.Value);
    });
    // The open menu is captured now and written back on the next frame, after the changes above.
    var menu = uiState.MenuOpen.Value;
    Observable.NextFrame().Subscribe(_ => uiState.MenuOpen.Value = menu);
  }

  public void SkipTutorial() {
    tutorialRunner.SkipAllTutorials();
  }

  public void SkipOneTutorial() {
    tutorialRunner.NextTutorialGoal();
  }

  public void ConstructAll (long amount) {
    player.CityState.ForEach(lot => {
      // Locked lots are unlocked through their block spot's economy runner instead of being raised
      // by amount.
      if (lot.ConstructionLevel.Value == 0) {
        gameService.EconomyRunners[lot.BlockSpot].UnlockLot();
      } else {
        lot.ConstructionLevel.Value += amount;

      }
    });
    //refresh UI
    var menu = uiState.MenuOpen.Value;
    Observable.NextFrame().Subscribe(_ => uiState.MenuOpen.Value = menu);
  }

  public void PowerAll (long amount) {
    player.CityState.ForEach(lot => {
        lot.PowerLevel.Value += amount;
    });
    //refresh UI
    var menu = uiState.MenuOpen.Value;
    Observable.NextFrame().Subscribe(_ => uiState.MenuOpen.Value = menu);
  }

  public void BuildingLevelsAll (long amount) {
    player.BuildingStates.ForEach(bs => bs.Level.Value += (int) amount);
    //refresh UI
    var menu = uiState.MenuOpen.Value;
    Observable.NextFrame().Subscribe(_ => uiState.MenuOpen.Value = menu);
  }

  public void ChangeLanguage(string lang){
    // Only a different language is saved and triggers a scene reload; picking the current one does
    // nothing.
    if (lang != game.Player.Language) {
      game.Player.Language = lang;
      m_IO.Save(game.Player, "change_Language");
      SceneManager.LoadScene("Main");
    }
  }

  public void UpgradeCharacterLevel(long levels) {
    // Non-numeric input or an id no character has changes nothing.
    int id;
    if (!System.Int32.TryParse (CharacterIdToUpgrade.text, out id)) return;
    var character = game.Player.CharacterStates.Find(s => s.data.id == id);
    if (character == null) return;

    // The level is capped at the character's max level: level 8 plus 5 with max 10 gives 10.
    character.Level.Value = System.Math.Min (character.Level.Value + levels, character.data.maxLevel);
  }

  public void UpgradeCharacterLevels(long levels) {
    // The same capped raise as above, applied to every character state.
    game.Player.CharacterStates.DoEach(cs => {
      cs.Level.Value = System.Math.Min (cs.Level.Value + levels, cs.data.maxLevel);
    });
  }

  public void ResetAchievements() {
    achis.ResetAchievements();
  }

  public void OpenUrl() {
    Application.OpenURL (UrlLocation.text);
  }
}
