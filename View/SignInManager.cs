/*
 * Loads the daily sign-in reward table "SignInDaily" into a list and serves it through one lazily
 * created instance. Init must run first; until then GetAll returns an empty list and GetSignInInfo
 * returns a default entry.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 每日签到管理器
/// </summary>

public class SignInManager
{
    private static SignInManager m_Instance = null;
    /// <summary>
    /// The instance is created on the first read of this property, with no locking.
    /// </summary>
    public static SignInManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new SignInManager();
            }
            return m_Instance;
        }
    }
    public const string ID = "ID";  //编号
    public const string CommodityName = "CommodityName";  //奖励物品
    public const string Icon = "Icon";   //图标
    public const string Items = "Items";    //奖励说明
    public bool initialize = false;
    public List<SignInInfo> mSignInInfo = new List<SignInInfo>();//所有签到信息

    /// <summary>
    /// Clears earlier rows first, so calling Init again replaces the data rather than appending to
    /// it. Each row's four fields are read as strings by column name, and initialize is set only
    /// after the loop.
    /// </summary>
    public void Init(CyroZa.DataVessel dv)
    {
        mSignInInfo.Clear();
        SignInInfo mInfo = new SignInInfo();
        int length = dv.TableGetRowCount("SignInDaily");
        int col = dv.TableGetColCount("SignInDaily");
        for (int i = 0; i < length; i++)
        {
            mInfo.ID = dv.TableFieldGetStr("SignInDaily", i, ID);
            mInfo.CommodityName = dv.TableFieldGetStr("SignInDaily", i, CommodityName);
            mInfo.Icon = dv.TableFieldGetStr("SignInDaily", i, Icon);
            mInfo.Items = dv.TableFieldGetStr("SignInDaily", i, Items);
            mSignInInfo.Add(mInfo);
        }
        initialize = true;
    }
    /// <summary>
    /// 得到所有签到配置表信息
    /// </summary>
    /// <returns></returns>
    public List<SignInInfo> GetAll()
    {
        if (mSignInInfo == null)
        {
            return null;
        }
        return mSignInInfo;
    }

    /// <summary>
    /// Matches by list position, not by the ID field, so id 2 returns the third row. An id below
    /// zero or past the end yields a new default SignInInfo.
    /// </summary>
    public SignInInfo GetSignInInfo(int id)
    {
        for (int i = 0; i < mSignInInfo.Count; i++)
        {
            if (i != id)
            {
                continue;
            }
            return mSignInInfo[i];
        }
        return new SignInInfo();
    }


}
