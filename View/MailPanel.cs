/*
 * Shows the player's mail of delivered goods, built from the player's order_form table, and lets
 * the player claim an entry. LoadRecordData copies rows of OrderFormType 3 or 4 into recordDic
 * keyed by order ID. RefreshPanelUIShow then rebuilds one list item per record, each bound to a
 * closure that fills the detail panel and sets clickReceiveOrderId. The claim button sends that
 * ID, and the static UpdateMsgData delegate reruns load and refresh, which also updates the
 * buttons of a detail panel still open on the same order.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using View;
using CyroZa;
using ElnoNia;
using PWClientLogic;
using UnityEngine.Events;



public class MailPanel : View.UIBase
{



    Animator panelAnimator;
    Button btnClose = null;
    GameObject noExistMailPanel;
    GameObject existMailPanel;
    GameObject recordBaseItem;
    GameObject recordRoot;


    // 详情
    GameObject tipPanelObj;
    /// <summary>
    /// Looked up on tipPanelObj; the detail panel's widgets are resolved through it rather than
    /// through the panel's own uiCommonBind.
    /// </summary>
    UICommonBind tipsPanelCommonBind = null;
    Text tipsPanel_textDesc = null;     //描述
    Text tipsPanel_textZuanShi = null;  //钻石
    Text tipsPanel_textJinBi = null;    //金币
    Text tipsPanel_textJiFen = null;    //积分
    Text tipsPanel_textDanTou = null;   //炸弹
    Button tipsPanel_btnClose = null;   //关闭按钮
    Button tipsPanel_btnReceive = null;   //领取按钮
    /// <summary>
    /// Shown in place of the claim button when the order's State is 2.
    /// </summary>
    GameObject tipsPanel_btnLock = null;   //领取，加锁按钮

    /// <summary>
    /// Order ID whose detail panel was last opened; 0 means nothing is selected, and
    /// BtnReceiveClick then sends nothing.
    /// </summary>
    ulong clickReceiveOrderId = 0;





    /// <summary>
    /// 邮件记录数据
    /// </summary>
    private Dictionary<ulong, RecordBaseItem> recordDic = new Dictionary<ulong, RecordBaseItem>();



    /// <summary>
    /// 通过邮件回调，更新数据
    /// </summary>
    public static UserDelegate UpdateMsgData = new UserDelegate();



    public override void OnInitUI()
    {
        // Returns before anything is wired when the main binding is missing.
        if (null == uiCommonBind)
        {
            return;
        }



        btnClose = uiCommonBind.Get<Button>("btnClose");
        noExistMailPanel = uiCommonBind.Get<GameObject>("noExistMailPanel");
        existMailPanel = uiCommonBind.Get<GameObject>("existMailPanel");
        // The item template stays hidden; only its clones under recordRoot are shown.
        recordBaseItem = uiCommonBind.Get<GameObject>("recordBaseItem"); UtilTools.SetActiveSafe(recordBaseItem, false);
        recordRoot = uiCommonBind.Get<GameObject>("recordRoot");


        // The detail panel starts hidden and opens when a list item is clicked.
        tipPanelObj = uiCommonBind.Get<GameObject>("tipPanelObj"); UtilTools.SetActiveSafe(tipPanelObj, false);
        tipsPanelCommonBind = tipPanelObj.GetComponent<UICommonBind>();
        // A missing detail binding also returns early, leaving every button unbound and the panel
        // unsubscribed from UpdateMsgData.
        if (null == tipsPanelCommonBind)
        {
            return;
        }
        tipsPanel_textDesc = tipsPanelCommonBind.Get<Text>("tipsPanel_textDesc");
        tipsPanel_textZuanShi = tipsPanelCommonBind.Get<Text>("tipsPanel_textZuanShi");
        tipsPanel_textJinBi = tipsPanelCommonBind.Get<Text>("tipsPanel_textJinBi");
        tipsPanel_textJiFen = tipsPanelCommonBind.Get<Text>("tipsPanel_textJiFen");
        tipsPanel_textDanTou = tipsPanelCommonBind.Get<Text>("tipsPanel_textDanTou");
        tipsPanel_btnClose = tipsPanelCommonBind.Get<Button>("tipsPanel_btnClose");
        tipsPanel_btnReceive = tipsPanelCommonBind.Get<Button>("tipsPanel_btnReceive");
        tipsPanel_btnLock = tipsPanelCommonBind.Get<GameObject>("tipsPanel_btnLock");




        BindButton(btnClose, BtnColseClick);
        BindButton(tipsPanel_btnReceive, BtnReceiveClick);
        BindButton(tipsPanel_btnClose, BtnColseTipsPanelClick);

        // Paired with RemoveCalls in OnClose so a closed panel's callback does not stay on the
        // static delegate.
        UpdateMsgData.AppendCalls(UpdateMsgDtaCallBack);
    }


    public override void OnShow(params object[] args)
    {
        // The first fill uses the same path as the delegate callback.
        UpdateMsgDtaCallBack();
    }

    public override void OnHide()
    {


    }

    public override void OnClose()
    {
        UpdateMsgData.RemoveCalls(UpdateMsgDtaCallBack);

    }


    #region 自定义函数
    private void UpdateMsgDtaCallBack(params object[] args)
    {

        // Records are always reloaded, but the UI is rebuilt only when UIMgr currently holds a
        // MailPanel.
        LoadRecordData();

        if (null != SingletonView<UIMgr>.Instance.Get<MailPanel>())
        {
            RefreshPanelUIShow();
        }
    }


    /// <summary>
    /// 获取记录数据
    /// </summary>
    private void LoadRecordData()
    {
        // Clearing first means that missing player data or a missing order table leaves the list
        // empty, which RefreshPanelUIShow shows as the no-mail panel.
        recordDic.Clear();
        CmpBlockPlayerData cmpData = LogicSingleton<ClientLogicCore>.Inst.cmpPlayerData;
        if (cmpData == null)
        {
            return;
        }
        DataVessel dataV = cmpData.orderFormData;
        if (dataV == null)
        {
            return;
        }


        int nOrderFormCount = dataV.TableGetRowCount("order_form");
        for (int i = 0; i < nOrderFormCount; i++)
        {
            ulong order_id = dataV.TableFieldGetULong("order_form", i, "Id");
            int orderFormType = dataV.TableFieldGetInt("order_form", i, "OrderFormType");
            // Only order form types 3 and 4 become mail entries; other rows are ignored.
            if (orderFormType == 4 || orderFormType == 3)
            {
                string shopId = dataV.TableFieldGetStr("order_form", i, "GoodsId");
                string itemName = dataV.TableFieldGetStr("order_form", i, "GoodsName");
                string itemDetail = dataV.TableFieldGetStr("order_form", i, "GoodsDetail");
                int itemState = dataV.TableFieldGetInt("order_form", i, "State");
                string itemTime = dataV.TableFieldGetStr("order_form", i, "CreateTime");

                RecordBaseItem tempItem = new RecordBaseItem();
                tempItem.strShopId = shopId;
                tempItem.strItemName = itemName;
                tempItem.strGoodsDetail = itemDetail;
                tempItem.nItemState = itemState;
                tempItem.strItemTime = itemTime;

                // Rows with the same Id collapse into one entry, and the later row wins.
                if (recordDic.ContainsKey(order_id))
                {
                    recordDic[order_id] = tempItem;
                }
                else
                {
                    recordDic.Add(order_id, tempItem);
                }
            }

        }
    }


    /// <summary>
    /// 根据接收的数据，生成item显示
    /// </summary>
    private void RefreshPanelUIShow()
    {
        //是否有历史邮件
        if (recordDic.Count > 0)
        {
            // With at least one record, the list view is shown and its items are rebuilt from
            // scratch.
            UtilTools.SetActiveSafe(noExistMailPanel.gameObject, false);
            UtilTools.SetActiveSafe(existMailPanel.gameObject, true);

            // 移除原有框
            UtilTools.ClearTranAllChild(recordRoot.transform);
            // 添加按钮框
            List<ulong> keys = recordDic.Keys.ToList();
            for (int i = 0; i < keys.Count; i++)
            {
                // order_id and baseItem are declared inside the loop, so each click closure
                // captures its own record.
                ulong order_id = keys[i];
                RecordBaseItem baseItem = recordDic[order_id];

                // A null clone is skipped, so that record gets no item in the list.
                GameObject itemInstance = GameDefine.Instantice(recordBaseItem, recordRoot, "BaseItem");
                if (null == itemInstance)
                {
                    continue;
                }



                UICommonBind mCommon = itemInstance.GetComponent<UICommonBind>();
                Button itemBtn = mCommon.Get<Button>("itemBtn");
                Text itemName = mCommon.Get<Text>("itemName");
                Text itemState = mCommon.Get<Text>("itemState");
                Text itemTime = mCommon.Get<Text>("itemTime");



                itemName.text = baseItem.strItemName;
                // State 2 selects the MailPanel_02 label; any other value uses MailPanel_01.
                if (baseItem.nItemState == 2)
                {
                    itemState.text = TextManager.GetString("MailPanel_02");
                }
                else
                {
                    itemState.text = TextManager.GetString("MailPanel_01");
                }
                itemTime.text = baseItem.strItemTime;



                BindButton(itemBtn, delegate
                {
                    // Remembering the ID lets both the claim button and a later rebuild know which
                    // order the detail panel shows.
                    clickReceiveOrderId = order_id;
                    //显示说明面板
                    UtilTools.SetActiveSafe(tipPanelObj, true);

                    // All four amounts are reset to "0" first so values from a previously viewed
                    // order do not linger.
                    tipsPanel_textDesc.text = baseItem.strItemName;
                    tipsPanel_textJinBi.text = "0";
                    tipsPanel_textZuanShi.text = "0";
                    tipsPanel_textJiFen.text = "0";
                    tipsPanel_textDanTou.text = "0";

                    // GoodsDetail is read as ';'-separated "key,amount" pairs: "Gold,100;Bomb,2"
                    // sets the gold label to 100 and the bomb label to 2, leaving the other two at
                    // 0. Unrecognised keys are ignored, and Coupon fills the diamond label.
                    string[] stringItem = baseItem.strGoodsDetail.Split(';');
                    if (stringItem != null && stringItem.Length > 0)
                    {
                        for (int j = 0; j < stringItem.Length; j++)
                        {
                            string[] stringText = stringItem[j].Split(',');
                            if (stringText[0].Equals("Gold"))
                            {
                                tipsPanel_textJinBi.text = stringText[1];
                            }
                            else if (stringText[0].Equals("Coupon"))
                            {
                                tipsPanel_textZuanShi.text = stringText[1];
                            }
                            else if (stringText[0].Equals("AccPoint"))
                            {
                                tipsPanel_textJiFen.text = stringText[1];
                            }
                            else if (stringText[0].Equals("Bomb"))
                            {
                                tipsPanel_textDanTou.text = stringText[1];
                            }
                        }
                    }

                    // A State 2 order shows the locked button instead of the claim button; any
                    // other state can be claimed.
                    if (baseItem.nItemState == 2)
                    {
                        GameDefine.SetActiveSafe(tipsPanel_btnReceive.gameObject, false);
                        GameDefine.SetActiveSafe(tipsPanel_btnLock, true);
                    }
                    else
                    {
                        GameDefine.SetActiveSafe(tipsPanel_btnReceive.gameObject, true);
                        GameDefine.SetActiveSafe(tipsPanel_btnLock, false);
                    }

                });
                //==== 重置领取时。如果是当前选择的领取。则刷新按钮状态
                if (tipPanelObj.activeSelf && order_id == clickReceiveOrderId)
                {
                    // During a rebuild, if the detail panel is open on this order, its buttons
                    // follow the reloaded State, switching to the lock when it is 2.
                    if (baseItem.nItemState == 2)
                    {
                        GameDefine.SetActiveSafe(tipsPanel_btnReceive.gameObject, false);
                        GameDefine.SetActiveSafe(tipsPanel_btnLock, true);
                    }
                    else
                    {
                        GameDefine.SetActiveSafe(tipsPanel_btnReceive.gameObject, true);
                        GameDefine.SetActiveSafe(tipsPanel_btnLock, false);
                    }
                }


            }
        }
        else
        {
            // With no records, only the empty-mail panel is shown.
            UtilTools.SetActiveSafe(noExistMailPanel.gameObject, true);
            UtilTools.SetActiveSafe(existMailPanel.gameObject, false);
        }
    }
    #endregion


    #region 事件函数

    void BtnColseClick(GameObject go)
    {
        // Closes through UIMgr; OnClose removes the delegate callback.
        SingletonView<UIMgr>.Instance.CloseUI<MailPanel>();
    }


    //领取按钮点击
    void BtnReceiveClick(GameObject go)
    {
        // 道具领取
        if (clickReceiveOrderId > 0)
        {
            // Sends the claim request for the selected order; the panel's buttons change only when
            // the records are reloaded and rebuilt.
            LogicSingleton<ClientLogicCore>.Inst.ReqGetItemInMail(clickReceiveOrderId);
        }
    }

    //关闭说明框
    void BtnColseTipsPanelClick(GameObject go)
    {
        // Closing the detail panel clears the selection, so neither the claim button nor the
        // rebuild check matches any order.
        clickReceiveOrderId = 0;        //回归0，进行判断
        UtilTools.SetActiveSafe(tipPanelObj, false);
    }

    #endregion




    /// <summary>
    /// 记录item类
    /// </summary>
    public class RecordBaseItem
    {
        /// <summary>
        /// 商店id
        /// </summary>
        public string strShopId;

        /// <summary>
        /// 商品名字
        /// </summary>
        public string strItemName;

        /// <summary>
        /// 商品内容
        /// </summary>
        public string strGoodsDetail;


        /// <summary>
        /// 商品状态
        /// </summary>
        public int nItemState = -1;


        /// <summary>
        /// 获得时间
        /// </summary>
        public string strItemTime;
    }
}
