using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zenject;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the example does, in a fresh data folder; finds and works the screen.</summary>
public static class TestGame
{
    /// <summary>The start-up fetches remoteConfig (none: the fetch fails); beforeLoad runs on the reset engine, before the first scene.</summary>
    public static DiContainer Start(string dataDir = null, string remoteConfig = null, Action beforeLoad = null)
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir ?? NewDataDir());
        Environment.SetEnvironmentVariable("REMOTE_CONFIG_FILE", remoteConfig);
        Debug.Silent = true;
        Engine.Reset();
        beforeLoad?.Invoke();
        Scenes.Start();
        Environment.SetEnvironmentVariable("REMOTE_CONFIG_FILE", null);
        return SceneContext.Current.Container;
    }

    public static string NewDataDir() => Directory.CreateTempSubdirectory("game").FullName;

    /// <summary>Writes the remote config file (json) into dir.</summary>
    public static string RemoteConfig(string dir, string json)
    {
        var file = Path.Combine(dir, "remote.json");
        File.WriteAllText(file, json);
        return file;
    }

    /// <summary>The object at path below the scene root named root ("" for the root itself).</summary>
    public static GameObject Find(string path, string root = "Main")
    {
        var names = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
        foreach (var r in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            var t = r.name == root ? r.transform : null;
            for (var i = 0; t != null && i < names.Length; i++)
                t = t.Find(names[i]);
            if (t != null)
                return t.gameObject;
        }
        return null;
    }

    public static string Text(string path) => Find(path).GetComponent<Text>().text;

    public static bool Shown(string path) => Find(path).activeInHierarchy;

    public static void Click(string path) => Assert.True(Engine.Click(Find(path)));

    /// <summary>Collects the notifications shown from now on.</summary>
    public static List<string> Notes()
    {
        var notes = new List<string>();
        SceneContext.Current.Container.Resolve<UIState>().Notifications.Subscribe(notes.Add);
        return notes;
    }
}
