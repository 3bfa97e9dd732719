/*
 * Saves the game as JSON to a file under Unity's persistent data path and loads it back, keeping
 * one backup.
 */
using System;
using System.IO;
using UnityEngine;
using Zenject;

/// <summary>Writes the save to saveGame.idl under the persistent data path, the previous one kept as saveGameBak.idl.</summary>
public class SaveLoad
{
    private const string FILE = "/saveGame.idl";
    private const string BACKUP = "/saveGameBak.idl";

    [Inject] private BaseDataConverterImpl converter;
    [Inject] private TimeService time;

    public static string GetPersistentDataPath()
    {
        return Application.persistentDataPath;
    }

    public void Save(BaseData data, string reason)
    {
        string path = GetPersistentDataPath();
        // The time is stamped before serializing, so the saved file carries it.
        data.LastSavedTicks = time.NowTicks();
        // The current file is copied over the backup before the new write. If the write fails
        // partway, the previous save survives as the backup.
        if (File.Exists(path + FILE))
            File.Copy(path + FILE, path + BACKUP, true);
        File.WriteAllText(path + FILE, converter.ToJSON(data));
        Debug.Log("Saved: " + reason);
    }

    /// <summary>The save, else the backup, else null.</summary>
    public BaseData Load()
    {
        // The main file is tried first. The backup is read only if the main file is missing or
        // fails to load.
        foreach (string name in new[] { FILE, BACKUP })
        {
            string path = GetPersistentDataPath() + name;
            try
            {
                if (File.Exists(path))
                    return converter.FromJSON(File.ReadAllText(path));
            }
            catch (Exception e)
            {
                // A failed read or parse is logged and the next file is tried. Null comes back
                // only if neither file loads.
                Debug.LogError("Can't load " + path + ": " + e.Message);
            }
        }
        return null;
    }
}
