using System.Linq;
using Zenject;

/// <summary>Blueprint counts to levels, from the blueprint_levels table.</summary>
public class BlueprintLevels
{
    [Inject] private Economies economies;

    /// <summary>The highest level the blueprints reach, the first one below every requirement.</summary>
    public BluePrintLevel CurrentLevel(int blueprints)
    {
        return economies.BluePrintLevels.LastOrDefault(l => l.BlueprintRequirement <= blueprints) ?? economies.BluePrintLevels[0];
    }

    /// <summary>The first level above those blueprints, the last one past the table.</summary>
    public BluePrintLevel NextLevel(int blueprints)
    {
        return economies.BluePrintLevels.FirstOrDefault(l => l.BlueprintRequirement > blueprints) ?? economies.BluePrintLevels.Last();
    }
}
