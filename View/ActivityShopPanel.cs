/*
 * Shows the activity shop: a grid of items built from ExchangeShopManager's activity list, a
 * customer-service contact line, and a once-per-second refresh of each item's icon and purchase
 * lock. OnInitUI binds the widgets and starts the named repeating timer. OnShow rebuilds the grid
 * and sets ActLoadBool, and the timer callback does nothing until that flag is set. Clicking an
 * item reads the ID stored on its Data component and routes the purchase by app channel. OnClose
 * destroys the timer.
 */
using CyroZa;
using UnityEngine;
using UnityEngine.UI;
using PWClientLogic;
using ElnoNia;
using System.Collections.Generic;
using View;
using JALNEDOR;

public class ActivityShopPanel : UIBase
{
    private Button Button_Back;
    private GridLayoutGroup Grid_Gold;//钻石商品布局
    private GameObject GoldObj;
    private Text QQserviceText;
    /// <summary>
    /// Set by LoadActShopItem once the grid has been built; until then the timer callback skips its
    /// work, so it never walks an empty or half-built grid.
    /// </summary>
    bool ActLoadBool = false;
    public override void OnInitUI()
    {
        if (null == uiCommonBind)
        {
            return;
        }
        Button_Back = uiCommonBind.Get<Button>("btnClose");
        Grid_Gold = uiCommonBind.Get<GridLayoutGroup>("gridGold");
        GoldObj = uiCommonBind.Get<GameObject>("itemObj");
        QQserviceText= uiCommonBind.Get<Text>("qqText");
        BindButton(Button_Back, OnClick_Button_Back);
        // The timer is keyed by name, so OnClose must destroy this same name to stop callbacks
        // once the panel is gone.
        TimerManager.AddTimerRepeat("ActivityShopPanel_Time", 1f, ActivityShopIconRefresh);
    }
    public override void OnShow(params object[] args)
    { 
        // Falls back to an empty string when the global variable is missing, which leaves only the
        // label prefix on screen.
        string qqstr = LogicSingleton<ClientLogicCore>.Inst.clientGlobal.VarGetStr("ServiceQQ", string.Empty);
        QQserviceText.text =UtilTools.StringBuilder("客服QQ：", qqstr);
        LoadActShopItem();
        
    }
    public override void OnHide() { }
    public override void OnClose()
    {
        TimerManager.DestroyTimer("ActivityShopPanel_Time");
    }
    void ActivityShopIconRefresh(params object[] args)
    {
        if (ActLoadBool)
        {
            List<ActivityShopData> activityShopDataList = ExchangeShopManager.Instance.GetActivityShopDataAll();
            
            // Child i is paired with list entry i - 1, so child 0 is never visited; for example,
            // child 3 shows entry 2's icon. This pairing depends on the children and the list
            // keeping the order LoadActShopItem built them in.
            for (int i = 1; i < Grid_Gold.gameObject.transform.childCount; i++)
            {
                GameObject child_ui = Grid_Gold.gameObject.transform.GetChild(i).gameObject;
                Image icon_Image = child_ui.transform.Find("Icon_Commodity").GetComponent<Image>();
                // The icon is replaced only once the downloader has a sprite for the URL. Earlier
                // ticks keep the prefab image, and a later tick picks up the finished download.
                if (Singleton<ImageDownMgr>.Instance.GetSprite(activityShopDataList[i - 1].IconUrl) != null)
                {
                    icon_Image.sprite = Singleton<ImageDownMgr>.Instance.GetSprite(activityShopDataList[i - 1].IconUrl);
                }
                Button btn = child_ui.transform.GetComponent<Button>();
                GameObject backImage = child_ui.transform.Find("BackgroundIimit").gameObject;
                int curCmdtId=child_ui.GetComponent<Data>().IData;
                double cd_hour = 0;
                // If the cooldown lookup throws, the error is logged and cd_hour stays 0, so the
                // item is shown as buyable.
                try
                {
                    cd_hour = LogicSingleton<ClientLogicCore>.Instance.cmpPlayerData.GetBuyCDHour(LogicSingleton<ClientLogicCore>.Inst.exchangeShopCfg, curCmdtId.ToString());
                }
                catch (System.Exception e)
                {
                    LogHelper.ErrorFormat("Exp " + e);
                }
                #region 限量
                // Any positive remaining cooldown, such as 0.5 hours, shows the limit overlay and
                // disables the button; zero or a negative value re-enables it on the next tick.
                if (cd_hour <= 0)//可购买
                {
                    GameDefine.SetActiveSafe(backImage, false);
                    btn.enabled = true;
                }
                else//限购
                {
                    GameDefine.SetActiveSafe(backImage, true);
                    btn.enabled = false;
                }
                #endregion
            }
        }
    }
    void OnClick_Button_Back(GameObject go)
    {
        SingletonView<UIMgr>.Instance.CloseUI<ActivityShopPanel>();
    }
    void LoaedActivityShopIcon()
    {
        List<ActivityShopData> activityShopDataList = ExchangeShopManager.Instance.GetActivityShopDataAll();
        for (int i = 1; i < Grid_Gold.gameObject.transform.childCount; i++)
        {
            GameObject child_ui = Grid_Gold.gameObject.transform.GetChild(i).gameObject;
            // Click handlers are bound here rather than in LoadActShopItem, using the same i - 1
            // pairing as the timer refresh.
            BindButton(child_ui.GetComponent<Button>(), OnClick_ActivityBuy, ButtonAniType.none);
            Image icon_Image = child_ui.transform.Find("Icon_Commodity").GetComponent<Image>();
            if (Singleton<ImageDownMgr>.Instance.GetSprite(activityShopDataList[i - 1].IconUrl) != null)
            {
                icon_Image.sprite = Singleton<ImageDownMgr>.Instance.GetSprite(activityShopDataList[i - 1].IconUrl);
            }
        }
    }
    /// <summary>
    /// 创建商品
    /// </summary>
    void LoadActShopItem()
    {
        List<ActivityShopData> activityShopDataList = ExchangeShopManager.Instance.GetActivityShopDataAll();
        // Old items are cleared first, so each OnShow rebuilds the grid instead of appending to
        // it.
        GameDefine.ClearChildrens(Grid_Gold.transform);
        for (int _i = 0; _i < activityShopDataList.Count; _i++)
        {
            GameObject newObj = GameDefine.Instantice(GoldObj, Grid_Gold.gameObject, "Item");//创建一个钻石项
            Text conmmodityNmae_Text = newObj.transform.Find("Name_Commodity").GetComponent<Text>();
            conmmodityNmae_Text.text = activityShopDataList[_i].CommodityName;
            Text conmmodityRemarks_Text = newObj.transform.Find("Remarks_Commodity").GetComponent<Text>();
            conmmodityRemarks_Text.text = activityShopDataList[_i].Description2;
            Text conversion_Text = newObj.transform.Find("Conversion_Commodity").GetComponent<Text>();
            conversion_Text.text = activityShopDataList[_i].Description;
            Text price_Text = newObj.transform.Find("Text_Price").GetComponent<Text>();
            price_Text.text = GameDefine.SetShopValueInfo(activityShopDataList[_i].Cost);
            Text discount_Text = newObj.transform.Find("ImageDiscount/Text_Discount").GetComponent<Text>();
            discount_Text.text = activityShopDataList[_i].Discount;
            // The item ID is kept on a Data component, which is added if the prefab lacks one;
            // both the buy click and the cooldown refresh read it back.
            Data _data_data = newObj.GetComponent<Data>();
            if (null == _data_data)
            {
                _data_data = newObj.AddComponent<Data>();
            }
            _data_data.IData = activityShopDataList[_i].ID;
        }
        ActLoadBool = true;//可刷新
        LoaedActivityShopIcon();
    }
    void OnClick_ActivityBuy(GameObject go)
    {
        int id = go.GetComponent<Data>().IData;
        // While the client forbids all operations, a one-button notice is shown and no order is
        // created.
        if (LogicSingleton<ClientLogicCore>.Inst.mForbidAllClientOp)
        {
            string serverCloseStr = "服务器即将关服，稍后请重新登录";
            TipsManagerPanel.BoxTipText("CommonPanel_0001", serverCloseStr, TipsManagerPanel.ButtonNumType.UseOneButton);
            return;
        }
        switch (LogicSingleton<AppConfig>.Inst.channel)
        {
            // Channels not listed here, including "qualero", do nothing on click.
            case "qualero":
                break;
            case "internal":
            case "the4398":
            case "qingfeng":
                // These channels ask the client logic to create a payment order directly for the
                // item ID.
                LogicSingleton<ClientLogicCore>.Inst.ReqCreatePayOrder(id.ToString());
                break;
            case "wechat":
                // This channel instead opens a PaymentTips panel and passes it the ID as a string.
                SingletonView<UIMgr>.Instance.CreateUI<PaymentTips>(true, id.ToString());
                break;
        }
    }
}
