/// <summary>
/// Struct for one recharge entry. Items, Cost and Discount are plain strings.
/// </summary>
public struct RechargeShopData
{
    public int ID;
    public string CommodityName;
    public string IconUrl;
    public int Type;
    public string Items;
    public string Cost;
    public string Description;
    public string Discount;
}
