/*
 * Draws a seven-slot sign-in grid that marks each day as claimed, claimable or not yet reached,
 * and lets the player claim the current day. OnShow and the reply delegate both redraw through
 * LoadSigninInfo. A slot click stores its day in Index and sends the sign-in request. When
 * SignInReceliveDele fires, the grid is redrawn and SetRewardPanel shows the reward for that
 * stored Index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using View;

/// <summary>
/// 签到面板UI
/// </summary>

public class SignInPanel : UIBase
{
    private Button Button_Back;
    private Button Button_Back2;
    private GameObject RewardPanel;
    private GameObject GridObj;
    /// <summary>
    /// Holds exactly seven day slots, the grid's first seven children.
    /// </summary>
    private GameObject[] obj = new GameObject[7];
    private Text   TextDescription;
    private Image IconImager;
    private Animator PanelAnim2;
    /// <summary>
    /// Shared by all instances: OnInitUI appends this panel's callback and OnClose removes it, so a
    /// closed panel no longer redraws on sign-in replies.
    /// </summary>
    public static UserDelegate SignInReceliveDele = new UserDelegate();

    /// <summary>
    /// Set from the clicked slot before the request is sent, and read by SetRewardPanel when the
    /// reply arrives.
    /// </summary>
    private int Index;  //领奖日期

    public override void OnInitUI()
    {
        if (null == uiCommonBind)
        {
            return;
        }
        Button_Back = uiCommonBind.Get<Button>("btnClose");
        Button_Back2 = uiCommonBind.Get<Button>("btnClose2");
        GridObj = uiCommonBind.Get<GameObject>("gridObj");
        RewardPanel = uiCommonBind.Get<GameObject>("rewardPanelObj");
        PanelAnim2 = RewardPanel.GetComponent<Animator>();
        TextDescription = uiCommonBind.Get<Text>("textDesc");
        IconImager = uiCommonBind.Get<Image>("iconImg");
        BindButton(Button_Back, OnClick_Button_Back);
        BindButton(Button_Back2, OnClick_Button_Back2);
        SignInReceliveDele.AppendCalls(SignInReceliveCallBack);
        // Slot i is child i of the grid and gets IData = i, which tells the click handler which
        // zero-based day was pressed; the grid needs at least seven children.
        for (int i = 0; i < obj.Length; i++)
        {
            obj[i] = GridObj.transform.GetChild(i).gameObject;
            Data data = obj[i].GetComponent<Data>();
            if (data == null)
            {
                data = obj[i].AddComponent<Data>();
            }
            data.IData = i;
            BindButton(obj[i].GetComponent<Button>(), GetNowDayAwak);
        }
    }

    public override void OnShow(params object[] args)
    {
        LoadSigninInfo();
    }

    public override void OnHide()
    {
    }

    public override void OnClose()
    {
        SignInReceliveDele.RemoveCalls(SignInReceliveCallBack);
    }

    private void SignInReceliveCallBack(params object[] args)
    {
        LoadSigninInfo();
        SetRewardPanel();
    }
    private void OnClick_Button_Back(GameObject go)
    {
        // After closing, SetGuide(1) is tried. SetGuide(3) runs only if that returns false,
        // MainPanel exists and IntegralExchangePanel is not active.
        UIMgr.Instance.CloseUI<SignInPanel>();
        bool ret = UtilTools.SetGuide(1);
        if (!ret)
        {
            MainPanel mainpanel = UIMgr.Instance.Get<MainPanel>() as MainPanel;
            if (mainpanel == null)
            {
                return;
            }
            if (UIMgr.Instance.Get<IntegralExchangePanel>() && UIMgr.Instance.Get<IntegralExchangePanel>().gameObject.activeSelf)
            { return; }
            UtilTools.SetGuide(3);
        }
    }

    private void OnClick_Button_Back2(GameObject go)
    {
        UIMgr.Instance.CloseUI<SignInPanel>();
    }

    private void LoadSigninInfo()
    {
        List<SignInInfo> mList = SignInManager.Instance.GetAll();
        for (int i = 0; i < mList.Count; i++)
        {          
            // Each slot's child 0 holds the item (icon at its child 0, name text at its child 1),
            // child 1 is the claimed mark and child 2 the other state image.
            GameObject imgObj = obj[i].transform.GetChild(0).gameObject;
            Image imgIcon = imgObj.transform.GetChild(0).GetComponent<Image>();
            BindDynamicImage(imgIcon, mList[i].Icon);
            Text texName = imgObj.transform.GetChild(1).GetComponent<Text>();
            // The label is set only when Items splits into exactly two parts: "a,b" shows "b",
            // while a value with no comma leaves the text as it was.
            string[] strsp = mList[i].Items.Split(',');
            if (strsp.Length == 2)
            {
                texName.text = strsp[1];
            }
            GameObject getObj = obj[i].transform.GetChild(2).gameObject;
            //配置每日领取图片
            GameObject dailyObj = obj[i].transform.GetChild(1).gameObject;
            ElnoNia.CmpBlockPlayerData clientData = CyroZa.LogicSingleton<PWClientLogic.ClientLogicCore>.Inst.cmpPlayerData;
            int ContinuousSignInCount = clientData.customData.VarGetInt("ContinuousSignInCount", 0);
            int _currRewardID = 0;
            int _consequentIndex = 0;
            // Slots whose index is below _currRewardID are drawn as claimed, so _currRewardID 3
            // marks slots 0, 1 and 2.
            CyroZa.LogicSingleton<PWClientLogic.ClientLogicCore>.Inst.GetSignInDailyProgress(out _currRewardID, out _consequentIndex);
            //领取完毕
            if (i <= _currRewardID-1)
            {
                GameDefine.SetActiveSafe(dailyObj, true);       //每日领取图片显示
                GameDefine.SetActiveSafe(getObj, false);        //领取图片隐藏
                GameDefine.SetActiveSafe(imgObj, true);       //物品显示
            }
            else
            {
                // Unclaimed slots at or past ContinuousSignInCount show getObj. The slot exactly
                // at ContinuousSignInCount hides it again when _consequentIndex is nonzero. Slots
                // in between keep their previous visibility.
                if (i > ContinuousSignInCount - 1)
                {
                    GameDefine.SetActiveSafe(dailyObj, false);
                    GameDefine.SetActiveSafe(getObj, true);
                    GameDefine.SetActiveSafe(imgObj, true);
                    if (i == ContinuousSignInCount && _consequentIndex != 0)
                    {
                        GameDefine.SetActiveSafe(dailyObj, false);
                        GameDefine.SetActiveSafe(getObj, false);
                        GameDefine.SetActiveSafe(imgObj, true);
                    }
                }

            }
        }
    }

    //领取签到奖励
    private void GetNowDayAwak(GameObject obj)
    {
        //服务器关服中
        if (CyroZa.LogicSingleton<PWClientLogic.ClientLogicCore>.Inst.mForbidAllClientOp)
        {
            // While mForbidAllClientOp is set, a one-button tip is shown and Index is left
            // unchanged.
            string sInfo = "服务器即将关服，稍后请重新登录！";
            TipsManagerPanel.BoxTipText("CommonPanel_0001", sInfo, TipsManagerPanel.ButtonNumType.UseOneButton, false, null, null, string.Empty);
            return;
        }
        Index = obj.GetComponent<Data>().IData;
        ElnoNia.CmpBlockPlayerData clientData = CyroZa.LogicSingleton<PWClientLogic.ClientLogicCore>.Inst.cmpPlayerData;
        int ContinuousSignInCount = clientData.customData.VarGetInt("ContinuousSignInCount", 0);
        int _currRewardID = 0;
        int _consequentIndex = 0;
        CyroZa.LogicSingleton<PWClientLogic.ClientLogicCore>.Inst.GetSignInDailyProgress(out _currRewardID, out _consequentIndex);
        // The request is sent only for the slot equal to _currRewardID while _consequentIndex is
        // nonzero. With _currRewardID 3, only IData 3 (the fourth slot) sends it, and other clicks
        // do nothing.
        if (Index == _currRewardID && _consequentIndex != 0)
        {
           CyroZa.LogicSingleton<PWClientLogic.ClientLogicCore>.Inst.ReqSignInDaily();
        }
    }
    private void SetRewardPanel()
    {
        // Shows the day last clicked, because Index is stored at click time; GetSignInInfo matches
        // by position, which lines up with the slot's IData.
        SignInInfo mSignInInfo = SignInManager.Instance.GetSignInInfo(Index);
        var effect = RewardPanel.transform.GetComponent<GOCmpEleParticle>();
        effect.Play();
        string[] strsp = mSignInInfo.Items.Split(',');
        if (strsp.Length == 2)
        {
            TextDescription.text = strsp[1];
        }
        BindDynamicImage(IconImager, mSignInInfo.Icon);
        GameDefine.SetActiveSafe(RewardPanel, true);
        // Setting scale_open and clearing scale_close drives the reward panel's Animator into its
        // opening state.
        PanelAnim2.SetBool("scale_open", true);
        PanelAnim2.SetBool("scale_close", false);
    }
}
