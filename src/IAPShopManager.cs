/*
 * Builds the in-app purchase shop with one IAPShopItem per consumable item under the content node.
 * Store prices and titles are refreshed on every true emission of ProductDataFetched, and a text
 * shows the countdown for the current news event.
 */
using System.Collections.Generic;
using Zenject;
using UnityEngine;
using UniRx;
using UnityEngine.UI;

public class IAPShopManager : MonoBehaviour
{
  [Inject] private IAPService IAPs;
  [Inject] private LocalizationService Localization;
  [Inject] private GameInstantiator Instantiator;
  [Inject] private UIState UI;
  [Inject] private NewsEventRunner NewsRunner;

  [SerializeField] private Transform ConentNode = null;
  [SerializeField] private IAPShopItem PrefabIAPShopItem = null;
  [SerializeField] private Text m_newsEventGemPackText = null;

  List<IAPShopItem> m_shopItems = new List<IAPShopItem>();

  protected void Start() {
    SetupItems();
    IAPs.ProductDataFetched
      .Where(fetched => fetched)
      .Subscribe(_ => {
        SetupStoreInformationForItems();
      })
      .AddTo(this);


    // EventTimeLeft is in TimeSpan ticks, at 10,000,000 per second, so 36,000,000,000 ticks become
    // 3600 seconds before HudManager.formatSeconds.
    NewsRunner.EventTimeLeft
      .Select(ticks => Localization.Text("IapShop.NewsEventGemPack.Text", HudManager.formatSeconds((float) System.TimeSpan.FromTicks(ticks).TotalSeconds)))
      .SubscribeToText(m_newsEventGemPackText).AddTo(this);
  }

  protected void SetupItems() {
    foreach (KeyValuePair<string, IAPItem> item in IAPService.Items) {
      // Non-consumable items are never listed.
      if (item.Value.IAPType != IAPType.CONSUMABLE)
       continue;
      var iapShopItem = Instantiator.Instantiate(PrefabIAPShopItem.gameObject).GetComponent<IAPShopItem>();
      iapShopItem.transform.SetParent(ConentNode.transform, false);

      // Two fixed product IDs pick the popular and valuable badges, and every other item gets
      // neither.
      iapShopItem.Init(item.Value, item.Value.ProductID == "com.selnevan.city.iap3", item.Value.ProductID == "com.selnevan.city.iap5");
      m_shopItems.Add(iapShopItem);
    }
  }

  protected void SetupStoreInformationForItems() {
    foreach (IAPShopItem item in m_shopItems) {
      item.SetupStoreInformation();
    }
  }
}
