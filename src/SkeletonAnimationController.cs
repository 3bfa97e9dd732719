/*
 * Runs a small state machine over a Spine skeleton: each state name maps to a clip, and named
 * events move between states through trigger tables. Each state change plays the mapped clip on
 * track 0, while Spine's complete callback and OnEnable feed events into SetTrigger. OnValidate
 * checks the inspector setup against the skeleton data.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using UniRx;
using Zenject;
using Spine;
using Spine.Unity;
using System.Collections.Generic;

[RequireComponent(typeof(SkeletonAnimation))]
public class SkeletonAnimationController : MonoBehaviour {
  public static readonly string EVENT_COMPLETE = "Complete";
  private SkeletonAnimation animation;

  // STATES
  public StringReactiveProperty state;
  public Animations[] animations;
  private Dictionary<string, Animations> _animations;

  // TRIGGERS
  public AnimationTrigger[] triggers;
  private Dictionary<string, Dictionary<string, string>> _triggers;

  public bool debug;

  private void Awake() {
    animation = GetComponent<SkeletonAnimation>();
    _animations = animations.ToDictionary(a => a.state, a => a);
    // Maps each event name to its fromState-to-toState table; a repeated state name, or a repeated
    // event and fromState pair, makes ToDictionary throw.
    _triggers = RXExt.ToSet(triggers.Select(t => t.eventName)).ToDictionary(eventName => eventName, eventName =>
          triggers.Where(t => t.eventName == eventName).ToDictionary(t => t.fromState, t => t.toState));
  }

  private void Start () {
    // States with no Animations entry are ignored. Subscribing also plays the current state, so a
    // state set by Entry in OnEnable, which runs before Start, still plays.
    state.Where(s => _animations.ContainsKey(s)).Select(s => _animations[s]).Subscribe(a => playClip(a)).AddTo(this);
    // Listen for animation complete events
    animation.state.Complete += (Spine.AnimationState a, int b, int c) => SetTrigger(EVENT_COMPLETE);
  }

  private void playClip(Animations a) {
    if (debug) {
      Debuggable.debug(this, "Playing: " + a.state + ", loop: " + a.loop + ", clip: " + a.clip);
    }
    animation.state.SetAnimation(0, a.clip, a.loop);
  }

  public void SetTrigger(string name) {
    var target = this.target(name, state.Value);
    if (debug) {
      var targetDesc = (target != null) ? ", target: " + target : ", No target.";
      Debuggable.debug(this, "Triggered: " + name + ", state: " + state.Value + targetDesc);
    }
    if (target != null) {
      // Forcing the notification replays the clip even when the target equals the current state.
      state.SetValueAndForceNotify(target);
    }
  }
  
  private string target(string evt, string state) {
    if (!_triggers.ContainsKey(evt)) return null;
    var triggers = _triggers[evt];
    // An exact fromState wins, and an empty fromState matches any other state. With Complete
    // triggers attack to idle and empty to walk, attack gives idle and jump gives walk.
    return !triggers.ContainsKey(state) ? (!triggers.ContainsKey(string.Empty) ? null : triggers[string.Empty]) : triggers[state];
  }

  public void SetState(string name) {
    // A plain assignment, so setting the current state again does not replay its clip.
    state.Value = name;
  }
  
  public void OnEnable() {
    SetTrigger("Entry");
  }
  
  public void OnValidate() {
    var animation = GetComponent<SkeletonAnimation>();
    var skeletonData = animation.skeletonDataAsset.GetSkeletonData(true);
    var animationClips = skeletonData.Animations.Select(a => a.name).ToSet();

    animations.Where(a => !animationClips.Contains(a.clip)).ToList().ForEach(missing => {
      UnityEngine.Debug.LogError(gameObject.path() + ": " + missing.state + " clip is not present in SkeletonAnimation: " + missing.clip);
    });

    var states = animations.Select(a => a.state).ToSet();

    triggers.Where(t => t.fromState != string.Empty).Where(t => !states.Contains(t.fromState)).ToList().ForEach(missing => {
      UnityEngine.Debug.LogError(gameObject.path() + ": Invalid fromState in trigger: " + missing.fromState);
    });

    triggers.Where(t => !states.Contains(t.toState)).ToList().ForEach(missing => {
      UnityEngine.Debug.LogError(gameObject.path() + ": Invalid toState in trigger: " + missing.toState);
    });
  }
}
