/*
 * Shows this GameObject at once when no parent menu is open and hides it after one second
 * otherwise; Switch drops a pending change if the menu state changes first.
 */
using System;
using UnityEngine;
using Zenject;
using UniRx;

public class ShowWhenCityVisible : MonoBehaviour {
  [Inject] private UIState uiState;

  [Inject]
  private void Init() {
    RXExt.SubscribeToActive(uiState.ParentMenuOpen.Select(m => m == Menu.None)
                                   .Select(show => Observable.Return(show).Delay(System.TimeSpan.FromSeconds(showingDelay(show)))).Switch(), gameObject).AddTo(this);
  }

  private float showingDelay(bool show){
    return show ? 0f : 1f;
  }

}
