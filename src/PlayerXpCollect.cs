using UnityEngine;

/// <summary>XP earned from a source, flying from a position.</summary>
public class PlayerXpCollect
{
    public readonly Vector3 From;
    public readonly PlayerXpSource Source;
    public readonly FlyType FlyType;

    public PlayerXpCollect(Vector3 from, PlayerXpSource source, FlyType flyType)
    {
        From = from;
        Source = source;
        FlyType = flyType;
    }
}
