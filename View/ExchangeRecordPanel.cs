/*
 * Lists the player's exchange orders and shows a detail popup for one of them. The data comes from
 * the order_form table in the player's orderFormData. LoadRecordData rebuilds recordDic from rows
 * of type 1, and RefreshPanelUIShow then either shows the empty placeholder or rebuilds one row
 * object per order. Both run through UpdateMsgDtaCallBack, which fires on OnShow and whenever
 * other code invokes the static UpdateMsgData delegate while this panel is registered. Clicking a
 * row stores its order ID in clickReceiveOrderId and fills the popup from the exchange shop entry;
 * closing the popup resets that ID to 0.
 */
using CyroZa;
using System;
using UnityEngine;
using UnityEngine.UI;
using PWClientLogic;
using ElnoNia;
using System.Collections.Generic;
using System.Linq;
using View;
using JALNEDOR;

public class ExchangeRecordPanel : UIBase
{
    private Animator panelAnimator;
    private Button btnClose;

    private GameObject noExistMailPanel;
    private GameObject existMailPanel;

    private GameObject recordBaseItem;
    private GameObject recordRoot;

    /// <summary>
    /// Static so that code elsewhere can request a refresh without holding a panel reference. The
    /// callback is added in OnInitUI and removed in OnClose, so a closed panel is no longer
    /// refreshed.
    /// </summary>
    public static UserDelegate UpdateMsgData = new UserDelegate();
    /// <summary>
    /// Keyed by order ID and rebuilt from scratch on every refresh.
    /// </summary>
    Dictionary<ulong, RecordBaseItem> recordDic = new Dictionary<ulong, RecordBaseItem>();

    private GameObject tipPanelObj;
    private UICommonBind tipsPanelCommonBind;
    private Text tipsPanel_textZuanShi;
    private Text tipsPanel_textJinBi;
    private Text tipsPanel_textJiFen;
    private Text tipsPanel_textDanTou;
    private Button tipsPanel_btnClose;
    private Button tipsPanel_btnReceive;
    private GameObject tipsPanel_btnLock;

    private GameObject Text_State_2;

    private Text textPrice;
    private Text itemName;
    private Image itemIcon;

    /// <summary>
    /// 0 means no order is selected; BtnReceiveClick sends nothing while the value is 0.
    /// </summary>
    private ulong clickReceiveOrderId;

    public class RecordBaseItem
    {
        public string strShopId;
        public string strItemName;
        public string strGoodsDetail;
        public string strItemTime;
        /// <summary>
        /// Holds the state read from the order row. State 2 gets the ExchangeRecordPanel_02 text
        /// and the lock object; any other value gets the alternative. -1 is only the default before
        /// a row fills it.
        /// </summary>
        public int nItemState = -1;
    }

    public override void OnInitUI()
    {
        if (null == uiCommonBind)
        {
            return;
        }
        btnClose = uiCommonBind.Get<Button>("btnClose");
        noExistMailPanel = uiCommonBind.Get<GameObject>("noExistMailPanel");
        existMailPanel = uiCommonBind.Get<GameObject>("existMailPanel");

        recordBaseItem = uiCommonBind.Get<GameObject>("recordBaseItem");
        UtilTools.SetActiveSafe(recordBaseItem, false);

        recordRoot = uiCommonBind.Get<GameObject>("recordRoot");

        tipPanelObj= uiCommonBind.Get<GameObject>("tipPanelObj");
        UtilTools.SetActiveSafe(tipPanelObj, false);
        // If the popup has no UICommonBind, initialisation stops here, before any button is bound
        // and before the update callback is registered.
        tipsPanelCommonBind = tipPanelObj.GetComponent<UICommonBind>();
        if (null == tipsPanelCommonBind)
        {
            return;
        }
        tipsPanel_btnClose = tipsPanelCommonBind.Get<Button>("tipsPanel_btnClose");
        tipsPanel_btnReceive = tipsPanelCommonBind.Get<Button>("tipsPanel_btnReceive");
        UtilTools.SetActiveSafe(tipsPanel_btnReceive.gameObject, false);

        tipsPanel_btnLock = tipsPanelCommonBind.Get<GameObject>("tipsPanel_btnLock");

        Text_State_2 = tipsPanelCommonBind.Get<GameObject>("Text_State_2");

        itemName= tipsPanelCommonBind.Get<Text>("itemName");
        textPrice= tipsPanelCommonBind.Get<Text>("textPrice");
        itemIcon= tipsPanelCommonBind.Get<Image>("itemIcon");
        tipsPanel_textZuanShi = tipsPanelCommonBind.Get<Text>("tipsPanel_textZuanShi");
        tipsPanel_textJinBi = tipsPanelCommonBind.Get<Text>("tipsPanel_textJinBi");
        tipsPanel_textJiFen = tipsPanelCommonBind.Get<Text>("tipsPanel_textJiFen");
        tipsPanel_textDanTou = tipsPanelCommonBind.Get<Text>("tipsPanel_textDanTou");

        BindButton(btnClose, BtnColseClick);
        BindButton(tipsPanel_btnReceive, BtnReceiveClick);
        BindButton(tipsPanel_btnClose, BtnColseTipsPanelClick);
        UpdateMsgData.AppendCalls(UpdateMsgDtaCallBack);
    }

    public override void OnShow(params object[] args)
    {
        UpdateMsgDtaCallBack();       
    }

    public override void OnHide() {}

    public override void OnClose()
    {
        UpdateMsgData.RemoveCalls(UpdateMsgDtaCallBack);
    }

    void UpdateMsgDtaCallBack(params object[] args)
    {
        LoadRecordData();
        RefreshPanelUIShow();
    }
    /// <summary>
    /// 加载数据
    /// </summary>
    void LoadRecordData()
    {
        // The dictionary is cleared before the null checks, so missing player or order data leads
        // to the empty placeholder.
        recordDic.Clear();
        CmpBlockPlayerData playerData = LogicSingleton<ClientLogicCore>.Inst.cmpPlayerData;
        if (playerData == null)
        {
            return;
        }
        DataVessel orderformData = playerData.orderFormData;
        if (orderformData == null)
        {
            return;
        }
        int rowsCount = orderformData.TableGetRowCount("order_form");
        for (int i = 0; i < rowsCount; i++)
        {
            ulong order_id = orderformData.TableFieldGetULong("order_form", i, "Id");
            int iType = orderformData.TableFieldGetInt("order_form", i, "OrderFormType");
            // Only orders with OrderFormType 1 are listed; all other rows are skipped.
            if (iType == 1)
            {
                string shopId = orderformData.TableFieldGetStr("order_form", i, "GoodsId");
                string itemName = orderformData.TableFieldGetStr("order_form", i, "GoodsName");
                string goodsDetail = orderformData.TableFieldGetStr("order_form", i, "GoodsDetail");
                int iStatus = orderformData.TableFieldGetInt("order_form", i, "State");
                string createTime = orderformData.TableFieldGetStr("order_form", i, "CreateTime");

                RecordBaseItem recordItem = new RecordBaseItem();
                recordItem.strShopId = shopId;
                recordItem.strItemName = itemName;
                recordItem.strGoodsDetail = goodsDetail;
                recordItem.nItemState = iStatus;
                recordItem.strItemTime = createTime;
                // If two rows share an Id, the later row overwrites the earlier one.
                if (recordDic.ContainsKey(order_id))
                {
                    recordDic[order_id] = recordItem;
                }
                else
                {
                    recordDic.Add(order_id, recordItem);
                }
            }
            
        }

    }
    /// <summary>
    /// 刷新界面是否显示
    /// </summary>
    void RefreshPanelUIShow()
    {
        if (recordDic.Count > 0)
        {
            UtilTools.SetActiveSafe(noExistMailPanel.gameObject, false);//空列表
            UtilTools.SetActiveSafe(existMailPanel.gameObject, true);//邮件列表
            // Existing rows are destroyed before rebuilding, so a refresh does not duplicate
            // entries.
            UtilTools.ClearTranAllChild(recordRoot.transform);
            List<ulong> strkeys = recordDic.Keys.ToList();
            for (int i = 0; i < strkeys.Count; i++)
            {
                ulong order_id = strkeys[i];
                RecordBaseItem recordItem = recordDic[order_id];
                GameObject recordItemObj=GameDefine.Instantice(recordBaseItem, recordRoot, "BaseItem");
                // A failed instantiation skips only that order instead of ending the whole list.
                if (null == recordItemObj)
                {
                    continue;
                }

                UICommonBind commonBind = recordItemObj.GetComponent<UICommonBind>();
                Button itemBtn = commonBind.Get<Button>("itemBtn");
                Text itemName = commonBind.Get<Text>("itemName");
                Text itemstate = commonBind.Get<Text>("itemState");
                Text itemTime = commonBind.Get<Text>("itemTime");
                Image itemIcon = commonBind.Get<Image>("itemIcon");
                
                itemName.text = recordItem.strItemName;
                if (recordItem.nItemState == 2)
                {
                    itemstate.text = TextManager.GetString("ExchangeRecordPanel_02");
                }
                else
                {
                    itemstate.text = TextManager.GetString("ExchangeRecordPanel_03");
                }
                itemTime.text = recordItem.strItemTime;

                // order_id is declared inside the loop, so each closure captures its own row's ID.
                BindButton(itemBtn, (go) => {
                    clickReceiveOrderId = order_id;
                    SetDetailedPanel();
                }, ButtonAniType.none);

            }
        }
        else
        {
            UtilTools.SetActiveSafe(noExistMailPanel.gameObject, true);
            UtilTools.SetActiveSafe(existMailPanel.gameObject, false);
        }

    }
    /// <summary>
    /// 更新详细面板
    /// </summary>
    void SetDetailedPanel() {
        // The popup is made visible before the ID is checked, so an unknown ID shows the popup
        // with whatever it last displayed.
        UtilTools.SetActiveSafe(tipPanelObj, true);
        if (!recordDic.ContainsKey(clickReceiveOrderId))
        {
            return;
        }

        itemName.text = recordDic[clickReceiveOrderId].strItemName;
        // strShopId must parse as an int, because int.Parse throws otherwise; the shop entry is
        // then looked up by that number.
        ExchangeShopData exchangeShopData = ExchangeShopManager.Instance.GetExchangeShopInfo(int.Parse(recordDic[clickReceiveOrderId].strShopId));
        // Cost is comma-separated, and its second field is shown as the price; for example,
        // "3,120" shows "120". A value with fewer than two fields throws IndexOutOfRangeException.
        string[] priceInfo = exchangeShopData.Cost.Split(',');
        textPrice.text = priceInfo[1];
        int iStatus = recordDic[clickReceiveOrderId].nItemState;
        if (iStatus == 2)
        {
            UtilTools.SetActiveSafe(tipsPanel_btnLock, true);
            GameDefine.SetActiveSafe(Text_State_2, false);
        }
        else
        {
            UtilTools.SetActiveSafe(tipsPanel_btnLock, false);
            GameDefine.SetActiveSafe(Text_State_2, true);
        }

        // The icon changes only if the downloader already has the sprite; otherwise the previous
        // icon stays.
        if (Singleton<ImageDownMgr>.Instance.GetSprite(exchangeShopData.IconUrl)!= null)
        {
            itemIcon.sprite = Singleton<ImageDownMgr>.Instance.GetSprite(exchangeShopData.IconUrl);
        }
    }
   

    void BtnColseClick(GameObject go)
    {
        SingletonView<UIMgr>.Instance.CloseUI<ExchangeRecordPanel>();
    }

    void BtnReceiveClick(GameObject go)
    {
        // Uses the ID stored by the last row click; once the popup has been closed, the ID is 0
        // and nothing is sent.
        if (clickReceiveOrderId > 0)
        {
            LogicSingleton<ClientLogicCore>.Inst.ReqGetItemInMail(clickReceiveOrderId);
        }
    }

    void BtnColseTipsPanelClick(GameObject go)
    {        
        // Clearing the ID here stops a later receive click from acting on the previous order.
        clickReceiveOrderId = 0;
        UtilTools.SetActiveSafe(tipPanelObj, false);
    }
}
