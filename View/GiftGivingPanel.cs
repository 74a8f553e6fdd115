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

public class GiftGivingPanel : UIBase
{
    public Animator PanelAnim;


    public Button Button_Back;
    public Text Text_Warhead;
    public Text Text_Coupon;
    public Button Coupon_1;
    public GameObject Coupon_tag01;
    public GameObject Coupon_tag02;
    public Button Warhead_1;
    public GameObject Warhead_tag01;
    public GameObject Warhead_tag02;

    public Text GiftGivingCount;
    public Text playerid_01;
    public Text playerid_02;

    public Button Button_Confirm;

    public GameObject goods_no;
    public GameObject goods_yes;

    public Button Button_Rule;

    public GameObject GiftGivingRecordPanel;
    public GridLayoutGroup GiftGiving_Gold;
    public GameObject GiftGivingObj;
    public View.TaskManager.Task mActCheckTask;
    public Button Button_Back_2;
    private bool warheadOrCoupon = false;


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
            int ChildCount = View.Launcher.Inst.mUICanvasTsf.childCount;
            gameObject.transform.SetSiblingIndex(ChildCount);
            BindButton(Button_Back, OnClick_Button_Back, ButtonAniType.none);
            BindButton(Coupon_1, OnClick_Button_Coupon_1, ButtonAniType.none);
            BindButton(Warhead_1, OnClick_Button_Warhead_1, ButtonAniType.none);
            BindButton(Button_Confirm, OnClick_Button_Confirm, ButtonAniType.none);
            BindButton(Button_Rule, OnClick_Button_Rule, ButtonAniType.none);
            BindButton(Button_Back_2, OnClick_Button_Back2, ButtonAniType.none);
        }
        catch (Exception e)
        {
            LogHelper.ErrorFormat("Exp " + e.ToString());
        }

        LoadPlayerGifatIndo();
        PanelAnim.SetBool("scale_open", true);
        PanelAnim.SetBool("scale_close", false);
    }

    private void OnClick_Button_Confirm(GameObject go)
    {
        long num= ClientLogicCore.Inst.GetBomb();
         if (playerid_01.text == playerid_02.text &&playerid_01.text!=null && playerid_02.text != null)
        { }
        else if (long.Parse(GiftGivingCount.text) > num)
        {
            string content = MultiTextMgr.FormatStringByKey("ExchangeTipsPanel3_Telephone");
            TipsManagerPanel.ShowWarningTipText(content);
        }
        else
        {
            string content = MultiTextMgr.FormatStringByKey("ExchangeTipsPanel3_Telephone");
            TipsManagerPanel.ShowWarningTipText(content);
        }
    
    }

    private void OnClick_Button_Warhead_1(GameObject go)
    {

        if (warheadOrCoupon == false)
        {
            GameDefine.SetActiveSafe(Warhead_tag01, true);
            GameDefine.SetActiveSafe(Warhead_tag02, false);
            GameDefine.SetActiveSafe(Coupon_tag01, false);
            GameDefine.SetActiveSafe(Coupon_tag02, true);
            warheadOrCoupon = true;
        }       
    }

    private void OnClick_Button_Coupon_1(GameObject go)
    {

        if (warheadOrCoupon == true)
        {
            GameDefine.SetActiveSafe(Warhead_tag01, false);
            GameDefine.SetActiveSafe(Warhead_tag02, true);
            GameDefine.SetActiveSafe(Coupon_tag01, true);
            GameDefine.SetActiveSafe(Coupon_tag02, false);
            warheadOrCoupon = false;
        }
    }

    private void OnClick_Button_Back(GameObject go)
    {
        PanelAnim.SetBool("scale_open", false);
        PanelAnim.SetBool("scale_close", true);
    }
    private void OnClick_Button_Back2(GameObject go)
    {
        Animator animator = GiftGivingRecordPanel.GetComponent<Animator>();
        animator.SetBool("scale_open", false);
        animator.SetBool("scale_close", true);
    }

    //游戏规则界面
    private void OnClick_Button_Rule(GameObject go)
    {
        GameDefine.SetActiveSafe(GiftGivingRecordPanel, true);
        Animator animator= GiftGivingRecordPanel.GetComponent<Animator>();
        animator.SetBool("scale_open", true);
        animator.SetBool("scale_close", false);

    }
    private void LoadPlayerGifatIndo()
    {
        long itemnumber = ClientLogicCore.Inst.GetCoupon();
        Text_Coupon.text = itemnumber.ToString();
        long bomb = ClientLogicCore.Inst.GetBomb();
        Text_Warhead.text = bomb.ToString();

    }

}
