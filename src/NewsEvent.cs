/// <summary>A row of the news_events table: a timed event lasting Minutes.</summary>
public class NewsEvent
{
    public NewsEventType NewsType;
    /// <summary>Profit multiplier of the bonus building (BonusBuilding events).</summary>
    public float BonusBuildingMultiplier;
    public float Minutes;
}
