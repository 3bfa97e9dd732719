/*
 * Drives the loading scene. It sets environment values, refreshes configuration from Firebase
 * Remote Config, blocks outdated app versions, waits for cloud sync, and then loads the "Main"
 * scene. Load runs these steps in order as a coroutine, and each remote wait lasts at most about
 * ten seconds before falling through to the next step. Fetched values replace the shared config
 * cache, and settings are rebuilt from it before the version check reads them. The progress slider
 * eases toward 1 every frame but never falls below the current floor.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UniRx;
using Zenject;
using Fabric.Crashlytics;

public class InitializationManager : MonoBehaviour
{
    [Inject] private GameInitializer initializer;
    [Inject] private BaseData baseData;

    [Inject] private StringCache configCache;
    [Inject] private ConfigLoader configLoader;
    [Inject] private GameSettings settings;
    [Inject] private LocalizationService loc;

    [Inject] private CloudInit cloudInit;

    [Inject] private SaveLoad saveLoad;

    [SerializeField] private Slider ProgressSlider;

    private AsyncOperation loading;

    protected void Start()
    {
        // Before scene loading starts the floor is 0. After that, loading progress 0..1 maps onto
        // 0.5..1, so progress 0.9 gives 0.95.
        Observable.EveryUpdate()
            .Select(_ => loading == null ? 0f : 0.5f + loading.progress / 2f)
            .Subscribe(minValue =>
            {
                upProgress(minValue);
            })
            .AddTo(this);
            
        StartCoroutine(Load());
    }

    /// <summary>
    /// Moves the slider 0.5% of the remaining distance toward 1, for example from 0.2 to 0.204,
    /// then raises it to minValue if that is higher, so the slider never moves down.
    /// </summary>
    private void upProgress(float minValue){
        var max = 1f;
        var interpol = ProgressSlider.value + (max - ProgressSlider.value) * 0.005f;
        ProgressSlider.value = Math.Max(minValue, interpol);
    }

    IEnumerator Load()
    {

        InitializeEnvironmentVariables();
        flushCacheIfOldSettings();
        upProgress(0.1f);
        // Must run before IsTooOld, so that MinimumSupportedVersion comes from freshly fetched
        // settings whenever the fetch succeeds.
        yield return FetchAndReplaceFirebaseConfigs();
        upProgress(0.3f);
        if (IsTooOld())
        {
            ShowForceUpdateDialog();
            yield break;
        }
        // A timeout or error on the sync stream is not thrown, so the scene loads whether or not
        // sync resolves within ten seconds.
        var cloud = cloudInit.cloudSyncResolved.Timeout(TimeSpan.FromSeconds(10)).Take(1);
        using (var cloudYield = cloud.ToYieldInstruction(throwOnError: false))
        {
            yield return cloudYield;
        }
        upProgress(0.5f);
        loading = SceneManager.LoadSceneAsync("Main");
        yield return loading;
    }

    IEnumerator FetchAndReplaceFirebaseConfigs()
    {
        Firebase.RemoteConfig.FirebaseRemoteConfig.Settings = new Firebase.RemoteConfig.ConfigSettings
        {
            IsDeveloperMode = settings.DebugBuild
        };
        Subject<bool> configSubject = new Subject<bool>();
        // Debug builds fetch with a zero cache period, so every start requests fresh values; other
        // builds may reuse fetched values up to 12 hours old.
        TimeSpan cachePeriod = settings.DebugBuild ? TimeSpan.Zero : TimeSpan.FromHours(12);

        // ContinueWith runs whether the fetch succeeds, fails or is cancelled, so the subject is
        // signalled in every case.
        var configTask = Firebase.RemoteConfig.FirebaseRemoteConfig.FetchAsync(cachePeriod)
            .ContinueWith(t => { configSubject.OnNext(true); });

        yield return configSubject
            .Take(1)
            .Timeout(TimeSpan.FromSeconds(10))
            .ToYieldInstruction(throwOnError: false);

        // configTask is the continuation, so it is complete only after the fetch has ended; on a
        // timeout, or on any status other than Success, the existing cache is left untouched.
        if (configTask.IsCompleted)
        {
            switch (Firebase.RemoteConfig.FirebaseRemoteConfig.Info.LastFetchStatus)
            {
                case Firebase.RemoteConfig.LastFetchStatus.Success:
                    yield return ParseAndOverrideFirebaseConfigs();
                    break;
                default:
                    break;
            }
        }
    }

    IEnumerator ParseAndOverrideFirebaseConfigs()
    {
        var list = configLoader.parseConfigsFromFirebase();
        configCache.Empty();
        // The cache is emptied first, so keys missing from the fetched set are dropped. Yielding
        // after each pair spreads the work over frames, which keeps the slider moving.
        foreach (var kv in list) { configLoader.cache(kv); yield return null; }
        ReloadSettings();
    }

    private void LoadConfigs(string text)
    {
        var list = configLoader.parseConfig(text);
        configCache.Empty();
        foreach (var kv in list) { configLoader.cache(kv); }
        ReloadSettings();
    }

    void InitializeEnvironmentVariables()
    {
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Crashlytics.SetUserIdentifier(baseData.playerId);
        Firebase.Analytics.FirebaseAnalytics.SetUserId(baseData.playerId);
    }

    /// <summary>
    /// Players whose stored data version is below 1 start with an empty config cache.
    /// </summary>
    void flushCacheIfOldSettings()
    {
        if (baseData.dataVersion < 1)
        {
            configCache.Empty();
        }
    }

    /// <summary>
    /// Reassigns this component's field with a new instance built from the cache, so later reads
    /// here see the new values, while other holders of the injected instance keep the old object.
    /// </summary>
    void ReloadSettings()
    {
        settings = GameSettingsFactory.Customized(new GameSettings(), configCache);
    }

    private string version()
    {
        return Application.version;
    }
    /// <summary>
    /// Compares versions with System.Version, which throws on strings that are not in a version
    /// format. For example, 1.4.0 against a minimum of 1.5 returns true.
    /// </summary>
    private bool IsTooOld()
    {
        var currentVersion = new Version(version());
        var minimumVersion = new Version(settings.MinimumSupportedVersion);
        return currentVersion < minimumVersion;
    }
    public void ShowForceUpdateDialog()
    {
        MobileNativeMessage message = new MobileNativeMessage(
            loc.Text("ForceUpdate.Title"),
            loc.Text("ForceUpdate.Body"),
            loc.Text("ForceUpdate.Button"));
        message.OnComplete += OnForceUpdateDialogClose;
    }
    /// <summary>
    /// Reopening the dialog after the store link opens keeps the player blocked, because Load
    /// stopped before loading the scene.
    /// </summary>
    void OnForceUpdateDialogClose()
    {
        Debuggable.debug(this, "Update button was pressed. Sending player to " + settings.AndroidUpdateUrl);
        Application.OpenURL(settings.AndroidUpdateUrl);
        ShowForceUpdateDialog();
    }
}
