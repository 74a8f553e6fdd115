/*
 * Loads the "Roulette" table into a list of wheel slots on each Init and looks slots up by their
 * Index column, behind one lazily created instance. Init clears the list first, so calling it
 * again replaces the earlier rows.
 */
using ElnoNia;
using CyroZa;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 转盘管理类
/// </summary>
public class ZhuanPanManager
{
    private static ZhuanPanManager m_Instance = null;
    public bool initialize = false;
    public static ZhuanPanManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new ZhuanPanManager();
            }
            return m_Instance;
        }
    }

    List<ZhuanPanData> mZhuanPanData = new List<ZhuanPanData>();
    /// <summary>
    /// Single row buffer: Init writes every row's fields into this one field and then adds it to
    /// the list.
    /// </summary>
    ZhuanPanData ZhuanPanDataInfo = new ZhuanPanData();

    public void Init(DataVessel dv)
    {
        mZhuanPanData.Clear();
        int length = dv.TableGetRowCount("Roulette");
        int col = dv.TableGetColCount("Roulette");
        for (int i = 0; i < length; i++)
        {
            ZhuanPanDataInfo.Index = dv.TableFieldGetInt("Roulette", i, "Index");
            ZhuanPanDataInfo.ItemList = dv.TableFieldGetStr("Roulette", i, "ItemList");
            ZhuanPanDataInfo.CommodityName = dv.TableFieldGetStr("Roulette", i, "CommodityName");
            ZhuanPanDataInfo.Icon = dv.TableFieldGetStr("Roulette", i, "Icon");

            // Each loaded slot is logged with its Index, name and item list only while
            // DebugConfig's RouletteLog is on.
            if (LogicSingleton<DebugConfig>.Inst.RouletteLog)
            {
                LogHelper.InfoFormat("Zhuan pan slot : {0}, '{1}', items '{2}'.", 
                    ZhuanPanDataInfo.Index,
                    ZhuanPanDataInfo.CommodityName,
                    ZhuanPanDataInfo.ItemList);
            }

            mZhuanPanData.Add(ZhuanPanDataInfo);
        }
        initialize = true;
    }

    /// <summary>
    /// 获取转盘所有数据
    /// </summary>
    /// <returns></returns>
    public List<ZhuanPanData> GetZhuanPanDataAll()
    {
        if (mZhuanPanData == null)
        {
            return null;
        }
        return mZhuanPanData;
    }

    /// <summary>
    /// 获取转盘指定奖励信息
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public ZhuanPanData GetZhuanPanDataInfo(int index)
    {
        // Matches on the Index column, not on list position, and returns the first row whose Index
        // equals index. With rows indexed 5, 6 and 7, an index of 6 returns the second row. If
        // nothing matches, a new default ZhuanPanData is returned rather than null.
        for (int i = 0; i < mZhuanPanData.Count; i++)
        {
            if (mZhuanPanData[i].Index == index)
            {
                return mZhuanPanData[i];
            }
            continue;
        }
        return new ZhuanPanData();
    }
}
