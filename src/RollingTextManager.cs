/*
 * Animates a Text counting up toward a target. SetTarget sets the speed to twice the remaining
 * gap, so a roll takes about half a second. Update advances the value and clamps it at the target.
 * A decrease, or a first value while the -1 starting marker is still in place, is shown at once.
 */
using Big;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;

[RequireComponent(typeof(Text))]
public class RollingTextManager : MonoBehaviour
{
    private const float Duration = .5f;

    private Text m_text;
    private bool m_roll;
    [SerializeField]
    private bool m_big = true;
    private BigDouble m_rollTarget = 0L;
    /// <summary>
    /// The -1 start marks that no value has been shown yet, so the first SetTarget jumps straight
    /// to its value.
    /// </summary>
    private BigDouble m_rollValue = -1L;
    private BigDouble m_rollSpeed = 0L;

    [Inject]
    protected void Init()
    {
        m_text = GetComponent<Text>();
    }

    protected void Update()
    {
        if (!m_roll)
        {
            return;
        }

        // The speed is fixed by SetTarget. Going from 100 to 300 gives 400/s, so the target is
        // reached after about 0.5 s.
        m_rollValue += m_rollSpeed * Time.deltaTime;

        if (m_rollValue >= m_rollTarget)
        {
            m_rollValue = m_rollTarget;
            m_roll = false;
        }

        // m_big selects big-number formatting floored to 2 places; otherwise a whole number is
        // shown.
        m_text.text = m_big ? Big.BigString.ToString(m_rollValue.Floor(2), 2) : m_rollValue.ToLong().ToString();
    }

    public void SetValue(BigDouble value)
    {
        m_rollValue = value;
        m_rollTarget = value;
        m_text.text = m_big ? Big.BigString.ToString(m_rollValue.Floor(2), 2) : m_rollValue.ToLong().ToString();
    }

    public void AddToTarget(BigDouble value)
    {
        // Adds to the target rather than to the shown value, so additions made during a roll
        // accumulate.
        SetTarget(m_rollTarget + value);
    }

    public void SetTarget(BigDouble value)
    {
        m_rollTarget = value;
        // The speed is computed from the current value, so changing the target mid-roll still
        // finishes about 0.5 s later.
        m_rollSpeed = (m_rollTarget - m_rollValue) * 2d;

        // An equal target gives speed 0 with rolling on. Update then clamps at the target on the
        // next frame.
        if (m_rollValue < 0L || m_rollTarget < m_rollValue)
        {
            m_rollValue = value;
            m_text.text = m_big ? Big.BigString.ToString(m_rollValue.Floor(2), 2) : m_rollValue.ToLong().ToString();
            m_roll = false;
        }
        else
        {
            m_roll = true;
        }
    }
}
