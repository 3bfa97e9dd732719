using UniRx;

/// <summary>Rewards to fly to the HUD as particles.</summary>
public class VisualRewardRunner
{
    public Subject<RewardGiven> RewardGiven = new Subject<RewardGiven>();
}
