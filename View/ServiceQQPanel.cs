/*
 * Displays a customer-service contact number read from the client global variable ServiceQQ, and
 * closes itself on the back button.
 */
using UnityEngine;
using CyroZa;
using PWClientLogic;
using UnityEngine.UI;
using View;

public class ServiceQQPanel : UIBase
{

    Button Button_Back;

    Text QQserviceText = null;

    public override void OnInitUI()
    {
        if (null == uiCommonBind)
        {
            return;
        }

        Button_Back = uiCommonBind.Get<Button>("btnClose");
        QQserviceText = uiCommonBind.Get<Text>("txtContent");

        BindButton(Button_Back, OnClick_Button_Back, ButtonAniType.shake);
    }

    public override void OnShow(params object[] args)
    {
       // The empty-string default leaves the label ending right after the prefix when the variable
       // is unset.
       string qqStr = LogicSingleton<ClientLogicCore>.Inst.clientGlobal.VarGetStr("ServiceQQ", "");

        QQserviceText.text = "如有疑问请联系客服" + "\n" + "QQ：" + qqStr;
    }

    public override void OnHide()
    {

    }

    public override void OnClose()
    {
        // OnClose drops the references, so OnInitUI must bind them again before the next OnShow.
        Button_Back = null;
        QQserviceText = null;
    }

    void OnClick_Button_Back(GameObject go)
    {
        SingletonView<UIMgr>.Instance.CloseUI<ServiceQQPanel>();
    }
}
