/*
 * Runs the battle view stage. Enter caches the local room and game board, builds the room's view
 * object, starts music and picks the battle UI by game rule. Update then raises a loading bar
 * until the board reports its init done. For rules other than reward race, Enter also starts a
 * task that refreshes the warhead cooldown every second, and Exit stops all tasks, closes all UI
 * and turns audio off. A coroutine compares gold with the bet multiple and, after three low
 * readings in a row, shows a bankruptcy dialog whose button requests settlement. The abstract base
 * adds a scene-view getter that every stage shown here answers with null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using JALNEDOR;
using CyroZa;
using PWClientLogic;
using ElnoNia;


namespace View
{
    /// <summary>
    /// Base for view stages. Each subclass must supply GetSceneView, and every subclass shown
    /// returns null from it.
    /// </summary>
    public abstract class ViewStageBase: FSMState
    {
        public ViewStageBase(string id, FSMMachine control) : base(id, control, null)
        {
        }

        public abstract IObjView GetSceneView();
    }

    /// <summary>
    /// A state whose Enter, Exit and Update all do nothing.
    /// </summary>
    public class GameSubStageDummy : FSMState
    {
        public GameSubStageDummy(string id, FSMMachine control) : base(id, control, null)
        {
        }

        public override void Enter()
        {
        }

        public override void Exit()
        {
        }

        public override void Update(float dt)
        {
        }
    }

    public class ViewStageBattle : ViewStageBase
    {
        public ViewStageBattle(string id, FSMMachine control) : base(id, control)
        {
        }

        /// <summary>
        /// Resets the bar and caches mRoom and mGB before anything else, because Update reads mGB
        /// every frame to decide when loading ends.
        /// </summary>
        public override void Enter()
        {
            progressbar = false;
            // Overrides the field's initial 70, so in both branches the loading panel below first
            // shows 75.
            progressbatt = 75;
            mRoom = LogicSingleton<ClientLogicCore>.Inst.clientGameRoom.gameRoom;
            mGB = LogicSingleton<ClientLogicCore>.Inst.clientGameRoom.gameRoom.GetLocalGameBoard();

            // Builds the view object for the room's object through the environment's view factory.
            LogicSingleton<LogicCore>.Inst.Environment.GetObjViewFactory().CreateObjView(mRoom.Obj);

            // 播放背景音乐;
            if (Singleton<ClientEnv>.Instance.PlayerPrefs_GetInt("MusicClose", 0) == 0)
            {
                // Plays track 2 here, while the lobby stage uses track 1. It is skipped when the
                // "MusicClose" preference is nonzero.
                Launcher.Inst.mAudioSource.GetComponent<AudioManager>().SetBgAudio(2, true);
            }

            CmpGameBoardAirBattle _GB = LogicSingleton<ClientLogicCore>.Inst.clientGameRoom.gameRoom.GetLocalGameBoard();
            // Reward-race games use MatchBattlePanel. The warhead cooldown task and the shop and sign-in
            // setup run only for the other rules.
            if (_GB.gameRule == EGameRule.RewardRace)
            {
                SingletonView<UIMgr>.Instance.CloseUI<BattlePanel>(true);

                SingletonView<UIMgr>.Instance.CreateUI<MatchBattlePanel>();
            }
            else
            {
                // 等一下关闭;
                SingletonView<UIMgr>.Instance.CloseUI<UILoading>(true);
                
                BattlePanel _BattlePanel = SingletonView<UIMgr>.Instance.Get<BattlePanel>() as BattlePanel;
                // If the battle panel has not been created yet, the loading screen that was just
                // closed is shown again.
                if (null == _BattlePanel)
                {
                    SingletonView<UIMgr>.Instance.ShowUI<UILoading>();
                }

                //检查发弹头
                Singleton<TaskManager>.Instance.CreateTask(RefreshWarheadCD(), true);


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
            }
            // This runs for both rules. From here on, Update raises the value in steps of 15.
            SingletonView<UIMgr>.Instance.ShowLoadindPanel(true, progressbatt);
            progressbar = true;
        }

        public override void Exit()
        {
            
            SingletonView<UIMgr>.Instance.CloseAll();
            Launcher.Inst.mAudioSource.GetComponent<AudioManager>().SetOFfAudio();
            LED_Singleton<BattlePanelLEDController>.Instance.isScrolling = false;
            Singleton<TaskManager>.Instance.StopAllTask();
            UtilTools.CollectUnityAllData();
            
        }

        /// <summary>
        /// Adds 15 every 0.3 s, counted with Time.deltaTime rather than the dt argument. The panel
        /// is refreshed only once the value is at least 100 and the board's init is done. Example:
        /// 75 becomes 90 after 0.3 s and 105 after 0.6 s. If init is still pending, the value keeps
        /// rising (120, 135, ...), and the panel finally shows that value before progressbar is
        /// cleared.
        /// </summary>
        public override void Update(float dt)
        {
            if (progressbar)
            {
                Timer2 += Time.deltaTime;
                if (Timer2 > Time2)
                {

                    progressbatt = progressbatt+ 15;
                    if (progressbatt >= 100)
                    {
                        if (mGB.IsInitDone())
                        {
                            SingletonView<UIMgr>.Instance.ShowLoadindPanel(true, progressbatt);
                            progressbar = false;
                        }
                    }
                    Timer2 = 0;
                }
            }
            // Debug key C sends a fixed text with argument 1 to BattlePreInit, but only while the
            // battle panel exists and is active.
            if (Input.GetKeyDown(KeyCode.C))
            {
                string text = "当阳晓示，何以知归，诸见若尽，岂有他物。"; 
                MainPanel _MainPanel = SingletonView<UIMgr>.Instance.Get<MainPanel>() as MainPanel;
                if (null != _MainPanel)
                {
                }
                BattlePanel _BattlePanel = SingletonView<UIMgr>.Instance.Get<BattlePanel>() as BattlePanel;
                if (null != _BattlePanel && _BattlePanel.gameObject.activeSelf)
                {
                    _BattlePanel.BattlePreInit(text, 1);
                }
            }
        }

        public override IObjView GetSceneView()
        {
            return null;
        }


        /// <summary>
        /// 设置四角和中心点坐标
        /// </summary>
        void SetBasicValues()
        {
            // Derives the visible world rectangle for a camera looking along z. The viewport's
            // top-right corner at depth |z| gives xmax and ymax, and the minimums mirror it around
            // the camera position. Example: a camera at x = 2 with max.x = 7 gives xmin = -3 and a
            // width of 10.
            float xmin, xmax, ymin, ymax;
            Vector3 max = Camera.main.ViewportToWorldPoint(new Vector3(1, 1, Mathf.Abs(Camera.main.transform.position.z)));

            xmin = Camera.main.transform.position.x - (max.x - Camera.main.transform.position.x);
            xmax = max.x;
            ymax = max.y;
            ymin = Camera.main.transform.position.y - (max.y - Camera.main.transform.position.y);
            width = xmax - xmin;//宽度
            height = ymax - ymin;//高度
        }

        #region 底池为0时检测
        /// <summary>
        /// After a 3 s delay, checks once per second whether gold is below the board's bet
        /// multiple. Only seconds in which the battle panel exists count. A reading with enough
        /// gold resets the counter, while a missing panel neither adds to it nor resets it. Three
        /// low readings in a row, at the earliest at 3, 4 and 5 s, show the bankruptcy dialog and
        /// end the coroutine.
        /// </summary>
        public IEnumerator DetectionGoldZero()
        {
            int detected_count = 0;
            yield return new WaitForSeconds(3);
            while (true)
            {
                BattlePanel uiBattlePanel = SingletonView<UIMgr>.Instance.Get<BattlePanel>() as BattlePanel;
                if (null != uiBattlePanel)
                {
                    // 底池为0时检测;
                    CmpGameBoardAirBattle _GB = LogicSingleton<ClientLogicCore>.Inst.clientGameRoom.gameRoom.GetLocalGameBoard();
                    long cLong = LogicSingleton<ClientLogicCore>.Inst.GetGold();
                    if (cLong < _GB.betMultiple)
                    {
                        detected_count += 1;
                        if (detected_count >= 3)
                        {
                            OnLogicEvent_loserClose();
                            break;
                        }
                    }
                    else
                    {
                        detected_count = 0;
                    }
                }
                yield return new WaitForSeconds(1);
            }
        }
        #endregion

        #region 设置弹头CD
        /// <summary>
        /// Waits 3 s, then calls SetWarheadCD on the battle panel once per second whenever the
        /// panel exists. The loop never ends by itself; StopAllTask in Exit ends it.
        /// </summary>
        IEnumerator RefreshWarheadCD()
        {
            yield return new WaitForSeconds(3);
            while (true)
            {
                BattlePanel uiBattlePanel = SingletonView<UIMgr>.Instance.Get<BattlePanel>() as BattlePanel;
                if (null != uiBattlePanel)
                {
                    uiBattlePanel.SetWarheadCD();
                }
                yield return new WaitForSeconds(1);
            }
        }
        #endregion

        #region 点击确定"退出"按钮处理
        /// <summary>
        /// Shows a one-button tip with localized text, and its button calls BtnHandler_loserClose.
        /// </summary>
        private void OnLogicEvent_loserClose()
        {
            //******文本******** 您本轮破产 - 点击后将无法上分，请退出再选择房间 或进行充值 - 底部单按钮 - 确定;
            string _strText = MultiTextMgr.FormatStringByKey("BattleTipsPanel1_03");
            PointerClickListener.VoidDelegate _dele1 = BtnHandler_loserClose;
            TipsManagerPanel.BoxTipText("CommonPanel_0001", _strText, TipsManagerPanel.ButtonNumType.UseOneButton, false, _dele1);

        }

        /// <summary>
        /// Acts only while the battle panel exists. It first fires the settlement-panel listeners
        /// and then asks the logic core to end the battle with the tag "OnButtonS3".
        /// </summary>
        private void BtnHandler_loserClose(GameObject go)
        {
            BattlePanel uiBattlePanel = SingletonView<UIMgr>.Instance.Get<BattlePanel>() as BattlePanel;
            if (null != uiBattlePanel)
            {
                // 切换到结算面板的监听;
                BattlePanel.UpdateSettlementPanelDele.ExecuteCalls();


                // 申请结算;
                LogicSingleton<ClientLogicCore>.Inst.ReqEndBattle("OnButtonS3");
            }
        }
        #endregion

        // 游戏内子 FSM.
        private const int GAME_SUB_FSM_ID = 9000;

        private TaskManager.Task mCheckTask;
        private CmpGameRoom mRoom;
        private CmpGameBoardAirBattle mGB;

        private bool        mLoadingShowDone;
        private float       mElapseSecForAnim;
        /// <summary>
        /// True while Update raises the loading bar. It is set at the end of Enter and cleared once
        /// the bar is at or above 100 and the board is initialized.
        /// </summary>
        private bool        progressbar;
        /// <summary>
        /// Loading bar value in percent. Enter sets it to 75 before it is used.
        /// </summary>
        private int         progressbatt = 70;
        /// <summary>
        /// Seconds accumulated since the last bar step, reset to 0 after each step.
        /// </summary>
        private float       Timer2;           
        /// <summary>
        /// Interval in seconds between bar steps.
        /// </summary>
        private float       Time2 = 0.3f;
        float width;
        float height;
    }
}
