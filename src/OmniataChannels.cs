/*
 * Wraps the Omniata SDK for this player. Initialize launches it with the player id, org and a log
 * level that depends on the debug flag. Channel requests fetch an engager URL carrying the API
 * key, channel id and player id, returned as an observable web request.
 */
using System;
using OmniataSDK;
using UniRx;
using UnityEngine;
using Zenject;

public class OmniataChannels : IInitializable {
    [Inject]
    BaseData Data;
    [Inject]
    GameSettings settings;

    protected IObservable<WWW> omniataChannel(int id)
    {
        var url = Omniata.engagerUrl +
            "api_key=" + getOmniataAPIKey() + 
            "&channel_id=" + id +
            "&uid=" + Data.playerId;

        return ObservableWWW.GetWWW (url);
    }

    public IObservable<WWW> configChannel()
    {
        return omniataChannel(settings.OmniataChannelConfigId);
    }

    public void Initialize()
    {
        if (Omniata.analyzerUrl == null) {
            var logLevel = settings.DebugBuild ? Omniata.LogLevel.DEBUG : Omniata.LogLevel.SILENT;
            Debuggable.debug (this, "Initialising Omniata");
            Omniata.Instance.appDidLaunch (getOmniataAPIKey (), Data.playerId, settings.Omniata.Org, logLevel);
        }
    }

    public string getOmniataAPIKey()
    {
        // Debug builds get the dev Android key, others the live one; both the SDK launch and
        // channel URLs use it.
        return settings.DebugBuild ? settings.Omniata.ApiKeyAndroidDev : settings.Omniata.ApiKeyAndroidLive;
    }
}
