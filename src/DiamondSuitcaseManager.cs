/*
 * Suitcase manager for diamond suitcases, fed by the player's unopened diamond count and opening
 * through the diamond sequence.
 */
using System;
using UnityEngine;
using Zenject;
using UniRx;

public class DiamondSuitcaseManager : SuitcaseManager {

  protected override IObservable<int> UnopenedSuitcases () {
    return player.UnopenedDiamondSuitcases;
  }

  public virtual void Open () {
    sRunner.StartOpeningFoundDiamondSequence();
  }
}
