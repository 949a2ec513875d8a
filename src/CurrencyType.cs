/// <summary>
/// Currency kinds with fixed integer values; IAP is 4, not 3.
/// </summary>
public enum CurrencyType
{
    Copper = 0,
    Silver = 1,
    Gold = 2,
    IAP = 4
}
