using System;
using UniRx;

/// <summary>
/// The save-level part of the player's data (PlayerData holds the game state); every public field
/// is saved.
/// </summary>
public abstract class BaseData
{
    public string playerId = Guid.NewGuid().ToString("N");
    /// <summary>Version of the save format; saves below 1 predate the config cache.</summary>
    public int dataVersion = 1;
    /// <summary>UTC ticks of the game's clock (TimeService) at the last write by SaveLoad.Save.</summary>
    public long LastSavedTicks;
    public long TicksPlayed;
    /// <summary>Null or empty means the default language.</summary>
    public string Language;
    public ReactiveProperty<bool> SoundsOn = new ReactiveProperty<bool>(true);
    public ReactiveProperty<bool> MusicOn = new ReactiveProperty<bool>(true);
    public ReactiveProperty<bool> CloudSyncConflict = new ReactiveProperty<bool>(false);
    public ReactiveProperty<bool> HasReviewed = new ReactiveProperty<bool>(false);
    public ReactiveProperty<string> FBId = new ReactiveProperty<string>(null);
    public ReactiveProperty<int> SessionNumber = new ReactiveProperty<int>(0);
    public int AdsInSession;
    public int AdsInLifetime;
    public int DaysRetained;
    public int PurchasesMade;
    public bool TuneIsOldUser;

    /// <summary>PlayerData hands on its creation time; nothing keeps it.</summary>
    protected BaseData(long nowUtcTicks)
    {
    }
}

/// <summary>A Facebook friend.</summary>
public class FBPlayer
{
    /// <summary>UTC ticks of the friend's last gift, 0 for none.</summary>
    public long GiftTimeStamp;
}
