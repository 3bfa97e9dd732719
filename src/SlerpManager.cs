/*
 * Fires a pooled SlerpParticle from a given point toward Target's current position, handing over
 * the duration, TargetAnimator and Trigger name; the three entry points differ only in which
 * SlerpParticle method they call and whether UiCamera is passed.
 */
using UnityEngine;

public class SlerpManager : MonoBehaviour {
  public Camera UiCamera;
  public Animator TargetAnimator;
  public Transform Target;
  public PoolManager Pool;
  public float time = 0.5f;
  public string Trigger = "Coinhit";

    public void SlerpFromHud(Vector3 fromWhere) {
    Pool.GetPooledComponent<SlerpParticle>().
    SlerpParticlesToUI(fromWhere, Target.position, time, TargetAnimator, Trigger, true, null);

  }

  public void SlerpFromWorld(Vector3 fromWhere) {
    Pool.GetPooledComponent<SlerpParticle>().
    SlerpParticlesToUI(fromWhere, Target.position, time, TargetAnimator, Trigger, UiCamera, true, null);

  }

  public void SlerpFromWorldToWorld(Vector3 fromWhere) {
    Pool.GetPooledComponent<SlerpParticle>().
      SlerpParticlesToWorld(fromWhere, Target.position, time, TargetAnimator, Trigger, UiCamera, true, null);

  }

}
