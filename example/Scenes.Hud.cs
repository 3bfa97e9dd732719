// Main's HUD: the currencies with their rolling texts and hit animators, the Construct/Power toggles, the particle
// pools and slerps, the notification banners, the menus and popups of the HUD (settings, review, update notes,
// welcome back, new city, ads, purchase) and the tutorial goal panel.
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

/// <summary>Stands in for the scene's menu animations: its object shows while its menu is open (a parent menu's while that is open).</summary>
public class MenuView : MonoBehaviour
{
    public Menu Menu;

    [Inject]
    void Init(UIState ui) => (Menu.isParentMenu() ? ui.ParentMenuOpen : ui.MenuOpen).Select(m => m == Menu).SubscribeToActive(gameObject).AddTo(this);
}

public static partial class Scenes
{
    static partial void BuildHud(GameObject root)
    {
        // Ahead of the HUD, so the rolling texts hold their Text when the HUD first sets them.
        var currencies = Node(root, "Currencies");
        Animator Target(string name) => Add<Animator>(currencies, name);
        var hud = Add<HudManager>(root, "HUD");
        var h = hud.gameObject;
        hud.Currencies = currencies;
        var coins = hud.CoinParticleHitAnimator = Target("Coins");
        var gems = Target("Gems");
        Set(hud, "CoinText", coins.gameObject.AddComponent<RollingTextManager>());
        var gemText = gems.gameObject.AddComponent<RollingTextManager>();
        Set(gemText, "m_big", false);
        Set(hud, "GemText", gemText);
        hud.HeartParticleHitAnimator = Target("Love");
        hud.XpParticleHitAnimator = Target("Xp");
        hud.CarnivalObjects = Node(h, "CarnivalObjects");
        hud.CarnivalCoinParticleHitAnimator = Add<Animator>(hud.CarnivalObjects, "CarnivalCoins");
        hud.UICamera = Add<Camera>(h, "UICamera");

        var particle = Particle("Particle");
        PoolManager Pool(string name)
        {
            var pool = Add<PoolManager>(h, name);
            pool.Prefab = particle;
            return pool;
        }
        hud.CoinPool = Pool("CoinParticles");
        hud.HeartPool = Pool("HeartParticles");
        var rewards = Pool("RewardParticles");
        var slerps = Node(h, "Slerps");
        foreach (var (kind, target) in new[] { ("Gem", gems), ("Coin", coins), ("Heart", hud.HeartParticleHitAnimator), ("Xp", hud.XpParticleHitAnimator),
            ("Suitcase", Target("Suitcases")), ("SuitcaseSilver", Target("SilverSuitcases")), ("SuitcaseGold", Target("GoldenSuitcases")), ("SuitcaseDiamond", Target("DiamondSuitcases")) })
        {
            var slerp = slerps.AddComponent<SlerpManager>();
            slerp.Pool = kind == "Coin" ? hud.CoinPool : kind == "Heart" ? hud.HeartPool : rewards;
            slerp.TargetAnimator = target;
            slerp.Target = target.transform;
            slerp.Trigger = kind + "hit";
            slerp.UiCamera = hud.UICamera;
            Set(hud, kind + "Slerp", slerp);
        }

        hud.NotificationBannerPoolTransform = Node(h, "Notifications").transform;
        hud.NotificationBanner = Engine.Prefab(new GameObject("NotificationBanner"));
        Set(hud.NotificationBanner.AddComponent<NotificationItem>(), "Text", AddText(hud.NotificationBanner, "Text"));

        // The bottom bar's toggles work as one group: turning one on turns the other off without a click.
        var bar = hud.PlantToggleGroup = Node(h, "PlantToggleGroup");
        bar.AddComponent<ShowWhenCityVisible>();
        var construct = ClickToggle(bar, "ConstructToggle", () => hud.OpenMenu("Construct"), () => hud.CloseMenus("ConstructToggle"));
        var power = ClickToggle(bar, "PowerToggle", () => hud.OpenMenu("Power"), () => hud.CloseMenus("PowerToggle"));
        construct.onValueChanged.AddListener(on => power.isOn &= !on);
        power.onValueChanged.AddListener(on => construct.isOn &= !on);
        MenuNode(h, Menu.Construct, false);
        MenuNode(h, Menu.Power, false);
        MenuNode(h, Menu.BlockingPopUp, false);
        hud.AdSkippedPopup = MenuNode(h, Menu.AdSkippedPopUp);
        hud.AdFailedPopup = MenuNode(h, Menu.AdFailedPopUp);
        MenuNode(h, Menu.PrestigeNewCity);
        AddButton(MenuNode(h, Menu.WelcomeBackPopup), "CollectButton", () => SceneContext.Current.Container.Resolve<SessionService>().CollectAccumulatedProfit());
        // Closes before it reports the close, so the welcome back it may open stays open.
        var notes = MenuNode(h, Menu.NewUpdate);
        notes.transform.Find("CloseButton").GetComponent<Button>().onClick.AddListener(notes.AddComponent<NewUpdateManager>().OnClose);

        var review = MenuNode(h, Menu.ReviewPopup);
        var reviews = review.AddComponent<ReviewPopupManager>();
        reviews.ReviewMenu = review;
        reviews.ReviewText = AddText(review, "Text");
        AddButton(review, "ReviewButton", reviews.ReviewGame);
        AddButton(review, "NeedsImprovementButton", reviews.NeedsImprovement);

        AddButton(h, "SettingsButton", () => hud.OpenMenu("Settings"));
        var settings = MenuNode(h, Menu.Settings);
        var s = settings.AddComponent<SettingsPopupManager>();
        s.PlayerIdText = AddText(settings, "PlayerId");
        s.VersionText = AddText(settings, "Version");
        s.SoundToggle = ClickToggle(settings, "SoundToggle", s.ToggleSounds, s.ToggleSounds);
        s.MusicToggle = ClickToggle(settings, "MusicToggle", s.ToggleMusic, s.ToggleMusic);
        s.GoogleAchiButton = AddButton(settings, "AchievementsButton", s.ShowAchievementUI).gameObject;
        s.iOSAchiButton = Node(settings, "GameCenterButton");
        s.RestorePurchasesButton = AddButton(settings, "RestorePurchasesButton", s.RestorePurchases).gameObject;
        s.FacebookLogOutButton = AddButton(settings, "FacebookLogOutButton", s.FacebookLogOut).gameObject;
        s.CloudSyncButton = AddButton(settings, "CloudSyncButton", s.CloudSync).gameObject;
        s.CloudSyncButtonOffline = AddButton(settings, "CloudSyncButtonOffline").gameObject;
        s.TutorialCloudSyncButton = AddButton(settings, "TutorialCloudSyncButton", s.CloudSync).gameObject;
        s.TutorialCloudSyncButtonOffline = AddButton(settings, "TutorialCloudSyncButtonOffline").gameObject;

        var tutorial = Add<TutorialGoalManager>(h, "Tutorial");
        var goal = Node(tutorial.gameObject, "Goal", false);
        Set(tutorial, "Panel", goal);
        Set(tutorial, "GoalText", AddText(goal, "GoalText"));
        Set(tutorial, "ProgressSlider", Add<Slider>(goal, "ProgressSlider"));
        Set(tutorial, "ProgressText", AddText(goal, "ProgressText"));
        Set(tutorial, "EntryAnimator", goal.AddComponent<Animator>());
    }

    /// <summary>A menu's object under parent, by the menu's name, with a button that closes it through the HUD when closable.</summary>
    static GameObject MenuNode(GameObject parent, Menu menu, bool closable = true)
    {
        var go = Node(parent, menu.ToString());
        go.AddComponent<MenuView>().Menu = menu;
        if (closable)
            AddButton(go, "CloseButton", () => go.transform.root.Find("HUD").GetComponent<HudManager>().CloseMenus(menu + "Closed"));
        return go;
    }

    /// <summary>A toggle whose clicks (not changes made by code) call on or off.</summary>
    static Toggle ClickToggle(GameObject parent, string name, UnityAction on, UnityAction off)
    {
        var toggle = Add<Toggle>(parent, name);
        foreach (var when in new[] { true, false })
        {
            var change = toggle.gameObject.AddComponent<ToggleChange>();
            change.fireWhenToggledOn = when;
            change.OnChange.AddListener(when ? on : off);
        }
        return toggle;
    }
}
