/*
 * Connects the logic core to the Unity view: it supplies device and text data, runs view stages in
 * step with the logic stage machine, holds a player-prefs cache and turns numbered logic events
 * into UI updates. PostStageEnter makes the named view stage current and enters it. OnStageUpdate
 * forwards each frame's delta time to that stage, but only while the logic stage manager reports
 * no pending enter tasks. PreStageExit writes the prefs cache to disk, resets time scale and stops
 * TaskManager tasks before the stage exits. OnLogicEvent reads a positional param_list for each
 * event and drives panels through UIMgr and static delegate lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ElnoNia;
using JALNEDOR;
using PWClientLogic;
using CyroZa;
using LitJson;
using DataVessel = CyroZa.DataVessel;

namespace View
{
    /// <summary>
    /// Serves as the view-side ILogicRunEnvironment, reached through Singleton&lt;ClientEnv&gt;; it
    /// owns the view StageManager, the player-prefs cache and the two loading progress values.
    /// </summary>
    public class ClientEnv : Singleton<ClientEnv>, ILogicRunEnvironment
    {
        /// <summary>
        /// Load progress of the art resources. OnLogicEvent_ReqStartLoadArtRes sets it to 0, and
        /// LoadArtResImp sets it to 1 about 0.1 seconds later; there are no values in between.
        /// </summary>
        private float mLoadArtResProgress = 0.0f;
        public float loadArtResProgress { get { return mLoadArtResProgress; } }

        /// <summary>
        /// View init progress after entering the game; ReqInitViewAfterEnterGame resets it to 0 and
        /// its coroutine sets it to 1, while SetClientViewInitProgress lets other code write values
        /// in between.
        /// </summary>
        private float mClientViewInitProgress = 0.0f;
        public float clientViewInitProgress { get { return mClientViewInitProgress; } }
        public void SetClientViewInitProgress(float v) { mClientViewInitProgress = v; }

        /// <summary>
        /// Always true here, which marks this environment as the client one.
        /// </summary>
        public bool IsClientEnv()
        {
            return true;
        }

        /// <summary>
        /// Passes through Unity's SystemInfo.deviceUniqueIdentifier unchanged.
        /// </summary>
        public string GetDeviceId()
        {
            return SystemInfo.deviceUniqueIdentifier;
        }

        // 初始化客户端时，加载资源时界面的进度条
        public float GetClientViewInitProgress()
        {
            return mClientViewInitProgress;
        }

        //##############################  get json text data

        /// <summary>
        /// 从文本资源中，获取数据文本。
        /// </summary>
        /// <param name="name">资源名称（不包含后缀）</param>
        public string GetTextData(string name, string path)
        {
            // Loads the text asset through ResourceManager by name and path; a missing asset gives
            // string.Empty instead of null, so callers get an empty text rather than a null
            // reference.
            TextAsset ta = Singleton<ResourceManager>.Instance.LoadText(name, path);
            if (null == ta)
            {
                return string.Empty;
            }
            return ta.text;
        }

        /// <summary>
        /// View-side stage registry, looked up by name; it is separate from the logic core's
        /// StageMgr, and the two are kept in step only through PostStageEnter and PreStageExit.
        /// </summary>
        private StageManager mStageMgr = new StageManager();
        public StageManager StageMgr { get { return mStageMgr; } }

        /// <summary>
        /// Called by the logic side once a logic stage has been entered, so the view stage with the
        /// same name follows it.
        /// </summary>
        public void PostStageEnter(string stage_name)
        {
            if(LogicSingleton<DebugConfig>.Inst.StageLog) LogHelper.InfoFormat("Post stage enter : {0}  ++  ++  ++  ++  ++  ++  ++", stage_name);

            // An unknown name is logged and leaves the current view stage as it was, so
            // OnStageUpdate keeps updating the previous stage.
            var stage = mStageMgr.GetStage(stage_name);
            if (null == stage)
            {
                LogHelper.ErrorFormat("Exp40298287 Can't get stage {0}.", stage_name);
                return;
            }

            // The stage is made current before Enter runs, so anything Enter triggers that asks
            // the manager for the current stage already gets this one.
            mStageMgr.SetCurStage(stage);

            stage.Enter();
        }

        /// <summary>
        /// Per-frame tick for the current view stage, gated by the logic stage manager's pending
        /// enter tasks.
        /// </summary>
        public void OnStageUpdate(float dt_sec)
        {
            var stage = mStageMgr.GetCurStage();
            if (null == stage)
            {
                LogHelper.ErrorFormat("Exp40298288 Can't get cur stage.");
                return;
            }

            var cur_state = LogicSingleton<ClientLogicCore>.Inst.StageMgr.GetCurrentState() as CyroZa.FSMState;

            // 每帧获取FSM 状态机的协程个数，若此量大于零 ;    则表示。有异步事件，比如资源加载，未完成。 暂不执行其后操作。等待条件达成再执行，等待
            int hs = LogicSingleton<ClientLogicCore>.Inst.StageMgr.GetEnterCoTaskCount();
            // While the count is above zero the whole frame is skipped and dt_sec is dropped, not
            // saved up; for example, two frames with hs = 1 then a frame with hs = 0 give Update
            // only the third frame's delta.
            if ( hs > 0)
            {
                return;
            }
            
            // 否则，执行下一帧。。。
            stage.Update(dt_sec);    
        }

        /// <summary>
        /// Called before the logic side leaves a stage, so the view can save state and clean up
        /// first.
        /// </summary>
        public void PreStageExit(string stage_name)
        {
            if (LogicSingleton<DebugConfig>.Inst.StageLog) LogHelper.InfoFormat("Pre stage exit : {0}  ---  ---  ---  ---  ---  ---  ---", stage_name);

            // 记住， 离开该stage时， 确保将 所有player pref 数据保存到硬盘。
            PlayersPrefsCache_Save();

            // The prefs flush above runs before this lookup, so it happens even when the stage
            // name is unknown and the method returns early.
            var stage = mStageMgr.GetStage(stage_name);
            if (null == stage)
            {
                return;
            }
            // Time scale goes back to 1 and every TaskManager task is stopped before Exit, so a
            // slowed or paused stage, or a coroutine it started (such as the load tasks below),
            // does not run on into the next stage.
            Time.timeScale = 1.0f;
            Singleton<TaskManager>.Instance.StopAllTask();

            stage.Exit();
        }

        /// <summary>
        /// Hands the logic layer the view singleton that builds object views.
        /// </summary>
        public IObjViewFactory GetObjViewFactory()
        {
            return Singleton<ObjViewFactory>.Instance;
        }

        /// <summary>
        /// Casts event_id to EGameEvent and dispatches it; ids with no matching case are ignored,
        /// and every case reads param_list by position in the layout its handler expects.
        /// </summary>
        public void OnLogicEvent(int event_id, params object[] param_list)
        {
            // Any exception from a handler, such as a failed unbox of a param_list entry or a
            // missing panel, is logged here and not passed back to the logic caller.
            try
            {
                var evt = (EGameEvent)event_id;

                switch (evt)
                {
                case EGameEvent.TryLoginCancel:
                    // 取消点击 Login 按钮的效果。（启用Login按钮）
                    OnLogicEvent_TryLoginCancel();
                    break;

                case EGameEvent.LocalAuthFail:
                    OnLogicEvent_LocalAuthFail();
                    break;

                case EGameEvent.LoginFail:
                case EGameEvent.LoginTimeout:
                    // 显示超时提示。
                    OnLogicEvent_LoginTimeout(param_list);
                    break;

                case EGameEvent.ReqStartLoadArtRes:
                    // 开始加载本场景关键资源.  通知
                    OnLogicEvent_ReqStartLoadArtRes();
                    break;

                case EGameEvent.ReqInitViewAfterEnterGame:
                    // 开始进入游戏，全面，初始化客户端界面。 通知
                    OnLogicEvent_ReqInitViewAfterEnterGame();
                    break;

                case EGameEvent.GetClientTextFromSrv:
                    // 查看服务器下发，客户端显示文本
                    OnLogicEvent_GetClientTextFromSrv();
                    break;

                // Received but nothing is done for it.
                case EGameEvent.BuildPanelInfo:
                    //建立面板时
                    break;

                // Only the login page's type name is acted on; any other name in param_list[0] is
                // ignored, and a non-string gives null, which does not match.
                case EGameEvent.ShowUI:
                    // StartStepMgr asks for the login page by its script name.
                    if (typeof(UILogin).Name == param_list[0] as string)
                        SingletonView<UIMgr>.Instance.ShowUI<UILogin>();
                    break;

                case EGameEvent.LanguageTextLoaded:
                    // 语言文本加载完毕。
                    OnLogicEvent_LanguageTextLoaded();
                    break;

                case EGameEvent.NtfVersion:
                    // The version text is refreshed only if the login page has already been
                    // created in UIMgr.
                    UILogin uilogin = SingletonView<UIMgr>.Instance.Get<UILogin>() as UILogin;
                    if (null != uilogin)
                        uilogin.RefreshVersionOnUI();
                    break;

                case EGameEvent.MatchDataChanged:
                    OnLogicEvent_MatchDataChanged();
                    break;

                case EGameEvent.RefreshPlayerProperty:
                    OnLogicEvent_RefreshPlayerProperty();
                    break;

                case EGameEvent.OnAckCreateBattle:
                    OnLogicEvent_AckCreateBattle(param_list);
                    break;

                case EGameEvent.ShowSignInDailyResult:
                    OnLogicEvent_ShowSignInDailyResult(param_list);
                    break;

                case EGameEvent.ShowExchangeResult:
                    OnLogicEvent_ShowExchangeResult(param_list);
                    break;

                case EGameEvent.GotStarPlayerList:
                    OnLogicEvent_GotStarPlayerList(param_list);                                        
                    break;
                    
                case EGameEvent.GotRankData:
                    OnLogicEvent_GotRankData(param_list);                                        
                    break;

                case EGameEvent.GotAckCreatePayOrder:
                    OnLogicEvent_GotAckCreatePayOrder(param_list);                                        
                    break;

                case EGameEvent.GotNotifyResultOfPay:
                    OnLogicEvent_GotNotifyResultOfPay(param_list);                                        
                    break;


                case EGameEvent.ShowErrTextDlg:
                    // param_list[0] and [1] are text keys that MultiTextMgr.GetText resolves to
                    // the title and body; the dialog's single button calls resetStageStart.
                    string title = param_list[0] as string;
                    string textName = param_list[1] as string;
                    string OkButtonText = param_list[2] as string;
                    string titleDec = MultiTextMgr.GetText(title);
                    string labelText = MultiTextMgr.GetText(textName);
                    TipsManagerPanel.BoxTipText(titleDec, labelText, TipsManagerPanel.ButtonNumType.UseOneButton, false, resetStageStart, null, string.Empty);
                    break;

                case EGameEvent.GotRescueGold:
                    OnLogicEvent_GotRescueGold(param_list);                                        
                    break;

                case EGameEvent.GotAckRoulette:
                    OnLogicEvent_GotAckRoulette(param_list);
                    break;

                case EGameEvent.GotAckSetPortrait:
                    OnLogicEvent_GotAckSetPortrait(param_list);
                    break;

                case EGameEvent.GotAckSetSignature:
                    OnLogicEvent_GotAckSetSignature(param_list);
                    break;

                case EGameEvent.GotAckSetNick:
                    OnLogicEvent_GotAckSetNick(param_list);                                        
                    break;

                case EGameEvent.GetAckCreateRewardRace:
                    OnLogicEvent_GetAckCreateRewardRace(param_list);                                        
                    break;

                case EGameEvent.GetAckJoinRewardRace:
                    OnLogicEvent_GetAckJoinRewardRace(param_list);                                        
                    break;

                case EGameEvent.GetAckRewardRaceRegOp:
                    OnLogicEvent_GetAckRewardRaceRegOp(param_list);                                        
                    break;

                case EGameEvent.GetNotifyRewardRaceRoomeState:
                    OnLogicEvent_GetNotifyRewardRaceRoomeState(param_list);                                        
                    break;

                case EGameEvent.GotNotifyGameNotify:
                    OnLogicEvent_GotNotifyGameNotify(param_list);                                        
                    break;

                case EGameEvent.GotNotifyAnnounce:
                    OnLogicEvent_GotNotifyAnnounce(param_list);                                        
                    break;

                case EGameEvent.GotAckGetItemInMail:
                    OnLogicEvent_GotAckGetItemInMail(param_list);
                    break;

                //服务器预留提醒（停服维护公告）
                case EGameEvent.GotNotifyPreShutdownMessage:
                    OnLogicEvent_GotNotifyPreShutdownMessage(param_list);
                    break;
                case EGameEvent.GotNotifyPlayerStatistic:
                    OnLogicEvent_GotNotifyPlayerStatistic(param_list);
                    break;
                } // switch
            } // try
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            } // catch
        } // func

        /// <summary>
        /// Button callback for the error dialog. For the "the4398" channel on Android it first asks
        /// the HUBSDKManager on the main camera to log out; it then closes the loading UI and has
        /// the logic core jump to the start stage.
        /// </summary>
        void resetStageStart(GameObject go)
        {
            var channel = LogicSingleton<AppConfig>.Inst.channel;
            if (channel == "the4398")
            {
                // SDK lookup and logout failures are caught here so that the loading UI still
                // closes and the jump to the start stage still runs.
                try
                {
                    if (Application.platform == RuntimePlatform.IPhonePlayer)
                    {

                    }
                    else if (Application.platform == RuntimePlatform.Android)
                    {
                        HUBSDKManager HaimaSDKManager = Camera.main.transform.GetComponent<HUBSDKManager>();
                        HaimaSDKManager.SetLogoutSDK();
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Error("Exp3839093 " + ex.ToString());
                }
            }
            SingletonView<UIMgr>.Instance.CloseUI<UILoading>(true, false);
            LogicSingleton<ClientLogicCore>.Inst.JumpToStageStart();
        }

        /// <summary>
        /// The default goes into an int XVar so that PlayersPrefsCache_Get takes its Int branch;
        /// for example, PlayerPrefs_GetInt("SoundClose") with no cache entry reads
        /// PlayerPrefs.GetInt("SoundClose", 0) and keeps that value in the cache.
        /// </summary>
        public int PlayerPrefs_GetInt(string key, int def = 0)
        {
            var xv = PlayersPrefsCache_Get(key, new XVar(def));
            return xv.GetInt();
        }
        /// <summary>
        /// Same as the int getter, but the string default selects the Str branch of the cache
        /// lookup.
        /// </summary>
        public string PlayerPrefs_GetString(string key, string def = "")
        {
            var xv = PlayersPrefsCache_Get(key, new XVar(def));
            return xv.GetStr();
        }
        /// <summary>
        /// Only the cache changes here; the value reaches PlayerPrefs on disk when
        /// PlayersPrefsCache_Save runs, which PreStageExit does.
        /// </summary>
        public void PlayerPrefs_SetInt(string key, int v)
        {
            if(LogicSingleton<DebugConfig>.Inst.VitalLog)
                LogHelper.InfoFormat("PP : Pre set int '{0}', '{1}'.", key, v);

            PlayersPrefsCache_Set(key, new XVar(v));
        }
        /// <summary>
        /// Same deferred write as PlayerPrefs_SetInt, for a string value.
        /// </summary>
        public void PlayerPrefs_SetString(string key, string v)
        {
            if(LogicSingleton<DebugConfig>.Inst.VitalLog)
                LogHelper.InfoFormat("PP : Pre set string '{0}', '{1}'.", key, v);

            PlayersPrefsCache_Set(key, new XVar(v));
        }

        // PlayerPref  缓存与存储

        private Dictionary<string, XVar> mCache = new Dictionary<string, XVar>();

        /// <summary>
        /// Adds the key or replaces its value, so the last Set for a key wins.
        /// </summary>
        public void PlayersPrefsCache_Set(string name, XVar v)
        {
            if (!mCache.ContainsKey(name))
            {
                mCache.Add(name, v);
            }
            else
            {
                mCache[name] = v;
            }
        }

        /// <summary>
        /// The first read of a key loads it from PlayerPrefs with the type and default of def and
        /// caches the result. Later reads return the cached XVar and ignore def: Get("k", XVar(5))
        /// with nothing on disk caches 5, and a later Get("k", XVar(9)) still returns 5.
        /// </summary>
        public XVar PlayersPrefsCache_Get(string name, XVar def)
        {
            if (!mCache.ContainsKey(name))
            {
                XVar r = null;
                // The type of def decides which PlayerPrefs getter is used, and with it the type
                // stored for the key from then on.
                if (def.Type == VarType.Int)
                {
                    r = new XVar(PlayerPrefs.GetInt(name, def.GetInt()));
                }
                else if (def.Type == VarType.Str)
                {
                    r = new XVar(PlayerPrefs.GetString(name, def.GetStr()));
                }
                else
                {
                    LogHelper.ErrorFormat("Exp3839021 Invalid type for player-prefs. '{0}'.", def.ToString());
                }
                mCache.Add(name, r);
                return r;
            }
            else
            {
                return mCache[name];
            }
        }

        /// <summary>
        /// Writes back only cached values that differ from what PlayerPrefs holds now, logs each
        /// change when VitalLog is on, and then flushes PlayerPrefs to disk.
        /// </summary>
        public void PlayersPrefsCache_Save()
        {
            // The keys are copied into a list before the loop, and the loop only reads mCache.
            var lt = mCache.Keys.ToList();
            int c = lt.Count;
            string k = string.Empty;
            XVar v = null;
            for (int i = 0; i < c; ++i)
            {
                k = lt[i];
                v = mCache[k];
                if (v.Type == VarType.Int)
                {
                    // PlayerPrefs.GetInt returns 0 for a missing key, so a cached 0 for a key
                    // never written compares equal and is not stored; a later read with default 0
                    // still yields 0.
                    int prev = PlayerPrefs.GetInt(k);
                    int curr = v.GetInt();
                    // Values that have not changed are skipped, so a save with no edits sets
                    // nothing and only runs the final PlayerPrefs.Save.
                    if (prev != curr)
                    {
                        PlayerPrefs.SetInt(k, curr);
                        if (LogicSingleton<DebugConfig>.Inst.VitalLog)
                            LogHelper.InfoFormat("PP int changed : '{0}', '{1}' >> '{2}'.", k, prev, curr);
                    }
                }
                else if (v.Type == VarType.Str)
                {
                    string prev = PlayerPrefs.GetString(k);
                    string curr = v.GetStr();
                    if (prev != curr)
                    {
                        PlayerPrefs.SetString(k, curr);
                        if (LogicSingleton<DebugConfig>.Inst.VitalLog)
                            LogHelper.InfoFormat("PP string changed : '{0}', '{1}' >> '{2}'.", k, prev, curr);
                    }
                }
                else
                {
                    LogHelper.ErrorFormat("Exp3839022 Invalid type for player-prefs. '{0}'.", v.ToString());
                }
                
            }
            // Runs after every key has been compared, so all changed values are flushed together.
            PlayerPrefs.Save();
        }


        /// <summary>
        /// Gives out the U3dLogger singleton captured in mLogger when this object was built.
        /// </summary>
        public CyroZa.ILogger Logger
        {
            get { return mLogger; }
        }
        
        //Client Event
        private void OnLogicEvent_TryLoginCancel()
        {
            UILogin uilogin = SingletonView<UIMgr>.Instance.Get<UILogin>() as UILogin;
            uilogin.EnableLoginButton(true);
        }

        private void OnLogicEvent_LocalAuthFail()
        {
            UILogin uilogin = SingletonView<UIMgr>.Instance.Get<UILogin>() as UILogin;
            uilogin.EnableLoginButton(true);
        }

        /// <summary>
        /// Handles LoginFail and LoginTimeout. With no args the text key is "LoginFailed";
        /// otherwise args[0] is used as the key, and a non-string there gives null. The one-button
        /// dialog's handler sends the client back to the start stage.
        /// </summary>
        private void OnLogicEvent_LoginTimeout(params object[] args)
        {
            string str = "LoginFailed";
            if (args.Length > 0)
            {
                str = args[0] as string;
            }
            string real_str = MultiTextMgr.FormatStringByKey(str);
            TipsManagerPanel.BoxTipText("CommonPanel_0001", real_str, TipsManagerPanel.ButtonNumType.UseOneButton, false, BtnHandler_ToStartStage, null, string.Empty);
        }

        /// <summary>
        /// Button handler of the login failure dialog. It logs the current logic state, switches
        /// the logic core to the "Start" stage, logs out through the SDK component on Android and
        /// then closes the loading UI.
        /// </summary>
        private void BtnHandler_ToStartStage(GameObject go)
        {
            string cur_stage = LogicSingleton<ClientLogicCore>.Inst.GetCurrentStateID();
            UnityEngine.Debug.LogFormat("Btn  : Req to starget stage.  Cur stage '{0}'.  //  //  //  //  //  //  //  //  //  //  //  //  //  //  //  //  //  //  //  //  //", cur_stage);

            // Unlike resetStageStart, this changes the stage before the SDK logout, and the logout
            // below runs for every channel, not only "the4398".
            LogicSingleton<ClientLogicCore>.Inst.ChangeStage("Start", false);

            var channel = LogicSingleton<AppConfig>.Inst.channel;
            if (channel == "the4398")
            {
            }
            // As in resetStageStart, an SDK failure is caught so the loading UI below is still
            // closed.
            try
            {
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {

                }
                else if (Application.platform == RuntimePlatform.Android)
                {
                    HUBSDKManager HaimaSDKManager = Camera.main.transform.GetComponent<HUBSDKManager>();
                    HaimaSDKManager.SetLogoutSDK();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("Exp3839093 " + ex.ToString());
            }
            SingletonView<UIMgr>.Instance.CloseUI<UILoading>(true, false);
            
        }

        //#### art res loading ####

        private void OnLogicEvent_ReqStartLoadArtRes()
        {
            // Progress is reset before the task is created, so anything polling loadArtResProgress
            // sees 0 until the coroutine finishes.
            mLoadArtResProgress = 0f;
            Singleton<TaskManager>.Instance.CreateTask(LoadArtResImp());
        }

        private System.Collections.IEnumerator LoadArtResImp()
        {
            // The only wait: after 0.1 seconds progress goes straight from 0 to 1.
            yield return new WaitForSeconds(0.1f);
            mLoadArtResProgress = 1f;
        }

        //#### game init ####

        private void OnLogicEvent_ReqInitViewAfterEnterGame()
        {
            // The same reset-then-task pattern as the art load, for clientViewInitProgress.
            mClientViewInitProgress = 0f;
            Singleton<TaskManager>.Instance.CreateTask(InitViewAfterEnterGameImp());
        }

        private System.Collections.IEnumerator InitViewAfterEnterGameImp()
        {
            // Set on the coroutine's first step, that is, when TaskManager first advances the
            // task, with no wait before it.
            mClientViewInitProgress = 1f;
            yield return null;
        }



        //####################################################################################################
        //server event

        private void OnLogicEvent_GetClientTextFromSrv()
        {
            // Copies every named value of the server-sent DataVessel into MultiTextMgr, reading
            // each as a string with an empty default.
            var dv = LogicSingleton<ClientLogicCore>.Inst.clientTextFromSrv;

            LogHelper.InfoFormat("Pre load client text from srv    ~   ~   ~   ~   ~   ~   ~   ~   ~   ~");

            var names = new List<string>();
            dv.VarGetAllNames(names);

            for (int i = 0; i < names.Count; ++i)
            {
                // Each entry has its own try, so one failing key is logged and the remaining keys
                // are still added.
                try
                {
                    var key = names[i];
                    var value = dv.VarGetStr(key, string.Empty);
                    LogHelper.InfoFormat("Pre add text from srv : '{0}' , '{1}'.", key, value);
                    MultiTextMgr.AddText(key, value);
                }
                catch (Exception ex)
                {
                    LogHelper.Error("Exp3830292 " + ex);
                }
            }
        }

        /// <summary>
        /// Does nothing if TextCfg has no current language resource. Otherwise it replaces
        /// MultiTextMgr's dictionary with that resource's texts and then runs TemplateManager.Init.
        /// </summary>
        private void OnLogicEvent_LanguageTextLoaded()
        {
            TextResOfLanguage textres = TextCfg.curTextRes;
            if (null == textres)
                return;

            MultiTextMgr.ResetTextDic(textres.mTextDic);
            TemplateManager.Init();

            LogHelper.InfoFormat("On language text loaded !    ~   ~   ~   ~   ~   ~   ~   ~   ~   ~   ~   ~   ~   ~   ~   ~   ~   ~");

        }

        private void OnLogicEvent_MatchDataChanged()
        {
        }

        /// <summary>
        /// The MainPanel delegate list runs only when UIMgr already holds a MainPanel instance,
        /// active or not.
        /// </summary>
        private void OnLogicEvent_RefreshPlayerProperty()
        {
            UIBase uibase = SingletonView<UIMgr>.Instance.Get<MainPanel>();
            if(null != uibase)
            {
                MainPanel.PlayerInfoChangeDele.ExecuteCalls();

            }
        }

        // client event 


        private void OnLogicEvent_AckCreateBattle(object[] args)
        {
            // ack follows req.
            // ack two params; 
            //      ack_err          
            //      err_textkey      could be null.
            int ack_err = (int)args[0];
            string err_tk = args[1] as string;

            LogHelper.InfoFormat("On ack create battle : {0}, err key '{1}'.", ack_err, err_tk);


        }


        /// <summary>
        /// Args are error code, text key and goods ids. On error code 0 the sign-in and main panel
        /// delegates run, each only if its panel exists; any other code changes nothing.
        /// </summary>
        private void OnLogicEvent_ShowSignInDailyResult(object[] args)
        {
            int ack_err = (int)args[0];
            string err_textkey = args[1] as string;
            var goods_ids = args[2] as long[];

            if (0 == ack_err)
            {
                var uibase = SingletonView<UIMgr>.Instance.Get<SignInPanel>();
                if (null != uibase)
                {
                    SignInPanel.SignInReceliveDele.ExecuteCalls();
                }

                UIBase uibase2 = SingletonView<UIMgr>.Instance.Get<MainPanel>();
                if (null != uibase2)
                {
                    MainPanel.PlayerInfoChangeDele.ExecuteCalls();
                }
            }
        }

        /// <summary>
        /// Args are error code, text key and AckExchangeMessage. On success HasDelivered selects
        /// between two tip texts and the main panel is refreshed; on failure the server key is
        /// shown.
        /// </summary>
        private void OnLogicEvent_ShowExchangeResult(object[] args)
        {
            int ack_err = (int)args[0];
            string err_key = args[1] as string;
            var ack_msg = args[2] as AckExchangeMessage;

            if (0 == ack_err)
            {
                if (ack_msg.HasDelivered)
                {
                    string real_str = MultiTextMgr.FormatStringByKey("ExchangeTipsPanel2");
                    TipsManagerPanel.BoxTipText("CommonPanel_0001", real_str, TipsManagerPanel.ButtonNumType.UseOneButton);
                }
                else
                {
                    string real_str = MultiTextMgr.FormatStringByKey("ExchangeTipsPanel1");
                    TipsManagerPanel.BoxTipText("CommonPanel_0001", real_str, TipsManagerPanel.ButtonNumType.UseOneButton);
                }

                UIBase uibase2 = SingletonView<UIMgr>.Instance.Get<MainPanel>();
                if (null != uibase2)
                {
                    MainPanel.PlayerInfoChangeDele.ExecuteCalls();
                }
            }
            else
            {
                // A key equal to string.Empty is replaced by the fallback key; other values, null
                // included, are passed on as they are.
                if (string.Empty == err_key)
                {
                    err_key = "ExchangeTipsPanel2_2";
                }
                string real_str = MultiTextMgr.FormatStringByKey(err_key);
                TipsManagerPanel.BoxTipText("CommonPanel_0001", real_str, TipsManagerPanel.ButtonNumType.UseOneButton);
            }
        }

        void OnLogicEvent_NotifyInform(params object[] args)
        {
        }

        /// <summary>
        /// Hands the star player DataVessel to StarPlayersManager. Icons load only when MainPanel
        /// is active and the logic core is in "Lobby"; the task handle is kept in the lobby view
        /// stage's mCheckTask.
        /// </summary>
        private void OnLogicEvent_GotStarPlayerList(params object[] args)
        {
            DataVessel dv = args[0] as DataVessel;
            LogHelper.InfoFormat("Got star player list : {0}.", dv.ToString());

            StarPlayersManager.Instance.Init(dv);

            var panel_main = SingletonView<UIMgr>.Instance.Get<MainPanel>() as MainPanel;
            if (null != panel_main && panel_main.gameObject.activeSelf)
            {
                if(LogicSingleton<ClientLogicCore>.Inst.StageMgr.GetCurrentStateID() == "Lobby")
                {
                    // The view stage is fetched by the same name the logic check used, and the
                    // cast assumes it is a ViewStageLobby.
                    var stage_lobby =  Singleton<ClientEnv>.Instance.StageMgr.GetStage("Lobby") as ViewStageLobby;
                    stage_lobby.mCheckTask = Singleton<TaskManager>.Instance.CreateTask(stage_lobby.LoadStarPlayersIcon());
                }
            }
        }

        /// <summary>
        /// args[0] is a key string and args[1] a DataVessel; the whole args array, not just the
        /// vessel, goes to the RankingPanel delegates.
        /// </summary>
        private void OnLogicEvent_GotRankData(params object[] args)
        {
            string fn = args[0] as string;
            DataVessel dv = args[1] as DataVessel;
            LogHelper.InfoFormat("Got rank data : key fn '{0}'. dv '{1}'.", fn, dv.ToString());

            UIBase uibase = SingletonView<UIMgr>.Instance.Get<RankingPanel>();
            if (null != uibase)
            {
                RankingPanel.UpdateMsgData.ExecuteCalls(args);
            }
        }

        /// <summary>
        /// On error, errMessage is used as a text key for a tip. On success, Channel selects the
        /// payment SDK call; an unlisted channel or "qualero" does nothing.
        /// </summary>
        private void OnLogicEvent_GotAckCreatePayOrder(params object[] args)
        {
            AckCreatePayOrderMessage amsg = args[0] as AckCreatePayOrderMessage;
            string real_str = amsg.errMessage;
            LogHelper.InfoFormat("Get ack create py order : err '{0}'. channel '{1}', game order id '{2}'. sdk-order-id '{3}'. price center {4}. role {5}.", amsg.error,
                amsg.Channel, amsg.gameBillNo, amsg.tradeNo, amsg.realPriceCent, amsg.RoleId);

            if(0 == amsg.error)
            {
                switch(amsg.Channel)
                {
                case "qualero":
                    break;
                case "the4398":
                case "internal":
                    HUBSDKManager HaimaSDKManager = Camera.main.transform.GetComponent<HUBSDKManager>();
                    string O_gameOrderId = amsg.gameBillNo;
                    string O_roleId = amsg.RoleId.ToString();
                    // Cents become a decimal amount through a double: realPriceCent 1990 gives
                    // 19.9 and "19.9", and 600 gives "6", with no fixed two-decimal format.
                    string O_price = (amsg.realPriceCent * 0.01).ToString();
                    string O_itemId = amsg.commodityId;
                    LogHelper.InfoFormat("Pre 4398 pay : game order  '{0}', role {1}, money '{2}', item id '{3}'.", O_gameOrderId, O_roleId, O_price, O_itemId);
                    HaimaSDKManager.Setpay4398(O_gameOrderId,O_roleId,O_price,O_itemId);
                    break;

                case "qingfeng":
                    HUBSDKManager HaimaSDKManager2 = Camera.main.transform.GetComponent<HUBSDKManager>();
                    // gameBillNo must parse as ulong; a non-numeric value throws FormatException,
                    // which the catch in OnLogicEvent logs before any SDK call is made.
                    string O_gameOrderId_qfdy = QingFeng_ST.MakeExtension( ulong.Parse( amsg.gameBillNo));
                    string O_roleId_qfdy = amsg.RoleId.ToString();
                    string O_price_qfdy = (amsg.realPriceCent * 0.01).ToString();
                    string O_itemId_qfdy = amsg.commodityId;
                    string O_itemName_qfdy = amsg.commodityName;
                    string O_itemDesc_qfdy = amsg.commodityDesc;
                    LogHelper.InfoFormat("Pre qfdy pay : game order  '{0}', role {1}, money '{2}', item id '{3}'.", O_gameOrderId_qfdy, O_roleId_qfdy, O_price_qfdy, O_itemName_qfdy);
                    // Current gold and nickname come from the logic core, not from the ack
                    // message, and are passed to SetpayQFDY.
                    string s_Dy_gold = LogicSingleton<ClientLogicCore>.Inst.GetGold().ToString();
                    string s_Dy_PartyName = LogicSingleton<ClientLogicCore>.Inst.curNick; //角色名
                    string s_Dy_RoleId = LogicSingleton<ClientLogicCore>.Inst.curRoleId.ToString();//角色ID
                    HaimaSDKManager2.SetpayQFDY(O_gameOrderId_qfdy, O_roleId_qfdy, O_price_qfdy, O_itemId_qfdy, O_itemName_qfdy, O_itemDesc_qfdy, s_Dy_PartyName, s_Dy_gold);
                    break;

                // The prepay fields arrive from the server in the message and are passed to
                // SetWeChatPay as they are, without change.
                case "wechat":                    
                    HUBSDKManager HaimaSDKManager3 = Camera.main.transform.GetComponent<HUBSDKManager>();
                    string appid = amsg.appid;
                    string partnerid = amsg.mchid;
                    string prepayid = amsg.prepayid;
                    string noncestr = amsg.noncestr;
                    string timestamp = amsg.timestamp;
                    string sign = amsg.sign;                    
                    LogHelper.InfoFormat("Pre wechat pay :  appid  '{0}', partnerid {1}, prepayid '{2}', noncestr '{3}', timestamp '{4}', sign '{5}'.", appid, partnerid, prepayid, noncestr, timestamp, sign);
                    HaimaSDKManager3.SetWeChatPay(appid, partnerid, prepayid, noncestr, timestamp, sign);
                    Debug.Log("SDK SetWeChatPay00--------- " + appid);
                    break;

                case "ali":
                    HUBSDKManager HaimaSDKManager4 = Camera.main.transform.GetComponent<HUBSDKManager>();
                    // Only the value read from amsg.sign reaches SetAliPay; description, money and
                    // bill number are only logged.
                    string productName = amsg.sign;
                    string productDesc = amsg.commodityDesc;
                    string money = (amsg.realPriceCent * 0.01).ToString();
                    string gameBillNo = amsg.gameBillNo;
                    LogHelper.InfoFormat("Pre wechat Ali :  productName  '{0}', productDesc {1}, money '{2}', gameBillNo '{3}'.", productName, productDesc, money, gameBillNo);
                    HaimaSDKManager4.SetAliPay(productName);
                    Debug.Log("SDK SetAliPay00--------- " + productName);
                    break;
                } 
            }
            else
            {
                real_str = MultiTextMgr.FormatStringByKey(real_str);
                TipsManagerPanel.BoxTipText("CommonPanel_0001", real_str, TipsManagerPanel.ButtonNumType.UseOneButton);
            }
        }

        /// <summary>
        /// The whole message is serialized with LitJson's JsonMapper for the log; error 0 shows the
        /// success recharge text, any other value shows the failure text.
        /// </summary>
        private void OnLogicEvent_GotNotifyResultOfPay(params object[] args)
        {
            NotifyResultOfPayMessage amsg = args[0] as NotifyResultOfPayMessage;
            string json = JsonMapper.ToJson(amsg);
            LogHelper.InfoFormat("Got notify result of pay: {0}.", json);

            if (0 == amsg.error)
            {
                string real_str = MultiTextMgr.FormatStringByKey("RechargeTipsPanel1_01");
                TipsManagerPanel.BoxTipText("CommonPanel_0001", real_str, TipsManagerPanel.ButtonNumType.UseOneButton);
            }
            else
            {
                string real_str = MultiTextMgr.FormatStringByKey("RechargeTipsPanel1_02");
                TipsManagerPanel.BoxTipText("CommonPanel_0001", real_str, TipsManagerPanel.ButtonNumType.UseOneButton);
            }
        }
        
        /// <summary>
        /// Reads the rescue-gold counters and the last request time from the player's custom data,
        /// with a fixed default time string when none is stored. Args are error (int), gold (long),
        /// server count (int) and max count (int), and each unbox needs that exact boxed type, so
        /// an int in args[1] throws on the long cast.
        /// </summary>
        private void OnLogicEvent_GotRescueGold(params object[] args)
        {
            LogicSingleton<ClientLogicCore>.Inst.PrintPlayerDataBrief();

            var ppd = LogicSingleton<ClientLogicCore>.Inst.cmpPlayerData;

            int getRescueGoldCount = ppd.customData.VarGetInt("ContinuouseGetRescueGoldCount");
            int getRescueMaxCount = ppd.customData.VarGetInt("GetRescueGoldMaxCount");
            DateTime grgLastReqTime = JALNEDOR.TimeUtil.DBStringToDateTime(ppd.customData.VarGetStr("GetRescueGoldLastReqTime", "2000-01-01 00:00:00"));

            int ack_err = (int)args[0];
            long got_gold = (long)args[1];
            int sever_count = (int)args[2];
            // The max count sent by the server replaces the one just read from custom data, so
            // both logs show the server value.
            getRescueMaxCount = (int)args[3];

            LogHelper.InfoFormat("Event Got rescue gold : err {0}, got g {1}, {2} / {3}. last req time '{4}'.", ack_err, got_gold, sever_count, getRescueMaxCount, grgLastReqTime);

            if (0 != ack_err)
            {
                
                if(sever_count < getRescueMaxCount)
                {
                    
                }
            }
            else
            {
                
            }

            LogHelper.InfoFormat("Event Got rescue gold : err {0}, got g {1}, {2} / {3}.", ack_err, got_gold, sever_count, getRescueMaxCount);
        }
        
        /// <summary>
        /// A non-zero Error shows the tip for ErrTextKey; otherwise the hit index goes to the
        /// ZhuanPanPanel delegates, if that panel exists.
        /// </summary>
        private void OnLogicEvent_GotAckRoulette(params object[] args)
        {
            AckRouletteMessage amsg = args[0] as AckRouletteMessage;

            if(0 != amsg.Error)
            {
                // 操作错误 弹出提示
                var real_str = MultiTextMgr.FormatStringByKey(amsg.ErrTextKey);
                TipsManagerPanel.BoxTipText("CommonPanel_0001", real_str, TipsManagerPanel.ButtonNumType.UseOneButton);
            }
            else
            {
                UIBase uibase = SingletonView<UIMgr>.Instance.Get<ZhuanPanPanel>();
                if (null != uibase)
                {
                    ZhuanPanPanel.LuckyDrawResultDele.ExecuteCalls(amsg.HitIndex);
                }
            }
        }

        private void OnLogicEvent_GotAckSetPortrait(params object[] args)
        {
            AckSetPortraitMessage amsg = args[0] as AckSetPortraitMessage;
        }

        /// <summary>
        /// A failure with an empty or null key falls back to "SetSignatureFail". On success the ok
        /// tip is shown and the new signature goes to the PlayerSettingPanel delegate, if that
        /// panel exists.
        /// </summary>
        private void OnLogicEvent_GotAckSetSignature(params object[] args)
        {
            AckSetSignatureMessage amsg = args[0] as AckSetSignatureMessage;
            LogHelper.InfoFormat("Got ack set signature : err {0}, tk '{1}'. signature '{2}'.", amsg.Error, amsg.ErrTextKey, amsg.Signature);

            if (0 != amsg.Error)
            {
                string tk = amsg.ErrTextKey;
                if(string.IsNullOrEmpty(tk))
                {
                    tk = "SetSignatureFail";
                }
                var real_str = MultiTextMgr.FormatStringByKey( tk);
                TipsManagerPanel.BoxTipText("CommonPanel_0001", real_str, TipsManagerPanel.ButtonNumType.UseOneButton);
            }
            else
            {
                var real_str = MultiTextMgr.FormatStringByKey( "SetSignatureOk");
                TipsManagerPanel.BoxTipText("CommonPanel_0001", real_str, TipsManagerPanel.ButtonNumType.UseOneButton);

                UIBase ui = SingletonView<UIMgr>.Instance.Get<PlayerSettingPanel>();
            
                if (null != ui)
                {
                    PlayerSettingPanel.DeleChangeAutoGraphHandle.ExecuteCalls(amsg.Signature);
                }
            }
        }

        /// <summary>
        /// Follows the signature handler step by step and uses the same fallback and success text
        /// keys; on success the new nickname goes to DeleChangeNickName.
        /// </summary>
        private void OnLogicEvent_GotAckSetNick(params object[] args)
        {
            AckSetNickMessage amsg = args[0] as AckSetNickMessage;
            LogHelper.InfoFormat("Got ack set nick : err {0}, tk '{1}'. nick '{2}'.", amsg.Error, amsg.ErrTextKey, amsg.NickName);

            if (0 != amsg.Error)
            {
                string tk = amsg.ErrTextKey;
                if(string.IsNullOrEmpty(tk))
                {
                    tk = "SetSignatureFail";
                }
                var real_str = MultiTextMgr.FormatStringByKey( tk);
                TipsManagerPanel.BoxTipText("CommonPanel_0001", real_str, TipsManagerPanel.ButtonNumType.UseOneButton);
            }
            else
            {
                var real_str = MultiTextMgr.FormatStringByKey( "SetSignatureOk");
                TipsManagerPanel.BoxTipText("CommonPanel_0001", real_str, TipsManagerPanel.ButtonNumType.UseOneButton);

                UIBase ui = SingletonView<UIMgr>.Instance.Get<PlayerSettingPanel>();
            
                if (null != ui)
                {
                    PlayerSettingPanel.DeleChangeNickName.ExecuteCalls(amsg.NickName);
                }
            }
        }

        /// <summary>
        /// Compares Err with 0. The error text comes from TextKey: an empty key uses a fixed
        /// fallback, and a non-empty ParamList is split on '%' into format args, so "3%100" gives
        /// {"3", "100"}. On success the logic core's room state is pushed into MatchManager and
        /// MatchPanel_4 is opened.
        /// </summary>
        private void OnLogicEvent_GetAckCreateRewardRace(params object[] args)
        {
            int err_code = 0;

            AckCreateRewardRaceMessage amsg = args[0] as AckCreateRewardRaceMessage;
            LogHelper.Info("Get create rr ack : RRRoom State :\n" + LogicSingleton<ClientLogicCore>.Inst.rewardRaceRoomState.ToString());

            if (amsg.Err != err_code)
            {
                // 操作错误 弹出提示
                string key_text = amsg.TextKey;
                if(String.IsNullOrEmpty(key_text))
                {
                    // Here key_text ends up as formatted text, not a key, because the fallback key
                    // is run through FormatStringByKey at once.
                    key_text = MultiTextMgr.FormatStringByKey("MatchTipsPanel1_04");
                }
                else if(amsg.ParamList.Length > 0)
                {
                    string[] paras = amsg.ParamList.Split('%');
                    key_text = MultiTextMgr.FormatStringByKey(amsg.TextKey, paras);
                }
                else
                {
                    key_text = MultiTextMgr.FormatStringByKey(amsg.TextKey);                
                }
                TipsManagerPanel.BoxTipText("CommonPanel_0001", key_text, TipsManagerPanel.ButtonNumType.UseOneButton);
            }
            else
            {
                // 创建报名房间成功了
                var dv = LogicSingleton<ClientLogicCore>.Inst.rewardRaceRoomState;
                MatchManager.Instance.SetMatchPanel(dv);

                var uibase = SingletonView<UIMgr>.Instance.Get<MatchPanel>();
                if (null != uibase)
                {
                    MatchPanel match_panel = uibase as MatchPanel;
                    match_panel.OnStartMatchPanel_4();
                    match_panel.MatchPanel_4.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Same error and text-key handling as creating a reward race; on success it also hides
        /// MatchPanel_5 after showing MatchPanel_4.
        /// </summary>
        private void OnLogicEvent_GetAckJoinRewardRace(params object[] args)
        {
            int err_code = 0;

            AckJoinRewardRaceMessage amsg = args[0] as AckJoinRewardRaceMessage;

            LogHelper.Info("Get join rr ack : RRRoom State :\n" + LogicSingleton<ClientLogicCore>.Inst.rewardRaceRoomState.ToString());

            if (amsg.Err != err_code)
            {
                // 操作错误 弹出提示
                string key_text = amsg.TextKey;
                if (String.IsNullOrEmpty(key_text))
                {
                    key_text = MultiTextMgr.FormatStringByKey("MatchTipsPanel1_04");
                }
                else if (amsg.ParamList.Length > 0)
                {
                    string[] paras = amsg.ParamList.Split('%');
                    key_text = MultiTextMgr.FormatStringByKey(amsg.TextKey, paras);
                }
                else
                {
                    key_text = MultiTextMgr.FormatStringByKey(amsg.TextKey);
                }
                TipsManagerPanel.BoxTipText("CommonPanel_0001", key_text, TipsManagerPanel.ButtonNumType.UseOneButton);
            }
            else
            {
                //加入报名房间成功了
                var dv = LogicSingleton<ClientLogicCore>.Inst.rewardRaceRoomState;
                MatchManager.Instance.SetMatchPanel(dv);

                var uibase = SingletonView<UIMgr>.Instance.Get<MatchPanel>();
                if (null != uibase)
                {
                    MatchPanel match_panel = uibase as MatchPanel;
                    match_panel.OnStartMatchPanel_4();
                    match_panel.MatchPanel_4.gameObject.SetActive(true);
                    match_panel.MatchPanel_5.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Hides MatchPanel_4 if MatchPanel exists.
        /// </summary>
        private void BtnHandler_ToClose()
        {
            var uibase = SingletonView<UIMgr>.Instance.Get<MatchPanel>();
            if (null != uibase)
            {
                MatchPanel match_panel = uibase as MatchPanel;
                match_panel.MatchPanel_4.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Only the Quit op changes the view, by hiding MatchPanel_4; a StartBattle op is only
        /// logged.
        /// </summary>
        private void OnLogicEvent_GetAckRewardRaceRegOp(params object[] args)
        {
            AckRewardRaceRegOpMessage amsg = args[0] as AckRewardRaceRegOpMessage;

            LogHelper.InfoFormat("Get ack rrr op : op {0}, err {1}.  ===================", amsg.Op, amsg.Err);

            if (amsg.Op == ERewardRaceRegOp.StartBattle)
            {
            }
            else if (amsg.Op == ERewardRaceRegOp.Quit)
            {
                //取消报名
                var uibase = SingletonView<UIMgr>.Instance.Get<MatchPanel>();
                if (null != uibase)
                {
                    MatchPanel match_panel = uibase as MatchPanel;
                    match_panel.MatchPanel_4.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Starts at DateTime.MinValue so that the first room-state notification is always logged.
        /// </summary>
        DateTime mLastPrint_NotifyRRRS = DateTime.MinValue;//上一次Rrrs打印的最后时间

        private void OnLogicEvent_GetNotifyRewardRaceRoomeState(params object[] args)
        {
            NotifyRewardRaceRoomeStateMessage amsg = args[0] as NotifyRewardRaceRoomeStateMessage;

            DateTime now_date_time = System.DateTime.Now;
            // Logs at most once every 10 seconds: notifications at 0 s, 5 s and 11 s are logged at
            // 0 s and 11 s.
            if ((now_date_time - mLastPrint_NotifyRRRS).TotalSeconds > 10.0)
            {
                mLastPrint_NotifyRRRS = now_date_time;
                LogHelper.InfoFormat("Get notify rr state : state {0}, RRRoom data:\n{1}", amsg.State, LogicSingleton<ClientLogicCore>.Inst.rewardRaceRoomState.ToString());
            }

            // While the room is not Closed, match data, the battle countdown and settlement info
            // are refreshed; Closed only plays the MatchPanel close animation.
            if (amsg.State != EGameRoomStatus.Closed)
            {
                var room_dv = LogicSingleton<ClientLogicCore>.Inst.rewardRaceRoomState;
                // MatchManager gets the room state only when both the logic core's room DataVessel
                // and the message's RRRoomStatus are present.
                if ( null != room_dv && amsg.RRRoomStatus != null)
                {
                    MatchManager.Instance.SetMatchPanel(room_dv);
                }
                else
                {
                    LogHelper.ErrorFormat("房间信息为空------------------- {0}", null);
                }



                UIBase uibase = SingletonView<UIMgr>.Instance.Get<MatchBattlePanel>();
                if (null != uibase)
                {
                    MatchBattlePanel match_battle_panel = uibase as MatchBattlePanel;
                    long residual = 0L;
                    // ResidualRaceMS is in milliseconds and is turned into whole seconds by
                    // integer division: 125999 gives 125 before ConvertSecsToTime. Both countdown
                    // labels get the same text.
                    residual = room_dv.VarGetLong("ResidualRaceMS", residual);
                    string counttime = GameDefine.ConvertSecsToTime((int)(residual / 1000L));
                    match_battle_panel.Text_TargetTime_1.text = counttime;
                    match_battle_panel.Text_TargetTime_2.text = counttime;
                    match_battle_panel.SetPlayerInfo();
                }
                else
                {
                }

                // Settlement info is read again from the logic core's room state, whether or not
                // the battle panel exists.
                MatchManager.Instance.GetPlayerSettlementInfo(LogicSingleton<ClientLogicCore>.Inst.rewardRaceRoomState);

            }
            else
            {
                UIBase uibase = SingletonView<UIMgr>.Instance.Get<MatchPanel>();
                if (null != uibase)
                {
                    MatchPanel match_panel = uibase as MatchPanel;
                    // Two animator bools are set together, one cleared and one set, to play the
                    // close transition.
                    match_panel.PanelAnim4.SetBool("scale_open", false);
                    match_panel.PanelAnim4.SetBool("scale_close", true);
                }else
                {
                }
            }
        }

        /// <summary>
        /// Formats the notice text from TextKey and VarListInText once and sends it to each active
        /// MainPanel and BattlePanel; roulette news also goes to ZhuanPanPanel's LED delegates.
        /// </summary>
        private void OnLogicEvent_GotNotifyGameNotify(params object[] args)
        {
            NotifyGameNotifyMessage amsg = args[0] as NotifyGameNotifyMessage;
            EGameNotifyType notifytype = amsg.NotifyType;

            // A local try logs formatting or panel failures under its own code, so the outer catch
            // in OnLogicEvent never sees them.
            try
            {
                string real_str = MultiTextMgr.FormatStringByKey(amsg.TextKey, amsg.VarListInText.ToArray());
                UIBase uibase = SingletonView<UIMgr>.Instance.Get<MainPanel>();
                if (null != uibase && uibase.gameObject.activeSelf)
                {
                    MainPanel match_panel = uibase as MainPanel;
                    match_panel.MainPreInit(real_str, (int)notifytype);
                }
                
                UIBase uibase4 = SingletonView<UIMgr>.Instance.Get<BattlePanel>();
                if(null != uibase4 && uibase4.gameObject.activeSelf)
                {
                    BattlePanel battle_panel = uibase4 as BattlePanel;
                    battle_panel.BattlePreInit(real_str, (int)notifytype);
                }

                if(notifytype == EGameNotifyType.RouletteNews)
                {
                    LogHelper.InfoFormat("Get ack rrr op : notify.TextKey-*---- {0}, notify.VarListInText.ToArray()----- {1}.  ===================", amsg.TextKey, amsg.VarListInText.ToArray());
                    LogHelper.InfoFormat("大转盘------------------- {0}", real_str);
                    UIBase uibase_zzp = SingletonView<UIMgr>.Instance.Get<ZhuanPanPanel>();
                    if (null != uibase_zzp)
                    {
                        ZhuanPanPanel.AddLedTextDele.ExecuteCalls(real_str);
                    }
                }

            }
            catch(System.Exception ex)
            {
                LogHelper.Error("Exp389004 " + ex.ToString());
            }
        }

        /// <summary>
        /// Counts announce notifications since startup; only the first one can open NoticePanel on
        /// its own.
        /// </summary>
        private int mGetAnnounceCount = 0;

        private void OnLogicEvent_GotNotifyAnnounce(params object[] args)
        {
            NotifyAnnounceMessage amsg = args[0] as NotifyAnnounceMessage;

            var dv = LogicSingleton<ClientLogicCore>.Inst.announceDV;

            LogHelper.InfoFormat("Get notify announce : \n{0}", dv.ToString());

            var cur_state_id = LogicSingleton<ClientLogicCore>.Inst.StageMgr.lastStateID;

            // Tests the stage manager's lastStateID against "Battle"; outside that state only the
            // counter below changes.
            if (cur_state_id == "Battle")
            {
                UIBase uibase = SingletonView<UIMgr>.Instance.Get<NoticePanel>();
                if (null != uibase)
                {
                    NoticePanel noticepanel = uibase as NoticePanel;
                    noticepanel.LoadNoticeInfo();
                    // In the "Battle" state the notice info is reloaded each time, but the panel
                    // is shown only for the first announce ever received.
                    if(mGetAnnounceCount == 0)
                    {
                        SingletonView<UIMgr>.Instance.ShowUI<NoticePanel>();
                    }
                }
            }

            // Incremented in every state, so if the first announce arrives outside "Battle", later
            // announces in "Battle" never open the panel.
            mGetAnnounceCount++;
        }

        private void OnLogicEvent_GotAckGetItemInMail(params object[] args)
        {
            AckGetItemInMailMessage amsg = args[0] as AckGetItemInMailMessage;

            //获取附件
            UIBase uibase = SingletonView<UIMgr>.Instance.Get<MailPanel>();
            if(null != uibase)
            {
                // The mail panel delegates run only if MailPanel exists; the ack message itself is
                // not read.
                MailPanel.UpdateMsgData.ExecuteCalls();
            }
        }

        private void OnLogicEvent_GotNotifyPreShutdownMessage(object[] param_list)
        {
            NotifyPreShutdownMessage message = param_list[0] as NotifyPreShutdownMessage;

            // Gets the LED hint panel and creates it if it is missing, so the shutdown text is
            // shown even if the panel was never opened.
            VitalLEDHintPanel uibase = SingletonView<UIMgr>.Instance.Get<VitalLEDHintPanel>() as VitalLEDHintPanel;
            if (null == uibase)
            {
                uibase = SingletonView<UIMgr>.Instance.CreateUI<VitalLEDHintPanel>() as VitalLEDHintPanel;
            }

            uibase.SetTextShow(message.Text);
        }
        private void OnLogicEvent_GotNotifyPlayerStatistic(params object[] args)
        {
            // Statistics go to TestDataInfoScripts only on platforms other than iPhone and
            // Android.
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
                return;

            NotifyPlayerStatisticMessage nps = args[0] as NotifyPlayerStatisticMessage;
            var gb = LogicSingleton<ClientLogicCore>.Inst.GetLocalGameBoard();
            // Sends the message and the logic core's local game board to the delegates together.
            TestDataInfoScripts.UpdateMsgData.ExecuteCalls(nps, gb);
        }

        public bool IsSoundClose()
        {
            // A stored 1 means closed; a missing key reads the default 0 through the cache, which
            // means open.
            return 1 == PlayerPrefs_GetInt("SoundClose");
        }

        public bool IsMusicClose()
        {
            // Same rule as IsSoundClose, for the "MusicClose" key.
            return 1 == PlayerPrefs_GetInt("MusicClose");
        }

        /// <summary>
        /// Set once, in the field initializer, from the U3dLogger singleton, and given out through
        /// Logger.
        /// </summary>
        private U3dLogger mLogger = Singleton<U3dLogger>.Instance;
    }
}
