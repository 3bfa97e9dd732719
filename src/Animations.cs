/*
 * Serializable inspector entry binding a state name to a Spine clip and loop flag.
 */
using System;

[Serializable]
public class Animations {
  public string state;
  public string clip;
  public bool loop;
}
