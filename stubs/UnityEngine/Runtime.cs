// Stand-in for UnityEngine's runtime services: Time, Application, Debug, Input, Random, Mathf, Screen, WWW, attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }

        /// <summary>Kept as set; the frame clock runs at 1/60 s a frame regardless.</summary>
        public static float timeScale { get; set; } = 1;

        internal static void Set(int frame)
        {
            frameCount = frame;
            time = unscaledTime = frame / 60f;
            deltaTime = frame == 0 ? 0 : 1 / 60f;
        }
    }

    public static class Application
    {
        /// <summary>Every URL the game asked the OS to open, in order.</summary>
        public static readonly List<string> OpenedURLs = new List<string>();

        /// <summary>The folder named by GAME_DATA_DIR (read at each access), else ~/.local/share/citybuilder; made if missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "citybuilder");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>The game's version from the build file (Game.csproj Version).</summary>
        public static string version =>
            typeof(Application).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion.Split('+')[0];

        public static NetworkReachability internetReachability =>
            NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

        public static int targetFrameRate { get; set; }

        /// <summary>The link the game was last launched with (Engine.LaunchUrl), "" when none.</summary>
        public static string absoluteURL { get; private set; } = "";

        public static event Action<string> deepLinkActivated;

        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
            Debug.Log("OpenURL " + url);
        }

        internal static void Launch(string url)
        {
            absoluteURL = url;
            deepLinkActivated?.Invoke(url);
        }

        internal static void Reset()
        {
            OpenedURLs.Clear();
            MobileNativeMessage.Current = null;
            absoluteURL = "";
            deepLinkActivated = null;
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Debug
    {
        /// <summary>Silences Log and LogWarning; errors are always written (to stderr).</summary>
        public static bool Silent;

        public static void Log(object message)
        {
            if (!Silent)
                Console.Error.WriteLine(message);
        }

        public static void LogWarning(object message) => Log("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => LogError(exception);
    }

    public static class Mathf
    {
        public static float Max(float a, float b) => Math.Max(a, b);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    /// <summary>Seeded, so every run (and every Engine.Reset) draws the same numbers.</summary>
    public static class Random
    {
        internal static System.Random rng = new System.Random(0);

        public static int Range(int min, int max) => rng.Next(min, max);
    }

    public static class Input
    {
        /// <summary>No touches unless the host sets some or presses an object (Engine.Click/Hold).</summary>
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        internal static bool held;

        /// <summary>After each frame, as Unity reports a finger: Began turns Stationary while held, else Ended; Ended is gone.</summary>
        internal static void NextFrame()
        {
            if (touches.Length == 0)
                return;
            if (touches[0].phase == TouchPhase.Ended)
                touches = new Touch[0];
            else if (touches[0].phase == TouchPhase.Began)
                touches[0].phase = held ? TouchPhase.Stationary : TouchPhase.Ended;
        }
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class AndroidJNIHelper
    {
        public static bool debug { get; set; }
    }

    /// <summary>A real HTTP GET, finished inside the constructor (so within the frame), 2 s timeout; a failure sets error.</summary>
    public class WWW
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(2) };

        public WWW(string url)
        {
            try
            {
                using var response = http.Send(new HttpRequestMessage(HttpMethod.Get, url));
                text = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
                if (!response.IsSuccessStatusCode)
                    error = $"{(int)response.StatusCode} {response.ReasonPhrase}";
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public string text { get; } = "";
        public string error { get; }
        public bool isDone => true;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }

        public Type m_Type0;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    /// <summary>Orders Awake/OnEnable/Start/Update: lower first, default 0.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultExecutionOrder : Attribute
    {
        public DefaultExecutionOrder(int order)
        {
            this.order = order;
        }

        public int order { get; }
    }
}
