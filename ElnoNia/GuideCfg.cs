/*
 * Builds a static table of guide steps from XML. Each /Root/Item element becomes one list, keyed
 * by its Index attribute, holding one GuideItem per child element. The Item-level attributes
 * GuidePlayerPref and FirstDelayTime are copied into each of its steps, and the other fields come
 * from the child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using CyroZa;

namespace ElnoNia
{
    public class GuideItem
    {
        public int nId = 0;
        public int nGuideType = 0;
        public string strPlayerPref;
        public string strPanelName;
        public string strUIComBindName;
        public string strFindPath;
        public string strContextDesc;
        public string strNextDelayTime;
        public string strFirstDelayTime;
        public int nOpenCtrlFireState = 0;
        public int nCloseCtrlState = 0;
        public string strDisableTime;

    }

    public class GuideCfg
    {
        public const string GuideFileName = "GuideConfig";

        public static Dictionary<int, List<GuideItem>> guideDic = new Dictionary<int, List<GuideItem>>();

        /// <summary>
        /// Malformed XML throws from LoadXml to the caller and leaves guideDic unchanged.
        /// </summary>
        public static int ReadCfgFile(string file_data)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(file_data);
            XmlNodeList ele_list = doc.SelectNodes("/Root/Item");
            // Returns -1 without clearing when there are no Item elements, so the previous table
            // survives. Otherwise the table is rebuilt and 0 is returned.
            if (ele_list == null || ele_list.Count <= 0)
            {
                     return -1;
            }
            guideDic.Clear();
            for (int i = 0; i < ele_list.Count; i++)
            {
                XmlElement ele = ele_list[i] as XmlElement;
                // A missing or non-numeric Index becomes 0 through ParseInt, so such items share
                // key 0.
                int nIndex = CfgUtil.ParseInt(ele.GetAttribute("Index"));
                string strPlayerPref = ele.GetAttribute("GuidePlayerPref");
                string strFirstDelayTime = ele.GetAttribute("FirstDelayTime");

                XmlNodeList childEle_List = ele.ChildNodes;
                // An Item with no children adds no entry. An Item whose children are all comments
                // or text adds an empty list.
                if (childEle_List == null || childEle_List.Count <= 0)
                {
                    continue;
                }

                List<GuideItem> lItem = new List<GuideItem>();
                for (int j = 0; j < childEle_List.Count; j++)
                {
                    // Non-element children such as comments give null here and are skipped.
                    XmlElement childEle = childEle_List[j] as XmlElement;
                    if (childEle == null)
                    {
                        continue;
                    }
                    GuideItem item = new GuideItem();

                    item.strPlayerPref = strPlayerPref;
                    item.strFirstDelayTime = strFirstDelayTime;

                    // Numeric child attributes fall back to 0, and the time values stay as raw
                    // text for the caller to parse.
                    item.nId = CfgUtil.ParseInt(childEle.GetAttribute("Id"));
                    item.nGuideType = CfgUtil.ParseInt(childEle.GetAttribute("GuideType"));
                    item.strPanelName = childEle.GetAttribute("PanelName");
                    item.strUIComBindName = childEle.GetAttribute("UIComBindName");
                    item.strFindPath = childEle.GetAttribute("FindPath");
                    item.strContextDesc = childEle.GetAttribute("ContextDesc");
                    item.strNextDelayTime = childEle.GetAttribute("NextDelayTime");
                    item.nOpenCtrlFireState = CfgUtil.ParseInt(childEle.GetAttribute("OpenCtrlFireState"));
                    item.nCloseCtrlState = CfgUtil.ParseInt(childEle.GetAttribute("CloseCtrlState"));
                    item.strDisableTime = childEle.GetAttribute("DisableTime");
                    lItem.Add(item);
                }

                // When two Items share an Index, the first one wins and the later list is
                // discarded.
                if (!guideDic.ContainsKey(nIndex))
                {
                    guideDic.Add(nIndex, lItem);
                }
            }
            return 0;
        }
    }
}
