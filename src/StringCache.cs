using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Remote configs by key ("Settings", "Config/&lt;table&gt;"), kept in one file under the persistent
/// data path that every instance shares; a key not cached reads the text resource of that path.
/// The file is read once per path and kept in memory.
/// </summary>
public class StringCache
{
    private static readonly Dictionary<string, Dictionary<string, string>> loaded = new Dictionary<string, Dictionary<string, string>>();

    private static string file => SaveLoad.GetPersistentDataPath() + "/configCache.json";

    private static Dictionary<string, string> read()
    {
        var path = file;
        if (!loaded.TryGetValue(path, out var all))
            loaded[path] = all = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
        return all;
    }

    public void Cache(string key, string value)
    {
        var all = read();
        all[key] = value;
        File.WriteAllText(file, JsonSerializer.Serialize(all));
    }

    public string Get(string key)
    {
        return read().TryGetValue(key, out var value) ? value : Resources.Load<TextAsset>(key).text;
    }

    public void Empty()
    {
        loaded.Remove(file);
        File.Delete(file);
    }
}
