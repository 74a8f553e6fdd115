/*
 * Shows a payment-channel choice for one shop item. OnShow stores args[0], as text, in shopID.
 * Each channel button sends ReqCreatePayOrder with that ID and its own channel string, then closes
 * the panel through the close handler.
 */
using UnityEngine;
using UnityEngine.UI;
using View;

using PWClientLogic;
using CyroZa;


//该页面为选择微信和支付宝支付的页面，表现仅以基本框架的形式
public class PaymentTips : UIBase
{
    Button btnClose;
    Button btn_wx;
    Button btn_zfb;
    string shopID = string.Empty;
    public override void OnInitUI()
    {
        if (null == uiCommonBind)
        {
            return;
        }

        btnClose = uiCommonBind.Get<Button>("btn_close");
        btn_wx = uiCommonBind.Get<Button>("btn_wx");
        btn_zfb = uiCommonBind.Get<Button>("btn_zfb");


        BindButton(btnClose, OnClick_BtnClose);
        BindButton(btn_wx, OnClick_BtnWX);
        BindButton(btn_zfb, OnClick_BtnZFB);
    }

    public override void OnShow(params object[] args)
    {
        // args[0] must be present. Its ToString value becomes the shop ID that both channel
        // buttons send.
        shopID=args[0].ToString();
        Debug.Log("SDK args[0]--------- " + args[0].ToString());
    }

    public override void OnHide()
    {

    }

    public override void OnClose()
    {

    }
    void OnClick_BtnClose(GameObject go)
    {
        UIMgr.Instance.CloseUI<PaymentTips>();
    }

    void OnClick_BtnWX(GameObject go)
    {
        LogicSingleton<ClientLogicCore>.Inst.ReqCreatePayOrder(shopID, "wechat");
        Debug.Log("SDK ChannelName.WeChat--------- " + "wechat");
        // Passing null works because the close handler ignores its argument. The order request is
        // sent before the panel closes.
        OnClick_BtnClose(null);
    }

    void OnClick_BtnZFB(GameObject go)
    {
        LogicSingleton<ClientLogicCore>.Inst.ReqCreatePayOrder(shopID, "ali");
        Debug.Log("SDK ChannelName.Ali--------- " + "ali");
        OnClick_BtnClose(null);
    }
}
