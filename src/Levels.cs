using System.Collections.Generic;
using System.Linq;

/// <summary>A row of the milestone_levels table: reaching power level `level` multiplies the lot's profit.</summary>
public class MilestoneLevel
{
    public long level;
    public float multiplier;
}

/// <summary>Lookups in milestones sorted by ascending level.</summary>
public static class MilestoneLevelExt
{
    /// <summary>The first milestone above level, or null.</summary>
    public static MilestoneLevel next(this IEnumerable<MilestoneLevel> milestones, long level)
    {
        return milestones.FirstOrDefault(m => m.level > level);
    }

    /// <summary>The last milestone at or below level, or null.</summary>
    public static MilestoneLevel previous(this IEnumerable<MilestoneLevel> milestones, long level)
    {
        return milestones.LastOrDefault(m => m.level <= level);
    }
}

/// <summary>A row of the blueprint_levels table: a building reaches StructureLevel with BlueprintRequirement blueprints.</summary>
public class BluePrintLevel
{
    public int StructureLevel;
    public int BlueprintRequirement;
    public float ProfitMultiplier;
    public int VisualLevel;
    public int PreviousVisual;
    public bool Platinum;

    /// <summary>Icon level of the `...Lvl&lt;level&gt;` resource paths.</summary>
    public int CurrentVisualLevel()
    {
        return VisualLevel;
    }

    /// <summary>Icon level of the structure level before this one.</summary>
    public int PreviousVisualLevel()
    {
        return PreviousVisual;
    }
}

public static class BluePrintLevelExt
{
    public static bool isPlatinumLevel(this BluePrintLevel level)
    {
        return level.Platinum;
    }
}

/// <summary>A row of the player_xp table: the experience that reaches a player level, and its reward string.</summary>
public class PlayerXpLevel
{
    public long level;
    public string reward;

    public PlayerXpLevel(long level, string reward)
    {
        this.level = level;
        this.reward = reward;
    }
}
