using System;
using UnityEngine;

/// <summary>
/// Flies from one point to another in the given time, fires the target animator's trigger on arrival and
/// goes back to its pool. Positions are taken as given, so the camera passed for world-to-UI flights
/// changes nothing.
/// </summary>
public class SlerpParticle : MonoBehaviour
{
    private Vector3 from, to;
    private float duration, elapsed;
    private Animator target;
    private string trigger;
    private Action onDone;
    private bool flying;

    public void SlerpParticlesToUI(Vector3 from, Vector3 to, float time, Animator targetAnimator, string trigger, bool b, Action onDone = null)
    {
        Fly(from, to, time, targetAnimator, trigger, onDone);
    }

    public void SlerpParticlesToUI(Vector3 from, Vector3 to, float time, Animator targetAnimator, string trigger, Camera cam, bool b, Action onDone = null)
    {
        Fly(from, to, time, targetAnimator, trigger, onDone);
    }

    public void SlerpParticlesToWorld(Vector3 from, Vector3 to, float time, Animator targetAnimator, string trigger, Camera cam, bool b, Action onDone = null)
    {
        Fly(from, to, time, targetAnimator, trigger, onDone);
    }

    private void Fly(Vector3 from, Vector3 to, float time, Animator targetAnimator, string trigger, Action onDone)
    {
        this.from = from;
        this.to = to;
        duration = time;
        elapsed = 0;
        target = targetAnimator;
        this.trigger = trigger;
        this.onDone = onDone;
        flying = true;
        transform.position = from;
    }

    private void Update()
    {
        if (!flying) return;
        elapsed += Time.deltaTime;
        float k = Math.Min(elapsed / duration, 1f);
        // Eases out along the straight line, with an arc sideways that vanishes at both ends.
        float t = 1 - (1 - k) * (1 - k);
        float arc = 4 * k * (1 - k) * 0.25f;
        transform.position = new Vector3(from.x + (to.x - from.x) * t - (to.y - from.y) * arc,
            from.y + (to.y - from.y) * t + (to.x - from.x) * arc, from.z + (to.z - from.z) * t);
        if (k < 1) return;
        flying = false;
        target.SetTrigger(trigger);
        onDone?.Invoke();
        gameObject.SetActive(false);
    }
}
