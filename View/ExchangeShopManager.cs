/*
 * Reads the "ExchangeShop" table from a DataVessel into four in-memory lists. Every row lands in
 * the general exchange list. Rows whose Type is 9, 10 or 11 are also copied, with a narrower set
 * of columns, into the integral, recharge and activity lists. Instance returns one lazily created
 * manager, Init fills the lists and sets initialize, and the getters either return a whole list or
 * scan it for an ID. Until Init runs, every getter sees empty lists and every lookup returns a new
 * default object.
 */
using UnityEngine;
using System.Collections.Generic;
using CyroZa;
using View;
using System;
using UnityEngine.UI;
using IntMath;
public class ExchangeShopManager
{
    #region ExterumnVariables
    /// <summary>
    /// Becomes true only after Init has processed every row; an exception while parsing leaves it
    /// false.
    /// </summary>
    public bool initialize = false;
    /// <summary>
    /// Column names of the ExchangeShop table, passed to the DataVessel field readers.
    /// </summary>
    private const string ID = "ID";
    private const string CommodityName = "CommodityName";
    private const string IconUrl = "IconUrl";
    private const string Type = "Type";
    private const string UnLockVipLevel = "UnLockVipLevel";
    private const string Items = "Items";
    private const string Cost = "Cost";
    private const string Description = "Description";
    private const string Description2 = "Description2";
    private const string Discount = "Discount";
    private const string MinPayCentDescription = "MinPayCentDescription";
    private const string TabType = "TabType";
   
    #endregion
    /// <summary>
    /// Created with the manager and only ever cleared, never set to null.
    /// </summary>
    private List<ExchangeShopData> mExchangeShopData = new List<ExchangeShopData>();
    private List<IntegralShopData> mIntegralShopData = new List<IntegralShopData>();
    private List<RechargeShopData> mRechargeShopData = new List<RechargeShopData>();
    private List<ActivityShopData> mActivityShopData = new List<ActivityShopData>();

    /// <summary>
    /// Scratch records, filled field by field for each row before being added to their lists.
    /// </summary>
    private ExchangeShopData ExcInfo = new ExchangeShopData();
    private IntegralShopData IntInfo = new IntegralShopData();
    private RechargeShopData RecInfo = new RechargeShopData();
    private ActivityShopData ActInfo = new ActivityShopData();
    private static ExchangeShopManager m_Instance = null;
    public static ExchangeShopManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new ExchangeShopManager();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// Clearing all four lists first keeps repeated calls from stacking duplicate rows.
    /// </summary>
    public void Init(DataVessel dv)
    {       
        mExchangeShopData.Clear();
        mIntegralShopData.Clear();
        mRechargeShopData.Clear();
        mActivityShopData.Clear();

        int rowCount = dv.TableGetRowCount("ExchangeShop");
        int colCount = dv.TableGetColCount("ExchangeShop");
        for (int i = 0; i < rowCount; i++)
        {
            // Type is read once here to choose the extra list. For example, a row with Type 10
            // goes into mExchangeShopData and mRechargeShopData, while a row with Type 3 goes only
            // into mExchangeShopData.
            int type = dv.TableFieldGetInt("ExchangeShop", i, Type);

           

            // ID is read as a string and parsed, so a blank or non-numeric cell throws
            // FormatException. That stops Init with the lists partly filled.
            ExcInfo.ID = int.Parse(dv.TableFieldGetStr("ExchangeShop", i, ID));
            ExcInfo.CommodityName = dv.TableFieldGetStr("ExchangeShop", i, CommodityName);
            ExcInfo.IconUrl = dv.TableFieldGetStr("ExchangeShop", i, IconUrl);
            ExcInfo.Type = dv.TableFieldGetInt("ExchangeShop", i, Type);
            ExcInfo.VIPLevel = dv.TableFieldGetInt("ExchangeShop", i, UnLockVipLevel);
            ExcInfo.Items = dv.TableFieldGetStr("ExchangeShop", i, Items);
            ExcInfo.MinPayCentDescription = dv.TableFieldGetStr("ExchangeShop", i, MinPayCentDescription);
            ExcInfo.Cost = dv.TableFieldGetStr("ExchangeShop", i, Cost);
            ExcInfo.Description = dv.TableFieldGetStr("ExchangeShop", i, Description);
            ExcInfo.TabType = dv.TableFieldGetInt("ExchangeShop", i, TabType);
            mExchangeShopData.Add(ExcInfo);
           
            if(type == 9)
            {
                // Integral entries carry neither the Discount nor the Description2 column.
                IntInfo.ID = int.Parse(dv.TableFieldGetStr("ExchangeShop", i, ID));
                IntInfo.CommodityName = dv.TableFieldGetStr("ExchangeShop", i, CommodityName);
                IntInfo.IconUrl = dv.TableFieldGetStr("ExchangeShop", i, IconUrl);
                IntInfo.Type = dv.TableFieldGetInt("ExchangeShop", i, Type);
                IntInfo.Items = dv.TableFieldGetStr("ExchangeShop", i, Items);
                IntInfo.Cost = dv.TableFieldGetStr("ExchangeShop", i, Cost);
                IntInfo.Description = dv.TableFieldGetStr("ExchangeShop", i, Description);
                mIntegralShopData.Add(IntInfo);
            }
            else if(type == 10)
            {
                RecInfo.ID = int.Parse(dv.TableFieldGetStr("ExchangeShop", i, ID));
                RecInfo.CommodityName = dv.TableFieldGetStr("ExchangeShop", i, CommodityName);
                RecInfo.IconUrl = dv.TableFieldGetStr("ExchangeShop", i, IconUrl);
                RecInfo.Type = dv.TableFieldGetInt("ExchangeShop", i, Type);
                RecInfo.Items = dv.TableFieldGetStr("ExchangeShop", i, Items);
                RecInfo.Cost = dv.TableFieldGetStr("ExchangeShop", i, Cost);
                RecInfo.Description = dv.TableFieldGetStr("ExchangeShop", i, Description);
                // Recharge entries add Discount but not Description2.
                RecInfo.Discount = dv.TableFieldGetStr("ExchangeShop", i, Discount);
                mRechargeShopData.Add(RecInfo);
            }
            else if(type == 11)
            {
                ActInfo.ID = int.Parse(dv.TableFieldGetStr("ExchangeShop", i, ID));
                ActInfo.CommodityName = dv.TableFieldGetStr("ExchangeShop", i, CommodityName);
                ActInfo.IconUrl = dv.TableFieldGetStr("ExchangeShop", i, IconUrl);
                ActInfo.Type = dv.TableFieldGetInt("ExchangeShop", i, Type);
                ActInfo.Items = dv.TableFieldGetStr("ExchangeShop", i, Items);
                ActInfo.Cost = dv.TableFieldGetStr("ExchangeShop", i, Cost);
                ActInfo.Description = dv.TableFieldGetStr("ExchangeShop", i, Description);
                // Activity entries are the only ones that take Description2 as well as Discount.
                ActInfo.Description2 = dv.TableFieldGetStr("ExchangeShop", i, Description2);
                ActInfo.Discount = dv.TableFieldGetStr("ExchangeShop", i, Discount);
                mActivityShopData.Add(ActInfo);
            }
        }

        initialize = true;
    }

    /// <summary>
    /// Returns the live list, so changes made by callers show up in later lookups and are wiped by
    /// the next Init.
    /// </summary>
    public List<ExchangeShopData>   GetExchangeShopDataAll()
    {
        if (null == mExchangeShopData)
        {
            return null;
        }

        return mExchangeShopData;
    }

    /// <summary>
    /// Scans linearly by the ID field; with duplicate IDs the earliest row wins. A miss returns a
    /// fresh default ExchangeShopData rather than null, so callers cannot detect a miss with a null
    /// check.
    /// </summary>
    public ExchangeShopData GetExchangeShopInfo(int id)
    {
        for (int i = 0; i<mExchangeShopData.Count; i++)
        {
            if(mExchangeShopData[i].ID == id)
            {
                return mExchangeShopData[i];
            }
        }
        return new ExchangeShopData();
    }

    public List<IntegralShopData>   GetIntegralShopDataAll()
    {
        if (null == mIntegralShopData)
        {
            return null;
        }

        return mIntegralShopData;
    }
    /// <summary>
    /// Uses the same scan-and-default pattern as GetExchangeShopInfo, over the Type 9 rows only.
    /// </summary>
    public IntegralShopData GetIntegralShopInfo(int id)
    {
        for (int i = 0; i<mIntegralShopData.Count; i++)
        {
            if(mIntegralShopData[i].ID == id)
            {
                return mIntegralShopData[i];
            }
        }
        return new IntegralShopData();
    }
   
     public List<RechargeShopData>   GetRechargeShopDataAll()
    {
        if (null == mRechargeShopData)
        {
            return null;
        }

        return mRechargeShopData;
    }
    /// <summary>
    /// Searches only Type 10 rows, so an ID from another type falls through to a new default
    /// RechargeShopData.
    /// </summary>
    public RechargeShopData GetRechargeShopInfo(int id)
    {
        for (int i = 0; i<mRechargeShopData.Count; i++)
        {
            if(mRechargeShopData[i].ID == id)
            {
                return mRechargeShopData[i];
            }
        }
        return new RechargeShopData();
    }
    public List<ActivityShopData>   GetActivityShopDataAll()
    {
        if (null == mActivityShopData)
        {
            return null;
        }

        return mActivityShopData;
    }
    /// <summary>
    /// Searches only Type 11 rows, returning a new default ActivityShopData on a miss.
    /// </summary>
    public ActivityShopData GetActivityShopInfo(int id)
    {
        for (int i = 0; i<mActivityShopData.Count; i++)
        {
            if(mActivityShopData[i].ID == id)
            {
                return mActivityShopData[i];
            }
        }
        return new ActivityShopData();
    }

}
