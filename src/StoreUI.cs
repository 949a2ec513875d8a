public static class StoreUI
{
    // Store_Type of Store.csv
    public enum StoreType
    {
        Copper = 0,
        Silver = 1,
        Gold = 2
    }
}
