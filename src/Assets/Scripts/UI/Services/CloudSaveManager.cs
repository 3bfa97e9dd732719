using System;
using System.Text.Json.Nodes;
using Assets.Scripts.UI.Services;
using Facebook.Unity;
using UniRx;
using Zenject;

namespace Assets.Scripts.UI.Services
{
    public enum AutoSyncResult { AUTOSYNCED_FROM_CLOUD, AUTOSYNCED_TO_CLOUD }
}

/// <summary>Keeps a copy of the save in the cloud, per Facebook account.</summary>
public class CloudSaveManager
{
    [Inject] private SaveLoad saveLoad;
    [Inject] private BaseDataConverterImpl converter;
    [Inject] private TimeService time;

    private long latestSeen;

    /// <summary>
    /// Takes the cloud copy when its level is ahead of the local one: its timestamps are moved back by
    /// however far the uploader's clock was ahead of ours, it replaces the local data in place and is
    /// saved. Otherwise the local data is uploaded.
    /// </summary>
    public IObservable<AutoSyncResult> AutoCloudSync(BaseData data, Func<BaseData, int> levelOf, Func<long, BaseData, BaseData> offsetAdjuster, Action onDone)
    {
        return Observable.Return(AccessToken.CurrentAccessToken.UserId).Select(id => {
            var cloud = CloudSaveStore.Download(id);
            long now = time.NowTicks();
            var result = AutoSyncResult.AUTOSYNCED_TO_CLOUD;
            var cloudData = cloud == null ? null : converter.FromJSON(cloud.Data);
            if (cloudData != null && levelOf(cloudData) > levelOf(data)) {
                long offset = Math.Max(0, cloud.SavedTicks - now);
                cloudData = offsetAdjuster(offset, cloudData);
                BaseDataConverterImpl.Fill(data, JsonNode.Parse(converter.ToJSON(cloudData)), (PlayerData) data);
                saveLoad.Save(data, "autosync_from_cloud");
                latestSeen = cloud.SavedTicks - offset;
                result = AutoSyncResult.AUTOSYNCED_FROM_CLOUD;
            } else {
                CloudSaveStore.Upload(id, new CloudCopy { SavedTicks = now, Data = converter.ToJSON(data) });
                latestSeen = now;
            }
            onDone();
            return result;
        });
    }

    /// <summary>Moves the clock forward to the newest time a synced save was made at, if it is behind it.</summary>
    public void UpdateTimeFromLatestSeenTimestamp()
    {
        if (latestSeen > time.NowTicks()) time.SyncFromServerTime(latestSeen);
    }
}
