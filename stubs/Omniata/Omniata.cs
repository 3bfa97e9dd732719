// Stands in for the Omniata analytics/engagement SDK: launching sets its addresses, which name no server.

namespace OmniataSDK
{
    public class Omniata
    {
        public enum LogLevel
        {
            DEBUG,
            SILENT
        }

        /// <summary>Null until appDidLaunch; then the org's paths, with no host: nothing serves them.</summary>
        public static string engagerUrl, analyzerUrl;
        public static Omniata Instance { get; } = new Omniata();

        public void appDidLaunch(string apiKey, string userId, string org, LogLevel logLevel)
        {
            engagerUrl = "omniata/" + org + "/channel?";
            analyzerUrl = "omniata/" + org + "/event?";
        }
    }
}
