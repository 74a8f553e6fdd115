/*
 * Struct pairing an integer Index with item list, name and icon strings.
 */
using UnityEngine;

public struct ZhuanPanData
{
    public int Index;
    public string ItemList;
    public string CommodityName;
    public string Icon;
}
