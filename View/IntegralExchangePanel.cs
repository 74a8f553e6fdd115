/*
 * Builds a grid of integral-shop entries from ExchangeShopManager data, shows the player's gold
 * and integral balances, and lets the player confirm an exchange that costs both. OnInitUI creates
 * one cloned item per Type 9 entry and tags each clone with its shop ID through a Data component.
 * It then binds clicks, subscribes to the static UpdateMsgData delegate and starts a half-second
 * repeating timer that keeps icons and cooldown locks current. A click checks the server-close
 * flag, the daily limit and both balances, stores the ID in ShopIndex and opens a confirmation
 * panel whose OK button requests the exchange for that stored ID.
 */
using PWClientLogic;
using ElnoNia;
using CyroZa;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using View;
using Object = UnityEngine.Object;

/// <summary>
/// description : 积分兑换主界面板
/// </summary>
public class IntegralExchangePanel : View.UIBase
{
    Button btnClose = null;
    GridLayoutGroup IntGrid_Commodity = null;
    GameObject IntButton_Commodity_Item = null;
    GameObject TipsPanel_2 = null;
    Text Text_Content_2 = null;
    Button Button_Ok_2 = null;
    Button Button_Back_2 = null;
    Text IntText_Gold = null;
    Text IntText_Coupon = null;
    /// <summary>
    /// Shop ID of the last clicked item that passed the server-close and daily-limit checks;
    /// OnClick_Button_Ok_2 reads it, so the confirm panel acts on the most recent selection.
    /// </summary>
    int ShopIndex;
    /// <summary>
    /// Set once LoadIntShopItem finishes; until then RepetTimeCallBack returns without touching the
    /// grid.
    /// </summary>
    bool IntLoadBool;

    /// <summary>
    /// Static, so other code can ask an open panel to refresh its balances; each panel appends its
    /// callback in OnInitUI and removes it in OnClose, so a closed panel is no longer called.
    /// </summary>
    public static UserDelegate UpdateMsgData = new UserDelegate();

    #region UIBase overrides
    public override void OnInitUI()
    {
        // Without the binding component none of the widgets can be resolved, so the panel stays
        // unwired: no items, no handlers, no timer.
        if (null == uiCommonBind)
        {
            return;
        }
        btnClose = uiCommonBind.Get<Button>("btnClose");
        IntGrid_Commodity = uiCommonBind.Get<GridLayoutGroup>("Grid_Commodity");
        IntButton_Commodity_Item = uiCommonBind.Get<GameObject>("IntButton_Commodity_Item");
        // The template stays hidden; only its clones under the grid are shown.
        UtilTools.SetActiveSafe(IntButton_Commodity_Item, false);
        TipsPanel_2 = uiCommonBind.Get<GameObject>("TipsPanel_2");
        Text_Content_2 = uiCommonBind.Get<Text>("Text_Content_2");
        Button_Ok_2 = uiCommonBind.Get<Button>("Button_Ok_2");
        Button_Back_2 = uiCommonBind.Get<Button>("Button_Back_2");
        IntText_Gold = uiCommonBind.Get<Text>("Text_Gold");
        IntText_Coupon = uiCommonBind.Get<Text>("Text_Integral");
        BindButton(btnClose, OnClick_Close);
        BindButton(Button_Ok_2, OnClick_Button_Ok_2);
        BindButton(Button_Back_2, OnClick_Button_Back_2);

        // Items must exist before LoaedIntegralShopIcon runs, because it walks the grid's children
        // to set icons and bind clicks.
        LoadIntShopItem();
        LoaedIntegralShopIcon();
        // update player info data
        UpdateMsgData.AppendCalls(UpdateMsgDtaCallBack);
        // The timer name is shared through TimerManager, so the check stops a second init from
        // adding a duplicate; OnClose destroys it by the same name.
        if (!TimerManager.IsHaveTimer("IntegralExchangePanel_RepeatTimer"))
            TimerManager.AddTimerRepeat("IntegralExchangePanel_RepeatTimer", 0.5f, RepetTimeCallBack);
    }

    public override void OnShow(params object[] args)
    {
        // The main panel is closed while this one is visible and recreated in OnHide, so the two
        // are swapped rather than stacked.
        SingletonView<UIMgr>.Instance.CloseUI<MainPanel>();
        // Balances are reread on every show, since they may have changed while the panel was
        // hidden.
        LoadPlayerInfo();
    }

    public override void OnHide()
    {
        SingletonView<UIMgr>.Instance.CreateUI<MainPanel>();
    }

    public override void OnClose()
    {
        UpdateMsgData.RemoveCalls(UpdateMsgDtaCallBack);
        TimerManager.DestroyTimer("IntegralExchangePanel_RepeatTimer");
    }
    #endregion

    #region CallBack
    /// <summary>
    /// Invoked through UpdateMsgData; only the balance labels are refreshed, not the grid.
    /// </summary>
    private void UpdateMsgDtaCallBack(params object[] args)
    {
        LoadPlayerInfo();
    }

    private void RepetTimeCallBack(params object[] args)
    {
        if (!IntLoadBool)
            return;
        // Child 0 of the grid is skipped; each child is matched to the shop entry whose ID it
        // stores, because LoadIntShopItem creates children only for Type 9 entries.
        for (int i = 1; i < IntGrid_Commodity.gameObject.transform.childCount; i++)
        {
            //通过遍历Grid下面的子物体数，找到对应的item
            GameObject itemPanel = IntGrid_Commodity.gameObject.transform.GetChild(i).gameObject;
            // The Data tag written in LoadIntShopItem links this child back to its
            // IntegralShopData entry.
            int DataID = itemPanel.GetComponent<Data>().IData;
            Image imgIcon = itemPanel.transform.Find("Commodity_Icon").GetComponent<Image>();
            IntegralShopData entry = ExchangeShopManager.Instance.GetIntegralShopInfo(DataID);
            // The sprite is applied only when ImageDownMgr returns one for the URL; a null result
            // leaves the current sprite, and the next tick half a second later tries again.
            if (ImageDownMgr.Instance.GetSprite(entry.IconUrl) != null)
                imgIcon.sprite = ImageDownMgr.Instance.GetSprite(entry.IconUrl);
            Button btn = itemPanel.transform.GetComponent<Button>();
            //  lock获取
            GameObject Go_lock = itemPanel.transform.Find("Background_lock").gameObject;
            Text lockText = itemPanel.transform.Find("Background_lock/Text_lock").GetComponent<Text>();

            double distanceTime = 0f;
            try
            {
                // Remaining buy cooldown in hours for this ID from the exchange shop config; if
                // the call throws, the error is logged and the value stays 0, so the item is shown
                // unlocked.
                distanceTime = LogicSingleton<ClientLogicCore>.Instance.cmpPlayerData.GetBuyCDHour(LogicSingleton<ClientLogicCore>.Inst.exchangeShopCfg, DataID.ToString());
            }
            catch (System.Exception e)
            {
                LogHelper.ErrorFormat("Exp " + e.ToString());
            }
            // Zero or negative cooldown hides the lock overlay and enables the button; any
            // positive value, such as 0.5 hours, shows the overlay and disables clicks on that
            // item.
            if (distanceTime <= 0)
            {
                GameDefine.SetActiveSafe(Go_lock, false);
                btn.enabled = true;

            }
            else
            {
                GameDefine.SetActiveSafe(Go_lock, true);
                btn.enabled = false;
            }

        }
    }
    #endregion

    #region Load data
    /// <summary>
    /// Copies the current gold and integral balances into the header labels as plain integers.
    /// </summary>
    private void LoadPlayerInfo()
    {
        long gold = LogicSingleton<ClientLogicCore>.Inst.GetGold();
        long accPoint = LogicSingleton<ClientLogicCore>.Inst.GetAccpoint();
        IntText_Gold.text = gold.ToString();
        IntText_Coupon.text = accPoint.ToString();
    }

    /// <summary>
    /// Rebuilds the grid from scratch: existing children are cleared, then a clone is made for each
    /// Type 9 entry and every other type is skipped.
    /// </summary>
    private void LoadIntShopItem()
    {
        //通过表格中的信息生成对应的item
        List<IntegralShopData> IntShopData = ExchangeShopManager.Instance.GetIntegralShopDataAll();
        GameDefine.ClearChildrens(IntGrid_Commodity.transform);
        for (int i = 0; i < IntShopData.Count; i++)
        {

            if (IntShopData[i].Type == 9)
            {
                GameObject ItemPanel = GameDefine.Instantice(IntButton_Commodity_Item, IntGrid_Commodity.gameObject, "Item");
                //赋值Name
                Text Commodity_Name = ItemPanel.transform.Find("Commodity_Number").GetComponent<Text>();
                Commodity_Name.text = IntShopData[i].CommodityName;
                //解析消费
                GameObject InCost = ItemPanel.transform.Find("Button_Commodity_1").gameObject;
                Text InText_Gold = InCost.transform.Find("Text_Gold").GetComponent<Text>();
                Text InText_Integral = InCost.transform.Find("Text_Integral").GetComponent<Text>();

                // Cost holds two ';'-separated pairs of ','-separated fields: the second field of
                // the first pair is the integral price, the second field of the second pair the
                // gold price. For "a,100;b,500" the integral label gets 100 and the gold label
                // 500, each formatted by SetResourceQuantity. Any other number of pairs leaves the
                // labels as cloned from the template.
                string[] InStringArray = IntShopData[i].Cost.Split(';');
                if (InStringArray.Length == 2)
                {
                    string[] StringPrice = InStringArray[0].Split(',');
                    string[] StringPrice2 = InStringArray[1].Split(',');
                    if (StringPrice.Length == 2 || StringPrice2.Length == 2)
                    {
                        InText_Integral.text = GameDefine.SetResourceQuantity(StringPrice[1]);
                        InText_Gold.text = GameDefine.SetResourceQuantity(StringPrice2[1]);
                    }
                }
                // Reuses a Data component already on the clone or adds one, then stores the shop
                // ID that clicks and the timer read back.
                Data dd = ItemPanel.GetComponent<Data>();
                if (dd == null)
                {
                    dd = ItemPanel.AddComponent<Data>();
                }
                dd.IData = IntShopData[i].ID;
            }
        }
        IntLoadBool = true;
    }

    /// <summary>
    /// Two passes over the grid children: the first sets any icon already available, the second
    /// binds each child's Button to OnClick_IntegraButton, which receives the clicked GameObject
    /// and reads its Data tag.
    /// </summary>
    private void LoaedIntegralShopIcon()
    {
        for (int i = 1; i < IntGrid_Commodity.gameObject.transform.childCount; i++)
        {
            //通过遍历Grid下面的子物体数，找到对应的item
            GameObject VContainer = IntGrid_Commodity.gameObject.transform.GetChild(i).gameObject;
            int DataID = VContainer.GetComponent<Data>().IData;
            IntegralShopData entry = ExchangeShopManager.Instance.GetIntegralShopInfo(DataID);
            Image imgIcon = VContainer.transform.Find("Commodity_Icon").GetComponent<Image>();
            if (ImageDownMgr.Instance.GetSprite(entry.IconUrl) != null)
                imgIcon.sprite = ImageDownMgr.Instance.GetSprite(entry.IconUrl);
        }
        for (int i = 1; i < IntGrid_Commodity.gameObject.transform.childCount; i++)
        {
            //通过遍历Grid下面的子物体数，找到对应的item
            GameObject IContainer = IntGrid_Commodity.gameObject.transform.GetChild(i).gameObject;
            //将button添加点击监听事件
            Button Btn = IContainer.GetComponent<Button>();
            BindButton(Btn, OnClick_IntegraButton);
        }
    }
    #endregion

    #region click event
    private void OnClick_IntegraButton(GameObject go)
    {
        // When the client is flagged to stop all operations, a one-button notice is shown and the
        // click goes no further.
        if (LogicSingleton<ClientLogicCore>.Inst.mForbidAllClientOp)
        {//强制服务器停止游戏
            string str = "服务器即将关服，稍后请重新登录！";
            TipsManagerPanel.BoxTipText("CommonPanel_0001", str, TipsManagerPanel.ButtonNumType.UseOneButton);
            return;
        }
        // The daily cap comes from the VIP config for the player's current VIP level; with a cap
        // of 5 and 5 exchanges today the difference is 0, and the limit tip, formatted with count
        // and cap, ends the click.
        int vipExchangeInDayMax = VIPCfgUtil.GetAccPointExchangeInDayMax(LogicSingleton<ClientLogicCore>.Inst.vipCfg, LogicSingleton<ClientLogicCore>.Inst.Vip_GetLevel());
        int vipExchangeInDayNum = LogicSingleton<ClientLogicCore>.Inst.cmpPlayerData.GetAccPointExchangeCountInDay();
        if (vipExchangeInDayMax - vipExchangeInDayNum == 0)
        {
            string tipStrs = MultiTextMgr.FormatStringByKey("IntegralShopPanel_01", vipExchangeInDayNum, vipExchangeInDayMax);
            TipsManagerPanel.BoxTipText("CommonPanel_0001", tipStrs, TipsManagerPanel.ButtonNumType.UseOneButton);
            return;
        }
        // The ID is recorded before the balance checks, so ShopIndex changes even when the
        // confirmation is not shown.
        ShopIndex = go.GetComponent<Data>().IData;
        LogHelper.InfoFormat("id------- : '{0}'", ShopIndex);
        long gold = LogicSingleton<ClientLogicCore>.Inst.GetGold();
        long coupon = LogicSingleton<ClientLogicCore>.Inst.GetAccpoint();
        IntegralShopData DataAll = ExchangeShopManager.Instance.GetIntegralShopInfo(ShopIndex);
        // Prices are read from Cost the same way LoadIntShopItem displays them, but as raw long
        // values: for "a,100;b,500" the integral price is 100 and the gold price 500.
        string[] InStringArray = DataAll.Cost.Split(';');
        if (InStringArray.Length == 2)
        {
            string[] StringPrice = InStringArray[0].Split(',');
            string[] StringPrice2 = InStringArray[1].Split(',');
            if (StringPrice.Length == 2 || StringPrice2.Length == 2)
            {
                long IntText_Price = long.Parse(StringPrice[1]);
                long IntText_Price2 = long.Parse(StringPrice2[1]);
                // The confirm panel opens only when both balances cover their prices; it is
                // activated and its Animator is switched to the open state.
                if (coupon >= IntText_Price && gold >= IntText_Price2)
                {
                    long accPoint = LogicSingleton<ClientLogicCore>.Inst.GetCoupon();
                    string[] inCoup = DataAll.Cost.Split(',');
                    Text_Content_2.text = UtilTools.StringBuilder(string.Format("确认使用<color=#ffa500>{0}</color>积分+", IntText_Price), string.Format("<color=#ffa500>{0}</color>金币", IntText_Price2), "\n", string.Format("兑换<color=#ffa500>{0}</color>", DataAll.CommodityName));
                    GameDefine.SetActiveSafe(TipsPanel_2, true);
                    Animator animator = TipsPanel_2.GetComponent<Animator>();
                    animator.SetBool("scale_open", true);
                    animator.SetBool("scale_close", false);
                }
                // An integral shortfall is reported first; the gold warning appears only when
                // integral suffices but gold does not. With 80 integral, 1000 gold and prices 100
                // and 500, only the integral warning shows.
                if (coupon < IntText_Price)
                {
                    string strInt = View.MultiTextMgr.FormatStringByKey("IntegralTipsPanel3_no_02");
                    TipsManagerPanel.ShowWarningTipText(strInt);
                }
                else if (gold < IntText_Price2)
                {
                    string strInt = View.MultiTextMgr.FormatStringByKey("IntegralTipsPanel3_no_01");
                    TipsManagerPanel.ShowWarningTipText(strInt);
                }

            }
        }
    }
    /// <summary>
    /// Sends the exchange request for ShopIndex with the other five arguments empty, then plays the
    /// close animation on the confirm panel.
    /// </summary>
    private void OnClick_Button_Ok_2(GameObject go)
    {
        ExchangeShopData isd = ExchangeShopManager.Instance.GetExchangeShopInfo(ShopIndex);
        LogicSingleton<ClientLogicCore>.Instance.ReqExchange(ShopIndex.ToString(), "", "", "", "", "");
        Animator animator = TipsPanel_2.GetComponent<Animator>();
        animator.SetBool("scale_open", false);
        animator.SetBool("scale_close", true);
    }
    /// <summary>
    /// Dismisses the confirm panel by flipping the Animator bools to the closed state; no request
    /// is sent.
    /// </summary>
    private void OnClick_Button_Back_2(GameObject go)
    {
        Animator animator = TipsPanel_2.GetComponent<Animator>();
        animator.SetBool("scale_open", false);
        animator.SetBool("scale_close", true);
    }
    /// <summary>
    /// Asks UIMgr to close this panel; cleanup of the delegate callback and the timer lives in
    /// OnClose.
    /// </summary>
    private void OnClick_Close(GameObject go)
    {
        SingletonView<UIMgr>.Instance.CloseUI<IntegralExchangePanel>();
    }
    #endregion
}
