// Stands in for Firebase Remote Config (static API of SDK 4.x/5.x): fetches key/values from the local JSON file named by REMOTE_CONFIG_FILE.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using UniRx;

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus
    {
        Success,
        Failure,
        Pending
    }

    public struct ConfigValue
    {
        public string StringValue { get; internal set; }
    }

    public class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus { get; internal set; } = LastFetchStatus.Pending;
    }

    public class ConfigSettings
    {
        public bool IsDeveloperMode { get; set; }
    }

    /// <summary>
    /// A fetch that has already run on the calling thread; its continuations run on the engine's next frame,
    /// on the main thread, as the SDK hands results back later.
    /// </summary>
    public class FetchTask : Task
    {
        public FetchTask(Action fetch) : base(fetch)
        {
        }

        public new Task ContinueWith(Action<Task> continuation)
        {
            var done = new TaskCompletionSource();
            Observable.NextFrame().Subscribe(_ =>
            {
                try
                {
                    continuation(this);
                    done.SetResult();
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task;
        }
    }

    public static class FirebaseRemoteConfig
    {
        static Dictionary<string, string> fetched, active = new Dictionary<string, string>();

        public static ConfigSettings Settings { get; set; } = new ConfigSettings();
        public static ConfigInfo Info { get; } = new ConfigInfo();
        public static IEnumerable<string> Keys => active.Keys;

        public static ConfigValue GetValue(string key) => new ConfigValue { StringValue = active.GetValueOrDefault(key, "") };

        /// <summary>Makes the last fetched values the active ones; false when nothing new was fetched.</summary>
        public static bool ActivateFetched()
        {
            if (fetched == null)
            {
                return false;
            }
            active = fetched;
            fetched = null;
            return true;
        }

        /// <summary>
        /// Reads the file (an object of key to value; string values as they are, other values as their JSON text).
        /// No variable, no file or bad JSON: the task is faulted and the status is Failure. The cache period is not kept.
        /// </summary>
        public static FetchTask FetchAsync(TimeSpan cacheExpiration)
        {
            var task = new FetchTask(() =>
            {
                Info.LastFetchStatus = LastFetchStatus.Failure;
                using var doc = JsonDocument.Parse(File.ReadAllText(Environment.GetEnvironmentVariable("REMOTE_CONFIG_FILE")));
                var values = new Dictionary<string, string>();
                foreach (var p in doc.RootElement.EnumerateObject())
                {
                    values[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
                }
                fetched = values;
                Info.LastFetchStatus = LastFetchStatus.Success;
            });
            task.RunSynchronously();
            return task;
        }
    }
}
