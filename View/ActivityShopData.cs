/*
 * Value struct for one shop commodity. Items, Cost and Discount are kept as strings, not numbers.
 */
using View;

public struct ActivityShopData
{
    public int ID;
    public string CommodityName;
    public string IconUrl;
    public int Type;
    public string Items;
    public string Cost;
    public string Description;
    public string Description2;
    public string Discount;
}
