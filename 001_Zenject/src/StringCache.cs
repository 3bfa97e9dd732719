using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Remote configs by key ("Settings", "Config/&lt;table&gt;"), kept in one file under the persistent
/// data path that every instance shares; a key not cached reads the text resource of that path.
/// </summary>
public class StringCache
{
    private static string file => SaveLoad.GetPersistentDataPath() + "/configCache.json";

    private static Dictionary<string, string> read()
    {
        return File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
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
        File.Delete(file);
    }
}
