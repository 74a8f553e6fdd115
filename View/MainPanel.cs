/*
 * Runs the main lobby screen. OnInitUI pulls every widget from the UICommonBind component by
 * string key, binds click handlers (most of which just open another panel through UIMgr), starts a
 * shared 2-second repeating timer and subscribes to two static delegates. OnInitUI has to run
 * before OnShow or any callback, because all of them read the fields it fills; OnClose undoes the
 * timer and the subscriptions. Other code refreshes the screen through PlayerInfoChangeDele, and
 * the timer polls the avatar, name and red dots. The file also holds an empty MainPanelBg and a
 * MonoBehaviour that gives 16 child images random sprites and animation times.
 */
using System;
using System.Collections.Generic;
using JALNEDOR;
using DG.Tweening;
using Framework;
using GarteVik;
using PWClientLogic;
using ElnoNia;
using CyroZa;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using View;

public sealed partial class MainPanel : UIBase
{
    /// <summary>
    /// Static delegate that outlives any one panel instance. Any code can call ExecuteCalls on it
    /// to make the open panel reload currencies and header info. The subscription is added in
    /// OnInitUI and removed in OnClose, so a closed panel is no longer called.
    /// </summary>
    public static UserDelegate PlayerInfoChangeDele = new UserDelegate();
    /// <summary>
    /// Static delegate that drives StartPlayerIconCallBack, which reloads the main star player
    /// icons. Its subscription has the same lifetime as PlayerInfoChangeDele.
    /// </summary>
    public static UserDelegate UpdateStarPlayerIconDele = new UserDelegate();
    private GameObject StarPanel;
    private GameObject MainnoticeTip_Panel_01;
    private GridLayoutGroup ButtonGroup;
    private Button mButton_Gold;//获取钻石
    private Text mainGoldCount;//金币数量
    private Button mButton_Coupon;//获取兑换券
    private Text mainText_Coupon;//兑换券数量
    private Button Button_Service_1;//客服
    private Button Button_Notice_3;//公告
    private Button Button_Rescue_4;//破产补助领取
    private Button Button_Aactivity_5;//活动商店
    private Button Button_Recharge_1;//获取钻石
    private Button Button_Exchange_2;//兑换钻石
    private Button Button_Integral_3;//积分兑换
    private Button Button_Match_5;//比赛
    private Button Button_PVE;//play
    private GridLayoutGroup Grid_Star;//明星玩家
    private Button Button_Star;//更多明星
    private Button Button_BackStarPanel; //关闭明星panel
    private Button Button_Replace; //换一批
    private Button btn_zhuanpan;//转盘
    private Transform zhanpanDotTran;//转盘转圈
    private Button btn_mail;//邮件
    private Transform mailRedDotTran;//邮件红点
    private Button btn_upGroup;//展开右上角功能按钮组
    private GameObject menuGorupPanel;//右上角功能按钮容器
    private Button btn_vip;//vip
    private Transform vipRedDotTran;//vip转圈
    private Image playerIcon;//玩家头像
    private Button playerIconBtn;//玩家头像
    private Text playerName;//玩家名字
    private Image playerVipImg;//vip图标
    private Text playerVipLevel;//vip等级

    private Button scrollBtnVip;//vip
    private Button scrollBtnActivityShop;//活动
    private Button scrollBtnStarPlayer;//明星玩家
    private Button btn_Star;//排名
    /// <summary>
    /// Whether the top-right menu container is shown. It starts false, which matches the container
    /// being hidden in OnInitUI.
    /// </summary>
    private bool bOpenMenuGorup;
    private GMUtil mGMUtil = new GMUtil();//Gm组合

    /// <summary>
    /// Each pointer press advances the GMUtil step sequence.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        mGMUtil.PushStep();
    }

    /// <summary>
    /// Ending a drag resets the GMUtil sequence, so a drag breaks a press combination that is in
    /// progress.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        mGMUtil.ResetStep();
    }

    public override void OnInitUI()
    {
        // Every widget reference comes from this component by key. Without the component the
        // method returns early and leaves every field unset, and later methods assume these fields
        // are filled.
        var tUICommonBind = gameObject.GetComponent<UICommonBind>();
        if (null == tUICommonBind)
        {
            return;
        }
        StarPanel = tUICommonBind.Get<GameObject>("starPanelObj");
        MainnoticeTip_Panel_01 = tUICommonBind.Get<GameObject>("mainnoticeTip_Panel_01");
        ButtonGroup = tUICommonBind.Get<GridLayoutGroup>("gridButtonGroup");
        mButton_Gold = tUICommonBind.Get<Button>("btnGold");
        mainGoldCount = tUICommonBind.Get<Text>("txtGoldValue");
        mButton_Coupon = tUICommonBind.Get<Button>("btnCoupon");
        mainText_Coupon = tUICommonBind.Get<Text>("txtCouponValue");
        Button_Service_1 = tUICommonBind.Get<Button>("btnService");
        Button_Notice_3 = tUICommonBind.Get<Button>("btnNotice");
        Button_Rescue_4 = tUICommonBind.Get<Button>("btnRescue");
        Button_Aactivity_5 = tUICommonBind.Get<Button>("btnActivity");

        Button_Recharge_1 = tUICommonBind.Get<Button>("btnRecharge");
        Button_Exchange_2 = tUICommonBind.Get<Button>("btnExchange");
        Button_Integral_3 = tUICommonBind.Get<Button>("btnIntegral");
        Button_Match_5 = tUICommonBind.Get<Button>("btnMatch");
        Button_PVE = tUICommonBind.Get<Button>("btn_playGame");

        Grid_Star = tUICommonBind.Get<GridLayoutGroup>("Grid_Star");
        Button_Star = tUICommonBind.Get<Button>("btnStar2");
        Button_BackStarPanel = tUICommonBind.Get<Button>("btnStatBack");
        Button_Replace = tUICommonBind.Get<Button>("btnReplace");
        btn_zhuanpan = tUICommonBind.Get<Button>("btn_zhuanpan");
        // Each red dot is a child named "redDot" under its button. It is hidden here and switched
        // on only by RepetTimeCallBack.
        zhanpanDotTran = btn_zhuanpan.transform.Find("redDot");
        zhanpanDotTran.gameObject.SetActiveSafe(false);
        btn_mail = tUICommonBind.Get<Button>("btn_mail");
        mailRedDotTran = btn_mail.transform.Find("redDot");
        mailRedDotTran.gameObject.SetActiveSafe(false);
        btn_upGroup = tUICommonBind.Get<Button>("btn_upGroup");
        menuGorupPanel = tUICommonBind.Get<GameObject>("menuGorupPanel");
        // The menu container starts hidden to agree with bOpenMenuGorup being false.
        // OnClick_Button_UpGroup then toggles both together.
        menuGorupPanel.gameObject.SetActiveSafe(false);
        btn_vip = tUICommonBind.Get<Button>("btn_vip");
        vipRedDotTran = btn_vip.transform.Find("redDot");
        vipRedDotTran.gameObject.SetActiveSafe(false);
        playerIcon = tUICommonBind.Get<Image>("playerIcon");
        // The avatar button is the Button component on the same object as the playerIcon image.
        playerIconBtn = playerIcon.gameObject.GetComponent<Button>();
        playerName = tUICommonBind.Get<Text>("playerName");
        playerVipImg = tUICommonBind.Get<Image>("playerVipImg");
        playerVipLevel = tUICommonBind.Get<Text>("playerVipLevel");

        scrollBtnVip = tUICommonBind.Get<Button>("scrollBtnVip");
        scrollBtnActivityShop = tUICommonBind.Get<Button>("scrollBtnActivityShop");
        scrollBtnStarPlayer = tUICommonBind.Get<Button>("scrollBtnStarPlayer");
        btn_Star = tUICommonBind.Get<Button>("btn_Star");

        //底部按钮
        BindButton(btn_zhuanpan, OnClick_Button_ZhuanPanel);
        BindButton(btn_mail, OnClick_Button_Mail);
        BindButton(btn_upGroup, OnClick_Button_UpGroup);
        BindButton(btn_vip, OnClick_VIP);
        // Buttons bound with ButtonAniType.none skip the click animation; the rest use
        // BindButton's default type.
        BindButton(scrollBtnVip, OnClick_VIP, ButtonAniType.none);
        BindButton(playerIconBtn, OnClick_PlayerIcon);
        BindButton(scrollBtnActivityShop, OnClick_Button_Aactivity_5, ButtonAniType.none);
        // scrollBtnStarPlayer and Button_Star both open the star player panel through the same
        // handler.
        BindButton(scrollBtnStarPlayer, OnClick_Button_Star, ButtonAniType.none);
        BindButton(btn_Star, OnClick_Rank, ButtonAniType.none);
        
        BindButton(mButton_Gold, OnClick_Button_Gold, ButtonAniType.none);
        BindButton(mButton_Coupon, OnClick_Button_Coupon, ButtonAniType.none);
        BindButton(Button_Star, OnClick_Button_Star, ButtonAniType.none);
        BindButton(Button_Recharge_1, OnClick_Button_Recharge_1, ButtonAniType.none);
        BindButton(Button_Exchange_2, OnClick_Button_Exchange_2, ButtonAniType.none);
        BindButton(Button_Integral_3, OnClick_Button_Integral_3, ButtonAniType.none);
        BindButton(Button_Match_5, OnClick_Button_Match_5, ButtonAniType.none);
        BindButton(Button_BackStarPanel, OnClick_Button_BackStarPanel, ButtonAniType.none);

        //首页左侧按钮
        BindButton(Button_Service_1, OnClick_Button_Service_1);
        BindButton(Button_Notice_3, OnClick_Button_Notice_3);
        BindButton(Button_Rescue_4, OnClick_Button_Rescue_4);
        BindButton(Button_Aactivity_5, OnClick_Button_Aactivity_5);

        //首页开始按钮
        BindButton(Button_PVE, OnClick_Button_PVE);

        BindButton(Button_Replace, OnClick_Button_Replace);
       
        // Timer names are global to TimerManager, so this check stops a second repeating timer
        // from being registered under the same name.
        if (!TimerManager.IsHaveTimer("MainPanel_RepeatTimer"))
        {
            // Every 2.0 seconds RepetTimeCallBack refreshes the avatar, name, VIP, mail and wheel
            // red dots.
            TimerManager.AddTimerRepeat("MainPanel_RepeatTimer", 2.0f, RepetTimeCallBack);
        }

        //主页玩家数据发生修改(钻石，兑换券，竞技积分，体力)
        PlayerInfoChangeDele.AppendCalls(PlayerInfoChangeCallBack);
        
        //主页刷新星级玩家
        UpdateStarPlayerIconDele.AppendCalls(StartPlayerIconCallBack);
        
    }


    public override void OnShow(params object[] args)
    {
        // Each show starts with the star panel hidden, then fills in the currency text and the
        // header.
        GameDefine.SetActiveSafe(StarPanel, false);
        LoadPlayerInfo();
        RefreshUIPlayerHeadInfo();
    }

    public override void OnHide()
    {
    }

    public override void OnClose()
    {
        OnHide();
        
        // The timer is destroyed by name. Whichever panel instance added it, it stops here.
        TimerManager.DestroyTimer("MainPanel_RepeatTimer");
        //主页玩家数据发生修改(钻石，兑换券，竞技积分，体力)
        PlayerInfoChangeDele.RemoveCalls(PlayerInfoChangeCallBack);
        //主页刷新星级玩家
        UpdateStarPlayerIconDele.RemoveCalls(StartPlayerIconCallBack);
    }


    /// <summary>
    /// Plays the close animation only if the star panel is active. Both Animator bools are set,
    /// open false and close true, so the state machine does not stay in the open state.
    /// </summary>
    public void SetMainPanelAnimOnStart()
    {
        if (StarPanel.gameObject.activeSelf)
        {
            Animator animator = StarPanel.GetComponent<Animator>();
            animator.SetBool("scale_open", false);
            animator.SetBool("scale_close", true);
        }
    }


    #region 战盘
    private void OnClick_Button_ZhuanPanel(GameObject go)
    {
        UIMgr.Instance.CreateUI<ZhuanPanPanel>();
    }
    #endregion

    #region 右侧按钮组开启关闭
    /*
     ///右侧按钮
        <int key = 1 header = 邮件/>
        <int key = 2 header = 右侧按钮组开启关闭/>
        <int key = 3 header = VIP/>
     */
    private void OnClick_Button_Mail(GameObject go)
    {
        UIMgr.Instance.CreateUI<MailPanel>();
    }
    private void OnClick_Button_UpGroup(GameObject go)
    {
        // Flips the stored state and applies it, so each click alternately shows and hides the
        // menu.
        bOpenMenuGorup = !bOpenMenuGorup;
        menuGorupPanel.gameObject.SetActiveSafe(bOpenMenuGorup);
    }
    private void OnClick_VIP(GameObject go)
    {
        UIMgr.Instance.CreateUI<VipPanel>();
    }
    #endregion

    #region Play
    private void OnClick_Button_PVE(GameObject go)
    {
        // While the client logic forbids all operations, a one-button message box is shown and
        // ReadyPanel is not opened.
        if (LogicSingleton<ClientLogicCore>.Inst.mForbidAllClientOp == true)
        {
            //tips
            var szContent = "服务器即将关服，稍后请重新登录！";
            TipsManagerPanel.BoxTipText("CommonPanel_0001", szContent,
                TipsManagerPanel.ButtonNumType.UseOneButton,false);

            return;
        }

        UIMgr.Instance.CreateUI<ReadyPanel>();
    }
    #endregion


    #region 钻石按钮点击短
    private void OnClick_Button_Gold(GameObject go)
    {
        UIMgr.Instance.CreateUI<RechargeShopPanel>();
    }
    private void OnClick_Button_Coupon(GameObject go)
    {
        UIMgr.Instance.CreateUI<UIExchangeShopPanel>();
    }
    #endregion

    #region 左侧按钮

    /**
       <int key = 1 header = 客服点击/>
       <int key = 2 header = 邮件/>
       <int key = 3 header = 公告/>
       <int key = 4 header = 救援金/>
       <int key = 5 header = 活动商店/>
    **/
    private void OnClick_Button_Service_1(GameObject go)
    {
        UIMgr.Instance.CreateUI<ServiceQQPanel>();
    }
    private void OnClick_Button_Notice_3(GameObject go)
    {
        UIMgr.Instance.CreateUI<NoticePanel>();
    }
    private void OnClick_Button_Rescue_4(GameObject go)
    {
        // Both counters are read from customData with a default of 0. Examples: gold 500, 1 of 3
        // claims used opens RescuePanel; gold 2000, 1 of 3 shows RescueTipsPanel3_01; 3 of 3 shows
        // RescueTipsPanel3_02 whatever the gold. If neither key exists, 0 < 0 is false, so the
        // third branch runs.
        var gameData = LogicSingleton<ClientLogicCore>.Inst.cmpPlayerData;
        int getContinueTimes = gameData.customData.VarGetInt("ContinuouseGetRescueGoldCount", 0);
        int greatTimes = gameData.customData.VarGetInt("GetRescueGoldMaxCount", 0);
        long curTimes = LogicSingleton<ClientLogicCore>.Inst.GetGold();
        // 1000 is the gold limit: a claim is offered only below it.
        if (curTimes < 1000 && getContinueTimes < greatTimes)
        {
            UIMgr.Instance.CreateUI<RescuePanel>();
        }
        else if (curTimes >= 1000 && getContinueTimes < greatTimes)
        {
            // 金币太多了不能领
            var szContent = MultiTextMgr.FormatStringByKey("RescueTipsPanel3_01");
            TipsManagerPanel.ShowWarningTipText(szContent);
        }
        else if (getContinueTimes >= greatTimes)
        {
            var szContent = MultiTextMgr.FormatStringByKey("RescueTipsPanel3_02");
            TipsManagerPanel.ShowWarningTipText(szContent);
            return;
        }
    }
    private void OnClick_Button_Aactivity_5(GameObject go)
    {
       UIMgr.Instance.CreateUI<ActivityShopPanel>();
    }
    #endregion

    #region 玩家信息面板

    private void OnClick_PlayerIcon(GameObject go)
    {
        UIMgr.Instance.CreateUI<PlayerSettingPanel>();
    }
    #endregion

    #region 明星玩家面板相关

    /// <summary>
    /// Fills Grid_Star with a random set of players before the panel becomes visible, then plays
    /// the open animation.
    /// </summary>
    private void OnClick_Button_Star(GameObject go)
    {
        LoadStarPlayers();
        GameDefine.SetActiveSafe(StarPanel, true);
        Animator animator = StarPanel.GetComponent<Animator>();
        animator.SetBool("scale_open", true);
        animator.SetBool("scale_close", false);
    }

    private void OnClick_Rank(GameObject go)
    {
        UIMgr.Instance.CreateUI<RankingPanel>();
    }

    private void OnClick_Button_Replace(GameObject go)
    {
        LoadStarPlayers();
    }

    private void OnClick_Button_BackStarPanel(GameObject go)
    {
        // Only the close animation is triggered here. The panel object stays active, and the main
        // ButtonGroup is refreshed with random players afterwards.
        Animator animator = StarPanel.GetComponent<Animator>();
        animator.SetBool("scale_open", false);
        animator.SetBool("scale_close", true);
        LoadStarPlayersOne(true);
    }

    #endregion

    //充值
    public void OnClick_Button_Recharge_1(GameObject go)
    {
        UIMgr.Instance.CreateUI<RechargeShopPanel>();
    }

    //兑换
    private void OnClick_Button_Exchange_2(GameObject go)
    {
        UIMgr.Instance.CreateUI<UIExchangeShopPanel>();
    }
    //积分兑换
    private void OnClick_Button_Integral_3(GameObject go)
    {
        UIMgr.Instance.CreateUI<IntegralExchangePanel>();
    }

    //比赛
    private void OnClick_Button_Match_5(GameObject go)
    {
        UIMgr.Instance.CreateUI<MatchPanel>(true);
    }

    /// <summary>
    /// After refreshing its own text, it runs the update delegates of the three shop panels so they
    /// show the new values too.
    /// </summary>
    private void PlayerInfoChangeCallBack(params object[] args)
    {
        LoadPlayerInfo();
        RefreshUIPlayerHeadInfo();
        IntegralExchangePanel.UpdateMsgData.ExecuteCalls();
        UIExchangeShopPanel.UpdateMsgData.ExecuteCalls();
        RechargeShopPanel.UpdateMsgData.ExecuteCalls();
    }


    private void StartPlayerIconCallBack(params object[] args)
    {
        LoadMainStarPlayersIcon();
    }

    private void LoadPlayerInfo()
    {
        var Gold = LogicSingleton<ClientLogicCore>.Inst.GetGold();
        var Coupon = LogicSingleton<ClientLogicCore>.Inst.GetCoupon();
        var AccPoint = LogicSingleton<ClientLogicCore>.Inst.GetAccpoint();
        var Bomb = LogicSingleton<ClientLogicCore>.Inst.GetBomb();
        // Only gold and coupon are written to the screen.
        mainGoldCount.text = Gold.ToString();
        mainText_Coupon.text = Coupon.ToString();
    }

    //刷新主页头像信息
    private void RefreshUIPlayerHeadInfo()
    {
        //玩家头像
        var mPlayerHeadPicID = LogicSingleton<ClientLogicCore>.Inst.curPortrait;
        // The sprite may not be downloaded yet. A null result leaves the old sprite in place, and
        // the 2-second timer tries again.
        if (null != Singleton<ImageDownMgr>.Instance.GetSprite(mPlayerHeadPicID) && null != playerIcon)
        {
            playerIcon.sprite = Singleton<ImageDownMgr>.Instance.GetSprite(mPlayerHeadPicID);
        }

        //玩家名字
        var mPlayerName = LogicSingleton<ClientLogicCore>.Inst.curNick;
        playerName.text = mPlayerName;

        //玩家VIP等级
        var playerVip = LogicSingleton<ClientLogicCore>.Inst.Vip_GetLevel();
        var rTable = LogicSingleton<ClientLogicCore>.Inst.vipCfg;
        // With no VIP table the method returns before the VIP level text is set.
        if (null == rTable)
        {
            return;
        }
        var rows = rTable.TableGetRowCount("VipCfg");
        // Linear scan of the VipCfg rows. The first row whose VipLevel equals the player's level
        // supplies VIPIcon. If no row matches, the icon keeps its previous image, but the level
        // text is still set.
        for (int i = 0; i < rows; i++)
        {
            var mVipLevel = rTable.TableFieldGetInt("VipCfg", i, "VipLevel");
            if (mVipLevel == playerVip)
            {
                var mVipIcon = rTable.TableFieldGetStr("VipCfg", i, "VIPIcon");
                BindDynamicImage(playerVipImg, mVipIcon);
                break;
            }
        }
        playerVipLevel.text = TextManager.GetString("VipPanel_14", playerVip);
    }



    /// <summary>
    /// Fills each child of ButtonGroup. With fixation true it asks GetRandomUnrepeatArray for
    /// childCount indices between 0 and Count-1 and shows those players' icons and titles. For
    /// example, 10 players and 3 slots might give [7,2,5]. With fixation false, slot i shows icon i
    /// with a fixed title image. A null or empty list leaves the slots as they are.
    /// </summary>
    public void LoadStarPlayersOne(bool fixation)
    {
        var cmDat = StarPlayersManager.Instance.GetStarPlayersInfoAll();
        if (null == cmDat || cmDat.Count <= 0)
        {
            return;
        }

        var IData = GameDefine.GetRandomUnrepeatArray(0, cmDat.Count - 1, ButtonGroup.transform.childCount);

        for (int i = 0; i < ButtonGroup.transform.childCount; i++)
        {
            var v_Obj = ButtonGroup.transform.GetChild(i).gameObject;
            if (fixation)
            {
                //Icon	
                var icon = v_Obj.transform.Find("bg/Mask/Icon").GetComponent<Image>();
                // StarPlayersIcon is keyed by player index. A player with no loaded icon gets the
                // default avatar from the common atlas.
                if (StarPlayersManager.Instance.StarPlayersIcon.ContainsKey(IData[i]))
                {
                    icon.sprite = StarPlayersManager.Instance.GetStarPlayersIconInfo(IData[i]);
                }
                else
                {
                    BindDynamicImage(icon, "CommonUIAtlas_fj_touxiang_moren");
                }

                //称号
                var name = v_Obj.transform.Find("AchievementIcon/AchievementText").GetComponent<Image>();
                // mTitleId is used directly as the dynamic image name for the title.
                BindDynamicImage(name, cmDat[IData[i]].mTitleId);
            }
            else
            {
                //Icon	
                var icon = v_Obj.transform.Find("bg/Mask/Icon").GetComponent<Image>();
                if (StarPlayersManager.Instance.StarPlayersIcon.ContainsKey(i))
                {
                    icon.sprite = StarPlayersManager.Instance.GetStarPlayersIconInfo(i);
                }
                else
                {
                    BindDynamicImage(icon, "CommonUIAtlas_fj_touxiang_moren");
                }

                //称号
                var name = v_Obj.transform.Find("AchievementIcon/AchievementText").GetComponent<Image>();
                BindDynamicImage(name, "GameUIAtlas_fj_z_06");
            }
        }
    }

    public void LoadStarPlayers()
    {
        var cmDat = StarPlayersManager.Instance.GetStarPlayersInfoAll();
        // Returns when there are fewer than 3 players, leaving Grid_Star unchanged.
        if (cmDat.Count < 3)
        {
            return;
        }
        // Requests one index per Grid_Star child, in the range 0 to Count-1, so each slot is
        // paired with a player entry.
        var IData = GameDefine.GetRandomUnrepeatArray(0, cmDat.Count - 1, Grid_Star.transform.childCount);

        for (int i = 0; i < Grid_Star.transform.childCount; i++)
        {
            var v_Obj = Grid_Star.transform.GetChild(i).gameObject;

            //Icon	
            var icon = v_Obj.transform.Find("Mask/Icon").GetComponent<Image>();
            if (StarPlayersManager.Instance.StarPlayersIcon.ContainsKey(IData[i]))
            {
                icon.sprite = StarPlayersManager.Instance.GetStarPlayersIconInfo(IData[i]);
            }
            else
            {
                BindDynamicImage(icon, "CommonUIAtlas_fj_touxiang_moren");
            }

            //玩家昵称
            var nick = v_Obj.transform.Find("Name").GetComponent<Text>();
            // Nick and title come from the same entry as the icon, so one slot always describes
            // one player.
            nick.text = cmDat[IData[i]].mNick;
            //称号
            var name = v_Obj.transform.Find("AchievementIcon/AchievementText").GetComponent<Image>();
            BindDynamicImage(name, cmDat[IData[i]].mTitleId);

            //详细数据
            Data m_Data = v_Obj.GetComponent<Data>();
            // The Data component is added on the first fill and reused afterwards, so each slot
            // carries the index of the player it currently shows.
            if (m_Data == null)
            {
                m_Data = v_Obj.AddComponent<Data>();
            }
            m_Data.IData = IData[i];
        }
    }




    /// <summary>
    /// The first message activates the notice panel and initialises the LED controller once. While
    /// the panel stays active, later calls only append, so Init is not repeated.
    /// </summary>
    public void MainPreInit(string information,int NotifyType)
    {
        //打开公告面板
        if (!MainnoticeTip_Panel_01.activeSelf)
        {
            MainnoticeTip_Panel_01.SetActive(true);
            MainPanelLEDController.Instance.Init();
        }
        //增加公告内容
        MainPanelLEDController.Instance.AddMessage(information, NotifyType);

    }

    private void RepetTimeCallBack(params object[] args)
    {
        //玩家头像
        var mPlayerHeadPicID = LogicSingleton<ClientLogicCore>.Inst.curPortrait;
        if (null != Singleton<ImageDownMgr>.Instance.GetSprite(mPlayerHeadPicID) && null != playerIcon)
        {
            playerIcon.sprite = Singleton<ImageDownMgr>.Instance.GetSprite(mPlayerHeadPicID);
        }

        //玩家名字
        var mPlayerName = LogicSingleton<ClientLogicCore>.Inst.curNick;
        playerName.text = mPlayerName;
        // The VIP dot follows the UtilTools.bFirstShowVipRedDot flag on every tick.
        if (null != vipRedDotTran)
        {
            vipRedDotTran.gameObject.SetActiveSafe(UtilTools.bFirstShowVipRedDot);
        }

        //邮件展示
        var cmDat = LogicSingleton<ClientLogicCore>.Inst.cmpPlayerData;
        // With no player data, no order table or no order_form table, the method returns before
        // either the mail dot or the wheel dot is updated.
        if (null == cmDat)
        {
            return;

        }
        // Becomes true if any order_form row is a gold recharge order, either type, whose State is
        // not ORDER_FORM_COMPLETE. That drives the mail red dot.
        bool bShowRead = false;
        DataVessel mOrderFormData = cmDat.orderFormData;
        if (null == mOrderFormData)
        {
                        return;
        }
        if (false == mOrderFormData.TableFind("order_form"))
        {
            return;
        }
        var rows_coupon = mOrderFormData.TableGetRowCount("order_form");
        for (int i = 0; i < rows_coupon; i++)
        {
            var mOrderFormType =
                mOrderFormData.TableFieldGetInt("order_form", i, "OrderFormType");
            // Only the two gold payment order types count; other order types never light the dot.
            if (mOrderFormType == (int)OrderFormType.ORDER_FORM_PRODUCT_PAY_GOLD ||
                mOrderFormType == (int)OrderFormType.ORDER_FORM_Partner_PRODUCT_PAY_GOLD) //充值订单类型
            {
                var mState = mOrderFormData.TableFieldGetInt("order_form", i, "State");
                if (mState != (int)OrderFormState.ORDER_FORM_COMPLETE) //未领取
                {
                    bShowRead = true;
                }
            }
        }

        if (null != mailRedDotTran)
        {
            mailRedDotTran.gameObject.SetActiveSafe(bShowRead);
        }
        //转盘转圈
        int iCountLeft = cmDat.GetRouletteCountInDayMax() - cmDat.GetRouletteCountInDay();
        // Remaining spins are the daily maximum minus spins used today. For example, a maximum of
        // 3 with 1 used leaves 2, so the dot shows; 3 used leaves 0, so it hides.
        if (iCountLeft > 0)
        {
            zhanpanDotTran.gameObject.SetActiveSafe(true);
        }
        else
        {
            zhanpanDotTran.gameObject.SetActiveSafe(false);
        }
    }
}




/// <summary>
/// UIBase subclass whose construction and lifecycle overrides all do nothing.
/// </summary>
public class MainPanelBg : UIBase
{
    public MainPanelBg()
    {
    }

    public override void OnInitUI()
    {
    }

    public override void OnShow(params object[] args)
    {
    }

    public override void OnClose()
    {
    }

    public override void OnHide()
    {
    }
}

public class MainpanelManifestationAnim : MonoBehaviour
{
    /// <summary>
    /// Cached on the first Instance access via FindObjectOfType. While no such object exists in the
    /// scene, every access searches again and returns null.
    /// </summary>
    public static MainpanelManifestationAnim m_Instance = null;
    /// <summary>
    /// Looks up the loaded instance in the scene when none has been assigned yet.
    /// </summary>
    public static MainpanelManifestationAnim Instance
    {
        get
        {
            if (MainpanelManifestationAnim.m_Instance == null)
                    {
                        MainpanelManifestationAnim.m_Instance = UnityEngine.Object.FindObjectOfType<MainpanelManifestationAnim>();
                    }
            return MainpanelManifestationAnim.m_Instance;
        }
    }
    public GameObject manifestationObj;
    /// <summary>
    /// Pool of 20 sprites. LoadAir indexes it with values drawn from 0 to 19.
    /// </summary>
    public Sprite[] mEleSprites = new Sprite[20];

    public string airplaneIcon = "0,6,9,10,11,12,13,18,19,20,23,25,26,28,29,19";
    private string ranLength = "-480,-380,-280,-180,-80,0,100,180,290,380,475,80,-120,120,480,-360";
    private  List<Vector3> vector3sOne= new List<Vector3>();
    private  List<Vector3> vector3sOver = new List<Vector3>();

    void Awake()
    {
       
        
    }

    // Use this for initialization
	void Start () {
	   
    }

    void Update()
    {
    }

    /// <summary>
    /// Goes through the first 16 children of manifestationObj, so that object needs at least 16
    /// children. For child i a fresh index array of 16 values from 0 to 19 is drawn and element i
    /// picks the sprite. The child's UI_UniversalAnim then gets a random time, mMover set to true,
    /// and SetAnimOne to start it.
    /// </summary>
    public void LoadAir()
    {
        for (int i = 0; i < 16; i++)
        {
            GameObject obj = manifestationObj.transform.GetChild(i).gameObject;
            int[] iData = GameDefine.GetRandomUnrepeatArray(0, 19, 16);
            Image icon = obj.transform.GetComponent<Image>();
            Sprite sprite = mEleSprites[iData[i]];
            icon.overrideSprite = sprite;

            UI_UniversalAnim _Anim = obj.transform.GetComponent<UI_UniversalAnim>();
            System.Random ran = new System.Random();
            // Next(2, 6) excludes the upper bound, so mTime is an integer from 2 to 5.
            int RandKey = ran.Next(2, 6);
            _Anim.mTime = RandKey;
            _Anim.mMover = true;
            _Anim.SetAnimOne();

        }
    }
}
