using System;
using UniRx;
using Zenject;

/// <summary>
/// The player's level from experience (player_xp) and the XP collects: each pays its source's XP
/// per level (xp_sources) times the player level and flies to the HUD.
/// </summary>
public class PlayerXpRunner
{
    [Inject] private PlayerData player;
    [Inject] private UIState uiState;

    public ReadOnlyReactiveProperty<int> PlayerLevel;
    public Subject<PlayerXpCollect> XpCollects = new Subject<PlayerXpCollect>();

    [Inject]
    private void Init()
    {
        var levels = PlayerXPParser.parseLevels();
        var sources = PlayerXPParser.ParseXPSources();
        PlayerLevel = player.Experience.Select(_ => PlayerData.GetXpLevel(player, levels)).ToReadOnlyReactiveProperty();
        XpCollects.Subscribe(collect =>
        {
            int xp;
            sources.TryGetValue(collect.Source, out xp);
            player.Experience.Value += xp * Math.Max(1, PlayerLevel.Value);
            uiState.FlyingXp.OnNext(new FlyingResource(collect.From, flyType: collect.FlyType));
        });
    }
}
