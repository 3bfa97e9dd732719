// Stands in for the Fabric Crashlytics plugin: keeps the user identifier it is given.
namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static string UserIdentifier { get; private set; }

        public static void SetUserIdentifier(string identifier)
        {
            UserIdentifier = identifier;
        }
    }
}
