/*
 * Lets the player pick one of three rooms, each tied by index to a row of the "RoomRule" table
 * with MiniGold and MaxGold bounds. OnShow closes MainPanel and clears the recommendation markers.
 * It then calls SetRecommendRoom, which marks the rooms whose range holds the player's gold and
 * writes the range labels. Each room button re-reads the gold and either starts a single-player
 * battle through ReqStartPVE or opens a tip dialog that may redirect to another room or to the
 * recharge shop.
 */
using UnityEngine;
using CyroZa;
using PWClientLogic;
using UnityEngine.UI;
using View;
//房间等级限制
public class ReadyPanel : UIBase
{
    //返回按钮
    Button Button_Back;
    Button Button_1;
    Button Button_2;
    Button Button_3;
    /// <summary>
    /// One recommendation marker per room button, taken from each button's child named Image; index
    /// i matches RoomRule row i.
    /// </summary>
    GameObject[] RecommendRoomTabe = new GameObject[3];
    Text Text_Up_1;
    Text Text_Up_2;
    Text Text_Up_3;

    private const string RoomLevel = "RoomLevel";
    private const string FitGold = "FitGold";
    private const string MiniGold = "MiniGold";
    private const string MaxGold = "MaxGold";
    private const string MultipleList = "MultipleList";

    /// <summary>
    /// Player gold, re-read from ClientLogicCore on every click and every show, so it never carries
    /// a value over between them.
    /// </summary>
    long playGold;
    /// <summary>
    /// 界面初始化
    /// </summary>
    public override void OnInitUI()
    {
        if (null == uiCommonBind)
        {
            return;
        }

        Button_Back = uiCommonBind.Get<Button>("btn_back");
        Button_1 = uiCommonBind.Get<Button>("btn_room1");
        Button_2 = uiCommonBind.Get<Button>("btn_room2");
        Button_3 = uiCommonBind.Get<Button>("btn_room3");
        //推荐房间
        RecommendRoomTabe[0] = Button_1.transform.Find("Image").gameObject;
        RecommendRoomTabe[1] = Button_2.transform.Find("Image").gameObject;
        RecommendRoomTabe[2] = Button_3.transform.Find("Image").gameObject;
        Text_Up_1 = Button_1.transform.Find("Text_Up").GetComponent<Text>();
        Text_Up_2 = Button_2.transform.Find("Text_Up").GetComponent<Text>();
        Text_Up_3 = Button_3.transform.Find("Text_Up").GetComponent<Text>();
        //按钮绑定
        BindButton(Button_Back, OnClick_Button_Back, ButtonAniType.shake);
        BindButton(Button_1, OnButton_1, ButtonAniType.shake);
        BindButton(Button_2, OnButton_2, ButtonAniType.shake);
        BindButton(Button_3, OnButton_3, ButtonAniType.shake);
    }

    /// <summary>
    /// 每次打开界面
    /// </summary>
    override public void OnShow(params object[] args)
    {


        // MainPanel is closed here and recreated by the back button handler.
        SingletonView<UIMgr>.Instance.CloseUI<MainPanel>();


        // 设置推荐房间
        for(int i = 0;i < RecommendRoomTabe.Length;i++)
        {
            GameDefine.SetActiveSafe(RecommendRoomTabe[i], false);
        }

        SetRecommendRoom();
    }

    /// <summary>
    /// 每次关闭界面
    /// </summary>
    override public void OnHide()
    {

    }

    /// <summary>
    /// 界面关闭时调用（用于子类重写）
    /// </summary>
    override public void OnClose()
    {

    }

    /// <summary>
    /// 点击返回按钮响应
    /// </summary>
    /// <param name="go"></param>
    void OnClick_Button_Back(GameObject go)
    {
        // Reopens MainPanel, because OnShow closed it.
        SingletonView<UIMgr>.Instance.CloseUI<ReadyPanel>();

        SingletonView<UIMgr>.Instance.CreateUI<MainPanel>(true);
    }


    private void EntranceOne()
    {
        ReqStartPVE(1);
    }

    /// <summary>
    /// Dialog callback: confirming a tip that offers another room starts that room's battle.
    /// </summary>
    private void EntranceTwo(GameObject go)
    {
        ReqStartPVE(2);
    }


    private void EntranceThree(GameObject go)
    {
        ReqStartPVE(3);
    }


    void OnButton_1(GameObject go)
    {
        playGold = LogicSingleton<ClientLogicCore>.Inst.GetGold();
        DataVessel dv = LogicSingleton<ClientLogicCore>.Inst.roomRule;
        // Room 1 uses strict bounds on row 0. With MiniGold 1000 and MaxGold 50000, gold 1000
        // falls to the next branch and prompts a recharge. Gold 50000 is checked against rows 1
        // and 2 to offer a richer room.
        if (playGold < dv.TableFieldGetLong("RoomRule", 0, MaxGold) && playGold > dv.TableFieldGetLong("RoomRule", 0, MiniGold))
        {
            ReqStartPVE(1);
        }
        else if (playGold <= dv.TableFieldGetLong("RoomRule", 0, MiniGold))
        {

            string desc = View.MultiTextMgr.FormatStringByKey("ReadyPanelTipsPanel2_02");

            TipsManagerPanel.BoxTipText("CommonPanel_0001", desc, TipsManagerPanel.ButtonNumType.UseTwoButton, false, EpenRechargeShopPanel);


        }
        else if (playGold >= dv.TableFieldGetLong("RoomRule", 1, MiniGold) && playGold < dv.TableFieldGetLong("RoomRule", 1, MaxGold))
        {
            string desc = View.MultiTextMgr.FormatStringByKey("ReadyPanelTipsPanel2");

            TipsManagerPanel.BoxTipText("CommonPanel_0001", desc, TipsManagerPanel.ButtonNumType.UseTwoButton, false, EntranceTwo);
        }
        else if (playGold >= dv.TableFieldGetLong("RoomRule", 2, MiniGold))
        {
            string desc = View.MultiTextMgr.FormatStringByKey("ReadyPanelTipsPanel2");

            TipsManagerPanel.BoxTipText("CommonPanel_0001", desc, TipsManagerPanel.ButtonNumType.UseTwoButton, false, EntranceThree);
        }
    }

    //打开商店
    private void EpenRechargeShopPanel(GameObject go)
    {
        ///关闭要先关闭
        SingletonView<UIMgr>.Instance.CloseUI<ReadyPanel>();
        SingletonView<UIMgr>.Instance.CreateUI<RechargeShopPanel>(true);
    }

    void OnButton_2(GameObject go)
    {
        playGold = LogicSingleton<ClientLogicCore>.Inst.GetGold();
        DataVessel dv = LogicSingleton<ClientLogicCore>.Inst.roomRule;

        // Room 2 admits gold in [MiniGold, MaxGold) of row 1. Too little gold shows a one-button
        // notice, and enough for row 2 offers room 3. Gold between row 1's MaxGold and row 2's
        // MiniGold matches nothing.
        if (playGold >= dv.TableFieldGetLong("RoomRule", 1, MiniGold) && playGold < dv.TableFieldGetLong("RoomRule", 1, MaxGold))
        {
            ReqStartPVE(2);
        }
        else if (playGold < dv.TableFieldGetLong("RoomRule", 1, MiniGold))
        {
            string desc = View.MultiTextMgr.FormatStringByKey("ReadyPanelTipsPanel1_01");

            TipsManagerPanel.BoxTipText("CommonPanel_0001", desc, TipsManagerPanel.ButtonNumType.UseOneButton);

        }
        else if (playGold >= dv.TableFieldGetLong("RoomRule", 2, MiniGold))
        {
            string desc = View.MultiTextMgr.FormatStringByKey("ReadyPanelTipsPanel2");
            
            TipsManagerPanel.BoxTipText("CommonPanel_0001", desc, TipsManagerPanel.ButtonNumType.UseTwoButton, false, EntranceThree);
        }
    }

    void OnButton_3(GameObject go)
    {
        playGold = LogicSingleton<ClientLogicCore>.Inst.GetGold();
        DataVessel dv = LogicSingleton<ClientLogicCore>.Inst.roomRule;

        // Room 3 has only a lower bound, so any gold at or above row 2's MiniGold enters; the
        // else-if covers every remaining value.
        if (playGold >= dv.TableFieldGetLong("RoomRule", 2, MiniGold))
        {
            ReqStartPVE(3);
        }
        else if (playGold < dv.TableFieldGetLong("RoomRule", 2, MiniGold))
        {
            string desc = View.MultiTextMgr.FormatStringByKey("ReadyPanelTipsPanel1_02");

            TipsManagerPanel.BoxTipText("CommonPanel_0001", desc, TipsManagerPanel.ButtonNumType.UseOneButton);

        }
    }
    /// <summary>
    /// 请求PVE
    /// </summary>
    /// <param name="level"></param>
    private void ReqStartPVE(int level)
    {
        // The panel closes before the battle request goes out, and the loading panel is shown
        // afterwards.
        SingletonView<UIMgr>.Instance.CloseUI<ReadyPanel>();
        LogicSingleton<ClientLogicCore>.Inst.ReqCreateBattle_Single(level);
        SingletonView<UIMgr>.Instance.ShowLoadindPanel(true, 15);
    }
    private void SetRecommendRoom()
    {
        DataVessel dv = LogicSingleton<ClientLogicCore>.Inst.roomRule;
        int count = dv.TableGetRowCount("RoomRule");
        playGold = LogicSingleton<ClientLogicCore>.Inst.GetGold();

        // Marks room i when MiniGold <= gold < MaxGold on row i, so if the ranges overlap more
        // than one marker can show.
        for (int i=0; i<count; ++i)
        {
            if (playGold < dv.TableFieldGetLong("RoomRule", i, MaxGold) && playGold >= dv.TableFieldGetLong("RoomRule", i, MiniGold))
            {
                GameDefine.SetActiveSafe(RecommendRoomTabe[i], true);
            }
        }

        // Label 1 shows only row 0's MaxGold, label 2 shows both bounds of row 1, and label 3
        // shows only row 2's MiniGold, each passed through SetResourceQuantity.
        string sendData1 = View.MultiTextMgr.FormatStringByKey("ReadyPanel_01", GameDefine.SetResourceQuantity(dv.TableFieldGetLong("RoomRule", 0, MaxGold).ToString()));
        Text_Up_1.text = sendData1;

        string sendData2 = View.MultiTextMgr.FormatStringByKey("ReadyPanel_02", GameDefine.SetResourceQuantity(dv.TableFieldGetLong("RoomRule", 1, MiniGold).ToString()), GameDefine.SetResourceQuantity(dv.TableFieldGetLong("RoomRule", 1, MaxGold).ToString()));
        Text_Up_2.text = sendData2;

        string sendData3 = View.MultiTextMgr.FormatStringByKey("ReadyPanel_03", GameDefine.SetResourceQuantity(dv.TableFieldGetLong("RoomRule", 2, MiniGold).ToString()));
        Text_Up_3.text = sendData3;
    }
}
