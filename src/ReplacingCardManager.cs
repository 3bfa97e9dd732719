/*
 * Drives one card in a menu that offers a building to replace the building on a lot. Init builds a
 * BuildingReplacingInfo for the offered building against the economy runner of the lot being
 * replaced. It then binds the price, the love gained and an estimated daily profit to text fields,
 * enables the replace button only while money covers the price, and rebuilds the building icon
 * when the level reaches a new visual level. Clicking replace switches the menu and announces the
 * replacement. Two seconds later it pays the captured price with gold and rebuilds the lot state
 * around the new building.
 */
using Big;
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;

public class ReplacingCardManager : MonoBehaviour, ICardManager
{
    #region Injects

    [Inject]
    private PlayerData playerData;
    [Inject]
    private UIState uiState;
    [Inject]
    private BuildingStateLoader buildingStateLoader;
    [Inject]
    private GameService gameService;
    [Inject]
    private Economies economies;
    [Inject]
    private PlayerUpgrades upgrades;
    [Inject]
    private GameInstantiator instantiator;
    [Inject]
    private LocalizationService localization;
    [Inject(Id = "Root")]
    private GameObject root;
    [Inject]
    private BlueprintLevels blueprintLevels;
    [Inject]
    private DiContainer Container;
    [Inject]
    private LotEconomyRunner.Factory lotEconomyRunnerFactory;

    #endregion

    #region Public Variables

    public Text BusinessName;
    public Text LoveGained;
    public Text Price;
    public Text EstimatedProfits;
    public Button ReplaceButton;
    public GameObject BuyButton;
    public GameObject SliderContainer;
    public GameObject PlatinumSliderContainer;
    public GameObject IconContainer;

    #endregion

    #region Private Variables

    private BuildingReplacingInfo info;

    private GameObject m_buildingIcon;
    private BuildingState buildingState;

    #endregion

    public void Init(BuildingState state, LotState toBeReplaced)
    {
        buildingState = state;
        var building = state.Building;

        // Init must run before bindEstimatedProfits and replaceBuilding, because both read info.
        // The economy runner is looked up by the block spot of the lot being replaced.
        info = Container.Instantiate<BuildingReplacingInfo>().Init(state, gameService.EconomyRunners[toBeReplaced.BlockSpot]);

        // SETUP PRICE
        info.Price.Select(p => Big.BigString.ToString(p, 2)).SubscribeToText(Price).AddTo(this);

        // SETUP ESTIMATED PROFITS
        bindEstimatedProfits(toBeReplaced.BlockSpot);

        // INTEGRATE BUY BUTTON
        info.Price.CombineLatest(playerData.Money, (p, m) => p <= m).DistinctUntilChanged().SubscribeToInteractable(ReplaceButton).AddTo(this);

        // RESET CARD
        BusinessName.text = localization.Text("businessName." + building.id);

        // REACT TO BUTTON
        ReplaceButton.OnClickAsObservable().Subscribe(_ => replaceBuilding(building)).AddTo(this);

        // Set Love Display
        info.LoveGained.Select(l => Big.BigString.ToString(l, 2)).SubscribeToText(LoveGained).AddTo(this);

        // DistinctUntilChanged means the icon is rebuilt only when the visual level changes, not
        // on every level-up that maps to the same visual.
        state.Level.Select(lvl => blueprintLevels.CurrentLevel(lvl).CurrentVisualLevel()).DistinctUntilChanged().Subscribe(visualLvl => refreshBuildingVisualState(state, visualLvl)).AddTo(this);

        SliderContainer.GetComponent<CardSliderManager>().Init(state, null, null, null);
        PlatinumSliderContainer.GetComponent<CardSliderManager>().Init(state, null, null, null);
    }

    /// <summary>
    /// Builds a separate LotState and economy runner that hold the new building on the same spot.
    /// The estimate is therefore computed without touching the real lot.
    /// </summary>
    private void bindEstimatedProfits(int spot)
    {
        var ls = new LotState();
        ls.BlockSpot = spot;
        ls.Building.Value = buildingState.Building;
        var newEconomyRunner = lotEconomyRunnerFactory.Create(ls);

        // Turns earnings per second into a per-minute budget, e.g. 5/s gives 300.
        var gameEarnings = gameService.TotalEarningsPerSecond.Select(e => e * 60L); // per minute
        // The levels the hypothetical runner can afford with that budget are floored at 1, so the
        // estimate never uses level 0.
        gameEarnings.Select(money => newEconomyRunner.affordsConstructionLevel(info.replacingEconomy, money)).Select(level => System.Math.Max(level, 1L))
            .Subscribe(level => newEconomyRunner.myState.ConstructionLevel.Value = level).AddTo(this);
        gameEarnings.Select(money => newEconomyRunner.affordsPowerLevel(info.replacingEconomy, money)).Select(level => System.Math.Max(level, 1L))
            .Subscribe(level => newEconomyRunner.myState.PowerLevel.Value = level).AddTo(this);

        var secondsInDay = 86400;
        // Shows the hypothetical runner's earnings as a daily figure, e.g. 2/s × 86400 = 172800.
        newEconomyRunner.EarnigsPerSecond.Select(m => m * secondsInDay).Select(m => Big.BigString.ToString(m, 2)).SubscribeToText(EstimatedProfits).AddTo(this);
    }

    private void refreshBuildingVisualState(BuildingState state, int visualLvl)
    {
        // Unity's Destroy only takes effect at the end of the frame. The replacement icon is
        // therefore created on the next frame, after the old one is gone.
        if (m_buildingIcon != null)
        {
            Destroy(m_buildingIcon);
            Observable.NextFrame().Subscribe(_ => instantiateBuildingIcon(state, visualLvl)).AddTo(this);
        }
        else
        {
            instantiateBuildingIcon(state, visualLvl);
        }
    }

    private void instantiateBuildingIcon(BuildingState state, int visualLvl)
    {
        m_buildingIcon = instantiator.Instantiate(StructureUpgradeSequenceManager.IconPath(state.Building, visualLvl));
        // Passing false keeps the icon prefab's local layout relative to the container instead of
        // its world position.
        m_buildingIcon.transform.SetParent(IconContainer.transform, false);
    }

    /// <summary>
    /// The target lot is read from uiState.BuildingToBeReplaced, not from the lot passed to Init.
    /// </summary>
    public void replaceBuilding(Building newBuilding)
    {
        /* SET MENU STATE */
        uiState.MenuOpen.Value = Menu.EmptySequencePopup;
        var lotState = uiState.BuildingToBeReplaced.Value;

        // The old building's state is found before parseLotState swaps the building, so it still
        // matches the outgoing building.
        var oldBuildingState = playerData.BuildingStates.Find(bs => bs.Building == lotState.Building.Value);
        uiState.BuildingReplaced.OnNext(lotState);

        // Love and price are captured now because the info may change before the delayed purchase
        // runs.
        var loveGained = info.LoveGained.Value;
        var price = info.Price.Value;
        // The timer is tied to root rather than to this card, so the delayed purchase is not
        // disposed when the card goes away.
        Observable.Timer(TimeSpan.FromSeconds(2))
          .Subscribe(_ =>
          {
              gameService.BuyWithGold(price, () =>
              {

                  gameService.AddFundsLove(loveGained);
                  oldBuildingState.LifetimeLove.Value += loveGained;
                  // The new lot keeps the block spot, takes the new building and increments
                  // ErectedTimes (e.g. 3 becomes 4). It is parsed into the existing lotState
                  // object.
                  buildingStateLoader.parseLotState(new LotState() { BlockSpot = lotState.BlockSpot, Building = new ReactiveProperty<Building>(newBuilding), ErectedTimes = new LongReactiveProperty(lotState.ErectedTimes.Value + 1) }.toJSON(), lotState);
                  // After parsing, the construction level is reset to 1.
                  lotState.ConstructionLevel.Value = 1;
              });
          }).AddTo(root);
    }

}
