/*
 * Turns remote configuration payloads into key/value pairs and stores them in the string cache.
 * Text comes either from the injected web channel, as a JSON object whose "content" array holds
 * messages, or from Firebase Remote Config, where each key's string value is parsed as one
 * message. Both paths share configs, which flattens every "Config" object into "Config/<key>"
 * entries, and gameSettings, which merges every "Settings" object into a single "Settings" entry
 * placed after them. Callers then pass each pair to cache.
 */
using UnityEngine;
using UniRx;
using Zenject;
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

public class ConfigLoader
{
    [Inject] private StringCache configCache;
    [Inject] private OmniataChannels channels;

    /// <summary>
    /// Returns a fixed payload in the shape parseConfig expects: one Config message holding a
    /// tab-separated table and two Settings messages.
    /// </summary>
    public IObservable<string> configMessagesHARDCODED()
    {
        string config =
        @"
{
	""content"": [
		{
			""Config"": {
				""ingredients"": ""ingredientName\tingredientUnlockPrice\tingredientInitialPrice\tingredientPriceMultiplier\tingredientInitialProfit\tingredientInitialTime\r\n1\t0\t3\t1.1\t1\t0.6\r\n2\t6000\t60\t1.2\t15\t6\r\n3\t720\t720\t1.3\t180\t18\r\n4\t42000\t42000\t1.4\t21000\t54\r\n5\t2.10E+07\t2.10E+06\t1.5\t1.05E+06\t162\r\n6\t3.14E+09\t3.14E+07\t1.6\t1.57E+07\t486\r\n7\t1.99E+12\t1.99E+08\t1.7\t9.95E+07\t1458\r\n8\t7.00E+16\t7.00E+08\t1.8\t3.50E+08\t4374\r\n9\t8.88E+20\t8.88E+09\t1.9\t4.44E+09\t13122""
			}
		},
		{
			""Settings"": {
				""CarnivalDuration"": 1, 
				""bar"": 1 
			}
		},
		{
			""Settings"": {
				""foo"": 666, 
				""baz"": 666 
			}
		}
	]
}";
        return Observable.Return(config);
    }


    public void cache(KeyValuePair<string, string> kv)
    {
        configCache.Cache(kv.Key, kv.Value);
        Debug.Log("Cached config: " + kv.Key);
    }

    public IObservable<WWW> ConfigChannel()
    {
        return channels.configChannel();
    }

    protected IObservable<string> configMessages()
    {
        return channels.configChannel()
            .Select(www => www.text);
    }
    /// <summary>
    /// Emits one parsed list for each response on the config channel, using the response body text
    /// as the payload.
    /// </summary>
    public IObservable<List<KeyValuePair<string, string>>> Configs()
    {
        return configMessages()
            .Select(text => parseConfig(text));
    }

    /// <summary>
    /// ActivateFetched runs first so that Keys and GetValue read the most recently fetched values
    /// instead of the previously active ones.
    /// </summary>
    public List<KeyValuePair<string, string>> parseConfigsFromFirebase()
    {
        Firebase.RemoteConfig.FirebaseRemoteConfig.ActivateFetched();
        var keysIEnumerable = Firebase.RemoteConfig.FirebaseRemoteConfig.Keys;
        Debuggable.debug(this, "FIREBASECONFIGS: " + keysIEnumerable.Count());
        var messages = keysIEnumerable
            .Select(key => Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(key).StringValue)
            .Select(raw => JSONObject.Create(raw))
            .ToList();
        return configs(messages)
            .Concat(gameSettings(messages))
            .ToList();
    }


    public List<KeyValuePair<string, string>> parseConfig(string content)
    {
        var j = JSONObject.Create(content);
        var messages = JSONExtracting
            .asJSONObject(j, "content", JSONObject.Type.ARRAY)
            .list;
        return configs(messages)
            .Concat(gameSettings(messages))
            .ToList();
    }

    /// <summary>
    /// The Settings objects are reversed before being merged into an empty object, so they are
    /// merged in the opposite order of arrival. The entry is added only when the merged object has
    /// at least one field, so with no Settings messages the result is empty.
    /// </summary>
    protected List<KeyValuePair<string, string>> gameSettings(List<JSONObject> messages){
        var result = new List<KeyValuePair<string, string>>();
        var settingsJSON = JSONObject.obj;
        messages.Select(m => JSONExtracting
                .asCustom(m, "Settings", e => e, () => null))
            .Where(m => m != null)
            .Reverse()
            .ToList()
            .ForEach(m => settingsJSON.Merge(m));
        if (settingsJSON.list.Count() > 0) { result.Add(new KeyValuePair<string, string>("Settings", settingsJSON.ToString())); }
        return result;
    }

    /// <summary>
    /// A message without a Config object contributes an empty dictionary and so adds nothing; the
    /// same key can appear more than once when several messages define it.
    /// </summary>
    protected List<KeyValuePair<string, string>> configs(List<JSONObject> messages)
    {
        return messages
            .SelectMany(message => JSONExtracting
                .asCustom(message, "Config", parseConfigs, () => new Dictionary<string, string>()))
            .ToList();
    }

    /// <summary>
    /// Escaped "\t" and "\n" sequences in each string value become real tab and newline characters,
    /// which keeps tables such as the hardcoded ingredients one readable. A null extraction skips
    /// its key. Any exception also skips only that key, for example Add throwing on a repeated key,
    /// which keeps the first value.
    /// </summary>
    public static Dictionary<string, string> parseConfigs(JSONObject j)
    {
        var dict = new Dictionary<string, string>();
        for (int i = 0; i < j.keys.Count; i++)
        {
            try
            {
                var key = j.keys[i];
                var value = JSONExtracting.asCustom(
                                j, key,
                                raw => raw.str.Replace("\\t", "\t").Replace("\\n", "\n"),
                                () => null);
                if (value != null) { dict.Add("Config/" + key, value); }
            }
            catch (Exception)
            {
                //Do not add to case of error.
            }
        }
        return dict;
    }
}
