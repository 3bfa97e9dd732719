// The Main scene's gem shop, bundle offer button, news panel and daily calendar, with their prefabs.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void BuildShop(GameObject root)
    {
        // The shop item prefab: IAPShopItem with a Button on the same object and title, gems and
        // price texts.
        var item = Engine.Prefab(new GameObject("IAPShopItem"));
        var shopItem = item.AddComponent<IAPShopItem>();
        item.AddComponent<Button>();
        Set(shopItem, "UpgradeItemTitleText", AddText(item, "Title"));
        Set(shopItem, "UpgradeItemValuesText", AddText(item, "Gems"));
        Set(shopItem, "PurchasePriceText", AddText(item, "Price"));
        // ImageParent is filled with a child named Image; each badge field gets a child of its own
        // name.
        foreach (var part in new[] { "ImageParent", "PopularBadge", "ValuableBadge", "SaleBadge" })
            Set(shopItem, part, Node(item, part == "ImageParent" ? "Image" : part));

        var shop = Add<IAPShopManager>(root, "Shop");
        // The shop gets the item's IAPShopItem component as its prefab, not the GameObject.
        Set(shop, "PrefabIAPShopItem", shopItem);
        Add<EnableOnSale>(shop.gameObject, "SaleBadge");
        Set(shop, "m_newsEventGemPackText", AddText(shop.gameObject, "GemPackDealText"));
        // The content node's transform, not its GameObject, goes into this field.
        Set(shop, "ConentNode", Node(shop.gameObject, "Content").transform);

        // Saved hidden: the offer shows it once its delay has run.
        var bundle = Node(root, "BundleButton", false).AddComponent<IAPBundleButton>();
        // The Button is added on the bundle object itself, so its clicks call Buy on that same
        // object.
        bundle.gameObject.AddComponent<Button>().onClick.AddListener(bundle.Buy);
        Set(bundle, "m_timerText", AddText(bundle.gameObject, "Timer"));

        var news = Add<NewsEventManager>(root, "NewsPanel");
        Set(news, "m_nextScoopTimer", AddText(news.gameObject, "NextScoopTimer"));
        // Each pair names a field, set with the m_ prefix, and the child node that fills it.
        foreach (var (field, name) in new[] { ("nextScoopContent", "NextScoop"), ("doubleSuitcaseFromAdContent", "DoubleSuitcaseFromAd"),
            ("rareBlueprintContent", "RareBlueprints"), ("legendaryBlueprintContent", "LegendaryBlueprints"), ("gemPackContent", "GemPackDeals"),
            ("ufoContent", "UFOs"), ("mooseContent", "Moose"), ("policeContent", "Police"), ("extraXpFromSwipesEtc", "ExtraXpFromSwipesEtc"),
            ("gemBoosterDeal", "GemBoosterDeals"), ("dailyTriple", "DailyTriple"), ("topUpDeliveries", "TopUpDeliveries") })
            Set(news, "m_" + field, Node(news.gameObject, name));
        // The bonus building node holds its own description and image children.
        var bonus = Node(news.gameObject, "BonusBuilding");
        Set(news, "m_bonusBuilding", bonus);
        Add<NewsEventBonusBuildingText>(bonus, "Description");
        Add<NewsBonusBuildingImage>(bonus, "BuildingImage");
        // ActivateButton carries both NewsEventAvailable and a Button that calls the panel's
        // OnActivate.
        Add<NewsEventAvailable>(news.gameObject, "ActivateButton").gameObject.AddComponent<Button>().onClick.AddListener(news.OnActivate);

        var daily = Node(root, "DailyRewards");
        Add<EnabledWhenDailyRewardAvailable>(daily, "RewardAvailable");
        // invert is set only on ComeBackTomorrow, so the two children differ just in that flag.
        Add<EnabledWhenDailyRewardAvailable>(daily, "ComeBackTomorrow").invert = true;
        var calendar = Add<DailyRewardsCollectionManager>(daily, "Calendar");
        // Each reward kind gets its own card prefab from Card, eight in all.
        calendar.multiplyCoinsPrefab = Card("CoinsCard");
        calendar.multiplyLovePrefab = Card("LoveCard");
        calendar.addToGemsPrefab = Card("GemsCard");
        calendar.suitcaseNormalPrefab = Card("SuitcaseCard");
        calendar.suitcaseSilverPrefab = Card("SilverSuitcaseCard");
        calendar.suitcaseGoldenPrefab = Card("GoldenSuitcaseCard");
        calendar.addToHoursPrefab = Card("HoursCard");
        calendar.multiplierPrefab = Card("MultiplierCard");
    }

    /// <summary>A calendar card: its own day and reward, the collect animation and the "+amount" source.</summary>
    static GameObject Card(string name)
    {
        // Each card is a fresh prefab with its installer, collect trigger and collected source on
        // one object, and no children.
        var card = Engine.Prefab(new GameObject(name));
        card.AddComponent<DailyRewardInstaller>();
        card.AddComponent<DailyRewardCollectTrigger>();
        card.AddComponent<DailyRewardCollectedSource>();
        return card;
    }
}
