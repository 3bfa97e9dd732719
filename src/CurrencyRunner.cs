/*
 * Animates a currency label counting from a reward's Before value up to its After value.
 * SetRollResourceText starts a roll, Update advances it each frame until the target is reached,
 * and ForceEnd jumps straight to the final value. All three share the m_roll fields and
 * m_rollingReward, which must be non-null whenever the label is formatted.
 */
using Big;
using UnityEngine;
using UnityEngine.UI;

public class CurrencyRunner : MonoBehaviour {

    [SerializeField]
    private Text VisualCurrencyText;

    private RewardGiven m_rollingReward;
    private bool m_roll;
    private BigDouble m_rollTarget = 0;
    private BigDouble m_rollValue = 0;
    private BigDouble m_rollSpeed = 0;

    public void SetupVisualCurrency( string s )
    {
        // just for the fist time.
        ResetRollSequenceVariables();
        VisualCurrencyText.text = s;
    }
    private void ResetRollSequenceVariables()
    {
        m_roll = false;
        m_rollTarget = 0;
        m_rollValue = 0;
        m_rollSpeed = 0;
        m_rollingReward = null;
    }
    public void SetRollResourceText( RewardGiven r )
    {
        // close previous trunk
        if (m_rollingReward != null) {
            m_rollValue = m_rollingReward.After;
            SetResourceText( m_rollValue );
        }
        m_rollingReward = r;
        m_rollTarget = r.After;
        m_rollValue = r.Before;
        // The rate is twice the gap per second, so a roll lasts about half a second: 100 to 300
        // gives 400 per second.
        m_rollSpeed = ( r.After - r.Before ) * 2f;
        SetResourceText(m_rollValue);
        m_roll = true;
    }
    public void ForceEnd() {
        if (m_rollingReward != null) {
            m_rollValue = m_rollingReward.After;
            SetResourceText(m_rollValue);
            // This formats before clearing, because SetResourceText reads m_rollingReward.
            ResetRollSequenceVariables();
        }
    }

    void Update()
    {
        if( m_roll && m_rollingReward != null ) {
            m_rollValue += m_rollSpeed * Time.deltaTime;
            m_rollValue = m_rollValue < m_rollTarget ? m_rollValue : m_rollTarget; // min
            SetResourceText( m_rollValue );
            if ( m_rollValue == m_rollTarget ) { 
                m_roll = false;
            }
        }
    }

    private void SetResourceText(BigDouble b)
    {
        VisualCurrencyText.text = RewardExt.isMultiplyReward(m_rollingReward.Reward) ? b.Floor(2).ToString(2) : b.ToInt().ToString();
    }
}
