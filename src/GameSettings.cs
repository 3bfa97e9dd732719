using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using Big;
using UnityEngine;

/// <summary>Tunable settings: the defaults here, overlaid by the remote "Settings" JSON.</summary>
public class GameSettings
{
    public bool DebugBuild = false;
    /// <summary>GET &lt;url&gt;?t=&lt;ticks&gt; answers the server's UTC ticks.</summary>
    public string TimeServiceUrl = "http://127.0.0.1:8642/time";
    public string MinimumSupportedVersion = "1.0";
    public string AndroidUpdateUrl = "market://details?id=com.example.idlecity";
    public int OmniataChannelConfigId = 1;
    public OmniataSettings Omniata = new OmniataSettings();
    /// <summary>Seconds.</summary>
    public float TaxbreakDuration = 4 * 3600;
    public int InstaFixMinimumPrice = 5;
    public int FirstPrestigeNumberForReview = 3;
    public int DelayInPrestigesForReview = 5;
    public float OfferDelaySecs = 30;
    public float GiftMinCoins = 100;
    public float GiftMinLove = 1;
    public int PrestigeProfitMultiplierBasePercentage = 2;
    public BigDouble CoinUpgradeInitialCost = 100;
    public float CoinUpgradeCostMultiplier = 3;
    public BigDouble LoveUpgradeInitialCost = 10;
    public float LoveUpgradeCostMultiplier = 2;
    /// <summary>Gem price of a character reroll by the keys spent on it.</summary>
    public AnimationCurve KeysToGems = new AnimationCurve(new Keyframe(0, 1), new Keyframe(100, 10), new Keyframe(10000, 200));

    /// <summary>
    /// Sets every field named by a key of json to its value, on defaults itself; unknown keys are
    /// skipped and a value of the wrong type throws before any field is set.
    /// </summary>
    public static GameSettings JSONToSettings(JSONObject json, GameSettings defaults)
    {
        var options = new JsonSerializerOptions { IncludeFields = true };
        var values = new List<(FieldInfo field, object value)>();
        foreach (var kv in JsonNode.Parse(json.ToString()).AsObject())
        {
            var field = typeof(GameSettings).GetField(kv.Key);
            if (field != null)
                values.Add((field, field.FieldType == typeof(BigDouble) ? (BigDouble)(double)kv.Value : kv.Value.Deserialize(field.FieldType, options)));
        }
        foreach (var (field, value) in values)
            field.SetValue(defaults, value);
        return defaults;
    }
}

public class OmniataSettings
{
    public string Org = "example";
    public string ApiKeyAndroidDev = "dev-key";
    public string ApiKeyAndroidLive = "live-key";
}
