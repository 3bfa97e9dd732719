/*
 * Tracks the Zaltatia building's level and whether its info has been seen, and turns launch deep
 * links into player unlocks. The injected Init finds the building state, derives a visual level
 * and an unseen-info flag, and splits players parsed from deep links into new and already-owned
 * streams. New players are added to player data, and both streams post a localized notice.
 * PopupOpened marks the current visual level as seen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;
using UniRx;

public class ZaltatiaRunner {
  public const string BUILDING_ID = "Bsns_Zaltatia_";
  public const string ZaltatiaPlayerUrlBase = "zaltatia";

  [Inject] private DeeplinkWatcher deeplinkWatcher;
  [Inject] private UIState uiState;
  [Inject] private GameSettings gameSettings;
  [Inject] private PlayerData playerData;
  [Inject] private BlueprintLevels blueprintLevels;
  [Inject] private LocalizationService localization;

  [Inject(Id = "Root")] private GameObject root;

  public ReadOnlyReactiveProperty<bool> UnseenInfoAvailable;
  public ReadOnlyReactiveProperty<int> VisualLevel;
  public BuildingState ZaltatiaInfo;
  public IObservable<ZaltatiaPlayer> UnlockedPlayers;

  [Inject]
  private void Init() {
    ZaltatiaInfo = playerData.BuildingStates.Find(bs => bs.Building.id == BUILDING_ID);
    // Maps the raw building level to its blueprint structure level, which is what the seen check
    // compares against.
    VisualLevel = ZaltatiaInfo.Level.Select(l => blueprintLevels.CurrentLevel(l).StructureLevel).ToReadOnlyReactiveProperty();
    // For example, InfoSeen 2 and visual level 3 gives true until PopupOpened sets InfoSeen to 3.
    UnseenInfoAvailable = ZaltatiaInfo.InfoSeen.CombineLatest(VisualLevel, (seen, level) => seen < level).ToReadOnlyReactiveProperty();

    var zaltatiaPlayerUrl = deeplinkWatcher.LaunchUrls.Select(ZaltatiaExt.urlToZaltatiaPlayer)
                                                          .Where(p => p != ZaltatiaPlayer.none)
                                                          .Select(p => new {owned = playerData.ZaltatiaPlayers.Contains(p), player = p})
                                                          .ToReadOnlyReactiveProperty();

    // The owned flag was computed when the URL arrived, so the Add below does not turn a new
    // player into an already-owned one.
    UnlockedPlayers = zaltatiaPlayerUrl.Where(p => !p.owned).Select(p => p.player);
    var AlreadyUnlockedPlayers = zaltatiaPlayerUrl.Where(p => p.owned == true).Select(p => p.player);

    UnlockedPlayers.Subscribe(p => playerData.ZaltatiaPlayers.Add(p)).AddTo(root);
    // The name key ends in the player's enum integer value; the notice waits one second, then for
    // the first moment no menu is open.
    UnlockedPlayers.Select(p => (int)p).Select(p => localization.Text("Zaltatia.Helicopter.Notification.PlayerName" + p)).Select(name => localization.Text("Zaltatia.Helicopter.Notification", name)).Delay(TimeSpan.FromSeconds(1))
    .SelectMany(message => {
        return uiState.MenuOpen.Where(m => m == Menu.None).Take(1).Select(_ => message);
      }).Subscribe(notif => uiState.Notifications.OnNext(notif)).AddTo(root);


    AlreadyUnlockedPlayers.Select(p => (int)p).Select(p => localization.Text("Zaltatia.Helicopter.Notification.PlayerName" + p)).Select(name => localization.Text("Zaltatia.HelicopterAlreadyUnlocked.Notification", name)).Delay(TimeSpan.FromSeconds(1))
    .SelectMany(message => {
        return uiState.MenuOpen.Where(m => m == Menu.None).Take(1).Select(_ => message);
      }).Subscribe(notif => uiState.Notifications.OnNext(notif)).AddTo(root);
  }

  public void PopupOpened() {
    ZaltatiaInfo.InfoSeen.Value = VisualLevel.Value;
  }


  /// <summary>
  /// Entries that are not strings or do not parse to a known player are dropped.
  /// </summary>
  public static List<ZaltatiaPlayer> JSONToZaltatiaPlayers(JSONObject obj) {
    return obj.list.Where(o => o.str != null).Select(o => o.str.ToEnumOr(ZaltatiaPlayer.none)).Where(p => p != ZaltatiaPlayer.none).ToList();
  }
}

public static class ZaltatiaExt {
  public static ZaltatiaPlayer urlToZaltatiaPlayer(this string url) {
    string[] parts = url.Split('/');
    if (parts.Length != 4 || parts[2].ToLower() != ZaltatiaRunner.ZaltatiaPlayerUrlBase)
      return ZaltatiaPlayer.none;
    return parts[3].ToLower().ToEnumOr(ZaltatiaPlayer.none);
  }
}
