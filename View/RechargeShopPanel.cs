/*
 * Shows the recharge shop. It fills a grid with one cloned entry per recharge item from
 * ExchangeShopManager, shows the player's gold, coupon count and service QQ, and turns a click on
 * an entry into a payment step chosen by the app channel. OnInitUI wires the buttons, subscribes
 * to the static UpdateMsgData event and starts a one-second repeating timer, and OnClose undoes
 * both. OnShow builds the entries before LoaedRechargeShopIcon reads them. Once RecLoadBool is
 * set, the timer keeps retrying the icons and counts, because ImageDownMgr may not have a sprite
 * yet.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using View;
using ElnoNia;
using UnityEngine.Events;
using PWClientLogic;
using System.Linq;
using CyroZa;

public class RechargeShopPanel : UIBase
{
    Button RecButton_Back;//返回按钮 
    Button RecButton_Aactivity;//活动按钮   

    Text RecText_Gold;//金币数量
    Text RecText_Coupon;//点卡数量
    Text QQserviceText;//客服QQ

    GridLayoutGroup Grid_Gold;//充值列表
    /// <summary>
    /// Template cloned once per recharge item by LoadRecShopItem. Each clone is expected to carry
    /// Name_Commodity, Text_Commodity, Conversion_Commodity and Icon_Commodity children plus a
    /// Button, because those are looked up by name.
    /// </summary>
    GameObject GoldObj;//充值预制体

    /// <summary>
    /// Set only after LoadRecShopItem has built the entries. Until then the timer callback does
    /// nothing.
    /// </summary>
    bool RecLoadBool = false;
    /// <summary>
    /// Static, so other code can invoke it to make the panel reload gold and coupon. The handler is
    /// added in OnInitUI and removed in OnClose.
    /// </summary>
    public static UserDelegate UpdateMsgData = new UserDelegate();


    public override void OnInitUI()
    {
        // Without the bind table, no controls, handlers, subscription or timer are set up.
        if (null == uiCommonBind)
        {
            return;
        }

        RecButton_Back = uiCommonBind.Get<Button>("Button_Back");
        RecButton_Aactivity = uiCommonBind.Get<Button>("Button_Aactivity");
        RecText_Gold = uiCommonBind.Get<Text>("Text_Gold");
        RecText_Coupon = uiCommonBind.Get<Text>("Text_Coupon");
        Grid_Gold = uiCommonBind.Get<GridLayoutGroup>("Grid_Commodity");
        GoldObj = uiCommonBind.Get<GameObject>("Button_Commodity");
        QQserviceText = uiCommonBind.Get<Text>("Text");
        BindButton(RecButton_Back, OnClick_RecButton_Back);
        BindButton(RecButton_Aactivity, OnClick_RecButton_Aactivity);
        //更新金币钻石
        UpdateMsgData.AppendCalls(UpdateMsgDtaCallBack);
        //循环刷新金币和充值图片
        TimerManager.AddTimerRepeat("RechargeShopPanel_Time", 1.0f, RechargeShopIconRefresh);
    }
    public override void OnShow(params object[] args)
    {
        // The main panel stays closed while this shop is shown and is recreated in OnHide.
        SingletonView<UIMgr>.Instance.CloseUI<MainPanel>();
        string kf_qq = LogicSingleton<ClientLogicCore>.Inst.clientGlobal.VarGetStr("ServiceQQ");
        QQserviceText.text = "客服QQ：" + kf_qq;
        //金币钻石
        LoadPlayerInfo();
        // Items must be created before LoaedRechargeShopIcon runs, because it walks the grid
        // children made here.
        LoadRecShopItem();
        LoaedRechargeShopIcon();
    }

    public override void OnHide()
    {
        SingletonView<UIMgr>.Instance.CreateUI<MainPanel>();
    }

    public override void OnClose()
    {
        TimerManager.DestroyTimer("RechargeShopPanel_Time");
        UpdateMsgData.RemoveCalls(UpdateMsgDtaCallBack);
    }
    private void UpdateMsgDtaCallBack(params object[] args)
    {
        LoadPlayerInfo();
    }
    void LoadPlayerInfo()
    {
        RecText_Gold.text = LogicSingleton<ClientLogicCore>.Inst.GetGold().ToString();
        RecText_Coupon.text = LogicSingleton<ClientLogicCore>.Inst.GetCoupon().ToString();
    }
    void RechargeShopIconRefresh(params object[] args)
    {
        if (RecLoadBool)
        {
            RecText_Gold.text = LogicSingleton<ClientLogicCore>.Inst.GetGold().ToString();
            RecText_Coupon.text = LogicSingleton<ClientLogicCore>.Inst.GetCoupon().ToString();
            List<RechargeShopData> RechargeShopDataList = ExchangeShopManager.Instance.GetRechargeShopDataAll();
            if (RechargeShopDataList == null || RechargeShopDataList.Count <= 0)
                return;
            // Starts at child 1 and reads list entry i - 1. With 4 children, children 1 to 3 pair
            // with entries 0 to 2.
            for (int i = 1; i < Grid_Gold.gameObject.transform.childCount; i++)
            {
                GameObject OfferingsObj = Grid_Gold.gameObject.transform.GetChild(i).gameObject;
                int RechargeShopId = OfferingsObj.GetComponent<Data>().IData;
                Image Offeringimg = OfferingsObj.transform.Find("Icon_Commodity").GetComponent<Image>();
                if (null == Offeringimg)
                    continue;
                // The sprite is set only when the ID stored on the child matches the entry, so a
                // child out of step with the list keeps its current image.
                if (RechargeShopDataList[i - 1].ID == RechargeShopId)
                {
                    // GetSprite can return null until the image is ready, so the one-second timer
                    // retries on later ticks.
                    if (ImageDownMgr.Instance.GetSprite(RechargeShopDataList[i - 1].IconUrl) != null)
                    {
                        Offeringimg.sprite = ImageDownMgr.Instance.GetSprite(RechargeShopDataList[i - 1].IconUrl);
                    }
                }
            }
        }
    }
    #region 按钮点击

    //活动
    void OnClick_RecButton_Aactivity(GameObject go)
    {
        SingletonView<UIMgr>.Instance.CreateUI<ActivityShopPanel>();
    }
    //返回
    void OnClick_RecButton_Back(GameObject go)
    {
        //关闭
        SingletonView<UIMgr>.Instance.CloseUI<RechargeShopPanel>();
    }
    #endregion
    #region 生成充值按钮

    public void LoaedRechargeShopIcon()
    {
        List<RechargeShopData>  RechargeShopDataList = ExchangeShopManager.Instance.GetRechargeShopDataAll();
        if (RechargeShopDataList == null || RechargeShopDataList.Count <= 0)
            return;

        for (int i = 1; i < Grid_Gold.gameObject.transform.childCount; i++)
        {
            GameObject OfferingsObj = Grid_Gold.gameObject.transform.GetChild(i).gameObject;
            Image Offeringimg = OfferingsObj.transform.Find("Icon_Commodity").GetComponent<Image>();
            if (null == Offeringimg)
                continue;
            if (ImageDownMgr.Instance.GetSprite(RechargeShopDataList[i - 1].IconUrl) != null)
            {
                Offeringimg.sprite = ImageDownMgr.Instance.GetSprite(RechargeShopDataList[i - 1].IconUrl);
            }
        }

        // Every child from index 1 gets OnClick_RechargeBuy with no button animation. The handler
        // takes the item ID from the child's Data component.
        for (int i = 1; i < Grid_Gold.gameObject.transform.childCount; i++)
        {
            GameObject OfferingsObj = Grid_Gold.gameObject.transform.GetChild(i).gameObject;
            BindButton(OfferingsObj.GetComponent<Button>(), OnClick_RechargeBuy, ButtonAniType.none);
        }
    }

    #endregion

    #region 创建充值物品
    public void LoadRecShopItem()
    {
        List<RechargeShopData> RechargeShopDataList = ExchangeShopManager.Instance.GetRechargeShopDataAll();
        // On a null or empty list the grid is left as it was and RecLoadBool is not changed.
        if (RechargeShopDataList == null || RechargeShopDataList.Count <= 0)
            return;
        GameDefine.ClearChildrens(Grid_Gold.transform);
        for (int i = 0; i < RechargeShopDataList.Count; i++)
        {
            // Each clone's name is built from Item plus the icon URL.
            GameObject go = GameDefine.Instantice(GoldObj, Grid_Gold.gameObject, UtilTools.StringBuilder("Item", RechargeShopDataList[i].IconUrl));
            //物品名字
            Text RecText_name = go.transform.Find("Name_Commodity").GetComponent<Text>();
            RecText_name.text = RechargeShopDataList[i].CommodityName;
            //物品价格
            Text RecText_money = go.transform.Find("Text_Commodity").GetComponent<Text>();
            RecText_money.text = GameDefine.SetShopValueInfo(RechargeShopDataList[i].Cost);
            //物品转换比例
            Text RecText_ratio = go.transform.Find("Conversion_Commodity").GetComponent<Text>();
            RecText_ratio.text = RechargeShopDataList[i].Description;

            Data componentData = go.GetComponent<Data>();
            if (componentData == null)
            {
                componentData = go.AddComponent<Data>();
            }
            // This ID is what OnClick_RechargeBuy sends and what the refresh timer compares.
            componentData.IData = RechargeShopDataList[i].ID;
        }
        RecLoadBool = true;
    }
    #endregion 

    void OnClick_RechargeBuy(GameObject go)
    {
        int id = go.GetComponent<Data>().IData;
        // While the client forbids all operations, a notice is shown and no order is started.
        if (LogicSingleton<ClientLogicCore>.Inst.mForbidAllClientOp)
        {
            string content = @"服务器即将关服，稍后请重新登录！";
            TipsManagerPanel.BoxTipText("CommonPanel_0001", content, TipsManagerPanel.ButtonNumType.UseOneButton, false);
            return;
        }

        // The "qualero" channel and any channel not listed here start nothing.
        switch (AppConfig.Inst.channel)
        {
            case "qualero":
                break;
            // The internal, the4398 and qingfeng channels all request a pay order with the item ID
            // as a string and an empty second argument.
            case "internal":
                LogicSingleton<ClientLogicCore>.Inst.ReqCreatePayOrder(id.ToString(), string.Empty);
                break;
            case "the4398":
                LogicSingleton<ClientLogicCore>.Inst.ReqCreatePayOrder(id.ToString(), string.Empty);
                break;

            case "qingfeng":
                LogicSingleton<ClientLogicCore>.Inst.ReqCreatePayOrder(id.ToString(), string.Empty);
                break;
            case "wechat":
                // The wechat channel opens PaymentTips with true and the item ID instead of
                // requesting an order here.
                SingletonView<UIMgr>.Instance.CreateUI<PaymentTips>(true, id.ToString());
                break;
        }
    }
}
