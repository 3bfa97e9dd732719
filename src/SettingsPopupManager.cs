/*
 * Wires the settings popup to player and service state. It fills the id and version labels, fixes
 * which platform buttons show, mirrors sound and music settings into inverted toggles, and swaps
 * the Facebook and cloud sync buttons on login state. The public methods are button handlers that
 * write to player data or call services.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;

public class SettingsPopupManager : MonoBehaviour
{
  [Inject] private AchievementService achis;
	[Inject] private GameService game;
	[Inject] private FacebookService facebook;
	[Inject] private IAPService iaps;
	[Inject] private LocalizationService loc;

	public Toggle SoundToggle;
	public Toggle MusicToggle;
  public Text AchievementButtonText;
  public Text PlayerIdText;
  public Text VersionText;
  public GameObject iOSAchiButton;
  public GameObject RestorePurchasesButton, GoogleAchiButton;
  public GameObject FacebookLogOutButton;

  public GameObject CloudSyncButton, CloudSyncButtonOffline;
  public GameObject TutorialCloudSyncButton, TutorialCloudSyncButtonOffline;

  [Inject]
  private void Init() {
    PlayerIdText.text = "id: " + game.Player.playerId;
    VersionText.text = loc.Text("SettingsPopup.content.versionNumber", Application.version);

    iOSAchiButton.SetActive(false);
    GoogleAchiButton.SetActive(true);
    RestorePurchasesButton.SetActive(false);
    // Toggles are inverted, so checked means the setting is off. The filter writes only when the
    // toggle doesn't yet show the inverse: SoundsOn true with the toggle checked unchecks it.
    game.Player.SoundsOn.Where(isOn => isOn == SoundToggle.isOn)
      .Subscribe(isOn => { SoundToggle.isOn = !isOn; })
      .AddTo(this);
    game.Player.MusicOn.Where(isOn => isOn == MusicToggle.isOn)
      .Subscribe(isOn => { MusicToggle.isOn = !isOn; })
      .AddTo(this);

    facebook.IsLoggedToFacebook
      .Subscribe(logged =>
                {
                  FacebookLogOutButton.SetActive(logged);
                  ToggleCloudSyncButtons(logged);
                })
      .AddTo(this);
  }

  /// <summary>
  /// The tutorial online button is always hidden; logged in shows the online sync button, and
  /// logged out shows both offline variants.
  /// </summary>
  public void ToggleCloudSyncButtons(bool loggedToFacebook) {
    if (loggedToFacebook) {
      CloudSyncButton.SetActive(true);
      CloudSyncButtonOffline.SetActive(false);

      TutorialCloudSyncButton.SetActive(false);
      TutorialCloudSyncButtonOffline.SetActive(false);
    } else {
      CloudSyncButton.SetActive(false);
      CloudSyncButtonOffline.SetActive(true);

      TutorialCloudSyncButton.SetActive(false);
      TutorialCloudSyncButtonOffline.SetActive(true);
    }    
  }
 
  public void ShowAchievementUI() {achis.ShowAchievementsUI();}
	public void ToggleSounds() {game.Player.SoundsOn.Value = !SoundToggle.isOn;}
	public void ToggleMusic() {game.Player.MusicOn.Value = !MusicToggle.isOn;}
	public void FacebookLogOut() {facebook.Logout();}
  public void RestorePurchases() {iaps.RestorePurchases();}
  public void CloudSync() {
    // Only raises the player's CloudSyncConflict flag.
    game.Player.CloudSyncConflict.Value = true;
  }
}
