using UnityEngine;
using UnityEngine.UI;
using View;
using DG.Tweening;
using PWClientLogic;
using CyroZa;
#if !NO_UNITY
#endif
using System;
using ElnoNia;

public class LoginPanel : UIBase
{
    public Animator PanelAnim;
    public Button Button_WeChat;
    public Slider Slider_Update;

    public override void OnInitUI()
    {

    }

    public override void OnShow(params object[] args)
    {
        if (transform.gameObject.activeSelf == true)
        {
            OnStart();
        }
        else
        {
            transform.gameObject.SetActive(true);
            OnStart();
        }

    }

    public override void OnHide()
    {

    }

    public override void OnClose()
    {

    }
    private void OnStart()
    {
        try
        {
            BindButton(Button_WeChat, OnClick_Button_WeChat, ButtonAniType.none);
        }
        catch (Exception e)
        {
            LogHelper.ErrorFormat("Exp " + e.ToString());
        }
    }

    private void OnClick_Button_WeChat(GameObject go)
    {
        GameDefine.SetActiveSafe(Slider_Update.gameObject, true);
        GameDefine.SetActiveSafe(Button_WeChat.gameObject,false);
    }
}
