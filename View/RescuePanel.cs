/*
 * Shows how many rescue-gold claims the player has made today against the daily maximum, plus the
 * gold a claim gives at the player's VIP level. OK sends the claim request and closes the panel.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using PWClientLogic;
using ElnoNia;
using IntMath;
using CyroZa;
using View;

public class RescuePanel : UIBase
{
    Button Button_Ok;

    Text TitleText = null;
    Text RescueText = null;
    Text NumberText = null;

    //已领取的次数
    private int haveGot = 0;
    //每天可领取的次数
    private int notGet = 4;

    public override void OnInitUI()
    {
        if (null == uiCommonBind)
        {
            return;
        }

        Button_Ok = uiCommonBind.Get<Button>("btnOk");

        TitleText = uiCommonBind.Get<Text>("titleText");
        RescueText = uiCommonBind.Get<Text>("rescueText");
        NumberText = uiCommonBind.Get<Text>("numText"); 

        BindButton(Button_Ok, OnClick_Button_Ok, ButtonAniType.none);
    }

    public override void OnShow(params object[] args)
    {
        CmpBlockPlayerData  playerData = LogicSingleton<ClientLogicCore>.Inst.cmpPlayerData;

        int haveGotNum   = playerData.customData.VarGetInt("ContinuouseGetRescueGoldCount");
        int maxReliefNum = playerData.customData.VarGetInt("GetRescueGoldMaxCount");

        haveGot = haveGotNum;
        notGet = maxReliefNum;

        // Placeholder 0 is the count already claimed and placeholder 1 is the daily maximum.
        RescueText.text = string.Format("今日已领取<color=#ffa500>{0}</color>次" + "\n" + "每天可领取<color=#ffa500>{1}</color>次", haveGot, notGet);

        NumberText.text = TextManager.GetString("RescuePanel_02", GetVIPReliefGoldCount());
    }

    public override void OnHide()
    {
      
    }

    public override void OnClose()
    {
       
    }

    void OnClick_Button_Ok(GameObject go)
    {
        LogicSingleton<ClientLogicCore>.Inst.ReqRescueGold();

        SingletonView<UIMgr>.Instance.CloseUI<RescuePanel>();
    }

    int GetVIPReliefGoldCount()
    {
        // Starts at 1000 and is replaced by the RescueNumber of any VipCfg row whose VipLevel
        // equals the player's level. If several rows match, the last one wins; with no match, 1000
        // is returned.
        int count = 1000;

        DataVessel dv = LogicSingleton<ClientLogicCore>.Inst.vipCfg;
        int rowCount = dv.TableGetRowCount("VipCfg"); 
        for (int i=0;i< rowCount; ++i)
        {
            int nVipLevel = dv.TableFieldGetInt("VipCfg", i, "VipLevel");
            if(LogicSingleton<ClientLogicCore>.Inst.Vip_GetLevel() == nVipLevel)
            {
                count = dv.TableFieldGetInt("VipCfg", i, "RescueNumber");
            }
        }
        return count;
    }
}
