/*
 * Shows VIP tiers one page per level. OnShow loads every VipCfg row into a dictionary keyed by
 * level. ShowUI then sets the lowest and highest pageable levels and fills the recharge bar from
 * the player's real level and recharge total. It also builds one page dot per level and opens on
 * the level after the player's own. The arrows move nCurrPageVipLevel one level at a time within
 * those bounds, and each move rebuilds the privilege list, the daily rewards and the highlighted
 * dot. OnHide and OnClose empty both dictionaries and reset the level fields to -1, which the
 * arrows treat as no page shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CyroZa;
using System.Text;
using System.Linq;
using PWClientLogic;
using ElnoNia;
using View;

public class VipPanel : UIBase
{
	#region Nested Types

	/// <summary>
	/// Holds one VipCfg row. LoadVipData fills every field from that row except the two
	/// commodity-lock flags, which it always sets to false.
	/// </summary>
	private class VipBaseData
    {
        #region Fields

        //充值总额门槛
        public long lYuanMini;
        //每日领奖
        public string strCentGift = string.Empty;
        //VIP图标
        public string strVIPIcon = string.Empty;
        //VIP等级
        public int nVipLevel = -1;
        //救济金次数
        public int nRescueNumber = 0;
        //解锁匹配支持者
        public bool bMatchPanelLock = false;
        //解锁手机遥控
        public bool bPhoneCommodityLock = false;
        //解锁任意钻机状
        public bool bEntityCommodityLock = false;
        //额外商品个数
        public int nCommodityCount = -1;
        //备份
        public string strAppendInformation = string.Empty;
        //每日免费轮盘
        public int Roulette = -1;

        #endregion

        #region Methods

        public VipBaseData()
        {

        }

        #endregion
    }

    private class ShopBaseData
    {
        #region Fields

        //商店ID
        public string strShopId = string.Empty;
        //商店名
        public string strShopName = string.Empty;
        //解锁VIP
        public int nUnLockVipLevel = -1;

        #endregion

        #region Methods

        public ShopBaseData()
        {

        }

        #endregion
    }

    #endregion

    #region Fields

    private Button btnClose;

    private Button btnArrowLeft;

    private Button btnArrowRight;

    private Button btnReCharge;

    private Text txtRechargeTip;

    //升级充值进度   1/100
    private Text txtRechargeProgress;

    //当前页标题： 土豪VIP等级1347有以下功能
    private Text txtCurrPageTitle;

    //当前页奖励： 玩家每日10金币
    private Text txtCurrRewardTitle;

    private GameObject vipPrivilegeBaseItem;

    private GameObject vipPrivilegeRoot;

    private GameObject vipRewardBaseItem;

    private GameObject vipRewardRoot;

    private GameObject pagePointItem;

    private GameObject pagePointRoot;

    //VIP图标
    private Image currVipIcon;

    //VIP图标
    private Image nextVipIcon;

    //滑块
    private Scrollbar vipScrollBar;

    /// <summary>
    /// Maps each level to its row. Only the first row seen for a level is kept, and every refresh
    /// method reads from here.
    /// </summary>
    private Dictionary<int, VipPanel.VipBaseData> vipDataDic = new Dictionary<int, VipBaseData>();

    /// <summary>
    /// Maps each level to the Image of its page dot. CreatePagePoints rebuilds it, and
    /// RefreshCurrPagePoint reads it.
    /// </summary>
    private Dictionary<int, Image> pagePointDic = new Dictionary<int, Image>();

    /// <summary>
    /// Level of the page now shown. It is -1 until ShowUI sets it, and again after OnHide.
    /// </summary>
    private int nCurrPageVipLevel = -1;

    /// <summary>
    /// Lowest pageable level, taken from the second dictionary key in ShowUI.
    /// </summary>
    private int nMinVipLevel = -1;

    /// <summary>
    /// Highest pageable level, taken from the last dictionary key.
    /// </summary>
    private int nMaxVipLevel = -1;

    #endregion

    public override void OnInitUI()
    {
        // Without the binding component, nothing is looked up or bound and every widget field
        // stays null.
        if (null == uiCommonBind)
            return;

        btnClose = uiCommonBind.Get<Button>("btnClose");
        btnArrowLeft = uiCommonBind.Get<Button>("btnArrowLeft");
        btnArrowRight = uiCommonBind.Get<Button>("btnArrowRight");
        btnReCharge = uiCommonBind.Get<Button>("btnReCharge");

        txtRechargeTip = uiCommonBind.Get<Text>("txtRechargeTip");
        txtRechargeProgress = uiCommonBind.Get<Text>("txtRechargeProgress");
        txtCurrPageTitle = uiCommonBind.Get<Text>("txtCurrPageTitle");
        txtCurrRewardTitle = uiCommonBind.Get<Text>("txtCurrRewardTitle");

        // The templates are hidden; the rows and dots on screen are clones made from them.
        vipPrivilegeBaseItem = uiCommonBind.Get<GameObject>("vipPrivilegeBaseItem");
        UtilTools.SetActiveSafe(vipPrivilegeBaseItem, false);
        vipPrivilegeRoot = uiCommonBind.Get<GameObject>("vipPrivilegeRoot");

        vipRewardBaseItem = uiCommonBind.Get<GameObject>("vipRewardBaseItem");
        UtilTools.SetActiveSafe(vipRewardBaseItem, false);
        vipRewardRoot = uiCommonBind.Get<GameObject>("vipRewardRoot");

        pagePointItem = uiCommonBind.Get<GameObject>("pagePointItem");
        UtilTools.SetActiveSafe(pagePointItem, false);
        pagePointRoot = uiCommonBind.Get<GameObject>("pagePointRoot");
        currVipIcon = uiCommonBind.Get<Image>("currVipIcon");
        nextVipIcon = uiCommonBind.Get<Image>("nextVipIcon");
        vipScrollBar = uiCommonBind.Get<Scrollbar>("vipScrollBar");

        BindButton(btnClose, BtnColseClick, ButtonAniType.shake);
        BindButton(btnArrowLeft, BtnLeftArrowClick, ButtonAniType.shake);
        BindButton(btnArrowRight, BtnRightArrowClick, ButtonAniType.shake);
        BindButton(btnReCharge, BtnRechargeClick, ButtonAniType.shake);
    }

    public override void OnShow(params object[] args)
    {
        // The dictionary must be loaded before ShowUI, because ShowUI and everything it calls read
        // only vipDataDic.
        UtilTools.bFirstShowVipRedDot = false;
        LoadVipData();

        ShowUI();
    }

    public override void OnHide()
    {
        // Emptying the dictionaries and setting the levels to -1 makes the arrow handlers return
        // until the next show.
        vipDataDic.Clear();
        pagePointDic.Clear();

        nCurrPageVipLevel = -1;
        nMaxVipLevel = -1;
        nMinVipLevel = -1;
    }

    public override void OnClose()
    {
        OnHide();
    }

    private void LoadVipData()
    {
        vipDataDic.Clear();

        // With no config, the dictionary stays empty and ShowUI returns before touching any
        // widget.
        DataVessel vipCfg = LogicSingleton<ClientLogicCore>.Inst.vipCfg;
        if (null == vipCfg)
            return;

        int nItemCount = vipCfg.TableGetRowCount("VipCfg");
        for (int i = 0; i < nItemCount; i++)
        {
            int vipLevel = vipCfg.TableFieldGetInt("VipCfg", i, "VipLevel");
            VipBaseData vipData = new VipBaseData();
            vipData.lYuanMini = vipCfg.TableFieldGetLong("VipCfg", i, "YuanMini");
            vipData.strCentGift = vipCfg.TableFieldGetStr("VipCfg", i, "CentGift");
            vipData.strVIPIcon = vipCfg.TableFieldGetStr("VipCfg", i, "VIPIcon");
            vipData.nRescueNumber = vipCfg.TableFieldGetInt("VipCfg", i, "RescueNumber");
            vipData.bMatchPanelLock = vipCfg.TableFieldGetBool("VipCfg", i, "MatchPanelLock");
            //CloseFunctional
            vipData.bPhoneCommodityLock = false;
            vipData.bEntityCommodityLock = false;
            vipData.nCommodityCount = vipCfg.TableFieldGetInt("VipCfg", i, "CommodityCount");
            vipData.strAppendInformation = vipCfg.TableFieldGetStr("VipCfg", i, "AppendInformation");
            vipData.Roulette = vipCfg.TableFieldGetInt("VipCfg", i, "Roulette");

            // A repeated VipLevel is ignored, so the earlier row wins.
            if (!vipDataDic.ContainsKey(vipLevel))
            {
                vipDataDic.Add(vipLevel, vipData);
            }
        }
    }

    private void ShowUI()
    {
        List<int> vipKeyList = vipDataDic.Keys.ToList();
        // Fewer than two keys ends here, because the minimum page level is read from index 1.
        if (null == vipKeyList || vipKeyList.Count <= 1)
            return;

        int nRealVipLevel = LogicSingleton<ClientLogicCore>.Inst.Vip_GetLevel();

        //之前的VIP的key为0，第二添得keyVIP为1  就是第一个VIP，升级到VIP1就出错了
        nMinVipLevel = vipKeyList[1];
        // The key list follows the dictionary's enumeration order, and the first key is skipped as
        // a page. For example, with rows for levels 0 to 10, paging runs from 1 to 10.
        nMaxVipLevel = vipKeyList[vipKeyList.Count - 1];

        // A negative real level leaves the bounds set but nCurrPageVipLevel at -1. Nothing is
        // drawn and the arrows do nothing.
        if (nRealVipLevel < 0)
            return;

        int nNextVipLevel = 0;
        // The next level is capped at the maximum. With a maximum of 10, real level 3 opens page
        // 4, and real level 10 or higher opens page 10.
        if (nRealVipLevel >= nMaxVipLevel)
        {
            nNextVipLevel = nMaxVipLevel;
        }
        else
        {
            nNextVipLevel = nRealVipLevel + 1;
        }

        nCurrPageVipLevel = nNextVipLevel;

        //当前vip作为进度条参考值
        SetVipRechargeSlider(nRealVipLevel);

        CreatePagePoints();

        RefreshVipPage(nNextVipLevel);
    }

    private void BtnColseClick(GameObject go)
    {
        UIMgr.Instance.CloseUI<VipPanel>(true,false);
    }

    private void BtnLeftArrowClick(GameObject go)
    {
        // -1 means ShowUI never set a page. Pages step by one and stop at nMinVipLevel.
        if (-1 == nCurrPageVipLevel)
            return;

        if (nCurrPageVipLevel > nMinVipLevel)
        {
            nCurrPageVipLevel--;
            RefreshVipPage(nCurrPageVipLevel);
        }
    }

    private void BtnRightArrowClick(GameObject go)
    {
        if (-1 == nCurrPageVipLevel)
            return;

        // Pages stop at nMaxVipLevel.
        if (nCurrPageVipLevel < nMaxVipLevel)
        {
            nCurrPageVipLevel++;
            RefreshVipPage(nCurrPageVipLevel);
        }
    }

    //设置升级充值滑动条
    private void SetVipRechargeSlider(int nRealVipLevel)
    {
        // The real level must be a key, or neither icon nor the bar is updated.
        if (!vipDataDic.ContainsKey(nRealVipLevel))
            return;

        BindDynamicImage(currVipIcon, vipDataDic[nRealVipLevel].strVIPIcon);

        int nNextVipLevel = 0;
        if (nRealVipLevel >= nMaxVipLevel)
        {
            nNextVipLevel = nMaxVipLevel;
        }
        else
        {
            nNextVipLevel = nRealVipLevel + 1;
        }

        BindDynamicImage(nextVipIcon, vipDataDic[nNextVipLevel].strVIPIcon);

        long lRechargeSum = LogicSingleton<ClientLogicCore>.Inst.cmpPlayerData.roleData.TableFieldGetLong("role", 0, "RechargeSum");
        if (lRechargeSum < 0)
            return;

        // The long is cast to int before the division by 100, so a sum beyond int range wraps
        // first. The result is then compared with YuanMini thresholds.
        int nRechargeSum = (int)lRechargeSum / 100;
        long lVipOwn = vipDataDic[nRealVipLevel].lYuanMini;
        long lVipNext = vipDataDic[nNextVipLevel].lYuanMini;

        // Example: a next threshold of 500 and a RechargeSum of 25000 give 250. The tip asks for
        // 250 more, the bar size is 250/500 = 0.5 and the progress reads 250/500. Past the
        // threshold the need is floored at 0 while the size goes above 1, which Unity's Scrollbar
        // clamps. At the top level, the real and next thresholds are the same row.
        long lVipNeed = lVipNext - nRechargeSum;
        if (lVipNeed < 0)
            lVipNeed = 0;

        //“充值200元升级至VIP4”
        txtRechargeTip.text = TextManager.GetString("VipPanel_01", lVipNeed, nNextVipLevel);
        //接下来的这个量是1就是满的，取值是0-1
        vipScrollBar.size = 1.0f * nRechargeSum / lVipNext;

        txtRechargeProgress.text = UtilTools.StringBuilder(nRechargeSum, "/", lVipNext);
    }

    //创建VIP切换页分页
    private void CreatePagePoints()
    {
        // Every old dot except the template is destroyed. Unity defers Destroy to the end of the
        // frame, so the loop still visits every child.
        pagePointDic.Clear();
        foreach (Transform child in pagePointRoot.transform)
        {
            if (child.gameObject != pagePointItem)
                GameObject.Destroy(child.gameObject);
        }

        List<int> vipKeyList = vipDataDic.Keys.ToList();

        for (int i = 0; i < vipKeyList.Count; i++)
        {
            // Levels below nMinVipLevel get no dot, which matches the range the arrows can reach.
            if (vipKeyList[i] < nMinVipLevel)
                continue;

            GameObject pagePoint = GameDefine.Instantice(pagePointItem, pagePointRoot, "PagePointItem", 0);
            if (null == pagePoint)
                continue;

            Image pageImage = pagePoint.GetComponent<Image>();
            if (null == pageImage)
                continue;

            if (!pagePointDic.ContainsKey(vipKeyList[i]))
            {
                pagePointDic.Add(vipKeyList[i], pageImage);
            }
        }
    }

    //刷新分页
    private void RefreshCurrPagePoint(int nCurrLevel)
    {
        List<int> vipKeyList = pagePointDic.Keys.ToList();

        for (int i = 0; i < vipKeyList.Count; i++)
        {
            int currVipLevel = vipKeyList[i];
            Image pageImage = pagePointDic[currVipLevel];
            if (null == pageImage)
                continue;

            // The dot of the current level gets the d02 sprite; every other dot gets d01.
            if (vipKeyList[i] == nCurrLevel)
            {
                BindDynamicImage(pageImage, "GameUIAtlas_VIP_d02");
            }
            else
            {
                BindDynamicImage(pageImage, "GameUIAtlas_VIP_d01");
            }
        }
    }

    //刷新VIP页
    private void RefreshVipPage(int nNextVipLevel)
    {
        // The same level drives the privileges, the rewards and the dot highlight. ShowUI passes
        // the next level up, and the arrows pass the page they moved to.
        if (nNextVipLevel < 0)
            return;

        RefreshVipPrivilegeInfo(nNextVipLevel); //打开的时候是当前等级，后续是用户点击的下一个等级
        RefreshVipRewardInfo(nNextVipLevel);
        RefreshCurrPagePoint(nNextVipLevel);
    }

    //特权
    private void RefreshVipPrivilegeInfo(int nVipLevel)
    {
        // A level without a row returns before anything is cleared, so the previous page's title
        // and items stay.
        if (!vipDataDic.ContainsKey(nVipLevel))
            return;

        VipBaseData vipData = vipDataDic[nVipLevel];
        if (null == vipData)
            return;

        //当前页标题： 土豪VIP134558有以下功能 
        txtCurrPageTitle.text = TextManager.GetString("VipPanel_02", nVipLevel);
        UtilTools.ClearTranAllChild(vipPrivilegeRoot.transform);

        // These two entries are added for every level.
        List<string> vipPrivilegeList = new List<string>();
        //现在任意vip等级都有
        vipPrivilegeList.Add(TextManager.GetString("VipPanel_17", nVipLevel));
        vipPrivilegeList.Add(TextManager.GetString("VipPanel_18", nVipLevel));

        //vip1之前没有救济金
        if (0 < vipData.nRescueNumber)
            vipPrivilegeList.Add(TextManager.GetString("VipPanel_05", vipData.nRescueNumber));

        // The roulette line depends on the rescue count, not on the Roulette value.
        if (0 < vipData.nRescueNumber)
            vipPrivilegeList.Add(TextManager.GetString("VipPanel_12", vipData.Roulette));

        if (vipData.bMatchPanelLock)
            vipPrivilegeList.Add(TextManager.GetString("VipPanel_11"));

        if (vipData.bPhoneCommodityLock)
            vipPrivilegeList.Add(TextManager.GetString("VipPanel_07"));

        if (vipData.bEntityCommodityLock)
            vipPrivilegeList.Add(TextManager.GetString("VipPanel_08"));

        //兑换
        List<ExchangeShopData> tTableData_ExchangeShopData = ExchangeShopManager.Instance.GetExchangeShopDataAll();
        if (null != tTableData_ExchangeShopData && tTableData_ExchangeShopData.Count > 0)
        {
            // vipMaxCount counts shop items whose VIPLevel is at most this page. The name list
            // keeps only those with a VIPLevel above 0. Example: items at levels 0, 1, 2, 3 and 5
            // on page 3 give a count of 4 out of 5, so three item lines are added. On page 5 the
            // count of 5 replaces them with the single VipPanel_16 line.
            int vipMaxCount = 0;
            List<string> TempCommodityNameList = new List<string>();
            for (int i = 0; i < tTableData_ExchangeShopData.Count; i++)
            {
                if (nVipLevel >= tTableData_ExchangeShopData[i].VIPLevel)
                {
                    if (tTableData_ExchangeShopData[i].VIPLevel > 0)
                        TempCommodityNameList.Add(TextManager.GetString("VipPanel_15", tTableData_ExchangeShopData[i].CommodityName));
                }
                if (nVipLevel >= tTableData_ExchangeShopData[i].VIPLevel)
                {
                    vipMaxCount++;
                    continue;
                }
            }

            if (vipMaxCount >= tTableData_ExchangeShopData.Count)
            {
                vipPrivilegeList.Add(TextManager.GetString("VipPanel_16"));
            }
            else
            {
                vipPrivilegeList.AddRange(TempCommodityNameList);
            }
        }
        //额外免费商品
        if (0 < vipData.nCommodityCount)
        {
            // Counts of 999 or more get the VipPanel_10 text instead of a number. A count of zero
            // or below adds nothing.
            if (vipData.nCommodityCount >= 999)
                vipPrivilegeList.Add(TextManager.GetString("VipPanel_10"));
            else
                vipPrivilegeList.Add(TextManager.GetString("VipPanel_09", vipData.nCommodityCount));
        }

        // AppendInformation is a text key, not display text.
        if (!string.IsNullOrEmpty(vipData.strAppendInformation))
            vipPrivilegeList.Add(TextManager.GetString(vipData.strAppendInformation));

        // Each non-empty entry becomes one clone, and its text goes into the clone's "Text" child.
        // Entries with a missing clone, child or component are skipped.
        for (int i = 0; i < vipPrivilegeList.Count; i++)
        {
            if (string.IsNullOrEmpty(vipPrivilegeList[i]))
                continue;

            GameObject item = GameDefine.Instantice(vipPrivilegeBaseItem, vipPrivilegeRoot, "PrivilegeBaseItem", 0);
            if (null == item)
                continue;

            Transform textTf = item.transform.Find("Text");
            if (null == textTf)
                continue;

            Text txtInfo = textTf.GetComponent<Text>();
            if (null == txtInfo)
                continue;

            txtInfo.text = vipPrivilegeList[i];
        }
    }

    //奖励
    private void RefreshVipRewardInfo(int nVipLevel)
    {
        if (!vipDataDic.ContainsKey(nVipLevel))
            return;

        VipBaseData vipData = vipDataDic[nVipLevel];
        if (null == vipData)
            return;

        //当前页奖励： 玩家每日领取 
        txtCurrRewardTitle.text = TextManager.GetString("VipPanel_03", nVipLevel);
        // The reward list is cleared only after the level check, like the privilege list.
        UtilTools.ClearTranAllChild(vipRewardRoot.transform);

        // CentGift has the form type,amount;type,amount. For example, "Gold,1000;Bomb,2" yields
        // two items, and any part that splits into other than two fields is skipped.
        string[] giftArray = vipData.strCentGift.Split(';');
        if (giftArray == null || giftArray.Length <= 0)
            return;

        for (int i = 0; i < giftArray.Length; i++)
        {
            string[] gift = giftArray[i].Split(',');
            if (gift == null || gift.Length != 2)
                continue;

            string iconName = string.Empty;
            // Only the exact, case-sensitive names Gold, Coupon and Bomb get an icon; other types
            // are skipped.
            if (gift[0].Equals("Gold"))
                iconName = "CommonUIAtlas_fj_qb_2";
            else if (gift[0].Equals("Coupon"))
                iconName = "CommonUIAtlas_fj_jq_1";
            else if (gift[0].Equals("Bomb"))
                iconName = "CommonUIAtlas_fj_dt_2";

            if (string.IsNullOrEmpty(iconName))
                continue;

            string rewardValue = gift[1];

            GameObject item = GameDefine.Instantice(vipRewardBaseItem, vipRewardRoot, "RewardBaseItem", 0);
            if (null == item)
                continue;

            Transform iconTf = item.transform.Find("icon");
            Transform textTf = item.transform.Find("Text");
            if (null == iconTf || null == textTf)
                continue;

            Image iconImg = iconTf.GetComponent<Image>();
            if (null != iconImg)
            {
                BindDynamicImage(iconImg, iconName);
            }

            Text txtInfo = textTf.GetComponent<Text>();
            if (null != txtInfo)
            {
                // An amount that is not a whole number makes long.Parse throw, and the remaining
                // gifts are not drawn.
                txtInfo.text = UtilTools.SetGoldFormat(long.Parse(rewardValue));
            }
        }
    }

    private void BtnRechargeClick(GameObject go)
    {
        // This panel is closed before the recharge shop is created.
        UIMgr.Instance.CloseUI<VipPanel>(false,false);
        UIMgr.Instance.CreateUI<RechargeShopPanel>();
    }
}
