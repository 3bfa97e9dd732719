/// <summary>A row of the iap_items table; price and title come from the store once fetched.</summary>
public class IAPItem
{
    public string ProductID;
    public string Name;
    public IAPType IAPType;
    public Reward Reward;
    public Reward[] ExtraReward;
    public bool OnSale;
    public string PriceStringOrNull;
    public string TitleOrNull;
}

/// <summary>A row of the iap_bundles table: a special offer on the product ID, open for Hours.</summary>
public class IAPBundle
{
    public string ID;
    public string LocThankYou;
    public float Hours;
}
