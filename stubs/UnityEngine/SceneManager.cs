// Stand-in for Unity's scenes and assets: scene builders and prefabs/text assets registered by the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public class Scene
    {
        internal Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }

        public GameObject[] GetRootGameObjects() =>
            Engine.objects.Where(o => o.scene == this && o.transform.parent == null).ToArray();
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static Scene active;
        internal static AsyncOperation pending;

        /// <summary>Host side: build makes the scene's GameObjects with new GameObject, as the scene file would hold them.</summary>
        public static void Register(string name, Action build) => builders[name] = build;

        public static Scene GetActiveScene() => active;

        /// <summary>At once when no scene is loaded yet (the host's first load); else at the start of the next frame, as in Unity.</summary>
        public static void LoadScene(string sceneName)
        {
            if (active == null)
                Load(sceneName);
            else
                LoadSceneAsync(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => pending = new AsyncOperation { scene = sceneName };

        internal static void LoadPending()
        {
            var op = pending;
            pending = null;
            if (op == null)
                return;
            Load(op.scene);
            op.isDone = true;
        }

        /// <summary>Destroys the current scene, runs the builder with lifecycle suspended, then awakens the new scene.</summary>
        static void Load(string name)
        {
            if (active != null)
                foreach (var root in active.GetRootGameObjects())
                    Engine.DestroyNow(root);
            active = new Scene(name);
            Engine.suspended = true;
            try
            {
                builders[name]();
            }
            finally
            {
                Engine.suspended = false;
            }
            Engine.Awaken(active);
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation
    {
        internal string scene;

        public bool isDone { get; internal set; }
        public float progress => isDone ? 1 : 0;
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>Host side: stores an asset for Load (a GameObject already made a prefab with Engine.Prefab).</summary>
        public static void Register(string path, Object asset) => assets[path] = asset;

        public static Object Load(string path) => Load<Object>(path);

        /// <summary>
        /// The asset registered under path; else, for text, the file Resources/path.txt beside the program; else a blank
        /// placeholder of the asked type (missing art), a prefab when a GameObject is asked for. A fallback is kept for later loads.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            if (assets.TryGetValue(path, out var asset) && asset is T found)
                return found;
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)) && File.Exists(file))
                asset = new TextAsset(File.ReadAllText(file));
            else if (typeof(T).IsAssignableFrom(typeof(GameObject)))
                asset = Engine.Prefab(new GameObject(Path.GetFileName(path)));
            else
                asset = (Object)Activator.CreateInstance(typeof(T), true);
            return (T)(assets[path] = asset);
        }
    }
}
