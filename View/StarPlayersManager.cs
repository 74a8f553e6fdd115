/*
 * Holds star-player display rows from "StarPlayerList", achievement icon paths parsed from the
 * Achievement XML config, and a sprite cache keyed by int. Each has its own initialized flag, all
 * in one lazily created instance. Init and AchievementInit each clear their list before refilling
 * it.
 */
using System.Collections.Generic;
using UnityEngine;
using View;
using JALNEDOR;

/// <summary>
/// 名帖管理器
/// </summary>
public class StarPlayersManager
{
    private static StarPlayersManager m_Instance = null;
    public static StarPlayersManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new StarPlayersManager();
            }
            return m_Instance;
        }
    }
    public bool initialize = false;
    public bool StarPlayersIconinitialize = false;
    public bool StarPlayersAchievementinitialize = false;
    public List<StarPlayersInfo> mStarPlayersInfo = new List<StarPlayersInfo>();    //所有排行榜玩家信息
    /// <summary>
    /// Sprites keyed by id, read by GetStarPlayersIconInfo.
    /// </summary>
    public Dictionary<int,Sprite> StarPlayersIcon = new Dictionary<int,Sprite>();

    public List<StarPlayersAchievementInfo> mStarPlayersAchievementInfo = new List<StarPlayersAchievementInfo>();    //所有名帖成就玩家信息

    public void Init(CyroZa.DataVessel dv)
    {
        mStarPlayersInfo.Clear();
        int length = dv.TableGetRowCount("StarPlayerList");
        StarPlayersInfo mInfo = new StarPlayersInfo();
        // Rows are read only when a MainPanel exists; without one the list stays empty, yet
        // initialize is still set to true.
        MainPanel mainPanel = UIMgr.Instance.Get<MainPanel>() as MainPanel;
        if (mainPanel != null)
        {
            for (int i = 0; i < length; i++)
            {
                mInfo.mNick = dv.TableFieldGetStr("StarPlayerList", i, "Nick");
                mInfo.mPortrait = dv.TableFieldGetStr("StarPlayerList", i, "Portrait");
                mInfo.mTitleId = dv.TableFieldGetStr("StarPlayerList", i, "TitleId");
                mInfo.mSignature = dv.TableFieldGetStr("StarPlayerList", i, "Signature");
                mStarPlayersInfo.Add(mInfo);
            }
        }
        initialize = true;
    }

    public void AchievementInit()
    {
        StarPlayersAchievementInfo mInfo = new StarPlayersAchievementInfo();
        mStarPlayersAchievementInfo.Clear();
        // Loads the "Achievement" text asset from "/Config/" and walks every /Root/Cfg node. Nodes
        // that are not elements are skipped, and an ID that does not parse as an int makes
        // int.Parse throw.
        var mXmlDoc = Singleton<ResourceManager>.Instance.LoadText("Achievement", "/Config/");
        string strText = mXmlDoc.text;
        var xml = new System.Xml.XmlDocument();
        xml.LoadXml(strText);
        System.Xml.XmlNodeList nodelist = xml.SelectNodes("/Root/Cfg");
        for (int i = 0; i < nodelist.Count; i++)
        {
            var elem = nodelist[i] as System.Xml.XmlElement;
            if (elem == null) continue;
            mInfo.ID = int.Parse(elem.GetAttribute("ID"));
            mInfo.IconRoute = elem.GetAttribute("IconRoute");
            mStarPlayersAchievementInfo.Add(mInfo);
        }
        StarPlayersAchievementinitialize = true;
    }


    /// <summary>
    /// Matches by list position, not by the parsed ID, and returns an empty string when id is
    /// outside the list.
    /// </summary>
    public string GetStarPlayersAchievementPathInfo(int id)
    {
        string name = string.Empty;
        for (int i = 0; i < mStarPlayersAchievementInfo.Count; i++)
        {
            if (i == id)
            {
                return mStarPlayersAchievementInfo[i].IconRoute;
            }
        }
        return name;
    }

    /// <summary>
    /// 获取名帖玩家信息
    /// </summary>
    /// <returns></returns>
    public List<StarPlayersInfo> GetStarPlayersInfoAll()
    {
        if (mStarPlayersInfo == null)
        {
            return null;
        }
        return mStarPlayersInfo;
    }

    /// <summary>
    /// Walks the whole dictionary and returns the sprite stored under id, or null when there is no
    /// such key.
    /// </summary>
    public Sprite GetStarPlayersIconInfo(int id)
    {
        Sprite sprite = null;
        var iter =  StarPlayersIcon.GetEnumerator();
        while (iter.MoveNext())
        {
            if (iter.Current.Key == id)
            {
                sprite = iter.Current.Value;
            }
        }
        return sprite;
    }
}
