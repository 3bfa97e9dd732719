/*
 * Runs startup networking. It first syncs the time service with the server time, then initializes
 * the Facebook SDK whether or not that sync succeeded. After SDK init it attempts a cloud save
 * sync. cloudSyncResolved emits 70 and completes when the sync path ends by skipping, failing or
 * finishing. Android JNI debug logging is switched off both before and after SDK init.
 */
using Facebook.Unity;
using Fibers;
using System;
using UniRx;
using UnityEngine;
using Zenject;
using Object = System.Object;
using Assets.Scripts.UI.Services;
using System.Collections.Generic;

public class CloudInit : IInitializable {

	[Inject]
	private BaseData baseData;

	[Inject]
	private GameSettings settings;

	[Inject]
	private TimeService timeService;

	[Inject]
	private SaveLoad saveLoad;

    [Inject]
    private CloudSaveManager cloudSaveManager;

	[Inject (Id="Root")]
	private GameObject root;

	/// <summary>
	/// A Subject does not replay values, so listeners must subscribe before CompleteInitPhase runs
	/// or they miss the 70.
	/// </summary>
	public Subject<float> cloudSyncResolved = new Subject<float>();

	public void Initialize()
	{
		disableAndroidDebug();

		SyncServerTime()
			.CatchIgnore((Exception e) => {
				// If we can't sync with the server, we should still init the plugin & move on
				FB.Init(OnInitComplete);
			})
			.Subscribe( _ =>
			{
				FB.Init(OnInitComplete);
			})
			.AddTo(root);
	}

	private void OnInitComplete()
	{
		// This gets reset on plugin init probably
		disableAndroidDebug();

		TryCloudSync();
	}

	private void CompleteInitPhase()
	{
		cloudSyncResolved.OnNext(70);
		cloudSyncResolved.OnCompleted();
	}

	private void disableAndroidDebug() {
		AndroidJNIHelper.debug = false;
	}

	private IObservable<long> SyncServerTime()
	{
		// The tick query value varies per request. The request times out after 5 seconds, and the
		// response text must parse as Int64; any of these failures reaches the CatchIgnore in
		// Initialize.
		return ObservableWWW.GetWWW($"{settings.TimeServiceUrl}?t={DateTime.Now.Ticks}")
			.Timeout(TimeSpan.FromSeconds(5))
			.Select(www => {
				return timeService.SyncFromServerTime(Convert.ToInt64(www.text));
			});
	}

	private void TryCloudSync() {
        var pd = baseData as PlayerData;
		// Sync runs only when the network is reachable, a Facebook user is logged in and baseData
		// is PlayerData; otherwise init completes at once.
		if (Application.internetReachability != NetworkReachability.NotReachable && FB.IsLoggedIn && pd != null)
		{
            List<PlayerXpLevel> xpLevels = PlayerXPParser.parseLevels();
            int playerLevel = PlayerData.GetXpLevel(pd, xpLevels);

            // The level callback reuses the XP table parsed once above to rate each save.
            var syncer = cloudSaveManager.AutoCloudSync(pd, (pdata) => PlayerData.GetXpLevel((PlayerData) pdata, xpLevels), PlayerData.CloudSaveOffsetAdjuster, () => { });
            syncer
                .CatchIgnore((Exception e) => {
                        CompleteInitPhase();
                    })
                .Subscribe(autoSyncResult => {
                    // New data synced down from cloud
                    if (autoSyncResult == AutoSyncResult.AUTOSYNCED_FROM_CLOUD) {
                        cloudSaveManager.UpdateTimeFromLatestSeenTimestamp();
                        FacebookService.ResourcesUnsynced = true;
                        Debug.Log ("Autosynced from cloud in initialize");
                    }

                    CompleteInitPhase();
                })
                .AddTo(root);
		} else {
			CompleteInitPhase();
		}
	}

}
