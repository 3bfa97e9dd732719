using System.Collections.Generic;

/// <summary>Adds the game's common parameters to an analytics event of each service.</summary>
public interface GameAnalyticsParameters
{
    void AddFacebookParameters(Dictionary<string, object> p);
    void AddFlurryParameters(Dictionary<string, string> p);
    void AddFirebaseParameters(Dictionary<string, string> p);
    void AddOmniataParameters(Dictionary<string, string> p);
}
