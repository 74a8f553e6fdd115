/*
 * Builds and runs an exchange shop panel in which coupons are traded for goods listed in
 * ExchangeShopManager data. OnInitUI creates one tab button per row of the ExchangeShopTitle table
 * and one item per eligible commodity. It then starts a half-second timer that keeps refreshing
 * icons and cooldown labels. Selecting a tab shows or hides items by their TabType. Clicking an
 * item runs the VIP and purchase checks, fills a confirmation panel and records the commodity ID
 * in nShopIndex. The OK handlers later read nShopIndex to pick the confirm box or form panel and
 * send ReqExchange. Gold and coupon labels refresh whenever the static UpdateMsgData delegate
 * fires.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PWClientLogic;
using CyroZa;
using View;
using ElnoNia;
using JALNEDOR;

/// <summary>
/// 道具商店
/// </summary>
public class UIExchangeShopPanel : UIBase
{
    private Button btnClose;
    private GameObject GridPageTabRoot;
    private GameObject pageTabItem;

    private GameObject GridShopItemRoot;
    private GameObject shopItem;

    private GameObject Exchange_TipsPanel;
    private Button Exchange_TipsPanel_Close;

    private GameObject EXCTipsPanel_4;
    private GameObject EXCTipsPanel_5;
    private Button TipsPanel_4_Ok;
    private Button TipsPanel_4_Close;
    private Button TipsPanel_5_Ok;
    private Button TipsPanel_5_Close;
    private Text InputField_name_4;
    private Text InputField_handset_1_4;
    private Text InputField_handset_2_4;
    private Text InputField_name_5;
    private Text InputField_handset_1_5;
    private Text InputField_postCode_5;
    private Text InputField_location_5;

    private Text Text_Gold;
    private Text Text_Coupon;

    private Button Button_Record;

    /// <summary>
    /// Maps each title ID from the ExchangeShopTitle table to its tab button object; duplicate IDs
    /// keep only the first button created.
    /// </summary>
    private Dictionary<int, GameObject> PageBtnList = new Dictionary<int, GameObject>();
    /// <summary>
    /// Holds the selected title ID, not a position in the tab list.
    /// </summary>
    private int nPageSelectIndex;
    /// <summary>
    /// Commodity ID of the item last clicked, read later by every OK handler to look up the same
    /// ExchangeShopData.
    /// </summary>
    private int nShopIndex;

    //刷新商品icon
    private bool ExcLoadBool;

    //资产是否充足
    private bool enough;

    public UIExchangeShopPanel()
    {
    }

    /// <summary>
    /// Everything below depends on the bound references, so a missing uiCommonBind leaves the panel
    /// unbuilt and the timer unregistered.
    /// </summary>
    public override void OnInitUI()
    {
        if (null == uiCommonBind)
        {
            return;
        }
        btnClose = uiCommonBind.Get<Button>("btnClose");
        GridPageTabRoot = uiCommonBind.Get<GameObject>("GridPageTabRoot");
        pageTabItem = uiCommonBind.Get<GameObject>("pageTabItem");
        // The tab and item templates are hidden, so only the copies made by Instantice show up in
        // the grids.
        UtilTools.SetActiveSafe(pageTabItem, false);

        GridShopItemRoot = uiCommonBind.Get<GameObject>("GridShopItemRoot");
        shopItem = uiCommonBind.Get<GameObject>("shopItem");
        UtilTools.SetActiveSafe(shopItem, false);

        Exchange_TipsPanel = uiCommonBind.Get<GameObject>("Exchange_TipsPanel");
        UtilTools.SetActiveSafe(Exchange_TipsPanel, false);

        EXCTipsPanel_4 = uiCommonBind.Get<GameObject>("TipsPanel_4");
        EXCTipsPanel_5 = uiCommonBind.Get<GameObject>("TipsPanel_5");
        TipsPanel_4_Ok = uiCommonBind.Get<Button>("TipsPanel_4_Ok");
        TipsPanel_4_Close = uiCommonBind.Get<Button>("TipsPanel_4_Close");
        TipsPanel_5_Ok = uiCommonBind.Get<Button>("TipsPanel_5_Ok");
        TipsPanel_5_Close = uiCommonBind.Get<Button>("TipsPanel_5_Close");
        InputField_name_4 = uiCommonBind.Get<Text>("InputField_name_4");
        InputField_handset_1_4 = uiCommonBind.Get<Text>("InputField_handset_1_4");
        InputField_handset_2_4 = uiCommonBind.Get<Text>("InputField_handset_2_4");
        InputField_name_5 = uiCommonBind.Get<Text>("InputField_name_5");
        InputField_handset_1_5 = uiCommonBind.Get<Text>("InputField_handset_1_5");
        InputField_postCode_5 = uiCommonBind.Get<Text>("InputField_postCode_5");
        InputField_location_5 = uiCommonBind.Get<Text>("InputField_location_5");

        Text_Gold = uiCommonBind.Get<Text>("Text_Gold");
        Text_Coupon = uiCommonBind.Get<Text>("Text_Coupon");

        Button_Record = uiCommonBind.Get<Button>("Button_Record");


        BindButton(btnClose, OnClick_Close, ButtonAniType.shake);
        BindButton(TipsPanel_4_Ok, TipsPanel_4_OK, ButtonAniType.shake);
        BindButton(TipsPanel_4_Close, TipsPanel_4_Back, ButtonAniType.shake);
        BindButton(TipsPanel_5_Ok, TipsPanel_5_OK, ButtonAniType.shake);
        BindButton(TipsPanel_5_Close, TipsPanel_5_Back, ButtonAniType.shake);

        BindButton(Button_Record, OnClick_Button_Record, ButtonAniType.shake);

        // Items must exist before the first icon pass, because LoaedExchangeAllShopIcon walks the
        // item grid's children.
        CreatePageTabItem();
        CreateExchangeShopItem();

        //先刷新一次icon
        LoaedExchangeAllShopIcon();

        // Subscribes to the static delegate so that outside code can refresh the gold and coupon
        // labels; OnClose removes this callback again.
        UpdateMsgData.AppendCalls(UpdateMsgDtaCallBack);

        // The timer is registered by a fixed name, and the existence check keeps a second init
        // from adding a duplicate; OnClose destroys it by the same name.
        if (!TimerManager.IsHaveTimer("UIExchangeShopPanel_RepeatTimer"))
        {
            TimerManager.AddTimerRepeat("UIExchangeShopPanel_RepeatTimer",
                                        0.5f,
                                        RepetTimeCallBack);
        }
    }

    /// <summary>
    /// 显示页面
    /// </summary>
    /// <param name="args"></param>
    public override void OnShow(params object[] args)
    {
        // The main panel is closed while this shop is open, and OnHide recreates it.
        SingletonView<UIMgr>.Instance.CloseUI<MainPanel>();
        // Passing null selects the first key of PageBtnList, which also runs the item filter for
        // that tab.
        RefreshPageTabItemSelect(null);

        LoadPlayerInfo();
    }

    /// <summary>
    /// 隐藏界面
    /// </summary>
    public override void OnHide()
    {
        SingletonView<UIMgr>.Instance.CreateUI<MainPanel>();
    }

    /// <summary>
    /// 关闭界面
    /// </summary>
    public override void OnClose()
    {
        TimerManager.DestroyTimer("UIExchangeShopPanel_RepeatTimer");
        UpdateMsgData.RemoveCalls(UpdateMsgDtaCallBack);
    }

    /// <summary>
    /// 刷新界面回调
    /// </summary>
    /// <param name="args"></param>
    private void UpdateMsgDtaCallBack(params object[] args)
    {
        LoadPlayerInfo();
    }

    /// <summary>
    /// 刷新icon
    /// </summary>
    /// <param name="args"></param>
    private void RepetTimeCallBack(params object[] args)
    {
        // ExcLoadBool becomes true only at the end of CreateExchangeShopItem, so the timer does
        // nothing until the item grid has been built.
        if (!ExcLoadBool)
        {
            return;
        }
        LoaedExchangeAllShopIcon();
    }

    /// <summary>
    /// 个人信息
    /// </summary>
    private void LoadPlayerInfo()
    {
        long curGold = LogicSingleton<ClientLogicCore>.Inst.GetGold();
        long curCoupon = LogicSingleton<ClientLogicCore>.Inst.GetCoupon();

        Text_Gold.text = curGold.ToString();
        Text_Coupon.text = curCoupon.ToString();
    }

    /// <summary>
    /// 创建标签
    /// </summary>
    private void CreatePageTabItem()
    {
        // Clears the tab grid before rebuilding; PageBtnList itself is not cleared, so its
        // existing keys keep their earlier buttons.
        UtilTools.ClearTranAllChild(GridPageTabRoot.transform);
        DataVessel dv = LogicSingleton<ClientLogicCore>.Inst.exchangeShopTitle;
        var titleCount = dv.TableGetRowCount("ExchangeShopTitle");
        for (int i = 0; i < titleCount; i++)
        {
            // One tab is created per table row, in row order, and each tab's button is bound to
            // the same click handler.
            GameObject go = GameDefine.Instantice(pageTabItem, GridPageTabRoot, "PageBtnItem", 0);
            string shopName = dv.TableFieldGetStr("ExchangeShopTitle", i, "TitleName");
            UICommonBind comBind = go.GetComponent<UICommonBind>();
            Text ShopName = comBind.Get<Text>("shopName");
            ShopName.text = shopName;
            Button btnItem = comBind.Get<Button>("btnItem");
            BindButton(btnItem, OnClick_PageTabButton, ButtonAniType.none);

            // The ID column is read as a string and parsed, so a non-numeric ID throws here.
            int nTitleId = int.Parse(dv.TableFieldGetStr("ExchangeShopTitle", i, "ID"));
            if (false == PageBtnList.ContainsKey(nTitleId))
            {
                PageBtnList.Add(nTitleId, btnItem.gameObject);
            }
        }
    }

    private void OnClick_PageTabButton(GameObject go)
    {
        // The tab is identified by comparing the clicked object with the stored button objects in
        // RefreshPageTabItemSelect.
        RefreshPageTabItemSelect(go);
    }

    /// <summary>
    /// 刷新标签
    /// </summary>
    /// <param name="btnGo"></param>
    private void RefreshPageTabItemSelect(GameObject btnGo)
    {
        var nameList = PageBtnList.Keys.ToList();
        if (null == btnGo)
        {
            // With no button given, the first key in the key list is taken as the selection.
            this.nPageSelectIndex = nameList[0];
        }
        else
        {
            for (int i = 0; i < nameList.Count; i++)
            {
                int index = nameList[i];
                // Looks for the dictionary entry whose button is the clicked object; if none
                // matches, nPageSelectIndex keeps its previous value.
                if (PageBtnList[index] == btnGo)
                {
                    this.nPageSelectIndex = index;
                    break;
                }
            }
        }

        if (false == PageBtnList.ContainsKey(this.nPageSelectIndex))
        {
            return;
        }

        // Every tab's background is reassigned, one sprite for the selected tab and another for
        // all the rest, so an earlier highlight is cleared.
        for (int i = 0; i < nameList.Count; i++)
        {
            int index = nameList[i];
            UICommonBind comBind = PageBtnList[index].GetComponent<UICommonBind>();
            Image kuang = comBind.Get<Image>("backGround");
            if (this.nPageSelectIndex == index)
            {
                this.BindDynamicImage(kuang, "GameUIAtlas_fj_bq04");
            }
            else
            {
                this.BindDynamicImage(kuang, "GameUIAtlas_fj_bq03");
            }
        }
        //刷新商品
        RefreshExchangeTypeShop(this.nPageSelectIndex);
    }

    /// <summary>
    /// 创建道具商店 商品
    /// </summary>
    private void CreateExchangeShopItem()
    {
        // Rebuilds the item grid from the full commodity list, filtered by Type according to the
        // OpenOfflineShop global flag.
        UtilTools.ClearTranAllChild(GridShopItemRoot.transform);
        List<ExchangeShopData> exDataAll = ExchangeShopManager.Instance.GetExchangeShopDataAll();

        for (int i = 0; i < exDataAll.Count; i++)
        {
            // With the flag false only Types up to 2 get items; with it true Types up to 7 do,
            // which adds rows of Type 3 to 7.
            if (!LogicSingleton<ClientLogicCore>.Inst.clientGlobal.VarGetBool("OpenOfflineShop", false))
            {
                //说明不是离线商店
                if (exDataAll[i].Type <= 2)
                {
                    GameObject go = GameDefine.Instantice(shopItem, GridShopItemRoot, "ShopItem", 0);
                    Text name = go.transform.Find("Name_Commodity").GetComponent<Text>();
                    name.text = exDataAll[i].CommodityName;
                    Text price = go.transform.Find("Text_Price").GetComponent<Text>();
                    string[] pricecount = exDataAll[i].Cost.Split(',');
                    // The price shown is the second comma-separated field of Cost; for example, a
                    // Cost of "a,500" displays 500. A Cost without a comma throws here.
                    price.text = pricecount[1];
                    Data comdata = go.GetComponent<Data>();
                    if (comdata == null)
                    {
                        comdata = go.AddComponent<Data>();
                    }
                    // The commodity ID is stored on the item's Data component, which click
                    // handling, icon refresh and tab filtering all read back.
                    comdata.IData = exDataAll[i].ID;

                    Button btn = go.GetComponent<Button>();
                    BindButton(btn, OnClick_ShopItem, ButtonAniType.none);
                }
            }
            else
            {
                //离线商店 表里0-7普通兑换 8-12离线兑换
                if (exDataAll[i].Type <= 7)
                {
                    GameObject go = GameDefine.Instantice(shopItem, GridShopItemRoot, "ShopItem", 0);
                    Text name = go.transform.Find("Name_Commodity").GetComponent<Text>();
                    name.text = exDataAll[i].CommodityName;
                    Text price = go.transform.Find("Text_Price").GetComponent<Text>();
                    string[] pricecount = exDataAll[i].Cost.Split(',');
                    price.text = pricecount[1];
                    Data comdata = go.GetComponent<Data>();
                    if (comdata == null)
                    {
                        comdata = go.AddComponent<Data>();
                    }
                    comdata.IData = exDataAll[i].ID;

                    Button btn = go.GetComponent<Button>();
                    BindButton(btn, OnClick_ShopItem, ButtonAniType.none);
                }
            }
        }

        // Enables the repeating icon refresh now that the item grid exists.
        ExcLoadBool = true;
    }

    /// <summary>
    /// 点击购买物品
    /// </summary>
    /// <param name="obj"></param>
    private void OnClick_ShopItem(GameObject obj)
    {
        // While all client operations are forbidden, a one-button message box is shown and no
        // purchase checks run.
        if (LogicSingleton<ClientLogicCore>.Inst.mForbidAllClientOp)
        {
            string content_cls = "服务器即将关服，稍后请重新登录！";
            TipsManagerPanel.BoxTipText("CommonPanel_0001", content_cls, TipsManagerPanel.ButtonNumType.UseOneButton);
            return;
        }
        LogHelper.InfoFormat("On click : OnClick Commodify, go {0}.", View.GameObjectUtil.GetPath(obj));

        string cls = string.Empty;
        // Stored in the field so that the confirm handlers later act on this same commodity.
        nShopIndex = obj.GetComponent<Data>().IData;

        // The checks show their own dialogs when they fail, so a non-zero result only needs to
        // stop here.
        if (ClientAllowBuyCheck(nShopIndex.ToString(), out cls, true, LogicSingleton<DebugConfig>.Inst.ShopLog) != 0)
        {
            return;
        }

        SetExchange_TipsPanelInfo(nShopIndex);
    }

    /// <summary>
    /// 设置购买提示板基本信息
    /// </summary>
    /// <param name="nShopIndex"></param>
    private void SetExchange_TipsPanelInfo(int nShopIndex)
    {
        ExchangeShopData exData = ExchangeShopManager.Instance.GetExchangeShopInfo(nShopIndex);
        string priceStr = exData.Cost;
        // Cost is split the same way as in the grid; the second field is both the number shown and
        // the amount compared with the coupon balance.
        string[] price = priceStr.Split(',');
        UICommonBind comBind = Exchange_TipsPanel.GetComponent<UICommonBind>();
        Text number = comBind.Get<Text>("Text_Number");
        Text currPrice = comBind.Get<Text>("Text_Price");
        Text Text_Recommend = comBind.Get<Text>("Text_Recommend");
        Image icon = comBind.Get<Image>("Icon_Commodity");
        Button closeBtn = comBind.Get<Button>("Exchange_TipsPanel_Close");
        Button okBtn = comBind.Get<Button>("Exchange_TipsPanel_OK");
        number.text = price[1];
        //获得个人账户中的优惠券
        long money = LogicSingleton<ClientLogicCore>.Inst.GetCoupon();
        // This label shows the player's current coupon balance, not the item's price.
        currPrice.text = money.ToString();
        Text_Recommend.text = StringUtilEx.DecodeEscapString(exData.Description);

        // The icon is set only when ImageDownMgr already holds a sprite for the URL; otherwise the
        // previous sprite stays.
        if (Singleton<ImageDownMgr>.Instance.GetSprite(exData.IconUrl) != null)
        {
            icon.sprite = Singleton<ImageDownMgr>.Instance.GetSprite(exData.IconUrl);
        }
        // enough is recomputed on each open. For example, a balance of 300 against a price of 500
        // gives false, and OnClick_Exchange_TipsPanel_OK then only shows a warning.
        enough = false;
        if (money >= long.Parse(price[1]))
        {
            enough = true;
        }

        GameDefine.SetActiveSafe(Exchange_TipsPanel, true);
        // The close and OK buttons are bound each time the panel opens, because they are found
        // through the panel's own bind component rather than in OnInitUI.
        BindButton(closeBtn, OnClick_Exchange_TipsPanel_Close, ButtonAniType.shake);
        BindButton(okBtn, OnClick_Exchange_TipsPanel_OK, ButtonAniType.shake);
    }

    /// <summary>
    /// 判断差,拆分
    /// </summary>
    /// <param name="strShopIdex"></param>
    /// <param name="tip"></param>
    /// <param name="show_dlg"></param>
    /// <param name="print"></param>
    /// <returns></returns>
    private int ClientAllowBuyCheck(string strShopIdex, out string tip, bool show_dlg = false, bool print = false)
    {
        // Returns 0 when the purchase may go ahead, 661 when the VIP level is too low, and 670
        // when AllowBuyCheckMix reports any reason other than Null. tip receives the reason key
        // from that check.
        ClientLogicCore logicCore = LogicSingleton<ClientLogicCore>.Inst;
        tip = string.Empty;
        CmpBlockPlayerData cmpPlayerData = logicCore.cmpPlayerData;
        int nHadTime = LogicSingleton<ClientLogicCore>.Inst.cmpPlayerData.GetWithdrawCountInDay();
        int nMaxTime = LogicSingleton<ClientLogicCore>.Inst.cmpPlayerData.GetWithdrawCountInDayMax();

        long totalrecharge = LogicSingleton<ClientLogicCore>.Inst.cmpPlayerData.roleData.TableFieldGetLong("role", 0, "RechargeSum") / 100;

        long levelrecharge = LogicSingleton<ClientLogicCore>.Inst.cmpPlayerData.GetRechargeCentToUpgrade() / 100;

        ExchangeShopData exData = ExchangeShopManager.Instance.GetExchangeShopInfo(int.Parse(strShopIdex));
        // When the VIP level is below the item's requirement, the dialog's extra button leads to
        // the recharge panel through ChongzhiThree.
        if (LogicSingleton<ClientLogicCore>.Inst.Vip_GetLevel() < exData.VIPLevel)
        {
            if (show_dlg)
            {
                string content2 = MultiTextMgr.FormatStringByKey("CommodityLockedByVipLevel", exData.VIPLevel);
                TipsManagerPanel.BoxTipText("CommonPanel_0001", content2, TipsManagerPanel.ButtonNumType.UseOneButton, false, ChongzhiThree, null, "CommonPanel_0002");
            }
            return 661;
        }

        var reList = new List<string>();
        // reList collects the arguments that fill the localized reason text named by tip.
        if (EForbidExchangeReason.Null != LogicSingleton<ClientLogicCore>.Inst.AllowBuyCheckMix(strShopIdex, out tip, reList, print))
        {
            if (show_dlg)
            {
                string content2 = MultiTextMgr.FormatStringByKey(tip, reList.ToArray());
                TipsManagerPanel.BoxTipText("CommonPanel_0001", content2, TipsManagerPanel.ButtonNumType.UseOneButton, false, ChongzhiThree, null, "CommonPanel_0002");
            }
            return 670;
        }

        return 0;
    }

    /// <summary>
    /// Closes this shop and opens the recharge shop; it is used as the secondary action of the
    /// purchase-check dialogs.
    /// </summary>
    private void ChongzhiThree(GameObject go)
    {
        SingletonView<UIMgr>.Instance.CloseUI<UIExchangeShopPanel>();
        SingletonView<UIMgr>.Instance.CreateUI<RechargeShopPanel>();
    }

    /// <summary>
    /// 加载所有岛屿中的商品 icon
    /// </summary>
    private void LoaedExchangeAllShopIcon()
    {
        List<ExchangeShopData> exDataAll = ExchangeShopManager.Instance.GetExchangeShopDataAll();

        // Works on every child of the item grid, so it also reaches items hidden by the current
        // tab filter.
        for (int i = 0; i < GridShopItemRoot.transform.childCount; i++)
        {
            GameObject shopitem = GridShopItemRoot.gameObject.transform.GetChild(i).gameObject;
            Data comData = shopitem.GetComponent<Data>();
            if (comData == null)
            {
                // Children without a Data component are skipped completely, which means the later
                // GetComponent<Data>() call always succeeds.
                continue;
            }

            int nIndex = comData.IData;
            for (int j = 0; j < exDataAll.Count; j++)
            {
                if (nIndex == exDataAll[j].ID)
                {
                    // A matching entry whose Type is above 7, other than 60, leaves the icon
                    // unchanged, and the search goes on through the rest of the list.
                    if (exDataAll[j].Type > 7 && exDataAll[j].Type != 60)
                    {
                        continue;
                    }

                    Image icon = shopitem.transform.Find("Icon_Commodity").GetComponent<Image>();
                    if (Singleton<ImageDownMgr>.Instance.GetSprite(exDataAll[j].IconUrl) != null)
                    {
                        icon.sprite = Singleton<ImageDownMgr>.Instance.GetSprite(exDataAll[j].IconUrl);
                    }
                    break;
                }
            }
            Button shopitemBtn = shopitem.transform.GetComponent<Button>();
            GameObject TimeBg = shopitem.transform.Find("Background_Time").gameObject;
            int sqlConfigId = shopitem.GetComponent<Data>().IData;
            Text textTime = shopitem.transform.Find("Background_Time/Text_Time").GetComponent<Text>();
            double CDHour = 0;
            // If the cooldown lookup throws, the error is logged and CDHour stays 0, so the item
            // is shown as available.
            try
            {
                CDHour = LogicSingleton<ClientLogicCore>.Instance.cmpPlayerData.GetBuyCDHour(LogicSingleton<ClientLogicCore>.Inst.exchangeShopCfg, sqlConfigId.ToString(), false);
            }
            catch (System.Exception e)
            {
                LogHelper.ErrorFormat("Exp " + e.ToString());
            }

            // Zero or a negative cooldown hides the timer background and re-enables the button.
            if (CDHour <= 0)
            {
                GameDefine.SetActiveSafe(TimeBg, false);
                shopitemBtn.enabled = true;
            }
            else if (CDHour > 999999998)
            {
                //永久锁定了  
                GameDefine.SetActiveSafe(TimeBg, true);
                textTime.text = TextManager.GetString("ExchangeShopPanel_02");
                shopitemBtn.enabled = false;
            }
            else
            {
                shopitemBtn.enabled = false;
                // Converts hours to whole seconds for the countdown text; for example, 1.5 hours
                // gives 5400 seconds.
                long nTime = (long)(CDHour * 60 * 60);
                textTime.text = TextManager.GetString("ExchangeShopPanel_01", UtilTools.HandleCountDownTime(nTime));
                GameDefine.SetActiveSafe(TimeBg, true);
            }
        }
    }

    /// <summary>
    /// 刷新商品类型
    /// </summary>
    /// <param name="nPageIndex"></param>
    public void RefreshExchangeTypeShop(int nPageIndex)
    {
        List<ExchangeShopData> exDataAll = ExchangeShopManager.Instance.GetExchangeShopDataAll();
        DataVessel dv = LogicSingleton<ClientLogicCore>.Inst.exchangeShopTitle;
        // The tab whose ID matches the first table row shows every item; any other tab shows only
        // items whose TabType equals its ID.
        int id = int.Parse(dv.TableFieldGetStr("ExchangeShopTitle", 0, "ID"));
        if (nPageIndex == id)
        {
            for (int i = 0; i < GridShopItemRoot.transform.childCount; i++)
            {
                GameObject shopitem = GridShopItemRoot.transform.GetChild(i).gameObject;
                UtilTools.SetActiveSafe(shopitem, true);
            }
        }
        else
        {
            for (int i = 0; i < GridShopItemRoot.transform.childCount; i++)
            {
                GameObject shopitem = GridShopItemRoot.transform.GetChild(i).gameObject;
                Data comData = shopitem.GetComponent<Data>();
                // Items without a Data component get a null entry and are therefore hidden on
                // filtered tabs.
                ExchangeShopData? exData = comData == null ? (ExchangeShopData?)null : ExchangeShopManager.Instance.GetExchangeShopInfo(comData.IData);
                if (exData != null && nPageIndex == exData.Value.TabType)
                {
                    UtilTools.SetActiveSafe(shopitem, true);
                }
                else
                {
                    UtilTools.SetActiveSafe(shopitem, false);
                }
            }
        }
    }

    /// <summary>
    /// 关闭本地兑换提示面板
    /// </summary>
    /// <param name="go"></param>
    private void OnClick_Exchange_TipsPanel_Close(GameObject go)
    {
        GameDefine.SetActiveSafe(Exchange_TipsPanel, false);
    }

    /// <summary>
    /// 购买本地提示面板
    /// </summary>
    /// <returns></returns>
    private void OnClick_Exchange_TipsPanel_OK(GameObject go)
    {
        // Relies on the flag set when the panel was last filled; a balance change after opening is
        // not rechecked here.
        if (enough == false)
        {

            string content = MultiTextMgr.FormatStringByKey("ExchangeTipsPanel3_no");
            TipsManagerPanel.ShowWarningTipText(content);
            return;
        }

        ExchangeShopData exData = ExchangeShopManager.Instance.GetExchangeShopInfo(nShopIndex);
        // Type picks the follow-up step. Types 1 and 2 get a confirmation box, Type 3 opens form
        // panel 4 for name and phone, and Types 4 to 7 open form panel 5, which adds postcode and
        // address. Any other Type does nothing.
        if (exData.Type == 1 || exData.Type == 2)
        {
            //显示购买提升
            long CurCoupon = LogicSingleton<ClientLogicCore>.Inst.GetCoupon();
            string[] price = exData.Cost.Split(',');

            // The confirmation text shows the second Cost field and the commodity name, each
            // wrapped in a rich-text colour tag.
            string content = string.Format("确认使用<color=#ffa500>{0}</color>", price[1]) + "\n" +
                 string.Format("兑换<color=#ffa500>{0}</color>", exData.CommodityName);

            TipsManagerPanel.BoxTipText("商品详情", content, TipsManagerPanel.ButtonNumType.UseTwoButton, false, OnClick_TipsPanel_2_Ok);
        }
        else if (exData.Type == 3)
        {
            GameDefine.SetActiveSafe(EXCTipsPanel_4, true);
            Animator animator = EXCTipsPanel_4.GetComponent<Animator>();
            // The open and close flags are always set as a pair, so the animator never has both
            // true at once.
            animator.SetBool("scale_open", true);
            animator.SetBool("scale_close", false);
        }
        else if (exData.Type == 4 || exData.Type == 5 || exData.Type == 6 || exData.Type == 7)
        {
            GameDefine.SetActiveSafe(EXCTipsPanel_5, true);
            Animator animator = EXCTipsPanel_5.GetComponent<Animator>();
            animator.SetBool("scale_open", true);
            animator.SetBool("scale_close", false);
        }
    }

    private void OnClick_TipsPanel_2_Ok(GameObject go)
    {
        // Sends the exchange with only the commodity ID; the contact fields are left empty because
        // these types need no delivery details.
        LogicSingleton<ClientLogicCore>.Instance.ReqExchange(nShopIndex.ToString(), "", "", "", "", "");
    }


    private void TipsPanel_4_OK(GameObject go)
    {
        ExchangeShopData exData = ExchangeShopManager.Instance.GetExchangeShopInfo(nShopIndex);

        string PlayerName = InputField_name_4.text;
        string Tel1 = InputField_handset_1_4.text;
        string Tel2 = InputField_handset_2_4.text;

        // Only the length is checked, exactly 11 characters, not the content; a wrong length stops
        // before the matching check.
        if (Tel1.Length != 11)
        {
            string content_cls = "手机号码不正确";
            TipsManagerPanel.BoxTipText("CommonPanel_0001", content_cls, TipsManagerPanel.ButtonNumType.UseOneButton);
            return;
        }


        // Both phone entries must be equal before the request is sent, and on success the panel
        // plays its close animation. The input text is kept and is cleared only by the back
        // button.
        if (Tel1 != null && Tel2 != null && Tel1 == Tel2)
        {
            LogicSingleton<ClientLogicCore>.Instance.ReqExchange(exData.ID.ToString(), PlayerName, Tel1, "", "", "");
            Animator animator = EXCTipsPanel_4.GetComponent<Animator>();
            animator.SetBool("scale_open", false);
            animator.SetBool("scale_close", true);
        }
        else
        {
            string content = MultiTextMgr.FormatStringByKey("ExchangeTipsPanel3_Telephone");
            TipsManagerPanel.ShowWarningTipText(content);
        }

    }

    /// <summary>
    /// Clears all three inputs so that the next opening of panel 4 starts empty, then plays the
    /// close animation.
    /// </summary>
    private void TipsPanel_4_Back(GameObject go)
    {
        InputField_name_4.text = string.Empty;
        InputField_handset_1_4.text = string.Empty;
        InputField_handset_2_4.text = string.Empty;
        Animator animator = EXCTipsPanel_4.GetComponent<Animator>();
        animator.SetBool("scale_open", false);
        animator.SetBool("scale_close", true);
    }

    private void TipsPanel_5_OK(GameObject go)
    {
        ExchangeShopData exData = ExchangeShopManager.Instance.GetExchangeShopInfo(nShopIndex);
        string PlayerName = InputField_name_5.text;
        string Tel1 = InputField_handset_1_5.text;
        string PostCode = InputField_postCode_5.text;
        string Location = InputField_location_5.text;

        // Panel 5 checks only the 11-character phone length; name, postcode and location are sent
        // as they are, with no second phone entry.
        if (Tel1.Length != 11)
        {
            string content_cls = "手机号码不正确";
            TipsManagerPanel.BoxTipText("CommonPanel_0001", content_cls, TipsManagerPanel.ButtonNumType.UseOneButton);
            return;
        }

        LogicSingleton<ClientLogicCore>.Instance.ReqExchange(exData.ID.ToString(), PlayerName, Tel1, PostCode, Location, "");
        Animator animator = EXCTipsPanel_5.GetComponent<Animator>();
        animator.SetBool("scale_open", false);
        animator.SetBool("scale_close", true);
    }

    /// <summary>
    /// Clears all four inputs of panel 5 and plays its close animation.
    /// </summary>
    private void TipsPanel_5_Back(GameObject go)
    {
        InputField_name_5.text = string.Empty;
        InputField_handset_1_5.text = string.Empty;
        InputField_postCode_5.text = string.Empty;
        InputField_location_5.text = string.Empty;
        Animator animator = EXCTipsPanel_5.GetComponent<Animator>();
        animator.SetBool("scale_open", false);
        animator.SetBool("scale_close", true);
    }

    /// <summary>
    /// 打开兑换记录
    /// </summary>
    /// <param name="go"></param>
    private void OnClick_Button_Record(GameObject go)
    {
        SingletonView<UIMgr>.Instance.CreateUI<ExchangeRecordPanel>();
    }
    /// <summary>
    /// 关闭按钮
    /// </summary>
    private void OnClick_Close(GameObject go)
    {
        // Closing through UIMgr leads to OnClose, which stops the timer and removes the update
        // callback.
        SingletonView<UIMgr>.Instance.CloseUI<UIExchangeShopPanel>();
    }

    /// <summary>
    /// 全局回调
    /// </summary>
    public static UserDelegate UpdateMsgData = new UserDelegate();
}
