// Stands in for the Facebook SDK for Unity: initialises at once, restoring the login kept on the device (the user
// FB_USER_ID names; none: not logged in); else only a test logs in.
namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public static class FB
    {
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        public static void Init(InitDelegate onInitComplete)
        {
            var saved = System.Environment.GetEnvironmentVariable("FB_USER_ID");
            if (!string.IsNullOrEmpty(saved))
                AccessToken.CurrentAccessToken = new AccessToken { UserId = saved };
            onInitComplete();
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>Test-only: logs the given Facebook user in, as a successful login dialog would.</summary>
        public static void TestLogIn(string userId)
        {
            AccessToken.CurrentAccessToken = new AccessToken { UserId = userId };
        }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string UserId { get; internal set; }
    }
}
