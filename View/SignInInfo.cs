/*
 * Struct for one sign-in entry. Unlike the shop structs, its ID is a string, not an int.
 */
using UnityEngine;

public struct SignInInfo
{
    public string ID;
    public string CommodityName;
    public string Icon;
    public string Items;
}
