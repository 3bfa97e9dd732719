// Stands in for the cloud-save backend: one copy per player id, kept as a file under a folder on this machine.
using System;
using System.IO;
using System.Text.Json;

public class CloudCopy
{
    /// <summary>The uploader's game clock (UTC ticks) when it uploaded.</summary>
    public long SavedTicks { get; set; }
    public string Data { get; set; }
}

public static class CloudSaveStore
{
    /// <summary>CLOUD_SAVE_DIR, else a folder under the user's home.</summary>
    public static string Folder = Environment.GetEnvironmentVariable("CLOUD_SAVE_DIR")
        ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".cloud-save");

    /// <summary>Null when the player has no copy.</summary>
    public static CloudCopy Download(string playerId)
    {
        string path = PathOf(playerId);
        return File.Exists(path) ? JsonSerializer.Deserialize<CloudCopy>(File.ReadAllText(path)) : null;
    }

    public static void Upload(string playerId, CloudCopy copy)
    {
        Directory.CreateDirectory(Folder);
        File.WriteAllText(PathOf(playerId), JsonSerializer.Serialize(copy));
    }

    private static string PathOf(string playerId)
    {
        return Path.Combine(Folder, playerId + ".json");
    }
}
