/*
 * Activates a warning object when any lot's economy runner reports a power shortage. It also
 * activates when any lot could unlock power right now, meaning the lot is active, not automated
 * and the money covers its unlock price. The per-runner boolean streams are combined and reduced
 * with OR, and the two results are OR-ed together.
 */
using System.Linq;
using Zenject;
using UnityEngine;
using UniRx;
using Big;

public class PowerWarningManager : MonoBehaviour
{
    [Inject]
    private GameService gameService;

    [Inject] private PlayerData playerData;

    [Inject]
    private void Init()
    {
        var shortageWarning = gameService.EconomyRunners
                                  .Values
                                  .Select(r => r.PowerShortage.AsObservable())
                                  .CombineLatest((a, b) => a || b);

        var unlockWarning = gameService.EconomyRunners
                                   .Values
                                   .Select(r =>
            playerData.Money
                      .CombineLatest(r.PowerUnlockPrice, (m, p) => m >= p)
                      .DistinctUntilChanged()
                      .And(
                          r.Automated
                           .Select(a => !a)
                           .And(r.myState.Active)
                      )
                                   )
                                  .CombineLatest((a, b) => a || b);

        // DistinctUntilChanged makes SetActive run only when the combined warning flips.
        shortageWarning.Or(unlockWarning)
                       .DistinctUntilChanged()
                       .SubscribeToActive(gameObject)
                       .AddTo(this);
    }
}
