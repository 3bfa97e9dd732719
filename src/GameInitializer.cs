/// <summary>
/// Empty class, bound as a singleton and injected into the initialization manager.
/// </summary>
public class GameInitializer
{
}
