public static class StoreConfig
{
    // Store_Type of the currency packs: the three currencies in order
    public enum CurrencyType
    {
        Silver = 0,
        Gold = 1,
        Diamond = 2
    }

    // CurrencyType column of Store.csv: paid with money (as CurrencyType.IAP) or by watching a video
    public enum BuyType
    {
        Money = 4,
        WatchADS = 5
    }
}
