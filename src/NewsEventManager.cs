/*
 * Interface pieces for news events, each reading reactive state from NewsEventRunner. The
 * bonus-building text and image fill themselves from the active or upcoming event each time they
 * are enabled. NewsEventAvailable turns its own GameObject on and off to follow the upcoming
 * event's type. NewsEventManager merges the active and upcoming events into one stream, shows the
 * content panel matching its type along with the next-event countdown, and starts an event through
 * an ad or directly when activated.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;

/// <summary>
/// The required Text component guarantees that the GetComponent call in OnEnable finds a target.
/// </summary>
[RequireComponent(typeof(Text))]
public class NewsEventBonusBuildingText: MonoBehaviour {
    [Inject]
    private NewsEventRunner NewsRunner;
    [Inject]
    private LocalizationService Localization;

    /// <summary>
    /// Nothing here is subscribed, so the text is computed once per enable and stays fixed while
    /// the object remains enabled, even if the events change.
    /// </summary>
    protected void OnEnable() {
        // The active bonus-building event is preferred. Otherwise the upcoming one is described,
        // without checking that it is a bonus-building event.
        var ev = (NewsRunner.ActiveNewsEvent.Value.NewsType == NewsEventType.BonusBuilding) ? NewsRunner.ActiveNewsEvent.Value : NewsRunner.AvailableNewsEvent.Value;
        // The description key is filled with two arguments in order: the localized building name,
        // then the chosen event's bonus multiplier.
        GetComponent<Text>().text = Localization.Text("Event.BonusBuilding.Desc",
            Localization.Text("businessName."+NewsRunner.BonusBuildingOrUnusedBuilding),
            ev.BonusBuildingMultiplier
        );
    }
}

/// <summary>
/// Rebuilds the bonus building's icon on every enable, discarding any icon left from a previous
/// enable.
/// </summary>
public class NewsBonusBuildingImage: MonoBehaviour {
    [Inject]
    private NewsEventRunner NewsRunner;
    [Inject]
    private GameInstantiator Instantiator;
    [Inject]
    private PlayerData Player;
    [Inject]
    private BlueprintLevels BlueprintLvls;

    protected void OnEnable() {
        // Children are removed in reverse index order because each DestroyImmediate shifts the
        // indices of the later children.
        for(int i = transform.childCount-1; i >= 0; i--) {
            // DestroyImmediate removes each child at once, so the new icon added below is the only
            // child afterwards.
            UnityEngine.Object.DestroyImmediate(transform.GetChild(i).gameObject);
        }
        var ev = (NewsRunner.ActiveNewsEvent.Value.NewsType == NewsEventType.BonusBuilding) ? NewsRunner.ActiveNewsEvent.Value : NewsRunner.AvailableNewsEvent.Value;
        // Leaves the image empty when neither the active nor the upcoming event is a
        // bonus-building event.
        if(ev.NewsType != NewsEventType.BonusBuilding) return;
        // This is the same building source the description text uses, so the icon and the name
        // refer to one building.
        var buildingId = NewsRunner.BonusBuildingOrUnusedBuilding.Value;
        // Assumes the player has a state for the chosen building. Find returns null otherwise.
        var buildingState = Player.BuildingStates.Find(bs => bs.Building.id == buildingId);
        // The building's stored level is mapped through the blueprint levels to a visual level,
        // which together with the building picks the icon prefab path.
        var level = BlueprintLvls.CurrentLevel(buildingState.Level.Value).CurrentVisualLevel();
        var icon = Instantiator.Instantiate(StructureUpgradeSequenceManager.IconPath(buildingState.Building, level));
        // Passing false keeps the icon's own local position, rotation and scale under this
        // transform instead of preserving its world placement.
        icon.transform.SetParent(transform, false);
    }
}

/// <summary>
/// Visibility switch driven by the upcoming event only; the active event is not consulted.
/// </summary>
public class NewsEventAvailable: MonoBehaviour {
    [Inject]
    private NewsEventRunner NewsRunner;
    [SerializeField]
    private NewsEventType m_newsEvent = NewsEventType.Any;

    [Inject]
    private void Init() {
        // The subscription is made at injection time and tied to this component's lifetime, so the
        // toggle keeps following the runner from then on.
        NewsRunner.AvailableNewsEvent.Select(newsEvent => IsAvailableType(newsEvent.NewsType)).SubscribeToActiveUntilNull(gameObject).AddTo(this);
    }

    private bool IsAvailableType(NewsEventType newsEvent) {
        // Any matches every upcoming event except None. Any other setting needs an exact type
        // match.
        return (m_newsEvent == NewsEventType.Any) ? (newsEvent != NewsEventType.None) : (m_newsEvent == newsEvent);
    }
}

/// <summary>
/// Event panel controller: wires the countdown and the type panels at injection and exposes
/// OnActivate for the activate button.
/// </summary>
public class NewsEventManager : MonoBehaviour {
    [Inject]
    private NewsEventRunner NewsRunner;
    [Inject]
    private UIState UI;
    [Inject]
    private AdService Ads;
    [SerializeField]
    private Text m_nextScoopTimer;
    [SerializeField]
    private GameObject m_nextScoopContent;
    [SerializeField]
    private GameObject m_doubleSuitcaseFromAdContent;
    [SerializeField]
    private GameObject m_rareBlueprintContent;
    [SerializeField]
    private GameObject m_legendaryBlueprintContent;
    [SerializeField]
    private GameObject m_gemPackContent;
    [SerializeField]
    private GameObject m_ufoContent;
    [SerializeField]
    private GameObject m_mooseContent;
    [SerializeField]
    private GameObject m_policeContent;
    [SerializeField]
    private GameObject m_extraXpFromSwipesEtc;
    [SerializeField]
    private GameObject m_gemBoosterDeal;
    [SerializeField]
    private GameObject m_dailyTriple;
    [SerializeField]
    private GameObject m_topUpDeliveries;
    [SerializeField]
    private GameObject m_bonusBuilding;

    private NewsEventType m_eventToGive;

    [Inject]
    protected void Init() {
        // The countdown text updates only while this object is enabled.
        NewsRunner.SecondsToNextEvent
            .WhenEnabled(gameObject)
            .Select(secs => HudManager.formatSeconds(secs))
            .SubscribeToText(m_nextScoopTimer)
            .AddTo(this);
        // An active event takes precedence. When nothing is active, the upcoming event is shown,
        // and None shows the next-scoop countdown instead.
        var newsData = NewsRunner.ActiveNewsEvent.CombineLatest(NewsRunner.AvailableNewsEvent, (active, available) => (active.NewsType == NewsEventType.None) ? available : active);
        // Every subscription below compares the same merged event against a different type, so at
        // most one of these panels is active at any moment; a type without a panel here shows none
        // of them.
        newsData
            .Select(newsEvent => newsEvent.NewsType == NewsEventType.None)
            .SubscribeToActive(m_nextScoopContent)
            .AddTo(this);
        newsData
            .Select(newsEvent => newsEvent.NewsType == NewsEventType.DoubleSuitcaseFromAd)
            .SubscribeToActive(m_doubleSuitcaseFromAdContent)
            .AddTo(this);
        newsData
            .Select(newsEvent => newsEvent.NewsType == NewsEventType.RareBlueprints)
            .SubscribeToActive(m_rareBlueprintContent)
            .AddTo(this);
        newsData
            .Select(newsEvent => newsEvent.NewsType == NewsEventType.LegendaryBlueprints)
            .SubscribeToActive(m_legendaryBlueprintContent)
            .AddTo(this);
        newsData
            .Select(newsEvent => newsEvent.NewsType == NewsEventType.GemPackDeals)
            .SubscribeToActive(m_gemPackContent)
            .AddTo(this);
        newsData
            .Select(newsEvent => newsEvent.NewsType == NewsEventType.UFOs)
            .SubscribeToActive(m_ufoContent)
            .AddTo(this);
        newsData
            .Select(newsEvent => newsEvent.NewsType == NewsEventType.Moose)
            .SubscribeToActive(m_mooseContent)
            .AddTo(this);
        newsData
            .Select(newsEvent => newsEvent.NewsType == NewsEventType.Police)
            .SubscribeToActive(m_policeContent)
            .AddTo(this);
        newsData
            .Select(newsEvent => newsEvent.NewsType == NewsEventType.ExtraXpFromSwipesEtc)
            .SubscribeToActive(m_extraXpFromSwipesEtc)
            .AddTo(this);
        newsData
            .Select(newsEvent => newsEvent.NewsType == NewsEventType.GemBoosterDeals)
            .SubscribeToActive(m_gemBoosterDeal)
            .AddTo(this);
        newsData
            .Select(newsEvent => newsEvent.NewsType == NewsEventType.DailyTriple)
            .SubscribeToActive(m_dailyTriple)
            .AddTo(this);
        newsData
            .Select(newsEvent => newsEvent.NewsType == NewsEventType.TopUpDeliveries)
            .SubscribeToActive(m_topUpDeliveries)
            .AddTo(this);
        newsData
            .Select(newsEvent => newsEvent.NewsType == NewsEventType.BonusBuilding)
            .SubscribeToActive(m_bonusBuilding)
            .AddTo(this);
    }
    /// <summary>
    /// Starts the event through an ad when one is ready. Otherwise the runner is told to activate
    /// it directly.
    /// </summary>
    public void OnActivate() {
        // Ad readiness is read at the moment of the tap, not cached from an earlier check.
        if (Ads.AdReady.Value) {
            Ads.ShowAd(AdPlacement.NewsEvent);
        } else {
            // Forcing the notification makes subscribers react even when the value is already
            // true, so a second tap still requests activation.
            NewsRunner.ActivateWithoutAd.SetValueAndForceNotify(true);
        }
    }

    void NewsWatched() {
    }
}
