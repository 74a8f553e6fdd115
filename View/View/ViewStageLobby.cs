/*
 * Runs the lobby view stage. Enter submits channel data on Android, starts music, requests the
 * star player list, initializes the exchange shop, sign-in and roulette managers when needed, and
 * builds the main panel and its 3D background. It then opens whichever pop-ups apply: integral
 * shop, notice, sign-in or guide, and rescue gold. Update pumps a dummy-co task manager and, once
 * that manager is empty and debug keys are enabled, turns key presses into requests or GM commands
 * to the logic core. LoadStarPlayersIcon downloads portraits into the star player manager and sets
 * SignInPanelBool, which Enter reads on a later entry. Exit closes all UI, stops tasks and audio,
 * and requests the client config.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using JALNEDOR;
using JALNEDOR.Base;
using CyroZa;
using PWClientLogic;
using ElnoNia;


namespace View
{
    public class ViewStageLobby : ViewStageBase
    {
        public ViewStageLobby(string id, FSMMachine control) : base(id, control)
        {
        }

        public override void Enter()
        {
            // On Android, one specific channel has its role id and nickname submitted with code 3
            // through the HUBSDKManager on the main camera.
            if (Application.platform == RuntimePlatform.Android)
            {
                string mChannel = LogicSingleton<AppConfig>.Inst.channel;
                if (mChannel == "qingfeng")
                {
                    // 轻风延迟提交数据
                    HUBSDKManager hubSdkMgr = Camera.main.transform.GetComponent<HUBSDKManager>();
                    string QFwarZone = LogicSingleton<ClientLogicCore>.Inst.curRoleId.ToString();
                    string QFNickName =  LogicSingleton<ClientLogicCore>.Inst.curNick;
                    hubSdkMgr.QFDYsubmitExtraData(3, QFwarZone, QFNickName);
                }
            }

            // 播放背景音乐;
            if (Singleton<ClientEnv>.Instance.PlayerPrefs_GetInt("MusicClose", 0) == 0)
            {
                // Track 1 is used here, while the battle stage uses track 2.
                Launcher.Inst.mAudioSource.GetComponent<AudioManager>().SetBgAudio(1, true);
            }

            // 请求玩家列表数据;
            LogicSingleton<ClientLogicCore>.Inst.ReqStarPlayerList();

            // 初始化兑换商店综合值;
            if (!ExchangeShopManager.Instance.initialize)
            {
                //读取兑换商店表;
                DataVessel _ExchangeShopCfg = LogicSingleton<ClientLogicCore>.Inst.exchangeShopCfg;

                //初始化兑换商店综合值 - "ExchangeShopManager";
                ExchangeShopManager.Instance.Init(_ExchangeShopCfg);
            }

            //初始化签到值;
            if (!SignInManager.Instance.initialize)
            {
                //读取签到表;
                DataVessel _DataVessel = LogicSingleton<ClientLogicCore>.Inst.signInDailyCfg;

                //初始化加载数据;
                SignInManager.Instance.Init(_DataVessel);
            }

            // 初始化转盘综合值; 
            if (!ZhuanPanManager.Instance.initialize)
            {
                // 读取转盘表;
                DataVessel _DataVessel = LogicSingleton<ClientLogicCore>.Inst.roulette;

                // 初始化转盘控制类
                ZhuanPanManager.Instance.Init(_DataVessel);
            }

            {// 创建 3d 背景;
                SingletonView<UIMgr>.Instance.CreateUI<MainPanelBg>(true);
            }
            SingletonView<UIMgr>.Instance.CreateUI<MainPanel>(true);

            // 是否需要打开积分夺宝商店;
            LogicStageLobby _StageLobby = LogicSingleton<ClientLogicCore>.Inst.StageMgr.GetState("Lobby") as LogicStageLobby;
            // Opens the integral exchange panel when the lobby logic stage asked for it as the
            // first UI. The same ReqFirstUI check later keeps guide 3 from starting.
            if (null != _StageLobby && "IntegralShopPanel" == _StageLobby.ReqFirstUI)
            {
                SingletonView<UIMgr>.Instance.CreateUI<IntegralExchangePanel>(true);
            }

            // The notice opens only while the shared flag is set. Clearing the flag keeps it from
            // opening again on later lobby entries.
            if (UtilTools.bFirstShowNotice)
            {
                SingletonView<UIMgr>.Instance.CreateUI<NoticePanel>(true);

                UtilTools.bFirstShowNotice = false;
            }

            // Both branches run loaddeput. When LoadStarPlayersIcon has already set this flag,
            // which it does after storing more than 3 icons, the main panel's star player icons
            // are refreshed first.
            if ( true == SignInPanelBool )
            {
                //检查是否更新了头像
                MainPanel uiMainPanel = SingletonView<UIMgr>.Instance.Get<MainPanel>() as MainPanel;
                if (null != uiMainPanel)
                {
                    MainPanel.UpdateStarPlayerIconDele.ExecuteCalls();
                }

                loaddeput();
            }
            else
            {
                loaddeput();
            }
        }


        /// <summary>
        /// Chooses the sign-in panel or a guide from sign-in progress, then checks rescue gold
        /// separately, so a rescue panel can open alongside either one.
        /// </summary>
        private void loaddeput()
        {
            int countTake = 0;
            int countAvailable = 0;
            LogicSingleton<ClientLogicCore>.Inst.GetSignInDailyProgress(out countTake, out countAvailable);
            // 在前7天，必须有可用天数，则弹出签到界面,有可用天数则弹出领取界面;
            if (countTake < 7 && countAvailable != 0)
            {
                // Example: 3 days taken with 1 available opens the sign-in panel. Seven days
                // taken, or 0 available, falls through to the guides instead.
                SingletonView<UIMgr>.Instance.CreateUI<SignInPanel>(true);
            }
            else
            {
                // Guide 1 is tried first. Guide 3 is tried only when SetGuide(1) returns false, a
                // lobby stage exists and that stage did not ask for the integral shop. Guide 3's
                // result is not used.
                bool isOn = UtilTools.SetGuide(1);
                if (!isOn)
                {
                    LogicStageLobby _StageLobby = LogicSingleton<ClientLogicCore>.Inst.StageMgr.GetState("Lobby") as LogicStageLobby;
                    if (null != _StageLobby )
                    {
                        if ("IntegralShopPanel" != _StageLobby.ReqFirstUI)
                        {
                            bool isOn1 = UtilTools.SetGuide(3);
                        }
                    }
                }
            }
            
            // 救济金;
            CmpBlockPlayerData _DataVessel = LogicSingleton<ClientLogicCore>.Inst.cmpPlayerData;
            // Missing keys default to 0 consecutive claims and a maximum of 4.
            int countGetRescueGoldContinuouse = _DataVessel.customData.VarGetInt("ContinuouseGetRescueGoldCount", 0);
            int countGetRescueGoldMax = _DataVessel.customData.VarGetInt("GetRescueGoldMaxCount", 4);
            long cur_gold = LogicSingleton<ClientLogicCore>.Inst.GetGold();
	        // Example: gold 800 with 2 consecutive claims out of a maximum of 4 opens the rescue
	        // panel. Gold of 1000, or 4 claims, does not.
	        if (cur_gold < 1000 && countGetRescueGoldContinuouse < countGetRescueGoldMax)
	        {
                SingletonView<UIMgr>.Instance.CreateUI<RescuePanel>(true);
	        }
        }
        
        /// <summary>
        /// Tears down in this order: closes all UI, removes mCheckTask from the shared TaskManager,
        /// and stops every dummy-co task, logging before and after only when StageLog is on. It
        /// then turns audio off, collects Unity data, and finally requests the client config from
        /// the server.
        /// </summary>
        public override void Exit()
        {
            SingletonView<UIMgr>.Instance.CloseAll();
            Singleton<TaskManager>.Instance.RemoveTask(mCheckTask);

            if (LogicSingleton<DebugConfig>.Inst.StageLog)
            {
                LogHelper.InfoFormat("Pre stop all dummy-co task ...    ...    ...");
            }
            mEnterLoadingTaskMgr.StopAllTask(true);
            if (LogicSingleton<DebugConfig>.Inst.StageLog)
            {
                LogHelper.InfoFormat("After stop all dummy-co task.");
            }
            Launcher.Inst.mAudioSource.GetComponent<AudioManager>().SetOFfAudio();
            UtilTools.CollectUnityAllData();

            // 断线重连丢弃包，重连初始化
            LogicSingleton<ClientLogicCore>.Inst.Send_ReqGetClientCfgMessage();
        }
        
        /// <summary>
        /// The task manager is pumped every frame, and while it still holds tasks the frame ends
        /// here. No debug key is read until those tasks finish, and debug keys also need DebugKey
        /// enabled.
        /// </summary>
        public override void Update(float dt)
        {
            mEnterLoadingTaskMgr.Update();
            
            if (mEnterLoadingTaskMgr.GetTaskCount() > 0)
            {
                return;
            }


            if (LogicSingleton<DebugConfig>.Inst.DebugKey)
            {
                if (Input.GetKeyDown(KeyCode.D))
                {

                    // 调试日志;
                    BaseDebugConfig _DebugConfig = new BaseDebugConfig();
                    // LeftControl with D turns the login, DB, net and HB logs and dev mode off,
                    // while plain D turns them on. LogClientMessage stays false either way.
                    if (Input.GetKey(KeyCode.LeftControl))
                    {
                        _DebugConfig.OpenLoignLog = false;
                        _DebugConfig.OpenDBLog = false;
                        _DebugConfig.OpenNetLog = false;
                        _DebugConfig.OpenHBLog = false;
                        _DebugConfig.DevMode = false;
                        _DebugConfig.LogClientMessage = false;
                    }
                    else
                    {
                        _DebugConfig.OpenLoignLog = true;
                        _DebugConfig.OpenDBLog = true;
                        _DebugConfig.OpenNetLog = true;
                        _DebugConfig.OpenHBLog = true;
                        _DebugConfig.DevMode = true;
                        _DebugConfig.LogClientMessage = false;
                    }
                    LogicSingleton<ClientLogicCore>.Inst.ReqSetBaseDebugConfig(_DebugConfig, true);
                }
                if (Input.GetKeyDown(KeyCode.S))
                {
                    LogHelper.Info("Debug key S ... ");
                    LogicSingleton<ClientLogicCore>.Inst.LogoutAndToStageStart();
                }
               
                // Hold B and press 1, 2 or 3 to create a single battle with that number. The
                // else-if chain sends at most one request per frame.
                if (Input.GetKey(KeyCode.B))
                {
                    if (Input.GetKeyDown(KeyCode.Alpha1))
                    {
                        LogicSingleton<ClientLogicCore>.Inst.ReqCreateBattle_Single(1);
                    }
                    else if (Input.GetKeyDown(KeyCode.Alpha2))
                    {
                        LogicSingleton<ClientLogicCore>.Inst.ReqCreateBattle_Single(2);
                    }
                    else if (Input.GetKeyDown(KeyCode.Alpha3))
                    {
                        LogicSingleton<ClientLogicCore>.Inst.ReqCreateBattle_Single(3);
                    }
                }
                if (Input.GetKeyDown(KeyCode.E))
                {
                    LogicSingleton<ClientLogicCore>.Inst.ReqEndBattle("DebugKey");
                }
                if (Input.GetKeyDown(KeyCode.N))
                {
                    LogicSingleton<ClientLogicCore>.Inst.ReqSignInDaily();
                }
                if (Input.GetKeyDown(KeyCode.X))
                {
                    LogicSingleton<ClientLogicCore>.Inst.ReqExchange("5", "", "", "", "", "");
                }
                if (Input.GetKeyDown(KeyCode.Y))
                {
                    // LeftControl picks pay order "79", and plain Y picks "80".
                    if (Input.GetKey(KeyCode.LeftControl))
                    {
                        LogicSingleton<ClientLogicCore>.Inst.ReqCreatePayOrder("79", string.Empty);
                    }
                    else
                    {
                        LogicSingleton<ClientLogicCore>.Inst.ReqCreatePayOrder("80", string.Empty);
                    }
                }
                if (Input.GetKeyDown(KeyCode.I))
                {
                    // Alternates between two GM commands because the counter grows by one per
                    // press: the first press sends "test_inform0", the next "test_inform1", and so
                    // on.
                    int frag = mTestInformCount % 2;
                    string Cmd = "test_inform" + frag;
                    LogicSingleton<ClientLogicCore>.Inst.SendGMCmd(Cmd);

                    mTestInformCount += 1;
                }
                if (Input.GetKeyDown(KeyCode.P))
                {
                    // Only reads and logs a snapshot: sign-in progress, a service contact string,
                    // withdraw time and daily counts, recharge sum and cents needed to upgrade,
                    // roulette counts both persistent and per day, and the client globals.
                    ClientLogicCore _ClientLogicCore = LogicSingleton<ClientLogicCore>.Inst;
                    LogicSingleton<ClientLogicCore>.Inst.PrintPlayerDataBrief();
                    int countTake = 0;
                    int countAvailable = 0;
                    LogicSingleton<ClientLogicCore>.Inst.GetSignInDailyProgress(out countTake, out countAvailable);
                    LogHelper.InfoFormat("Sign in progress : taken {0}, avalibale {1}.", countTake, countAvailable);

                    string serviceQQ = LogicSingleton<ClientLogicCore>.Inst.clientGlobal.VarGetStr("ServiceQQ", string.Empty);
                    string lastTime = LogicSingleton<ClientLogicCore>.Inst.cmpPlayerData.GetLastWithdrawTime();
                    int cntInDay = LogicSingleton<ClientLogicCore>.Inst.cmpPlayerData.GetWithdrawCountInDay();
                    int cntInDayMax = LogicSingleton<ClientLogicCore>.Inst.cmpPlayerData.GetWithdrawCountInDayMax();

                    long myRecharge = LogicSingleton<ClientLogicCore>.Inst.cmpPlayerData.roleData.TableFieldGetLong("role", 0, "RechargeSum");
                    long centNeedUpgrade = LogicSingleton<ClientLogicCore>.Inst.cmpPlayerData.GetRechargeCentToUpgrade();
                    LogHelper.InfoFormat("Cur role '{0}', cur nick '{1}'. Service qq : '{2}'.  With draw : last t '{3}', cnt in day {4} / {5}. My recharge {6}, pay cent to upgrade {7}.",
                        LogicSingleton<ClientLogicCore>.Inst.curRoleId, LogicSingleton<ClientLogicCore>.Inst.curNick, serviceQQ, lastTime, cntInDay, cntInDayMax, myRecharge, centNeedUpgrade);

                    // 转盘进度
                    CmpBlockPlayerData mCmpPlayerData = LogicSingleton<ClientLogicCore>.Inst.cmpPlayerData;
                    int present_count = mCmpPlayerData.GetRouletteCountPersist();
                    int present_count_max = mCmpPlayerData.GetRouletteCountPersistMax();
                    LogHelper.Info(string.Format("Roulette persist : {0} / {1}.", present_count, present_count_max));
                    int countTakeToday = mCmpPlayerData.GetRouletteCountInDay();
                    int countTakeTodayMax = mCmpPlayerData.GetRouletteCountInDayMax();
                    LogHelper.Info(string.Format("Roulette in day : {0} / {1}.", countTakeToday, countTakeTodayMax));

                    LogHelper.InfoFormat("Client Global : " + _ClientLogicCore.clientGlobal.ToString());
                }
                if (Input.GetKeyDown(KeyCode.O))
                {
                    // Sends a test GET; TestDeliverNotifyOnCenter chooses the target from the keys
                    // held.
                    TestDeliverNotifyOnCenter();
                }
                if (Input.GetKeyDown(KeyCode.Q))
                {
                    LogicSingleton<ClientLogicCore>.Inst.ReqRescueGold();
                }

                // 充值请求;
                if (Input.GetKeyDown(KeyCode.T))
                {
                    // LeftControl sends the GM recharge command with 0, and plain T sends it with
                    // 1000000.
                    if (Input.GetKey(KeyCode.LeftControl))
                    {
                        LogicSingleton<ClientLogicCore>.Inst.SendGMCmd("test_recharge test_recharge 0);");
                    }
                    else
                    {
                        LogicSingleton<ClientLogicCore>.Inst.SendGMCmd("test_recharge test_recharge 1000000;");
                    }
                }

                if (Input.GetKeyDown(KeyCode.Z))
                {
                    if (Input.GetKey(KeyCode.LeftControl))
                    {
                        // 清除金币和道具;  
                        LogicSingleton<ClientLogicCore>.Inst.SendGMCmd("SetProperty 0 0 0 0");
                    }
                    else
                    {
                        // 金币990000，钻石50000，优惠券70000，Vip等级20;  
                        LogicSingleton<ClientLogicCore>.Inst.SendGMCmd("SetProperty 990000 50000 70000 20");
                    }
                }

                if (Input.GetKeyDown(KeyCode.R))
                {
                    List<string> list = new List<string>();
                    list.Add("Exchange,10000");
                    list.Add("Exchange,2000");

                    // Creates a reward race of type "Exchange" with two reward entries. The third
                    // argument is 6 × 30 = 180, passed as a long.
                    LogicSingleton<ClientLogicCore>.Inst.ReqCreateRewardRace("Exchange", 2, 6L * 30L, 100, 2000, list);
                }
                if (Input.GetKeyDown(KeyCode.J))
                {
                    // Joins the reward race with the fixed id 9527.
                    LogicSingleton<ClientLogicCore>.Inst.ReqJoinReqCreateRewardRace(9527);
                }

                if (Input.GetKeyDown(KeyCode.G))
                {
                    // Each press claims at most one GM gift order, the first row whose state is
                    // below Delivered. It logs when there is none.
                    bool is_found = false;
                    DataVessel _OrderFormData = LogicSingleton<ClientLogicCore>.Inst.cmpPlayerData.orderFormData;
                    int count = _OrderFormData.TableGetRowCount("order_form");
                    for (int i = 0; i < count; i++)
                    {
                        // Both fields are stored as ints and cast to the enums. The state test
                        // compares integer values, so every state numbered below Delivered counts
                        // as undelivered.
                        EOrderFormType order_type = (EOrderFormType)_OrderFormData.TableFieldGetInt("order_form", i, "OrderFormType");
                        EOrderFormState order_state = (EOrderFormState)_OrderFormData.TableFieldGetInt("order_form", i, "State");
                        if (order_type == EOrderFormType.GMGift && (int)order_state < (int)EOrderFormState.Delivered)
                        {
                            ulong id = _OrderFormData.TableFieldGetULong("order_form", i, "Id");
                            LogicSingleton<ClientLogicCore>.Inst.ReqGetItemInMail(id);
                            is_found = true;
                            break;
                        }
                    }
                    if (!is_found)
                    {
                        LogHelper.InfoFormat("There is no order of gm-gift.");
                    }
                }

                // 排行榜测试;
                if (Input.GetKey(KeyCode.K))
                {
                    if (Input.GetKeyDown(KeyCode.Alpha1))
                    {
                        LogicSingleton<ClientLogicCore>.Inst.ReqGetRankData_Gold();
                    }
                    if (Input.GetKeyDown(KeyCode.Alpha2))
                    {
                        LogicSingleton<ClientLogicCore>.Inst.ReqGetRankData_Coupon();
                    }
                    if (Input.GetKeyDown(KeyCode.Alpha3))
                    {
                        LogicSingleton<ClientLogicCore>.Inst.ReqGetRankData_Bomb();
                    }
                }

            }
        }

        public override IObjView GetSceneView()
        {
            return null;
        }
        
        /// <summary>
        /// Pumped by Update, which returns early while this manager holds tasks. Exit stops all of
        /// its tasks.
        /// </summary>
        DummyCoTaskMgr mEnterLoadingTaskMgr = new DummyCoTaskMgr();
        /// <summary>
        /// Removed from the shared TaskManager on Exit.
        /// </summary>
        public TaskManager.Task mCheckTask;

        /// <summary>
        /// Each pass downloads every portrait one after another, but only while the info list and
        /// MainPanel both exist. The loop ends once more than 36 icons or every listed icon are
        /// stored, or when there is no list, with a 0.1 s pause between passes.
        /// </summary>
        public IEnumerator LoadStarPlayersIcon()
        {

            // The info list is read once, so entries the manager gains afterwards are not seen by
            // this coroutine.
            List < StarPlayersInfo >mStarPlayersIconData = StarPlayersManager.Instance.GetStarPlayersInfoAll();
            
            while (true)
            {
                // Example: a list of 10 ends the loop once 10 icons are stored, while a list of 50
                // ends it at 37.
                if (StarPlayersManager.Instance.StarPlayersIcon.Count > 36 || mStarPlayersIconData == null || StarPlayersManager.Instance.StarPlayersIcon.Count >= mStarPlayersIconData.Count)
                {
                    // The first exit with more than 3 icons sets SignInPanelBool and refreshes the
                    // main panel's star icons once. With 3 or fewer icons the flag stays false.
                    if (false == SignInPanelBool && StarPlayersManager.Instance.StarPlayersIcon.Count > 3)
                    {
                        SignInPanelBool = true;

                        //检查是否更新了头像
                        MainPanel uiMainPanel = SingletonView<UIMgr>.Instance.Get<MainPanel>() as MainPanel;
                        if (null != uiMainPanel)
                        {
                            MainPanel.UpdateStarPlayerIconDele.ExecuteCalls();
                        }
                    }

                    //数据加载已完成
                    break;
                }

                MainPanel mMainPanel = SingletonView<UIMgr>.Instance.Get<MainPanel>() as MainPanel;
                // Without a main panel a pass downloads nothing and only waits, so the loop polls
                // until the panel exists.
                if ( mStarPlayersIconData != null && mMainPanel != null )
                {
                    // Every index is downloaded again on each pass, including those already
                    // stored, and repeats are thrown away below.
                    for (int i = 0; i < mStarPlayersIconData.Count; i++)
                    {
                        string url = string.Empty;

                        url = mStarPlayersIconData[i].mPortrait;

                        WWW www = null;
                        try
                        {
                            www = new WWW(url);
                        }
                        catch (Exception)
                        {
                            // A URL that the WWW constructor rejects is skipped.
                            continue;
                        }

                        // Yielding the WWW suspends the coroutine until that download finishes, so
                        // portraits load one at a time.
                        yield return www;

                        if (null != www && string.IsNullOrEmpty(www.error))
                        {
                            Texture2D texture = www.texture;
                            // The sprite spans the whole texture with a centered pivot.
                            Sprite icon1 = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

                            // An icon is stored under its list index only if that index is empty.
                            // Otherwise the new sprite and its texture are destroyed, so repeated
                            // passes do not pile up textures.
                            if (!StarPlayersManager.Instance.StarPlayersIcon.ContainsValue(icon1) && !StarPlayersManager.Instance.StarPlayersIcon.ContainsKey(i))
                            {
                                StarPlayersManager.Instance.StarPlayersIcon.Add(i, icon1);
                            }
                            else
                            {
                                UnityEngine.Object.Destroy(icon1);
                                UnityEngine.Object.Destroy(texture);
                            }

                            // Disposed only after a successful download.
                            www.Dispose();
                        }
                        else
                        {
                            LogHelper.InfoFormat("下载失败  '{0}'. ", www.error);
                        }

                    }
                }
                yield return new WaitForSeconds(ShopIconRefreshRate);
            }
        }
        /// <summary>
        /// Seconds between download passes in LoadStarPlayersIcon.
        /// </summary>
        float ShopIconRefreshRate = 0.1f;

        private long mTickCount;
        /// <summary>
        /// Set by LoadStarPlayersIcon once more than 3 icons are stored. Enter reads it to decide
        /// whether to refresh star player icons before loaddeput.
        /// </summary>
        public bool SignInPanelBool = false; 
        // 测试数据
        public async void TestDeliverNotifyOnCenter()
        {
            string result = string.Empty;
            string strUrl = string.Empty;
            string jsonData = "&amount=5.0&appid=YOUR_APP_ID&charid=9527&cporderid=89047772&extinfo=3f9susdvk&gold=5&orderid=9572008&serverid=0&time=878402811&uid=9527&sign=YOUR_SIGN";

            if (Input.GetKey(KeyCode.Alpha1))
            {
                strUrl = @"http://203.0.113.1:4005/?" + jsonData;
            }
            else if (Input.GetKey(KeyCode.Alpha2))
            {
                strUrl = @"http://203.0.113.2:4005/?" + jsonData;
            }
            else if (Input.GetKey(KeyCode.LeftShift))
            {
                strUrl = @"http://127.0.0.1:4005/?" + jsonData;
            }
            
            LogHelper.InfoFormat("Pre test pos : url '{0}', json '{1}'.", strUrl, string.Empty);
            result = await HttpClient.HttpGetAsync(strUrl, null, "application/json");
            LogHelper.InfoFormat("After test post, got result '{0}'.",  result);
        }

        private int mTestInformCount;
    }
}
