/*
 * Drives one store entry for an in-app purchase. Init loads the item's image, sets the badges and
 * a sale-badge subscription, then fills the texts. SetupStoreInformation can run again once store
 * data arrives, and Buy sends the purchase tagged "store".
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;

public class IAPShopItem : MonoBehaviour
{
  [Inject] private IAPService IAPs;
  [Inject] private LocalizationService Localization;
  [Inject] private GameInstantiator Instantiator;
  [Inject] private NewsEventRunner NewsRunner;

  private IAPItem IAPItem;

  [SerializeField] private Text UpgradeItemTitleText = null;
  [SerializeField] private GameObject PopularBadge = null;
  [SerializeField] private GameObject ValuableBadge = null;
  [SerializeField] private GameObject SaleBadge = null;
  [SerializeField] private GameObject ImageParent = null;
  [SerializeField] private Text UpgradeItemValuesText = null;
  [SerializeField] private Text PurchasePriceText = null;


  public void Init(IAPItem iapItem, bool popBadge, bool valBadge) {
    IAPItem = iapItem;
    // The image prefab path comes from the item name, so a name X loads "IAPItems/IAPImg.X".
    GameObject go = Instantiator.Instantiate("IAPItems/IAPImg." + iapItem.Name);
    // Passing false keeps the prefab's local layout rather than its world position.
    go.transform.SetParent(ImageParent.transform, false);
    PopularBadge.SetActive(popBadge);
    ValuableBadge.SetActive(valBadge);
    RXExt.Or(NewsRunner.ActiveNewsEvent.Select(newsEvent => newsEvent.NewsType == NewsEventType.GemPackDeals), Observable.Return(iapItem.OnSale))
          .SubscribeToActive(SaleBadge).AddTo(this);

    SetupStoreInformation();
  }

  public void SetupStoreInformation() {
    // Store price and title stay null until product data is fetched, so localized defaults show
    // until the manager calls this again.
    PurchasePriceText.text = IAPItem.PriceStringOrNull ?? Localization.Text("IapItem.DefaultPrice.Text");
    UpgradeItemTitleText.text = 
      IAPItem.TitleOrNull ?? Localization.Text(IAPItem.Name);
    UpgradeItemValuesText.text = IAPItem.Reward.Amount.ToString();
  }

 
  public void Buy() { IAPs.BuyIAP(IAPItem, "store"); }

}
