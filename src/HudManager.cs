/*
 * Drives the HUD from the injected services' reactive streams. It turns purchase, ad and gift
 * events into notification banners and popup menus, keeps the coin and gem counters rolling toward
 * the player's values, and flies coin, heart, XP, gem and suitcase particles between world and
 * HUD. Init subscribes everything once injection is done, and each subscription ends with this
 * component through AddTo. Start raises the scene-started flag shortly after startup. The static
 * time formatters are also used by the bundle button. FlyingResource describes one coin or heart
 * flight that uiState posts to this manager.
 */
using System;
using Big;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using UniRx;

public class HudManager : MonoBehaviour
{
    [Inject]
    private GameService game;
    [Inject]
    private GameInstantiator instantiator;
    
    [Inject] private PlayerData  player;
    [Inject] private IAPService  iaps;
    [Inject] private UIState     uiState;
    [Inject] private AdService   ads;
    [Inject] private CarnivalRunner carnival;
    [Inject] private LocalizationService Localization;
    [Inject] private GiftingService Gifting;
    [Inject] private VisualRewardRunner Rewards;
    [Inject] private IAPService IAPs;
    [Inject] private Economies Economy;

    public GameObject Currencies;
    public GameObject CarnivalObjects;
    public GameObject PlantToggleGroup;
    public Animator CoinParticleHitAnimator;
    public Animator CarnivalCoinParticleHitAnimator;
    public Animator HeartParticleHitAnimator;
    public Animator XpParticleHitAnimator;
    public GameObject NotificationBanner;
    public Transform NotificationBannerPoolTransform;
    public GameObject AdSkippedPopup;
    public GameObject AdFailedPopup;

    public Camera UICamera;

    [Header("Slerps")]
    public PoolManager CoinPool;
    public PoolManager HeartPool;

    [SerializeField]
    private SlerpManager GemSlerp;
    [SerializeField]
    private SlerpManager CoinSlerp;
    [SerializeField]
    private SlerpManager HeartSlerp;
    [SerializeField]
    private SlerpManager XpSlerp;
    [SerializeField]
    private SlerpManager SuitcaseSlerp;
    [SerializeField]
    private SlerpManager SuitcaseSilverSlerp;
    [SerializeField]
    private SlerpManager SuitcaseGoldSlerp;
    [SerializeField]
    private SlerpManager SuitcaseDiamondSlerp;

    [Header("Rolling Texts")]
    [SerializeField]
    private RollingTextManager GemText;
    [SerializeField]
    private RollingTextManager CoinText;

    [Inject]
    private void Init()
    {
        // IAPs
        IAPs.IAPCompleted
        .Subscribe(iap => uiState.Notifications.OnNext(IAPNotifyText(iap.Item)))
        .AddTo(this);

        // Only a status of exactly "Failed" posts a notification; every other not-completed status
        // is ignored here.
        IAPs.IAPNotCompleted
        .Where(iap => iap.Status == "Failed")
        .Subscribe(_ => uiState.Notifications.OnNext(Localization.Text("IapNotification.NotCompleted.Text")))
        .AddTo(this);

        // Rolling Text
        player.Money
        .Subscribe(money => CoinText.SetTarget(money))
        .AddTo(this);

        player.Gems
        .Subscribe(gems => GemText.SetTarget(gems))
        .AddTo(this);

        // Blocking PopUps
        iaps.PurchaseInProgress
        .Where(inprogress => inprogress)
        .Subscribe(_ => OpenBlockingPopUp())
        .AddTo(this);

        // Opening and closing are two filters on the same stream, so every false value closes
        // menus, whether or not the blocking popup was open.
        iaps.PurchaseInProgress
        .Where(inprogress => !inprogress)
        .Subscribe(_ => CloseBlockingPopUp())
        .AddTo(this);

        // Ads
        uiState.FailedAds
        .Subscribe(ShowFailedAdPopup)
        .AddTo(this);

        // Notifications
        uiState.Notifications
        .Subscribe(ShowNotificationBanner)
        .AddTo(this);

        // Reward/Learning slerps
        uiState.FlyingCoins
        .Subscribe(SlerpCoinToHUD)
        .AddTo(this);

        uiState.FlyingXp
        .Subscribe(
            xp => {
                // HudToWorld flights start from the HUD; every other FlyType starts from the world
                // position in From.
                if(xp.FlyType == FlyType.HudToWorld)
                    XpSlerp.SlerpFromHud(xp.From);
                else
                    XpSlerp.SlerpFromWorld(xp.From);
            })
        .AddTo(this);

        uiState.FlyingHearts
        .Subscribe(SlerpHeartToHUD)
        .AddTo(this);

        // Gifts get both particles and a banner (next subscription), while visual rewards below
        // get particles only.
        Gifting.GiftRewardGiven
        .Subscribe(giftGiven => SpawnParticles(giftGiven))
        .AddTo(this);

        Gifting.GiftRewardGiven
        .Subscribe(giftGiven => GiftNotification(giftGiven))
        .AddTo(this);

        Rewards.RewardGiven
        .Subscribe(rewardGiven => SpawnParticles(rewardGiven))
        .AddTo(this);
    }

    /// <summary>
    /// Certain items put the reward amount into the generic thank-you text. Other items look up a
    /// bundle whose ID equals the product ID and use its own thank-you key, falling back to the
    /// generic text with an empty amount.
    /// </summary>
    private string IAPNotifyText(IAPItem item)
    {
        if (item.IAPType == IAPType.Certain)
        {
            return Localization.Text("IapNotification.Completed.Text", item.Reward.Amount.ToString());
        }
        else
        {
            var bundle = Economy.IAPBundles.Find(b => b.ID == item.ProductID);
            if (bundle != null)
            {
                return Localization.Text(bundle.LocThankYou);   
            }

            return Localization.Text("IapNotification.Completed.Text", string.Empty);
        }
    }

    /// <summary>
    /// Sets SceneStarted once, 0.1 s after Start; if this component is destroyed sooner, AddTo
    /// disposes the timer and the flag is never set.
    /// </summary>
    private void Start()
    {
        Observable.Return(true)
        .Delay(TimeSpan.FromSeconds(0.1))
        .Subscribe(_ => game.SceneStarted.Value = true)
        .AddTo(this);
    }

    /// <summary>
    /// The string must match a Menu member name exactly (case-sensitive), or Enum.Parse throws.
    /// </summary>
    public void OpenMenu(string menu)
    {
        Menu m = (Menu) Enum.Parse(typeof(Menu),menu);
        uiState.MenuOpen.Value = m;
    }
    
    public void OpenParentMenu(string menu)
    {
        Menu m = (Menu) Enum.Parse(typeof(Menu),menu);
        // Menus that are not parent menus are silently ignored.
        if(m.isParentMenu())
            uiState.ParentMenuOpen.Value = m;
    }

    public void CloseMenus(string ReasonForClosingMenu)
    {
        uiState.CloseMenus(ReasonForClosingMenu);
    }

    public void CloseParentMenu(string ReasonForClosingMenu)
    {
        uiState.CloseParentMenu(ReasonForClosingMenu);
    }

    private void OpenBlockingPopUp()
    {
        Debuggable.debug(this,"Open blocking popup.");
        uiState.MenuOpen.Value = Menu.BlockingPopUp;
    }

    private void CloseBlockingPopUp()
    {
        Debuggable.debug(this,"Close blocking popup.");
        CloseMenus("ClosingBlockingPopup");
    }

    /// <summary>
    /// Every notification gets its own banner instance, so several can be on screen at once.
    /// </summary>
    private void ShowNotificationBanner(string st = "")
    {
        Debuggable.debug(this,"ShowNotificationBanner: "+st);
        GameObject NewNotificationBanner = instantiator.Instantiate(NotificationBanner);
        // Passing false keeps the prefab's local layout under the pool transform. Moving it to
        // first sibling puts the newest banner first in the container's order.
        NewNotificationBanner.transform.SetParent(NotificationBannerPoolTransform, false );
        NewNotificationBanner.transform.SetAsFirstSibling();
        
        NewNotificationBanner.GetComponent<NotificationItem>().SetupNotification(st);

        // Each banner destroys itself after 2 seconds; nothing else removes it.
        Destroy(NewNotificationBanner.gameObject,2F);
    }

    private void ShowFailedAdPopup(AdService.V2PShowResult result)
    {
        // Only Skipped gets its own popup; every other result opens the failed popup.
        var menu = result == AdService.V2PShowResult.Skipped ?
                    Menu.AdSkippedPopUp :
                    Menu.AdFailedPopUp;

        uiState.MenuOpen.Value = menu;
    }

    private void SlerpCoinToHUD(FlyingResource c)
    {
        // The target is chosen when the coin is spawned, so a carnival toggled mid-flight doesn't
        // redirect coins already flying.
        Animator cointarget = carnival.CarnivalEventOn.Value ? CarnivalCoinParticleHitAnimator : CoinParticleHitAnimator;

        SlerpParticle coinPart = CoinPool.GetPooledComponent<SlerpParticle>();
        Vector3 cointargetposition = cointarget.gameObject.transform.position;

        // Only the world-to-HUD overload receives UICamera; other fly types use the overload
        // without a camera.
        if(c.FlyType == FlyType.WorldToHud)
            coinPart.SlerpParticlesToUI(c.From, cointargetposition, c.JourneyTime, cointarget, c.AnimatorTrigger, UICamera, true);
        else
            coinPart.SlerpParticlesToUI(c.From,cointargetposition,c.JourneyTime,cointarget, c.AnimatorTrigger, true);
    }

    private void SlerpHeartToHUD(FlyingResource c)
    {
        SlerpParticle heartPart  = HeartPool.GetPooledComponent<SlerpParticle>();
        Vector3 heartPosition = HeartParticleHitAnimator.gameObject.transform.position;
        heartPart.SlerpParticlesToUI(c.From, heartPosition, c.JourneyTime, HeartParticleHitAnimator, c.AnimatorTrigger, UICamera, true);
    }

    /// <summary>
    /// Uses TotalHours so days roll into hours. Minutes show once there are hours, and the result
    /// keeps a trailing space. 3725 s gives "1h 2m 5s ", 65 s gives "1m 5s ", and 90000 s gives
    /// "25h 0m 0s ". Negative input yields "0s ".
    /// </summary>
    public static string formatSeconds(float seconds)
    {
        TimeSpan t = TimeSpan.FromSeconds(seconds);
        int hours = (int)t.TotalHours;

        var szHours = hours <= 0 ? string.Empty : string.Format("{0}h ", hours);
        var szMinutes = hours <= 0 && t.Minutes <= 0 ? string.Empty : string.Format("{0}m ", t.Minutes);
        var szSeconds = Math.Max(0, t.Seconds) + "s ";
        return szHours + szMinutes + szSeconds;
    }

    /// <summary>
    /// Returns at most two units: 3725 s gives "1h 2m ", 3600 s gives "1h 0m ", 65 s gives "1m 5s
    /// ", and 5 s gives "5s ".
    /// </summary>
    public static string formatSecondsShort(float seconds)
    {
        TimeSpan t = TimeSpan.FromSeconds(seconds);
        int hours = (int)t.TotalHours;

        var szHours = hours <= 0 ? string.Empty : string.Format("{0}h ", hours);
        var szMinutes = hours <= 0 && t.Minutes <= 0 ? string.Empty : string.Format("{0}m ", t.Minutes);
        var szSeconds = Math.Max(0, t.Seconds) + "s ";

        if (hours > 0)  return szHours + szMinutes;
        if (t.Minutes > 0)  return szMinutes + szSeconds;
        return szSeconds;
    }

    /// <summary>
    /// Reward types without a case, such as addToHours and addToDays, return null, and callers then
    /// spawn no particles.
    /// </summary>
    private SlerpManager rewardSlerpManager(RewardType rewardType)
    {
        switch (rewardType)
        {
            case RewardType.addToGems:
                return GemSlerp;
            case RewardType.multiplyLove:
                return HeartSlerp;
            case RewardType.multiplyCoins:
            case RewardType.multiplyCoinRate:
                return CoinSlerp;
            case RewardType.addToSuitcases:
                return SuitcaseSlerp;
            case RewardType.addToSilverSuitcases:
                return SuitcaseSilverSlerp;
            case RewardType.addToGoldenSuitcases:
                return SuitcaseGoldSlerp;
            case RewardType.addToDiamondSuitcases:
                return SuitcaseDiamondSlerp;
            case RewardType.addToExp:
                return XpSlerp;
            default:
                return null;
        }
    }

    private void SpawnParticles(RewardGiven rewardGiven)
    {
        // The particle count is the After minus Before gain passed through RoundSmall and capped
        // at 10 before conversion to int.
        int amount = BigDouble.Min(10, (rewardGiven.After - rewardGiven.Before).RoundSmall(200) ).ToInt();
        SlerpManager sm = rewardSlerpManager(rewardGiven.Reward.Type);
        if (sm != null) {
            SlerpRewardParticles(sm, rewardGiven, amount);
        }
    }

    /// <summary>
    /// Gem, hour and day banners use the reward's configured amount. Multiplier and suitcase
    /// banners use the actual gain After minus Before, formatted with argument 2 or 1. Types
    /// without a case post nothing. Each posted text comes back through Notifications as a banner.
    /// </summary>
    private void GiftNotification(RewardGiven rewardGiven)
    {
        switch ( rewardGiven.Reward.Type )
        {
            case RewardType.addToGems:
                uiState.Notifications.OnNext( Localization.Text("CODE.mailbox.Gift.addToGems", rewardGiven.Reward.Amount.ToString()) );
                break;
            case RewardType.multiplyLove:
                BigDouble love = rewardGiven.After - rewardGiven.Before;
                uiState.Notifications.OnNext( Localization.Text("CODE.mailbox.Gift.multiplyLove",  BigString.ToString(love, 2)) );
                break;
            case RewardType.multiplyCoins:
            case RewardType.multiplyCoinRate:
                BigDouble coins = rewardGiven.After - rewardGiven.Before;
                uiState.Notifications.OnNext( Localization.Text("CODE.mailbox.Gift.multiplyCoins",  BigString.ToString(coins, 2)) );
                break;
            case RewardType.addToHours:
                uiState.Notifications.OnNext( Localization.Text("CODE.mailbox.Gift.addToHours", rewardGiven.Reward.IntAmount().ToString()) );
                break;
            case RewardType.addToDays:
                uiState.Notifications.OnNext( Localization.Text("CODE.mailbox.Gift.addToDays", rewardGiven.Reward.IntAmount().ToString()) );
                break;
            case RewardType.addToSuitcases:
                BigDouble baseSuit= rewardGiven.After - rewardGiven.Before;
                uiState.Notifications.OnNext( Localization.Text("CODE.mailbox.Gift.addToSuitcases",  BigString.ToString(baseSuit, 1)) );
                break;
            case RewardType.addToSilverSuitcases:
                BigDouble silverSuit = rewardGiven.After - rewardGiven.Before;
                uiState.Notifications.OnNext( Localization.Text("CODE.mailbox.Gift.addToSilverSuitcases",  BigString.ToString(silverSuit, 1)) );
                break;
            case RewardType.addToGoldenSuitcases:
                BigDouble goldSuit = rewardGiven.After - rewardGiven.Before;
                uiState.Notifications.OnNext( Localization.Text("CODE.mailbox.Gift.addToGoldenSuitcases",  BigString.ToString(goldSuit, 1)) );
                break;
            case RewardType.addToDiamondSuitcases:
                BigDouble diaSuit = rewardGiven.After - rewardGiven.Before;
                uiState.Notifications.OnNext( Localization.Text("CODE.mailbox.Gift.addToDiamondSuitcases",  BigString.ToString(diaSuit, 1)) );
                break;
        }
    }

    /// <summary>
    /// Spawns one particle per frame for amount frames, again capped at 10; an amount of 0 spawns
    /// nothing. SlerpTransform's position is read on each frame, so a moving source is followed.
    /// </summary>
    private void SlerpRewardParticles(SlerpManager sm, RewardGiven rewardGiven, int amount)
    {
        amount = Mathf.Min(amount, 10);
        Observable.IntervalFrame(1)
        .Take(amount)
        .Subscribe( _ => {
            // With no SlerpTransform, particles start from the HudManager's own position and
            // always use the from-HUD path.
            if(rewardGiven.SlerpFromHud || rewardGiven.SlerpTransform == null){
                sm.SlerpFromHud(rewardGiven.SlerpTransform == null ? transform.position : rewardGiven.SlerpTransform.position);
            }
            else {
                sm.SlerpFromWorld(rewardGiven.SlerpTransform.position);
            }
        } )
        .AddTo(this);
    }
}

/// <summary>
/// Default values describe a coin: trigger "Coinhit", 0.6 s journey, world to HUD.
/// </summary>
public class FlyingResource
{
    public Vector3 From;
    public string AnimatorTrigger;
    public float JourneyTime;
    public FlyType FlyType;

    /// <summary>
    /// global:: is needed because the FlyType field name hides the enum type inside this class.
    /// </summary>
    public FlyingResource(Vector3 f, string trigger = "Coinhit", float journeyTime = 0.6F, FlyType flyType = global::FlyType.WorldToHud)
    {
        From = f;
        AnimatorTrigger = trigger;
        JourneyTime = journeyTime;
        FlyType = flyType;
    }
}
