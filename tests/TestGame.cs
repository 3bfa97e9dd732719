using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the example does, in a fresh data folder.</summary>
public static class TestGame
{
    public static DiContainer Start(string dataDir = null)
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir ?? NewDataDir());
        Debug.Silent = true;
        Engine.Reset();
        Scenes.Register();
        SceneManager.LoadScene("Initialize");
        for (var i = 0; i < 1800 && SceneManager.GetActiveScene().name != "Main"; i++)
            Engine.Step();
        Engine.Step();
        return SceneContext.Current.Container;
    }

    public static string NewDataDir() => Directory.CreateTempSubdirectory("game").FullName;

    public static GameObject Find(string path)
    {
        var names = path.Split('/');
        foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            var t = root.name == names[0] ? root.transform : null;
            for (var i = 1; t != null && i < names.Length; i++)
                t = t.Find(names[i]);
            if (t != null)
                return t.gameObject;
        }
        return null;
    }
}
