/// <summary>
/// Struct for one prize entry. Probability and Quota are held as plain strings.
/// </summary>
public struct DiskPrizeData
{
    public int ID;
    public string DiskCommodityName;
    public string Icon;
    public string Probability;
    public string Quota;
}
