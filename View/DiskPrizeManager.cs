/*
 * Loads prize entries from the XML text resource "RechargeShop" under "/Config/AirShop/" into a
 * shared list and hands them to callers. Instance creates the single manager on first access. Init
 * must run before GetAll or GetExchangeShopInfo return anything, and each call to Init rebuilds
 * the list from scratch.
 */
using UnityEngine;
using System.Collections.Generic;
using CyroZa;
using View;
using System.Xml;
using UnityEngine.UI;
using IntMath;
using JALNEDOR;
public class DiskPrizeManager
{
    public  List<DiskPrizeData> mDiskPrizeData = new List<DiskPrizeData>();
   
    private static DiskPrizeManager m_Instance = null;
    public static DiskPrizeManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new DiskPrizeManager();
            }
            return m_Instance;
        }
    }

    public void Init()
    {
        DiskPrizeData DiskInfo = new DiskPrizeData();

        mDiskPrizeData.Clear();

        string str = Singleton<ResourceManager>.Instance.LoadText("RechargeShop", "/Config/AirShop/").text;       
        XmlDocument DocXmlTable = new XmlDocument();
        // Clearing the resolver stops the parser from fetching external DTDs or entities that the
        // text refers to.
        DocXmlTable.XmlResolver = null;
        DocXmlTable.LoadXml(str);
        XmlNodeList list = DocXmlTable.SelectNodes("/Root/Data");
        for (int id = 0; id < list.Count; id++)
        {
            XmlElement ele = list[id] as XmlElement;
            if (ele == null) continue;
            // int.Parse throws on a missing or non-numeric ID, because GetAttribute returns an
            // empty string when the attribute is absent. The list then holds only the rows read so
            // far.
            DiskInfo.ID = int.Parse(ele.GetAttribute("ID"));
            DiskInfo.DiskCommodityName = ele.GetAttribute("DiskCommodityName");
            DiskInfo.Icon = ele.GetAttribute("Icon");
            DiskInfo.Probability = ele.GetAttribute("Probability");
            DiskInfo.Quota = ele.GetAttribute("Quota");
            mDiskPrizeData.Add(DiskInfo);
        }
    }

    public List<DiskPrizeData> GetAll()
    {
        if (null == mDiskPrizeData)
        {
            return null;
        }

        return mDiskPrizeData;
    }

    /// <summary>
    /// Matches id against list position, not the ID attribute. For example, id 2 returns the third
    /// entry, and any out-of-range id yields a new default instance.
    /// </summary>
    public DiskPrizeData GetExchangeShopInfo(int id)
    {
        for (int i = 0; i < mDiskPrizeData.Count; i++)
        {          
            if (i == id)
            { 
                return mDiskPrizeData[i];
            }
        }
        return new DiskPrizeData();
    }
}
