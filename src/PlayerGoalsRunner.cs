/// <summary>No members; the debug menu only takes it injected.</summary>
public class PlayerGoalsRunner
{
}
