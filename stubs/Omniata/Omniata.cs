// Stands in for the Omniata analytics/engagement SDK: launching sets its local addresses; events are recorded.
using System.Collections.Generic;

namespace OmniataSDK
{
    public class Omniata
    {
        public enum LogLevel
        {
            DEBUG,
            SILENT
        }

        public record Event(string Type, Dictionary<string, string> Parameters);

        /// <summary>Null until appDidLaunch; then addresses on this machine (nothing serves them unless the host does).</summary>
        public static string engagerUrl, analyzerUrl;
        public static Omniata Instance { get; } = new Omniata();
        public static readonly List<Event> Events = new List<Event>();

        /// <summary>Records the launch as the SDK's load event ("om_load").</summary>
        public void appDidLaunch(string apiKey, string userId, string org, LogLevel logLevel)
        {
            engagerUrl = "http://127.0.0.1/omniata/" + org + "/channel?";
            analyzerUrl = "http://127.0.0.1/omniata/" + org + "/event?";
            Track("om_load", new Dictionary<string, string> { ["api_key"] = apiKey, ["uid"] = userId });
        }

        public void Track(string eventType, Dictionary<string, string> parameters)
        {
            Events.Add(new Event(eventType, parameters));
        }
    }
}
