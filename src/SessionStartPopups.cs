/*
 * Chooses the popup for a session start: prestige and new-version screens on initialization, then
 * a send-gift prompt or welcome-back popup on later session changes. It also resets the
 * per-session ad count and records the last seen game version.
 */
using System;
using System.Linq;
using Big;
using UniRx;
using UnityEngine;
using Zenject;

public class SessionStartPopups : IInitializable
{
  [Inject] private GameService game;
  [Inject] private FacebookService facebook;
  [Inject] private FrequencyCaps AdCaps;
  [Inject] private GiftingService gifting;
  [Inject] private ConnectivityService connection;
  [Inject] private UIState uiState;
  [Inject(Id="Root")] private GameObject root;
  [Inject] private PlayerData Data;
  [Inject] private NewUpdateRunner NewUpdate;
  [Inject(Id="FullScreenLoading")] private FullScreenLoadingManager FullScreenLoading;


  public ReactiveProperty<bool> ShowDailySendGift = new ReactiveProperty<bool>();
  public ReactiveProperty<bool> DailyAdAvailable = new ReactiveProperty<bool>();

  [Inject]
  private void Init()
  {
    DailyAdAvailable = AdCaps.placementEnabledByCapping(AdPlacement.dailydouble).ToReactiveProperty();
  }

  public void Initialize()
  {
    Debug.Log("SessionStartPopups");
    // New players get the current version recorded, so IsNewUpdate returns false for them.
    if (Data.TutorialStep.Value == 0) {
      Data.LastSeenGameVersion.Value = Application.version;
    }
    if (Data.PrestigeHappened.Value) {
      Debug.Log("SessionStartPopups 2");
      FullScreenLoading.OpenAnim();
      uiState.MenuOpen.Value = Menu.PrestigeNewCity;
      Data.PrestigeHappened.Value = false;
    }
    // Checked after prestige, so a new version replaces PrestigeNewCity as the open menu.
    if (IsNewUpdate()) {
      Debug.Log("SessionStartPopups 3");
      uiState.MenuOpen.Value = Menu.NewUpdate;
      Data.LastSeenGameVersion.Value = Application.version;
    }

    // Skip(1) drops the first emission, so only later session number changes show the popup.
    Data.SessionNumber.Skip(1).Subscribe(_ => {ShowNewSessionPopup();
      Data.LastSeenGameVersion.Value = Application.version;
    }).AddTo(root);
    Data.SessionNumber.Skip(1).Subscribe(_ => ResetSessionVariables()).AddTo(root);

    NewUpdate.NewUpdateClosed.Subscribe(_ => ShowDailyWelcomeBack()).AddTo(root);
  }

  void ResetSessionVariables()
  {
    Data.AdsInSession = 0;
  }

  void ShowNewSessionPopup()
  {
    Debug.Log("ShowNewSessionPopup");
    if (uiState.MenuOpen.Value != Menu.None) return;
    Debug.Log("ShowNewSessionPopup 1");

    // The gift prompt needs a connection, daily gifting, no daily ad, and a Facebook login;
    // otherwise welcome back is tried.
    if (connection.InternetConnectionAvailable.Value && gifting.DailyGiftingAvailable.Value && !DailyAdAvailable.Value && facebook.IsLoggedToFacebook.Value)
    {
      Debug.Log("ShowNewSessionPopup 2");
      ShowDailySendGift.SetValueAndForceNotify(true);
      return;
    }

    Debug.Log("ShowNewSessionPopup 3");
    ShowDailyWelcomeBack();
  }

  void ShowDailyWelcomeBack() {
    BigDouble bd = new BigDouble(0);
    foreach (var runner in game.EconomyRunners.Values) {
      bd += runner.myState.AccumulatedProfit.Value;
    }
    // Opens only when profit summed over all economy runners exceeds 1000.
    if (bd > 1000) {
      uiState.MenuOpen.Value = Menu.WelcomeBackPopup;
    }
  }
    
  bool IsNewUpdate()
  {
    // Only major and minor numbers count, so 1.2.5 after 1.2.3 is not a new update.
    return ParseVersionToHash(Data.LastSeenGameVersion.Value) < ParseVersionToHash(Application.version);
  }

  int ParseVersionToHash(string version)
  {
    var split = version.Split('.');
    if (split.Length < 2) return 0;
    var first = 0;
    var second = 0;
    int.TryParse(split[0], out first);
    int.TryParse(split[1], out second);

    // For "1.2.3", first is 1 and second is 2, giving (1 << 16) + 2 = 65538; a part that fails to
    // parse counts as 0.
    return (first << 16) + second;

  }
}
