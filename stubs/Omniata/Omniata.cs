// Stands in for the Omniata analytics/engagement SDK: launching sets its local addresses.

namespace OmniataSDK
{
    public class Omniata
    {
        public enum LogLevel
        {
            DEBUG,
            SILENT
        }

        /// <summary>Null until appDidLaunch; then addresses on this machine (nothing serves them unless the host does).</summary>
        public static string engagerUrl, analyzerUrl;
        public static Omniata Instance { get; } = new Omniata();

        public void appDidLaunch(string apiKey, string userId, string org, LogLevel logLevel)
        {
            engagerUrl = "http://127.0.0.1/omniata/" + org + "/channel?";
            analyzerUrl = "http://127.0.0.1/omniata/" + org + "/event?";
        }
    }
}
