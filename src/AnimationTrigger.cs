/*
 * Serializable inspector rule: event eventName moves fromState to toState.
 */
using System;

[Serializable]
public class AnimationTrigger {
  public string fromState;
  public string toState;
  public string eventName;
}
