using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// Base of the components that serve one lot: the lot is the serialized BlockSpot, and its runner,
/// state, economy and structure-select infos are in place before bindSubscriptions runs.
/// </summary>
public abstract class LotSpecificManager : MonoBehaviour
{
    public int BlockSpot;

    [Inject] protected GameService TransactionService;
    [Inject] protected LotStructureSelectInfos infos;

    protected LotEconomyRunner economyRunner;
    protected LotState myState;
    protected ReadOnlyReactiveProperty<BuildingEconomy> economy;

    [Inject]
    private void initLot()
    {
        economyRunner = TransactionService.EconomyRunners[BlockSpot];
        myState = economyRunner.myState;
        economy = economyRunner.Economy;
        bindSubscriptions();
    }

    protected abstract void bindSubscriptions();
}
