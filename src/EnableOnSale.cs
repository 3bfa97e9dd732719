/*
 * Toggles this GameObject from RXExt.Or over "active news event is a gem pack deal" and the
 * service's sale flag, which Observable.Return reads once at injection.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;

public class EnableOnSale : MonoBehaviour {
  [Inject] private NewsEventRunner NewsRunner;
  [Inject] private IAPService IAPS;

  [Inject]
  private void Init() {
    RXExt.Or(NewsRunner.ActiveNewsEvent.Select(newsEvent => newsEvent.NewsType == NewsEventType.GemPackDeals), Observable.Return(IAPS.HasSale))
          .SubscribeToActive(gameObject).AddTo(this);
  }
  
}
