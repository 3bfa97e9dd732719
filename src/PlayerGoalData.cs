using System.Collections.Generic;
using Big;

/// <summary>A row of the player_goals table (a tutorial goal); GoalText "None" hides the goal panel.</summary>
public class PlayerGoalData
{
    public string ID;
    public string GoalText;
    public PlayerGoalRequirement Requirement;
    public List<Reward> Rewards;
    public Menu CompletedPopup;
}

public class PlayerGoalRequirement
{
    public PlayerGoalTaskType Type;
    public BigDouble Amount;
}
