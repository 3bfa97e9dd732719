/*
 * On enable, shows the player's current prestige money. After two seconds, it launches key
 * particles toward the location for the current sub-prestige index. It then sets the rolling text
 * to roll toward the total including the pending prestige reward.
 */
using Zenject;
using UnityEngine;
using Big;
using UniRx;
using System;

public class PrestigeKeyAmountManager: MonoBehaviour
{
    [Inject]
    private GameSettings Settings;

    [Inject]
    private PlayerData Player;

    [Inject]
    private PrestigeRunner Prestige;

    [SerializeField]
    private RollingTextManager m_keyText;

    [SerializeField]
    private SlerpManager m_keySlerp;

    [SerializeField]
    private Transform[] m_locations;

    protected void OnEnable()
    {
        // At most 10 particles are shown, however large the reward; the count is taken at enable
        // time, not when the delay fires.
        int slerpKeys = BigDouble.Min(Prestige.PrestigeMoneyAvailableFromPrestige.Value, 10).ToInt();
        m_keyText.SetValue(Player.PrestigeMoney.Value);
        Observable.Return(true).Delay(TimeSpan.FromSeconds(2))
        .TakeUntilDestroy(gameObject)
        .Subscribe(_ =>
        {
            KeyParticles(slerpKeys);
            m_keyText.SetTarget(Player.PrestigeMoney.Value + Prestige.PrestigeMoneyAvailableFromPrestige.Value);
        }).AddTo(this);
    }

    private void KeyParticles(int amount)
    {
        // Emits one particle every second frame, so 10 keys take 20 frames; m_locations needs an
        // entry for each sub-prestige index.
        Observable.IntervalFrame(2).Take(amount)
        .Subscribe(_ =>
        {
            m_keySlerp.SlerpFromHud(m_locations[Player.SubPrestigeIndex.Value].position);
        }).AddTo(this);
    }
}
