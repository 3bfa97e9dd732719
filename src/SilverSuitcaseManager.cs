/*
 * Silver variant of SuitcaseManager: counts unopened silver suitcases and starts the silver
 * opening sequence.
 */
using System;
using UnityEngine;
using UniRx;

public class SilverSuitcaseManager : SuitcaseManager {

  protected override IObservable<int> UnopenedSuitcases() {
    return player.UnopenedSilverSuitcases;
  }
  
  public virtual void Open() {
    sRunner.StartOpeningFoundSilverSequence();
  }
}
