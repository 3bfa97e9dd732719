/*
 * Sets a vehicle's diagonal facing trigger from its movement, sampling the transform position
 * every 0.1 seconds and comparing it with the sample from position.Previous().
 */
using System;
using UniRx;
using UnityEngine;

public class VehicleRotator : MonoBehaviour
{
    public SkeletonAnimationController animation;

    public static readonly string upRight = "UR";
    public static readonly string upLeft = "UL";
    public static readonly string downRight = "DR";
    public static readonly string downLeft = "DL";

    public void Awake()
    {
        var position = Observable.Interval(TimeSpan.FromSeconds(0.1)).Select(_ => transform.position);

        var tilt = position
            .CombineLatest(position.Previous(), (now, pre) =>
            {
                // Unmoved samples give null and are filtered out, so the last facing stays while
                // stopped; DistinctUntilChanged then fires a trigger only when the direction
                // changes.
                if (now.x == pre.x && now.y == pre.y) return null;

                var right = now.x > pre.x;
                var up = now.y > pre.y;

                if (up && right) return upRight;
                if (up) return upLeft;
                if (right) return downRight;
                return downLeft;
            })
            .Where(e => e != null)
            .DistinctUntilChanged();

        // AddTo(this) ends the subscription when this component's GameObject is destroyed.
        tilt.Subscribe(t =>
        {
            if (animation != null)
            {
                animation.SetTrigger(t);
            }
        }).AddTo(this);
    }
}
