/*
 * Drives the in-battle HUD. It binds the panel's widgets by key and forwards button presses to the
 * local game board and the player's shoot component. It also redraws the gold, coupon, bomb, HP
 * and bet-multiple readouts. OnInitUI must run before OnShow, because it fills the widget fields,
 * the cached board and the shoot component that later handlers use. Other code pushes HP,
 * multiplier and settlement updates through the three static delegates; OnInitUI subscribes to
 * them, and OnClose unsubscribes and also stops the 2-second icon timer and the gold task. Bet
 * multiples appear as generated buttons under a grid, and each button's Data component carries its
 * multiplier value, which selection, affordability and the recommended choice are compared
 * against.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using View;

using DG.Tweening;
using CyroZa;
using IntMath;

using ClientLogicCore = PWClientLogic.ClientLogicCore;
using LogicStageLobby = PWClientLogic.LogicStageLobby;

using ElnoNia;
using JALNEDOR;
using Random = UnityEngine.Random;

//战斗面板
public class BattlePanel : UIBase
{
    /// <summary>
    /// Static so that other code can raise updates without a panel reference. The handlers attached
    /// in OnInitUI expect args[0] to be a boxed dfloat for HP and a boxed long for the multiplier,
    /// while the settlement handler takes an optional long.
    /// </summary>
    public static UserDelegate UpdatePlayerHpDele = new UserDelegate();
    public static UserDelegate UpdatePlayerMagnificationDele = new UserDelegate();
    public static UserDelegate UpdateSettlementPanelDele = new UserDelegate();
    #region UI变量
    //玩家头像
    private Image HeadIcon;
    private Slider Slider_HP;
    private Button Button_SetUp;
    private Button Button_Help;
    //导弹繁忙CD
    private Image Warhead_CD;
    //导弹按钮
    private Button Button_Warhead;
    //导弹数目
    private Text Warhead_Number;
    //独占按钮
    private Button Button_Fire;
    //独占特效
    private GameObject effobj;
    //独占开
    private GameObject ImageTips_close;
    //独占关
    private GameObject ImageTips_open;
    //金币对象组
    private RectTransform objGoldGroup;
    //玩家自身携带金币（带钻数量）
    private Text Text_Gold;
    //玩家体验券数量
    private Text Text_Coupon;
    //加减炮倍按钮
    private Button Button_Add;
    private Button Button_Minus;
    //倍率界面
    private GameObject Magnification_01;
    private GridLayoutGroup Magn_Grid_01;
    private GameObject Magn_obj_01;
    private Button Background_Black;
    //当前倍率
    private Text Text_Magnification;
    //点击倍率亮起来的效果
    private GameObject effect_light;
    //结算面板
    private GameObject SettlementPanel;
    //结算获得点数
    private Text Text_Integral;
    //退出结算按钮
    private Button Button_Back4;
    //兑换商城结算按钮
    private Button Button_Exchange2;
    //金币飞落对象
    private GoldPile2 mGoldPileCtrl;
    //核弹面板
    private GameObject WarheadPanel;
    //关闭核弹面板
    private Button Button_Back5;
    //爆炸按钮
    private GameObject[] boomObj = new GameObject[6];
    /// <summary>
    /// Bomb costs, one per warhead button. InitWarhead parses entry j into the Data component of
    /// grid child j, so entries beyond the sixth are never read and slots without an entry stay
    /// unset.
    /// </summary>
    private string boomCount = "1,2,5,20,200,500";
    private GameObject GridBoom;
    //金币飞落终点
    [HideInInspector]
    public GameObject GoldMoveEnd;

    private GameObject MainnoticeTip_Panel_03;

    #endregion

    /// <summary>
    /// Holds the task created by the latest SetPlayerBulletMultiple call, and OnClose removes only
    /// this one.
    /// </summary>
    private TaskManager.Task mCDGoldTask;

    CmpGameBoardAirBattle mBoard;
    DataVessel dataVessel;
    //倍率按钮前缀
    private const string constMagnTag = "Magn_obj0";
    CmpUnitShoot mUnitShoot;
    //枪攻击倍率Text
    int indexMultiple;
    /// <summary>
    /// Gold seen by the previous LoadPlayerInfo call. It starts at 0, so the first call with any
    /// positive gold plays the pulse.
    /// </summary>
    long lastGold;
    //初始化UI
    public override void OnInitUI()
    {
        // Without the binder, every widget field, the board and the shoot component stay null, and
        // no delegate or timer is set up.
        UICommonBind ub = gameObject.GetComponent<UICommonBind>();

        if (ub == null)
        {
            return;
        }

        HeadIcon = ub.Get<Image>("playerHeadIcon");
        Slider_HP = ub.Get<Slider>("sliderHp");
        Button_SetUp = ub.Get<Button>("btnSetting");
        Button_Help = ub.Get<Button>("btnHelp");
        Warhead_CD = ub.Get<Image>("imgWarHeadCD");
        Button_Warhead = ub.Get<Button>("btnWarHead");
        Warhead_Number = ub.Get<Text>("txtWarHeadNum");
        Button_Fire = ub.Get<Button>("btnFire");
        effobj = ub.Get<GameObject>("fireEffectObj");
        ImageTips_close = ub.Get<GameObject>("tipsClose");
        ImageTips_open = ub.Get<GameObject>("tipsOpen");
        Button_Add = ub.Get<Button>("btn_Add");
        Button_Minus = ub.Get<Button>("btn_Minus");        
        objGoldGroup = ub.Get<RectTransform>("objGoldGroup");
        Text_Gold = ub.Get<Text>("textGold");
        Text_Coupon = ub.Get<Text>("textCoupon");
        mGoldPileCtrl = ub.Get<GoldPile2>("goldPile2");        
        Magnification_01 = ub.Get<GameObject>("objMagnification");
        Magn_Grid_01 = ub.Get<GridLayoutGroup>("gridMagn");
        Magn_obj_01 = ub.Get<GameObject>("objMagn");
        Background_Black = ub.Get<Button>("btnBackground_Black");
        Text_Magnification = ub.Get<Text>("txtMagnification");
        effect_light = ub.Get<GameObject>("effectLight");
        SettlementPanel = ub.Get<GameObject>("objSettlementPanel");
        Text_Integral = ub.Get<Text>("textIntegral");
        Button_Back4 = ub.Get<Button>("btnBack4");
        Button_Exchange2 = ub.Get<Button>("btnExchange2");
        WarheadPanel = ub.Get<GameObject>("objWarheadPanel");
        Button_Back5 = ub.Get<Button>("btnCloseHelp");
        GridBoom = ub.Get<GameObject>("gridBoom");
        GoldMoveEnd = ub.Get<GameObject>("goldMoveEnd");
        MainnoticeTip_Panel_03 = ub.Get<GameObject>("objMainnoticeTip_Panel_03");

        //绑定按钮事件
        BindButton(Button_SetUp, Button_Setting, ButtonAniType.shake);       
        BindButton(Button_Help, Button_Help_Back, ButtonAniType.shake);
        BindButton(Button_Warhead, OnClick_Button_Warhead, ButtonAniType.none);
        BindButton(Button_Fire, OnClick_Button_Fire, ButtonAniType.none);
        BindButton(Button_Minus, OnClick_Button_Minus, ButtonAniType.shake);
        BindButton(Button_Add, OnClick_Button_Add, ButtonAniType.shake);  
        BindButton(Button_Back4, OnClick_Button_Back4, ButtonAniType.shake);
        BindButton(Button_Exchange2, OnClick_Button_Exchange2, ButtonAniType.shake);
        BindButton(Background_Black, OnClick_Background_Black, ButtonAniType.none);
        BindButton(Button_Back5, OnClick_Button_Back5, ButtonAniType.shake);
        //获取棋盘数据
        mBoard = ClientLogicCore.Inst.clientGameRoom.gameRoom.GetLocalGameBoard();
        dataVessel = ClientLogicCore.Inst.roomRule;
        //玩家射击控制
        mUnitShoot = mBoard.unitOfPlayer.Obj.GetCmp<CmpUnitShoot>(false);
        // The timer is keyed by name, so a second show or instance does not start a second timer,
        // and OnClose destroys it by the same name.
        if (!TimerManager.IsHaveTimer("BattlePanel_RepeatTimer"))
        {
            TimerManager.AddTimerRepeat("BattlePanel_RepeatTimer", 2f, RepetTimeCallBack);
        }
        //玩家血量更新
        UpdatePlayerHpDele.AppendCalls(UpdatePlayerHpCallBack);
        UpdatePlayerMagnificationDele.AppendCalls(UpdatePlayerMagnificationCallBack);
        //结算面板
        UpdateSettlementPanelDele.AppendCalls(UpdateSettlementPanelCallBack);
    }
    //显示UI
    public override void OnShow(params object[] args)
    {
        //开始时血量更新
        Slider_HP.value = 1f;
        //加载玩家体验券
        LoadPlayerInfo();
        //核弹CD
        SetWarheadCD();
        if (null != effobj)
        {
            // The bool returned by SwitchAutoFire, the same call the fire button makes, decides
            // whether the auto-fire effect is shown.
            bool isEnable = this.mUnitShoot.SwitchAutoFire();
            UtilTools.SetActiveSafe(effobj, isEnable);
        }
        //核弹
        InitWarhead();
        CmpGameBoardAirBattle air_board = ClientLogicCore.Inst.clientGameRoom.gameRoom.GetLocalGameBoard();
        // Outside Mission mode, the multiplier buttons are rebuilt from the board's list and guide
        // step 2 is set, while in Mission mode both are skipped.
        if (air_board.gameRule != EGameRule.Mission)
        {
            LoadPlayerBulletMultiple();
        }
        // Buttons are bound from child 1 up, which matches the skipped child 0. These are the
        // buttons just built by LoadPlayerBulletMultiple; in Mission mode the list is not
        // rebuilt.
        for (int i = 1; i < Magn_Grid_01.transform.childCount; i++)
        {
            GameObject mb = Magn_Grid_01.transform.GetChild(i).gameObject;
            BindButton(mb.GetComponent<Button>(), OnClick_Magnification, ButtonAniType.shake);
        }
        if (null != mGoldPileCtrl)
        {
            mGoldPileCtrl.Reset();
        }
        if (air_board.gameRule != EGameRule.Mission)
        {
            UtilTools.SetGuide(2);
        }
    }
    //隐藏UI
    public override void OnHide()
    {

    }
    //关闭
    public override void OnClose()
    {
        Singleton<TaskManager>.Instance.RemoveTask(mCDGoldTask);
        TimerManager.DestroyTimer("BattlePanel_RepeatTimer");
        UpdatePlayerHpDele.RemoveCalls(UpdatePlayerHpCallBack);
        UpdatePlayerMagnificationDele.RemoveCalls(UpdatePlayerMagnificationCallBack);
        //结算面板
        UpdateSettlementPanelDele.RemoveCalls(UpdateSettlementPanelCallBack);
    }
    /// <summary>
    /// 定时器回调事件
    /// </summary>
    /// <param name="args">Arguments.</param>
    private void RepetTimeCallBack(params object[] args)
    {
        // Runs every 2 seconds, so a portrait that finishes downloading after the panel opens
        // appears on a later tick.
        LoadPlayerIcon();
    }
    //加载玩家头像信息
    private void LoadPlayerIcon()
    {
        string imageUrl = ClientLogicCore.Inst.curPortrait;
        // Keeps the current sprite until the download manager has one for this URL.
        if (Singleton<ImageDownMgr>.Instance.GetSprite(imageUrl) != null)
        {
            HeadIcon.sprite = Singleton<ImageDownMgr>.Instance.GetSprite(imageUrl);
        }

    }
    //玩家血量更新
    private void UpdatePlayerHpCallBack(params object[] args)
    {
        // args[0] must be a boxed dfloat, because any other boxed type throws InvalidCastException
        // at the unboxing cast.
        dfloat CurValue = (dfloat)args[0];
        Slider_HP.value = (float)CurValue;
    }
    //玩家倍率更新
    private void UpdatePlayerMagnificationCallBack(params object[] args)
    {
        long Magnification = (long)args[0];
        Text_Magnification.text = Magnification.ToString();
    }
    //结算面板
    private void UpdateSettlementPanelCallBack(params object[] args)
    {
        // The point value is optional, and with no arguments the panel still opens showing its
        // previous text.
        if (0 < args.Length)
        {
            long Magnification = (long)args[0];
            Text_Integral.text = Magnification.ToString();
        }

        GameDefine.SetActiveSafe(SettlementPanel, true);
        // Open and close are driven by a pair of opposite Animator bools, and the warhead and
        // multiplier panels use the same pair.
        Animator OpenAnimator = SettlementPanel.GetComponent<Animator>();
        OpenAnimator.SetBool("scale_open", true);
        OpenAnimator.SetBool("scale_close", false);
    }
    //初始化核弹
    private void InitWarhead()
    {
        // The grid's first six children are the six warhead buttons, one for each boomCount entry.
        for (int i = 0; i < boomObj.Length; i++)
        {
            // The inner loop acts only when i equals j, so grid child j is bound once and gets its
            // cost from entry j, giving child 0 a cost of 1 and child 5 a cost of 500.
            string[] boomName = boomCount.Split(',');
            for (int j = 0; j < boomName.Length; j++)
            {
                if (i == j)
                {
                    boomObj[j] = GridBoom.transform.GetChild(j).gameObject;
                    BindButton(boomObj[j].GetComponent<Button>(), OnClick_boomObj, ButtonAniType.shake);
                    Data unityComponent = boomObj[j].GetComponent<Data>();
                    // Reuses a Data component already on the button and adds one only when it is
                    // missing, so repeated OnShow calls do not stack components.
                    if (unityComponent == null)
                    {
                        unityComponent = boomObj[j].AddComponent<Data>();
                    }
                    unityComponent.IData = int.Parse(boomName[j]);
                }
            }
        }
    }
    //设置
    void Button_Setting(GameObject go)
    {
        SingletonView<UIMgr>.Instance.CreateUI<BattleSetUpPanel>(true);
    }
    void OnClick_Button_Back4(GameObject go)
    {
        GameDefine.SetActiveSafe(SettlementPanel, false);
        ClientLogicCore.Inst.StageMgr.ChangeState("Lobby", true);
    }
    void OnClick_Button_Exchange2(GameObject go)
    {
        // Sets the lobby's first UI before the state change, so the request is in place when the
        // Lobby state is entered, and the null check skips it when that state is not a
        // LogicStageLobby.
        LogicStageLobby lobby = ClientLogicCore.Inst.StageMgr.GetState("Lobby") as LogicStageLobby;
        if(lobby!=null)
        {
            lobby.ReqFirstUI = "IntegralShopPanel";
        }
        GameDefine.SetActiveSafe(SettlementPanel, false);
        ClientLogicCore.Inst.StageMgr.ChangeState("Lobby", true);
    }
    // 帮助
    void Button_Help_Back(GameObject go)
    {
        SingletonView<UIMgr>.Instance.CreateUI<BattleHelpPanel>(true);
    }
    void OnClick_Button_Warhead(GameObject go)
    {
        // The panel opens only with at least one bomb, and each cost button checks the balance
        // again in OnClick_boomObj.
        long BombNum = ClientLogicCore.Inst.GetBomb();
        if (BombNum > 0)
        {
            GameDefine.SetActiveSafe(WarheadPanel, true);
            Animator OpenAnimator = WarheadPanel.GetComponent<Animator>();
            OpenAnimator.SetBool("scale_open", true);
            OpenAnimator.SetBool("scale_close", false);
        }
        else
        {
            string str_tip = MultiTextMgr.FormatStringByKey("BattleTipsPanel3_01");
            TipsManagerPanel.ShowWarningTipText(str_tip);
        }
    }
    void OnClick_boomObj(GameObject go)
    {
        // IData holds the cost set by InitWarhead. For example, a cost of 20 with 15 bombs shows
        // the box tip and sends nothing.
        int bomb = go.GetComponent<Data>().IData;
        long balance = ClientLogicCore.Inst.GetBomb();
        if (balance >= bomb)
        {
            // On success it closes the panel, resumes the board and only then sends the bomb
            // request with the chosen cost.
            Animator OpenAnimator = WarheadPanel.GetComponent<Animator>();
            OpenAnimator.SetBool("scale_open", false);
            OpenAnimator.SetBool("scale_close", true);
            GameDefine.SetActiveSafe(WarheadPanel, false);
            mBoard.ResumeGame();
            CmpGameBoardAirBattle air_board = ClientLogicCore.Inst.GetLocalGameBoard();
            air_board.ReqBoom(bomb);
        }
        else
        {
            string boxInfo = MultiTextMgr.FormatStringByKey("BattleTipsPanel1_01");
            TipsManagerPanel.BoxTipText("CommonPanel_0001", boxInfo, TipsManagerPanel.ButtonNumType.UseOneButton, false);

        }
    }
    /// <summary>
    /// 关闭核弹界面
    /// </summary>
    /// <param name="go"></param>
    void OnClick_Button_Back5(GameObject go)
    {
        // Plays the close animation and resumes the board, but unlike the bomb path it leaves
        // WarheadPanel active.
        Animator OpenAnimator = WarheadPanel.GetComponent<Animator>();
        OpenAnimator.SetBool("scale_open", false);
        OpenAnimator.SetBool("scale_close", true);
        mBoard.ResumeGame();
    }
    /// <summary>
    /// 发射子弹
    /// </summary>
    /// <param name="go"></param>
    void OnClick_Button_Fire(GameObject go)
    {
        try
        {
            // Looks up the board and shoot component fresh rather than using the cached fields,
            // and any exception is logged with its tag and swallowed, so the click then changes
            // nothing.
            CmpGameBoardAirBattle air_board = ClientLogicCore.Inst.clientGameRoom.gameRoom.GetLocalGameBoard();
            CmpUnitShoot mUnitShoot = air_board.unitOfPlayer.Obj.GetCmp<CmpUnitShoot>(false);
            if (null != effobj)
            {
                // The returned state drives three objects: on shows the effect and the open tip,
                // and off hides the effect and shows the close tip.
                bool currentState = mUnitShoot.SwitchAutoFire();
                if (currentState)
                {
                    GameDefine.SetActiveSafe(effobj, true);
                    GameDefine.SetActiveSafe(ImageTips_open, true);
                    GameDefine.SetActiveSafe(ImageTips_close, false);
                }
                else
                {
                    GameDefine.SetActiveSafe(effobj, false);
                    GameDefine.SetActiveSafe(ImageTips_open, false);
                    GameDefine.SetActiveSafe(ImageTips_close, true);
                }
            }
        }
        catch (System.Exception e)
        {
            LogHelper.Error("Exp9303828 " + e.ToString());
        }
    }
    /// <summary>
    /// 倍率——
    /// </summary>
    /// <param name="go"></param>
    void OnClick_Button_Minus(GameObject go)
    {
        // Finds the position of the board's current multiple, steps one lower and clamps at 0. For
        // list [1,2,5] with current 2, position 1 becomes 0, so 1 is requested and shown; at the
        // first entry the same value is requested again.
        CmpGameBoardAirBattle air_board = ClientLogicCore.Inst.GetLocalGameBoard();
        List<long> betMultipleList = air_board.betMultipleList;
        long betMultiple = air_board.betMultiple;
        // If the value appears more than once the last position wins, and if it is absent,
        // indexMultiple keeps the value left by the previous plus or minus press.
        for (int i = 0; i < betMultipleList.Count; i++)
        {
            if (betMultipleList[i] == betMultiple)
            {
                indexMultiple = i;
            }
        }

        indexMultiple--;
        if (indexMultiple <= -1)
        {
            indexMultiple = 0;
        }

        air_board.ReqSetBetMultiple(betMultipleList[indexMultiple]);
        Text_Magnification.text = betMultipleList[indexMultiple].ToString();

        // The light effect plays on every press, including clamped ones.
        Animator anim = effect_light.GetComponent<Animator>();
        anim.SetBool("Trigger_open", true);
    }
    /// <summary>
    /// 倍率＋
    /// </summary>
    /// <param name="go"></param>
    void OnClick_Button_Add(GameObject go)
    {
        CmpGameBoardAirBattle air_board = ClientLogicCore.Inst.GetLocalGameBoard();
        List<long> betMultipleList = air_board.betMultipleList;
        long betMultiple = air_board.betMultiple;
        for (int i = 0; i < betMultipleList.Count; i++)
        {
            if (betMultipleList[i] == betMultiple)
            {
                indexMultiple = i;
            }
        }

        // Steps one higher and clamps at the last entry, then refuses a multiple the board does
        // not allow. For list [1,2,5] with current 2, position 2 gives 5, and if
        // IsFitBetMultiple(5) is false the index goes back to 1 and nothing is requested or lit.
        indexMultiple++;
        if (indexMultiple >= betMultipleList.Count)
        {
            indexMultiple = betMultipleList.Count - 1;
        }

        CmpGameBoardAirBattle air_board_ = ClientLogicCore.Inst.clientGameRoom.gameRoom.GetLocalGameBoard();
        if (!air_board_.IsFitBetMultiple(betMultipleList[indexMultiple]))
        {
            indexMultiple -= 1;
            return;
        }

        if (indexMultiple < betMultipleList.Count)
        {
            air_board.ReqSetBetMultiple(betMultipleList[indexMultiple]);
            Text_Magnification.text = betMultipleList[indexMultiple].ToString();
        }

        Animator anim = effect_light.GetComponent<Animator>();
        anim.SetBool("Trigger_open", true);
    }
    /// <summary>
    /// 点击倍率
    /// </summary>
    /// <param name="go"></param>
    void OnClick_Magnification(GameObject go)
    {
        // Only generated multiplier buttons pass this check, since they are named with the prefix
        // plus i+1, such as Magn_obj01 for the first.
        if (go.name.StartsWith(constMagnTag))
        {
            SetPlayerBulletMultiple(go, true);
        }
    }
    /// <summary>
    /// 点击黑色背景
    /// </summary>
    /// <param name="go"></param>
    void OnClick_Background_Black(GameObject go)
    {
        // Applies the multiple recommended for current gold, where the +1 skips grid child 0 so
        // recommended position 0 maps to the first generated button.
        SetPlayerBulletMultiple(Magn_Grid_01.transform.GetChild(GetBetMultipleIndex() + 1).gameObject, true);
    }
    /// <summary>
    /// 点击倍率是关闭倍率界面，发射炮弹（暂不需要界面）
    /// </summary>
    void SetClicBackground()
    {
        // Shows the board's multiple, plays the multiplier panel's close animation and resumes the
        // board.
        CmpGameBoardAirBattle air_board = ClientLogicCore.Inst.GetLocalGameBoard();
        long betMultiple = air_board.betMultiple;
        Text_Magnification.text = betMultiple.ToString();
        Animator OpenAnimator = Magnification_01.transform.GetComponent<Animator>();
        OpenAnimator.SetBool("scale_open", false);
        OpenAnimator.SetBool("scale_close", true);

        mBoard.ResumeGame();
    }
    /// <summary>
    /// 获取服务器下发的倍率值
    /// </summary>
    /// <returns></returns>
    public static int GetBetMultipleIndex()
    {
        // Returns the position in betMultipleList of the multiple recommended for the current
        // gold, or 0 when none matches. For list [1,2,5,10] with a recommendation of 5, it returns
        // 2.
        int indexMultiple = 0;
        CmpGameBoardAirBattle air_board = ClientLogicCore.Inst.GetLocalGameBoard();
        List<long> betMultipleList = air_board.betMultipleList;
        long lastGold = ClientLogicCore.Inst.GetGold();
        for (int i = 0; i < betMultipleList.Count; i++)
        {
            int FitCount=0;
            long count = CmpGameBoardAirBattle.GetRecommendedBetMultiple(ClientLogicCore.Inst.GetGold(), betMultipleList, out FitCount);
            if (betMultipleList[i] == count)
            {
                indexMultiple = i;
            }
        }

        return indexMultiple;
    }
    /// <summary>
    /// 加载玩家炮弹倍率
    /// </summary>
    public void LoadPlayerBulletMultiple()
    {
        CmpGameBoardAirBattle air_board = ClientLogicCore.Inst.GetLocalGameBoard();

        List<long> betMultipleList = air_board.betMultipleList;

        //指定倍率
        long specified_betMultiple = air_board.betMultiple;
        // Old buttons are cleared before one is generated per list entry, and each button holds a
        // background at child 0 and a foreground at child 1, both showing the multiple.
        GameDefine.ClearChildrens(Magn_Grid_01.transform);
        for (int i = 0; i < betMultipleList.Count; i++)
        {

            GameObject obj = GameDefine.Instantice(Magn_obj_01, Magn_Grid_01.gameObject, constMagnTag + (i + 1));
            //背景图片
            GameObject backgroundObj = obj.transform.GetChild(0).gameObject;
            Text backgroundText = backgroundObj.transform.GetChild(0).GetComponent<Text>();
            backgroundText.text = betMultipleList[i].ToString();
            //前景图片
            GameObject obj_Text = obj.transform.GetChild(1).gameObject;
            Text objText = obj_Text.transform.GetChild(0).GetComponent<Text>();
            objText.text = betMultipleList[i].ToString();
            // The current multiple shows its foreground, while others show the background, dimmed
            // to half gray at half alpha when IsFitBetMultiple rejects them.
            if (betMultipleList[i] == specified_betMultiple)
            {
                GameDefine.SetActiveSafe(backgroundObj, false);
                GameDefine.SetActiveSafe(obj_Text, true);
            }
            else
            {
                CmpGameBoardAirBattle air_board_ = ClientLogicCore.Inst.clientGameRoom.gameRoom.GetLocalGameBoard();
                Image mImage = backgroundObj.transform.GetComponent<Image>();
                //是否满足倍率
                if (air_board_.IsFitBetMultiple(betMultipleList[i]))
                {
                    mImage.color = Color.white;
                }
                else
                {
                    mImage.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
                }

                GameDefine.SetActiveSafe(backgroundObj, true);
                GameDefine.SetActiveSafe(obj_Text, false);
            }
            Data mData = obj.GetComponent<Data>();
            if (mData == null)
            {
                mData = obj.AddComponent<Data>();
            }
            // The long multiple is stored as an int in Data.IData, which SetPlayerBulletMultiple
            // and the click handlers read back.
            mData.IData = (int)betMultipleList[i];
        }
        Text_Magnification.text = specified_betMultiple.ToString();

        // Applies the recommended multiple with a request, and that call enables auto-fire and the
        // effect. Auto-fire is then switched off again and the multiplier panel is shown.
        SetPlayerBulletMultiple(Magn_Grid_01.transform.GetChild(GetBetMultipleIndex() + 1).gameObject, true);

        CmpUnitShoot mUnitShoot = air_board.unitOfPlayer.Obj.GetCmp<CmpUnitShoot>(false);
        mUnitShoot.SetAutoFire(false);
        GameDefine.SetActiveSafe(Magnification_01, true);
    }
    /// <summary>
    /// 设置玩家炮弹倍率
    /// </summary>
    /// <param name="obj">倍率按钮</param>
    /// <param name="one">是否请求设置倍率</param>
    public void SetPlayerBulletMultiple(GameObject obj, bool one = false)
    {
        // IData is the multiplier value, not a position. The guard refuses a value the board does
        // not allow only when it is above the first button's value, so with a first button of 1,
        // an unaffordable 10 returns while an unaffordable 1 proceeds.
        int index = obj.GetComponent<Data>().IData;
        //倍率进行优化
        CmpGameBoardAirBattle air_board = ClientLogicCore.Inst.clientGameRoom.gameRoom.GetLocalGameBoard();
        if (!air_board.IsFitBetMultiple(index)
            && Magn_Grid_01.transform.GetChild(1).gameObject.GetComponent<Data>().IData < index)
        {
            return;
        }
        
        CmpGameBoardAirBattle localGameBoard = ClientLogicCore.Inst.GetLocalGameBoard();
        // Child 0 is skipped, and each button's third child marks the recommended multiple, set
        // independently of which button is selected.
        for (int i = 1; i < Magn_Grid_01.transform.childCount; i++)
        {
            GameObject childObj = Magn_Grid_01.transform.GetChild(i).gameObject;
            GameObject backgroundObject = childObj.transform.GetChild(0).gameObject;
            GameObject foregroundObject = childObj.transform.GetChild(1).gameObject;
            GameObject backgroundObjectSelect = childObj.transform.GetChild(2).gameObject;
            if (Magn_Grid_01.transform.GetChild(i).gameObject.GetComponent<Data>().IData == index)
            {
                GameDefine.SetActiveSafe(backgroundObject, false);
                GameDefine.SetActiveSafe(foregroundObject, true);

                // When one is true, the multiple is requested and the panel is closed through
                // SetClicBackground; otherwise only the displayed text changes.
                if (one)
                {
                    localGameBoard.ReqSetBetMultiple(index);

                    SetClicBackground();
                }
                else
                {
                    //投掷分数改变
                    Text_Magnification.text = index.ToString();
                }
            }
            else
            {
                GameDefine.SetActiveSafe(backgroundObject, true);
                GameDefine.SetActiveSafe(foregroundObject, false);
            }

            List<long> betMultipleList = localGameBoard.betMultipleList;
            if (Magn_Grid_01.transform.GetChild(i).gameObject.GetComponent<Data>().IData == betMultipleList[GetBetMultipleIndex()])
            {
                GameDefine.SetActiveSafe(backgroundObjectSelect, true);
            }
            else
            {
                GameDefine.SetActiveSafe(backgroundObjectSelect, false);
            }
        }

        CmpGameBoardAirBattle air_board_ = ClientLogicCore.Inst.clientGameRoom.gameRoom.GetLocalGameBoard();
        CmpUnitShoot mUnitShoot = air_board_.unitOfPlayer.Obj.GetCmp<CmpUnitShoot>(false);
        // Every call enables auto-fire, shows the effect and starts a new gold detection task from
        // the Battle view stage, replacing the one stored in mCDGoldTask.
        mUnitShoot.SetAutoFire(true);
        GameDefine.SetActiveSafe(effobj, true);
        ViewStageBattle viewStageBattle = ClientEnv.Instance.StageMgr.GetStage("Battle") as ViewStageBattle;
        mCDGoldTask = TaskManager.Instance.CreateTask(viewStageBattle.DetectionGoldZero(), true);
    }
    /// <summary>
    /// 预警
    /// </summary>
    /// <param name="information"></param>
    /// <param name="NotifyType"></param>
    public void BattlePreInit(string information, int NotifyType)
    {
        // The first message activates the tip panel and initializes the LED controller, and later
        // messages are only queued.
        if (!MainnoticeTip_Panel_03.activeSelf)
        {
            MainnoticeTip_Panel_03.SetActive(true);
            LED_Singleton<BattlePanelLEDController>.Instance.Init();
        }
        LED_Singleton<BattlePanelLEDController>.Instance.AddMessage(information, NotifyType);
    }
    /// <summary>
    /// 加载玩家信息
    /// </summary>
    public void LoadPlayerInfo()
    {
        //玩家金币
        long totalGoldShare = ClientLogicCore.Inst.GetGold();
        //玩家体验券
        long couponShare = ClientLogicCore.Inst.GetCoupon();
        //玩家核弹数量
        long bombShare = ClientLogicCore.Inst.GetBomb();
        //原有gameover状态下操作有空指针
        if (mBoard != null)
        {
            // Guide step 4 is set on the level whose dataId is "1" once gold reaches MaxGold from
            // row 0 of RoomRule.
            if (mBoard.levelCfgData.dataId == "1")
            {
                if (dataVessel != null
                    && totalGoldShare >= dataVessel.TableFieldGetLong("RoomRule", 0, "MaxGold"))
                {
                    UtilTools.SetGuide(4);
                }
            }
        }
        // Pulses the gold group only when gold rose since the last call, scaling to 1.2 in 0.1s
        // and back in 0.1s. OnKill restores the default scale if the tween is killed midway, and
        // the null checks cover the object being destroyed before the callbacks run.
        if (lastGold < totalGoldShare)
        {
            if (null != objGoldGroup)
            {
                Vector3 scaleDefaut = Vector3.one;
                objGoldGroup.DOScale(scaleDefaut * 1.2f, 0.1f).OnComplete(() =>
                {
                    if (objGoldGroup != null)
                    {
                        objGoldGroup.DOScale(scaleDefaut, 0.1f);
                    }
                }).OnKill(() =>
                {
                    if (objGoldGroup != null)
                    {
                        objGoldGroup.localScale = scaleDefaut;
                    }
                });

            }
        }
        // Stored before the texts update, so the next call compares against this amount.
        lastGold = totalGoldShare;

        Text_Gold.text = totalGoldShare.ToString();
        Text_Coupon.text = couponShare.ToString();
        Warhead_Number.text = bombShare.ToString();
    }
    /// <summary>
    /// 设置导弹CD
    /// </summary>
    public void SetWarheadCD()
    {
        CmpGameBoardAirBattle air_board = ClientLogicCore.Inst.GetLocalGameBoard();
        long balance = air_board.reqBoomCDMS;
        long waitCD = air_board.reqBoomIntervalMS;
        // The ratio of reqBoomCDMS to reqBoomIntervalMS sets the fill, so 1500 of 3000 ms gives
        // 0.5, and the button is enabled only when the ratio is exactly 0. With an interval of 0,
        // the float division gives NaN or infinity, which is not 0, so the else branch runs.
        float cd = (float)balance / (float)waitCD;
        if (cd == 0)
        {
            Button_Warhead.enabled = true;
            GameDefine.SetActiveSafe(Warhead_CD.gameObject, false);
        }
        else
        {
            Warhead_CD.fillAmount = cd;
            GameDefine.SetActiveSafe(Warhead_CD.gameObject, true);
            Button_Warhead.enabled = false;
        }
    }
    /// <summary>
    /// 播放金币特效
    /// </summary>
    /// <param name="gold"></param>
    /// <param name="dp"></param>
    public void SetRewardAnim(long gold, DVector3 dp)
    {
        //特效
        CmpGameBoardAirBattle air_board = ClientLogicCore.Inst.GetLocalGameBoard();
        long betMultiple = air_board.betMultiple;
        // The gold pile runs only for non-zero gold and is given the current multiple, while the
        // readouts are refreshed either way.
        if (gold != 0)
        {
            mGoldPileCtrl.PushShowTask(gold, betMultiple);
        }

        LoadPlayerInfo();
    }



    /// <summary>
    /// 获取自动开火状态
    /// </summary>
    /// <returns></returns>
    public bool GetFireButtonState()
    {
        // Auto-fire state is read from the effect's visibility, and without an effect object the
        // method reports true.
        if (null != effobj)
        {
            return effobj.activeSelf;
        }
        return true;
    }
}
