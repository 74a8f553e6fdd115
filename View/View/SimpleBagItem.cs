/*
 * A bag entry pairing an element config id with a count. It converts to and from the text form
 * "id:count" and compares entries by id.
 */
using ElnoNia;

namespace View
{
public struct SimpleBagItem
{
    public ElnoNia.EEleCfgId CfgId;
    public int Count;
    public SimpleBagItem(ElnoNia.EEleCfgId id, int count)
    {
        CfgId = id;
        Count = count;
    }

    public string SaveToString()
    {
        return UtilTools.StringBuilder((int)CfgId, ":", Count);
    }
    /// <summary>
    /// Returns 0 on success, 3001 unless the split gives exactly two parts, and 39001 when a parse
    /// throws, e.g. "7:x".
    /// </summary>
    public int LoadFromString(string s)
    {
        try
        {
            string[] strs = s.Split(':');
            if (strs.Length != 2) return 3001;
            CfgId = (EEleCfgId)int.Parse(strs[0]);
            Count = int.Parse(strs[1]);
            return 0;

        }
        catch (System.Exception ex)
        {
            return 39001;
        }
    }
    public static int Compare(SimpleBagItem a, SimpleBagItem b)
    {
        // Ascending by id: ids 3 and 5 give -2.
        return (int)a.CfgId - (int)b.CfgId;
    }
}
}
