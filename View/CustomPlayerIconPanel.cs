/*
 * Lets the player pick a portrait from the fixed portrait table and submit it. OnInitUI builds one
 * head item per table row, storing the URL for each portrait ID in dicConfigData and the item
 * object for each ID in dicItemList. It also starts a half-second timer that keeps copying
 * downloaded sprites onto the items. Clicking an item marks it as selected and records its ID, and
 * the OK button sends that ID's URL and closes the panel. OnShow clears any earlier selection, and
 * OnClose stops the timer.
 */
using ElnoNia;
using CyroZa;
using PWClientLogic;
using UnityEngine;
using UnityEngine.UI;
using View;

using System.Collections.Generic;
using System.Linq;
using JALNEDOR;

public class CustomPlayerIconPanel : UIBase
{
    /// <summary>
    /// Set at the end of LoadData; the repeat timer skips its work until then.
    /// </summary>
    private bool IntLoadBool = false;
    private Button btnClose;
    private Button BtnOk;
    private RectTransform scrollViewRoot;
    private GameObject headItem;

    private Dictionary<string,string> dicConfigData = new Dictionary<string,string>(); 
    private Dictionary<string, GameObject> dicItemList = new Dictionary<string, GameObject>();
    /// <summary>
    /// Empty means nothing is selected, in which case OnClick_Ok only closes the panel.
    /// </summary>
    private string strSelectIndex = string.Empty;
    public override void OnInitUI()
    {
        if (null == uiCommonBind)
        {
            return;
        }
        btnClose = uiCommonBind.Get<Button>("btnClose");
        BtnOk = uiCommonBind.Get<Button>("BtnOk");
        scrollViewRoot = uiCommonBind.Get<RectTransform>("scrollViewRoot");                       
        headItem = uiCommonBind.Get<GameObject>("headItem");
        headItem.SetActiveSafe(false);


        BindButton(btnClose, OnClick_Close);
        BindButton(BtnOk, OnClick_Ok);        
        LoadData();
        // The timer is added only if none with this name already exists, so a second
        // initialisation does not start a duplicate.
        if (!TimerManager.IsHaveTimer("CustomPlayerIconPanel_RepeatTimer"))
        {
            TimerManager.AddTimerRepeat("CustomPlayerIconPanel_RepeatTimer", 0.5f, RepetTimeCallBack);
        }
    }
    public override void OnShow(params object[] args)
    {
        ResetSelectState();
    }
    public override void OnHide() { }
    public override void OnClose()
    {
        TimerManager.DestroyTimer("CustomPlayerIconPanel_RepeatTimer");
    }
    private void LoadData()
    {
        var fixedPortraitList = LogicSingleton<ClientLogicCore>.Inst.fixedPortraitList;
        // With no portrait table loaded, the dictionaries stay empty and IntLoadBool stays false,
        // so the timer never runs its refresh.
        if (null == fixedPortraitList)
       {
           return;
       }
        dicItemList.Clear();
        UtilTools.ClearTranAllChild(scrollViewRoot.transform);
        int iHeadCount = fixedPortraitList.TableGetRowCount("FixedPortraitList");
        for (int i = 0; i < iHeadCount; i++)
        {
            string strPortraitId = fixedPortraitList.TableFieldGetStr("FixedPortraitList", i, "PortraitId");
            string strUrl = fixedPortraitList.TableFieldGetStr("FixedPortraitList", i, "Url");            
            // For a repeated PortraitId, the first row's URL is kept and later rows are ignored.
            if (!dicConfigData.ContainsKey(strPortraitId))
            {
                dicConfigData.Add(strPortraitId, strUrl);               
            }

            GameObject newHeadObj = GameDefine.Instantice(headItem, scrollViewRoot.gameObject, "HeadItem");
            // An object is still created and bound for a duplicate ID, but only the first one is
            // stored. Clicking a later duplicate therefore matches no entry and selects nothing.
            if (newHeadObj != null && !dicItemList.ContainsKey(strPortraitId))
            {
                dicItemList.Add(strPortraitId, newHeadObj);
            }

            Button itembtn = newHeadObj.GetComponent<Button>();
            if (null != itembtn)
            {
                BindButton(itembtn, OnClick_HeadIconItem, ButtonAniType.none);
            }            
        }
        IntLoadBool = true;
    }
    /// <summary>
    /// 重置选中状态
    /// </summary>
    private void ResetSelectState()
    {
        strSelectIndex=string.Empty;
        var allkeys = dicItemList.Keys.ToList();
        for (int i = 0; i < allkeys.Count; i++)
       {
           string key=allkeys[i];
            // Each head item must carry a UICommonBind that exposes "select" and "icon" images;
            // this loop hides every selection marker.
            UICommonBind commBind=dicItemList[key].GetComponent<UICommonBind>();
            var selectImage = commBind.Get<Image>("select");
            UtilTools.SetActiveSafe(selectImage.gameObject, false);
       }
    }
    /// <summary>
    /// 定时显示头像
    /// </summary>
    /// <param name="args"></param>
    void RepetTimeCallBack(params object[] args)
    {
        if (!IntLoadBool)
        {
            return;
        }
        var allkeys = dicItemList.Keys.ToList();
        for (int i = 0; i < allkeys.Count; i++)
        {
            string key = allkeys[i];
            UICommonBind commBind = dicItemList[key].GetComponent<UICommonBind>();
            var iconImage = commBind.Get<Image>("icon");
            if (dicConfigData.ContainsKey(key))
            {
                string imageUrl = dicConfigData[key];
                // The sprite is reassigned every half second from whatever GetSprite returns, so
                // an icon appears as soon as its download is ready.
                iconImage.sprite = Singleton<ImageDownMgr>.Instance.GetSprite(imageUrl);
            }
        }
    }
    private void OnClick_Close(GameObject go)
    {
        SingletonView<UIMgr>.Instance.CloseUI<CustomPlayerIconPanel>();
    }
    /// <summary>
    /// 点击确定按钮
    /// </summary>
    /// <param name="go"></param>
    private void OnClick_Ok(GameObject go)
    {
        if (!string.IsNullOrEmpty(strSelectIndex))
        {
            if (dicConfigData.ContainsKey(strSelectIndex))
            {
                string imageUrl = dicConfigData[strSelectIndex];
                // The request carries the portrait's URL, not its ID.
                LogicSingleton<ClientLogicCore>.Inst.ReqSetPortrait(imageUrl);
            }
        }
        // The panel closes whether or not a portrait was chosen.
        SingletonView<UIMgr>.Instance.CloseUI<CustomPlayerIconPanel>();

    }
    /// <summary>
    /// 选择某个物品
    /// </summary>
    /// <param name="go"></param>
    private void OnClick_HeadIconItem(GameObject go)
    {       
        var allkeys = dicItemList.Keys.ToList();
        for (int i = 0; i < allkeys.Count; i++)
        {
            string key = allkeys[i];
            UICommonBind commBind = dicItemList[key].GetComponent<UICommonBind>();
            var selectImage = commBind.Get<Image>("select");
            // The clicked object is matched by reference, so exactly one marker is shown and every
            // other marker is hidden.
            if (dicItemList[key] == go)
            {
                strSelectIndex = key;
                UtilTools.SetActiveSafe(selectImage.gameObject, true);
            }
            else
            {
                UtilTools.SetActiveSafe(selectImage.gameObject, false);
            }
        }
    }
}
