// The host: does Unity's part for the game. Loads Initialize, runs frames until Main has loaded (or 30 s of game
// time), then turns typed lines into player input: click/hold/call/wait/show/url/pause/resume/quit. Paths are GameObject
// names joined by '/', from a scene root (the root's own name may be left out).
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    static void Main()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // The game's time server on this machine, unless one answers there already; NO_TIME_SERVER=1 leaves it stopped.
        if (Environment.GetEnvironmentVariable("NO_TIME_SERVER") == null)
            try
            {
                new TimeServer();
            }
            catch (HttpListenerException)
            {
            }
        Scenes.Start();
        string line;
        while ((line = Console.ReadLine()?.Trim()) != null && line != "quit")
            try
            {
                Execute(line.Split(' ', 4, StringSplitOptions.RemoveEmptyEntries));
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
        // The OS pauses an app before it closes it.
        UniRx.EngineHooks.ApplicationPause(true);
    }

    /// <summary>Each command but show runs at least one frame after acting.</summary>
    static void Execute(string[] words)
    {
        switch (words.FirstOrDefault())
        {
            case null:
                return;
            case "show":
                Show(words.Length > 1 ? words[1] : null);
                return;
            case "click" when words[1] == "NativeDialog" && MobileNativeMessage.Current != null:
                MobileNativeMessage.Current.Press();
                break;
            case "click":
                Press(words[1], Engine.Click);
                break;
            case "hold":
                Press(words[1], go => Engine.Hold(go, words.Length > 2 ? float.Parse(words[2]) : 1));
                break;
            case "call":
                Call(Find(words[1]), words[2], words.Length > 3 ? words[3] : null);
                break;
            case "wait":
                Engine.Run(float.Parse(words[1]));
                break;
            case "url":
                Engine.LaunchUrl(words[1]);
                break;
            case "pause":
            case "resume":
                UniRx.EngineHooks.ApplicationPause(words[0] == "pause");
                break;
            default:
                Console.WriteLine("error: unknown command " + words[0]);
                return;
        }
        Engine.Step();
    }

    static GameObject Find(string path)
    {
        var roots = SceneManager.GetActiveScene().GetRootGameObjects();
        var head = path.Split('/')[0];
        var found = roots.Where(r => r.name == head).Select(r => head == path ? r.transform : r.transform.Find(path.Substring(head.Length + 1)))
            .Concat(roots.Select(r => r.transform.Find(path)))
            .FirstOrDefault(t => t != null);
        return found != null ? found.gameObject : throw new ArgumentException("no object at " + path);
    }

    static void Press(string path, Func<GameObject, bool> press)
    {
        if (!press(Find(path)))
            Console.WriteLine("error: " + path + " is not active");
    }

    /// <summary>Component.Method [ARG]: a method of the named component, as a button bound to it in the inspector calls it.</summary>
    static void Call(GameObject go, string member, string arg)
    {
        var type = member.Split('.')[0];
        var name = member.Substring(type.Length + 1);
        var target = go.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == type)
            ?? throw new ArgumentException($"no {type} on {go.name}");
        var method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == (arg == null ? 0 : 1))
            ?? throw new ArgumentException($"no method {member}" + (arg == null ? "()" : "(arg)"));
        var parameter = method.GetParameters().FirstOrDefault()?.ParameterType;
        var args = arg == null ? null : new[] { parameter.IsEnum ? Enum.Parse(parameter, arg, true) : Convert.ChangeType(arg, parameter) };
        var result = method.Invoke(target, args);
        if (method.ReturnType != typeof(void))
            Console.WriteLine(result);
    }

    /// <summary>The active hierarchy with texts, slider values, toggles, buttons, last animator triggers, and an open native dialog.</summary>
    static void Show(string path)
    {
        foreach (var root in path == null ? SceneManager.GetActiveScene().GetRootGameObjects() : new[] { Find(path) })
            if (root.activeInHierarchy)
                Print(root, 0);
            else
                Console.WriteLine(root.name + " (inactive)");
        if (MobileNativeMessage.Current is { } dialog)
            Console.WriteLine($"NativeDialog \"{dialog.Title}\" \"{dialog.Message}\" [{dialog.Button}]");
    }

    static void Print(GameObject go, int depth)
    {
        Console.WriteLine(new string(' ', 2 * depth) + go.name + string.Concat(go.GetComponents<Component>().Select(Describe)));
        foreach (Transform child in go.transform)
            if (child.gameObject.activeSelf)
                Print(child.gameObject, depth + 1);
    }

    static string Describe(Component c) => c switch
    {
        Text t => $" \"{t.text?.Replace("\n", "\\n")}\"",
        Slider s => $" slider={s.value:0.###}",
        Toggle t => $" toggle={(t.isOn ? "on" : "off")}" + Locked(t),
        Button b => " button" + Locked(b),
        InputField f => $" input=\"{f.text}\"",
        Dropdown d => $" dropdown={d.value}",
        Animator a when a.lastTrigger != null => " trigger=" + a.lastTrigger,
        _ => ""
    };

    static string Locked(Selectable s) => s.interactable ? "" : " (not interactable)";
}
