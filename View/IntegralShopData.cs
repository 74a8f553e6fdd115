/// <summary>
/// Struct for one shop entry. Items and Cost stay as raw strings.
/// </summary>
public struct IntegralShopData
{
    public int ID;
    public string CommodityName;
    public string IconUrl;
    public int Type;
    public string Items;
    public string Cost;
    public string Description;
}
