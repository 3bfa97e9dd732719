// Stands in for Firebase Analytics: keeps the user id it is given, records logged events and prints them.
using System.Collections.Generic;

namespace Firebase.Analytics
{
    public record Parameter(string Name, string Value);

    public static class FirebaseAnalytics
    {
        public record Event(string Name, Parameter[] Parameters);

        public static string UserId { get; private set; }
        public static readonly List<Event> Events = new List<Event>();

        public static void SetUserId(string userId)
        {
            UserId = userId;
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Events.Add(new Event(name, parameters));
            UnityEngine.Debug.Log("Firebase event " + name + ": " + string.Join(", ", System.Array.ConvertAll(parameters, p => p.Name + "=" + p.Value)));
        }
    }
}
