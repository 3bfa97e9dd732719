// Stands in for the Spine runtime: skeleton data lists named animations; the animation state plays them by name and reports completion.
using System;
using System.Collections.Generic;
using UniRx;

namespace Spine
{
    public class Animation
    {
        public string name { get; }
        public float Duration { get; }

        public Animation(string name, float duration)
        {
            this.name = name;
            Duration = duration;
        }
    }

    public class SkeletonData
    {
        public List<Animation> Animations { get; } = new List<Animation>();

        public Animation FindAnimation(string animationName) => Animations.Find(a => a.name == animationName);
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        internal IDisposable completion;
    }

    public class AnimationState
    {
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

        readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();
        readonly Func<SkeletonData> data;

        /// <summary>data: where durations come from; an animation it lacks (missing art) plays for one frame.</summary>
        public AnimationState(Func<SkeletonData> data)
        {
            this.data = data;
        }

        /// <summary>Fired when a non-looping animation has played to its end.</summary>
        public event CompleteDelegate Complete;

        public TrackEntry GetCurrent(int trackIndex) => tracks.GetValueOrDefault(trackIndex);

        /// <summary>Replaces what plays on the track; the replaced animation never completes.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            GetCurrent(trackIndex)?.completion?.Dispose();
            var entry = new TrackEntry
            {
                Animation = data()?.FindAnimation(animationName) ?? new Animation(animationName, 0)
            };
            tracks[trackIndex] = entry;
            if (!loop)
            {
                var end = entry.Animation.Duration > 0
                    ? Observable.Timer(TimeSpan.FromSeconds(entry.Animation.Duration))
                    : Observable.TimerFrame(1);
                entry.completion = end.Subscribe(_ => Complete?.Invoke(this, trackIndex, 1));
            }
            return entry;
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonDataAsset : UnityEngine.Object
    {
        readonly SkeletonData data = new SkeletonData();

        /// <summary>The same data every call; the host adds the animations the art would hold.</summary>
        public SkeletonData GetSkeletonData(bool quiet) => data;
    }

    public class SkeletonAnimation : UnityEngine.MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public AnimationState state;

        public SkeletonAnimation()
        {
            state = new AnimationState(() => skeletonDataAsset?.GetSkeletonData(false));
        }
    }
}
