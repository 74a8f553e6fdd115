/*
 * Lets the player edit either the signature or the nickname in one input field. OnShow picks the
 * mode from its single string argument and prefills the current value. OK sends the matching set
 * request and closes the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using View;

public class WriteSignaturePanel : UIBase
{
    private Button Button_Back;    //关闭
    private Button Button_Ok;    //完成
    private Text Text_Content;

    private InputField inputField;

    /// <summary>
    /// 1 means signature, 2 means nickname and 0 means no mode chosen. The value survives between
    /// shows, so an argument other than the two known strings reuses the previous mode.
    /// </summary>
    private int _nModifyResult = 0;     //Modify签名或名字的标识

    public override void OnInitUI()
    {
        if (null == uiCommonBind)
        {
            
            return;
        }
        Button_Back = uiCommonBind.Get<Button>("btnBack");
        Button_Ok = uiCommonBind.Get<Button>("btnOk");
        Text_Content = uiCommonBind.Get<Text>("txtContent");
        inputField = uiCommonBind.Get<InputField>("inputField");

        BindButton(Button_Back, OnClick_Button_Back);  //关闭按钮绑定事件设置
        BindButton(Button_Ok, OnClick_Button_OK);    //完成按钮绑定事件设置
    }

    public override void OnShow(params object[] args)
    {
        if (args != null && args.Length == 1)
        {
            string info = (string)args[0];
            if (info.Equals("ModifySignature"))
            {
                _nModifyResult = 1;
            }
            else if (info.Equals("ModifyNick"))
            {
                _nModifyResult = 2;
            }
        }
        if (_nModifyResult == 1)
        {
            // The current signature is the Signature field of row 0 of the role table.
            string oldValue = CyroZa.LogicSingleton<PWClientLogic.ClientLogicCore>.
                Inst.cmpPlayerData.roleData.TableFieldGetStr("role", 
                0, "Signature");

            inputField.text = oldValue;
        }
        else if (_nModifyResult == 2)
        {
            string oldValue = CyroZa.LogicSingleton<PWClientLogic.ClientLogicCore>.Inst.curNick;
            inputField.text = oldValue;
        }
    }

    public override void OnHide()
    {
    }

    public override void OnClose()
    {
    }
    private void OnClick_Button_Back(GameObject go)
    {
        UIMgr.Instance.CloseUI<WriteSignaturePanel>();
    }


    public void OnClick_Button_OK(GameObject go)
    {
        // In mode 0 no request is sent and the panel just closes. The text is sent as typed,
        // including an empty string.
        if (_nModifyResult == 1)
        {
            CyroZa.LogicSingleton<PWClientLogic.ClientLogicCore>.Inst.ReqSetSignature(inputField.text);
        }
        else if (_nModifyResult == 2)
        {
            CyroZa.LogicSingleton<PWClientLogic.ClientLogicCore>.Inst.ReqSetNick(inputField.text);
        }
        UIMgr.Instance.CloseUI<WriteSignaturePanel>();
    }

}
