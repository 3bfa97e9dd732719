using UnityEngine;

public static class Debuggable
{
    /// <summary>Logs the message prefixed with the type of the object that logs it.</summary>
    public static void debug(this object self, string message)
    {
        Debug.Log("[" + self.GetType().Name + "] " + message);
    }
}
