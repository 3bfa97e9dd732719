using System;
using System.Globalization;

/// <summary>Effect of an upgrade item, written "&lt;type&gt;X&lt;multiplier&gt;" in the upgrade tables, e.g. profitX2.</summary>
public class Booster
{
    public BoosterType Type;
    public float Multiplier;

    public static Booster parseBooster(string raw)
    {
        string[] parts = raw.Split('X');
        return new Booster
        {
            Type = (BoosterType)Enum.Parse(typeof(BoosterType), parts[0]),
            Multiplier = float.Parse(parts[1], CultureInfo.InvariantCulture)
        };
    }
}
