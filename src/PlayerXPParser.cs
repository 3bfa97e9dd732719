/*
 * Turns two tab-separated resources into lookup tables: "player_xp" rows become an ordered list of
 * levels, and "xp_sources" rows become a map from source enum to XP amount. Both methods read
 * through TSVParser.parser and skip the first row as a header.
 */
using System.Collections.Generic;
using System.Linq;

public static class PlayerXPParser
{
	public static List<PlayerXpLevel> parseLevels()
	{
		IEnumerable<string[]> skipFirst = TSVParser.parser.parseResource("player_xp").Skip(1);
		IEnumerable<PlayerXpLevel> asPlayerXp = skipFirst.Select(xp => new PlayerXpLevel(long.Parse(xp[0]), xp[1]));
		return asPlayerXp.ToList();
	}
	
	public static Dictionary<PlayerXpSource, int> ParseXPSources()
	{
		IEnumerable<string[]> skipFirst = TSVParser.parser.parseResource("xp_sources").Skip(1);
		Dictionary<PlayerXpSource, int> result = new Dictionary<PlayerXpSource, int>();
		foreach( string[] sourceSpecification in skipFirst )
		{
			PlayerXpSource theEnum = TSVExtracting.asEnum<PlayerXpSource>(sourceSpecification, 0, TSVExtracting.toError<PlayerXpSource>(sourceSpecification));
			// The second column is split on "X" and only the part after the first X is used, so
			// "5X20" yields 20; a missing part goes to the fallback built by toError.
			string[] basePerUpgrades = sourceSpecification[1].Split("X".ToCharArray());
			int xpPerLevels = TSVExtracting.asInt(basePerUpgrades, 1, TSVExtracting.toError<int>(basePerUpgrades) );
			// Dictionary.Add throws if two rows name the same enum value.
			result.Add(theEnum, xpPerLevels);
		}
		return result;
	}
}
