/*
 * Struct for one exchange entry. Beyond the usual shop fields it adds VIPLevel,
 * MinPayCentDescription and TabType.
 */
using UnityEngine;

public struct ExchangeShopData
{
    public int ID;
    public string CommodityName;
    public string IconUrl;
    public int Type;
    public int VIPLevel;
    public string Items;
    public string MinPayCentDescription;
    public string Cost;
    public string Description;
    public int TabType;
}
