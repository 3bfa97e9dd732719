/*
 * Holds one player's game state as public fields, most wrapped in UniRx reactive properties and
 * collections so that subscribers see each change. Groups cover currencies and lifetime counters,
 * lot, building and character states, suitcases and upgrades, bundle offers, events and prestige
 * counters. The constructor hands the current UTC ticks to BaseData. Two static helpers work on a
 * loaded instance: one shifts stored timestamps back by an offset, and the other turns the
 * experience value into a level count from a table.
 */
using System.Collections.Generic;
using System.Linq;
using Big;
using UniRx;
using UnityEngine;

public class PlayerData : BaseData
{
    #region Friend Player Data

    /// <summary>
    /// Never initialized here, unlike the other collections. It must be assigned before
    /// CloudSaveOffsetAdjuster runs, because that method enumerates its Values.
    /// </summary>
    public Dictionary<string, FBPlayer> FBPlayers;

    #endregion

    #region Achievement Data  

    /// <summary> Keeps track of users consent on achievements services.</summary>
    public bool AchievementServicePermissionState; 

    #endregion

    #region Gift Data

    public int LifeTimeGiftsSent;
    public int LifeTimeGiftsOpened;
    /// <summary>
    /// A plain long, so changing it raises no notifications. CloudSaveOffsetAdjuster shifts it
    /// together with the reactive timestamps.
    /// </summary>
    public long GiftsPopUpTimeStamp;

    #endregion

    #region Prestige Related Variables

    public ReactiveProperty<BigDouble> Money = new ReactiveProperty<BigDouble>(0);
    public LongReactiveProperty Gems = new LongReactiveProperty(0);
    public ReactiveProperty<BigDouble> Love = new ReactiveProperty<BigDouble>(0);
    public ReactiveProperty<BigDouble> PrestigeMoney = new ReactiveProperty<BigDouble>(0);
    public ReactiveProperty<BigDouble> LifetimeMoney = new ReactiveProperty<BigDouble>(0);
    public ReactiveProperty<BigDouble> MoneyUntilPrestige = new ReactiveProperty<BigDouble>(0);
    public LongReactiveProperty LifetimeGems = new LongReactiveProperty(0);
    public ReactiveProperty<BigDouble> LifetimeLove = new ReactiveProperty<BigDouble>(0);
    public ReactiveProperty<BigDouble> LifetimePrestigeMoney = new ReactiveProperty<BigDouble>(0);
    public ReactiveProperty<BigDouble> LastPrestigeLifetimeLove = new ReactiveProperty<BigDouble>(0);
    public ReactiveProperty<BigDouble> KeysRequiredToPrestige = new ReactiveProperty<BigDouble>(-1);
    public IntReactiveProperty LifetimeSuitcasesFound = new IntReactiveProperty(0);
    public IntReactiveProperty LifetimeSuitcases = new IntReactiveProperty(0);
    public IntReactiveProperty LifetimeInvestments = new IntReactiveProperty(0);
    public IntReactiveProperty LifetimePowers = new IntReactiveProperty(0);
    public IntReactiveProperty LifetimeTaxbreaks = new IntReactiveProperty(0);
    public IntReactiveProperty LifetimeCarnivals = new IntReactiveProperty(0);
    public IntReactiveProperty LifetimeConstructed = new IntReactiveProperty(0);
    /// <summary>
    /// Declared as the generic ReactiveProperty&lt;int&gt; but holds an IntReactiveProperty
    /// instance, so both kinds of subscriber work on it.
    /// </summary>
    public ReactiveProperty<int> TutorialStep = new IntReactiveProperty(0);
    public ReactiveProperty<float> Experience = new ReactiveProperty<float>(0);

    #endregion

    #region Game State 

    public List<LotState> CityState = new List<LotState>();
    public List<BuildingState> BuildingStates = new List<BuildingState>();
    public List<CharacterState> CharacterStates = new List<CharacterState>();
    
    #endregion

    #region Invited Friends Data

    public LongReactiveProperty FriendsInvited = new LongReactiveProperty(0);

    #endregion

    #region Achievements

    public ReactiveCollection<string> UnlockedAchievementIDs = new ReactiveCollection<string>();
    public string AchievementPermissionAskedVersion = "none";

    #endregion

    #region Upgrade Variables

    public IntReactiveProperty CoinUpgrades = new IntReactiveProperty(0);
    public IntReactiveProperty LoveUpgrades = new IntReactiveProperty(0);
    public IntReactiveProperty BuildingsErected = new IntReactiveProperty(0);
    public FloatReactiveProperty TaxbreakTimer = new FloatReactiveProperty(0);
    public FloatReactiveProperty DurableTaxbreakMultiplier = new FloatReactiveProperty(1f);
    public IntReactiveProperty UnopenedSuitcases = new IntReactiveProperty(0);
    public IntReactiveProperty UnopenedSilverSuitcases = new IntReactiveProperty(0);
    public IntReactiveProperty UnopenedGoldenSuitcases = new IntReactiveProperty(0);
    public IntReactiveProperty UnopenedDiamondSuitcases = new IntReactiveProperty(0);
    public BigDoubleReactiveProperty SuitcasePrice = new BigDoubleReactiveProperty(1);
    public IntReactiveProperty CityGlobalMultiplier = new IntReactiveProperty(1);

    #endregion

    #region Zaltatia

    public List<string> DevGiftsOpened = new List<string>();
    public ReactiveProperty<int> ZaltatiaInfoSeen = new ReactiveProperty<int>(-1);

    #endregion 

    #region Special Deals

    public ReactiveProperty<string> NextIAPBundleID = new ReactiveProperty<string>(); 
    public ReactiveProperty<bool> LastIAPBundlePurchased = new ReactiveProperty<bool>(true);
    public ReactiveProperty<bool> IAPBundleHasBeenShown = new ReactiveProperty<bool>();
    /// <summary>
    /// One of the timestamps that CloudSaveOffsetAdjuster moves back by the offset.
    /// </summary>
    public ReactiveProperty<long> IAPBundleTimeStamp = new ReactiveProperty<long>();
    public ReactiveCollection<string> PurchasedIAPBundleIDs = new ReactiveCollection<string>();
    public ReactiveProperty<float> IAPBundleSuitcaseAdChance = new ReactiveProperty<float>();
    public ReactiveProperty<bool> IAPBetterCarnivalBoosters = new ReactiveProperty<bool>();
   
    #endregion

    #region Zaltatia Players
    
    public ReactiveCollection<ZaltatiaPlayer> ZaltatiaPlayers = new ReactiveCollection<ZaltatiaPlayer>();
    
    #endregion

    #region News Event

    /// <summary>
    /// Also shifted by CloudSaveOffsetAdjuster, under the same positive-and-greater-than-offset
    /// rule.
    /// </summary>
    public ReactiveProperty<long> NewsEventEndTime = new ReactiveProperty<long>();
    public ReactiveProperty<string> NewsEventUnusedBuilding = new ReactiveProperty<string>();
    public ReactiveProperty<string> LastSeenGameVersion = new ReactiveProperty<string>();

    #endregion

    #region BalansW25
    
    //New Prestige Variables
    public ReactiveProperty<bool> PrestigeHappened = new ReactiveProperty<bool>();
    public ReactiveProperty<long> LifetimePrestiges = new ReactiveProperty<long>();
    public ReactiveProperty<int> SubPrestigeIndex = new ReactiveProperty<int>();
    public ReactiveProperty<int> EpicPrestigeIndex = new ReactiveProperty<int>();
    public ReactiveProperty<int> EpicThemesFound = new ReactiveProperty<int>();
    public ReactiveProperty<int> WorldPrestigeCounter = new ReactiveProperty<int>();

    public ReactiveProperty<int> ExtraCharacterSlots = new ReactiveProperty<int>();
    public ReactiveProperty<long> CarnivalsUntilPrestige = new ReactiveProperty<long>();

    public ReactiveProperty<int> DailyGiftClaimedDay = new ReactiveProperty<int>();
    public ReactiveProperty<long> DailyGiftClaimedTime = new ReactiveProperty<long>();
    public ReactiveProperty<int> DailyGiftCycleIndex = new ReactiveProperty<int>();
    
    #endregion

    /// <summary>
    /// C# runs the field initializers above before the base constructor, so every reactive field
    /// already exists while BaseData's constructor runs. FBPlayers is the exception and stays null.
    /// </summary>
    public PlayerData(long nowUtcTicks) : base(nowUtcTicks)
    {
    }

    #region Helper Methods 

    /// <summary>
    /// Mutates the given instance in place and returns that same object. Each timestamp is reduced
    /// by offset only when it is positive and strictly greater than offset, so unset zeros stay
    /// zero and no value ends at zero or below. For example, with offset 100, a stamp of 250
    /// becomes 150, while stamps of 80 and 0 are left alone.
    /// </summary>
    public static BaseData CloudSaveOffsetAdjuster(long offset, BaseData baseData)
    {
        // A direct cast, so any other BaseData subtype throws InvalidCastException. A null
        // argument gets through the cast and fails on the first field access.
        PlayerData playerData = (PlayerData) baseData;
        
        //Gift data 
        if (playerData.GiftsPopUpTimeStamp > 0 && playerData.GiftsPopUpTimeStamp > offset) playerData.GiftsPopUpTimeStamp -= offset;
        
        //Iap data
        if (playerData.IAPBundleTimeStamp.Value > 0 && playerData.IAPBundleTimeStamp.Value > offset) playerData.IAPBundleTimeStamp.Value -= offset;

        //News event data
        if (playerData.NewsEventEndTime.Value > 0 && playerData.NewsEventEndTime.Value > offset) playerData.NewsEventEndTime.Value -= offset;
        
        //Update timestamps of tax breaks
        foreach (var lotState in playerData.CityState)
        {
            // Writing Started.Value pushes the new time to subscribers of each lot's reactive
            // property.
            if (lotState.Started.Value > 0 && lotState.Started.Value > offset)
            {
                lotState.Started.Value -= offset;
            }
        }
        
        //Adjust gift data 
        foreach (var friendPlayerData in playerData.FBPlayers.Values)
        {
            // Friend gift stamps are plain fields on each FBPlayer and follow the same rule as the
            // player's own stamps.
            if (friendPlayerData.GiftTimeStamp > 0 && friendPlayerData.GiftTimeStamp > offset)
                friendPlayerData.GiftTimeStamp -= offset;
        }
        
        return playerData;
    }
    
    /// <summary>
    /// Counts the leading entries of xpLevels whose level is at or below the player's experience.
    /// Counting stops at the first entry above it, so the list must be sorted ascending for the
    /// count to mean a level. For example, with levels [0, 100, 250] and xp 120, the first two
    /// entries pass and 250 stops the scan, giving 2. An empty list, or a first entry above xp,
    /// gives 0.
    /// </summary>
    public static int GetXpLevel(PlayerData player, List<PlayerXpLevel> xpLevels)
    {
        float xp = player.Experience.Value;
        // ToArray().Length gives the same number as Count() would: the size of the prefix that
        // TakeWhile keeps.
        return xpLevels.TakeWhile(xpl => xpl.level <= xp).ToArray().Length;
    }

    #endregion
}
