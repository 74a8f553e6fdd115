/*
 * Room-level view for an air battle. InitView takes the room's local board, has the object view
 * factory build that board's view, and opens the UIBattleOp and BattlePanel UIs. DeInitView
 * reverses this through the same factory and closes both UIs. The only event handled is
 * GetGameResult, which opens the settlement UI that matches the board's game rule.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using CyroZa;
using PWClientLogic;
using ElnoNia;
using JALNEDOR;

namespace View
{
    public class ViewGameRoom : IObjView
    {
        /// <summary>
        /// Room logic component read in InitView.
        /// </summary>
        private CmpGameRoom mGameRoom;
        /// <summary>
        /// Local board cast to the air-battle type. DeInitView needs it to destroy the board view.
        /// </summary>
        private CmpGameBoardAirBattle mCurGB;
        /// <summary>
        /// Board view returned by the factory, cast to ViewGameBoardAirBattle. It is null if the
        /// factory returns another type.
        /// </summary>
        private ViewGameBoardAirBattle mCurGBView;

        public ViewGameRoom()
        {}
        #region 实现IObjView接口

        public bool IsVisible() => true;
        public void SetVisible(bool visible){}

        public void InitView(LogicObj lo)
        {
            try
            {
                mGameRoom = lo.GetCmp<CmpGameRoom>();
                // If the local board is not a CmpGameBoardAirBattle, the cast gives null and the
                // next line throws. The exception is logged below, and neither UI is opened.
                mCurGB = mGameRoom.GetLocalGameBoard() as CmpGameBoardAirBattle;

                mCurGBView = Singleton<ClientEnv>.Instance.GetObjViewFactory().CreateObjView(mCurGB.Obj) as ViewGameBoardAirBattle;
                
                SingletonView<UIMgr>.Instance.CreateUI<UIBattleOp>(true);
                SingletonView<UIMgr>.Instance.CreateUI<BattlePanel>(true);
            }
            catch (Exception exp)
            {
                LogHelper.Error(exp.ToString());
            }
        }

        public void DeInitView()
        {
            // The board view is destroyed through the factory from the board's Obj, which mirrors
            // how InitView created it.
            Singleton<ClientEnv>.Instance.GetObjViewFactory().DestroyObjView(mCurGB.Obj);
            SingletonView<UIMgr>.Instance.CloseUI<UIBattleOp>(true);
            SingletonView<UIMgr>.Instance.CloseUI<BattlePanel>(true);
        }

        public void Refresh(){}
        public void SetDirection(Vector3 dir){}
        public void SetPosition(Vector3 pos){}
        public Transform GetTransform(){ return null; }
        public GameObject GetGameObject(){ return null; }
        
        public void OnLogicEvent(int event_id, params object[] args)
        {
            var e = (EGameEvent)event_id;
            switch (e)
            {
            case EGameEvent.GetGameResult:
                {
                    // GetGameResult packs four arguments: an EGameResult, a ulong winner role id,
                    // an int board index and a RecordEventGameResult. The unboxing casts need
                    // exactly these boxed types.
                    var res = (EGameResult)args[0];
                    ulong winner_role_id = (ulong)args[1];
                    int winner_bid = (int)args[2];
                    var re = args[3] as RecordEventGameResult;
                    Handle_GetGameResult(res, winner_role_id, winner_bid, re);
                    break;
                }
            }
        }

        /// <summary>
        /// Forwards the countdown in milliseconds to PlayPreGameStartAnimImp, whose body is empty.
        /// </summary>
        private void Handle_PlayPreGameStartAnim(long cdms)
        {
            PlayPreGameStartAnimImp(cdms);
        }

        private void Handle_GetGameResult(EGameResult result, ulong winner_role_id, int winner_index, RecordEventGameResult re)
        {
            // Compares the winner with the current role id. The result is used only in the log
            // line below.
            bool is_winner = winner_role_id == LogicSingleton<ClientLogicCore>.Inst.curRoleId;

            // The accumulated points are used only in the non-reward-race branch.
            long acc = re.GetAccPoint;
            var cmpRoom = LogicSingleton<ClientLogicCore>.Inst.clientGameRoom.gameRoom;
            CmpGameBoardAirBattle cmpGameBoardAir = cmpRoom.GetLocalGameBoard() as CmpGameBoardAirBattle;
            // The rule comes from the local board reached through ClientLogicCore, not from the
            // mGameRoom field.
            var game_rule = cmpGameBoardAir.gameRule;

            // Reward-race games show the match settlement panel with the room state, while every
            // other rule passes the accumulated points to the battle panel.
            if (game_rule == EGameRule.RewardRace)
            {
                var ui = SingletonView<UIMgr>.Instance.Get<MatchBattlePanel>();
                if (ui != null)
                {
                    var panel = ui as MatchBattlePanel;
                    var tempMsg = LogicSingleton<ClientLogicCore>.Inst.rewardRaceRoomState;
                    // Hands the room state held on ClientLogicCore to MatchManager before the
                    // settlement panel is shown.
                    MatchManager.Instance.GetPlayerSettlementInfo(tempMsg);
                    GameDefine.SetActiveSafe(panel.SettlementPanel, true);

                    // Setting scale_open to true and scale_close to false drives the panel's
                    // Animator into its opening state.
                    var anim = panel.SettlementPanel.GetComponent<Animator>();
                    anim.SetBool("scale_open", true);
                    anim.SetBool("scale_close", false);
                }
            }
            else
            {
                var ui = SingletonView<UIMgr>.Instance.Get<BattlePanel>();
                if (ui != null)
                {
                    // Broadcasts the accumulated points through the battle panel's settlement
                    // delegate, only while that panel exists.
                    BattlePanel.UpdateSettlementPanelDele.ExecuteCalls(acc);
                }
            }

            // This log is written only when VitalLog is set.
            if (LogicSingleton<DebugConfig>.Inst.VitalLog)
            {
                LogHelper.InfoFormat("View : Get game result : winner role {0}, bd index {1}. is winner {2}. rule {3}. re '{4}'. WWWWWWWWWWWWWWWWWW",
                                      winner_role_id, winner_index, is_winner, game_rule, re);
            }
        }

        /// <summary>
        /// Leaves the battle for the stage that the Battle stage names as its destination. When
        /// that name is null or empty, it goes to Lobby.
        /// </summary>
        private void GameResultWndOnBtnOk(GameObject go)
        {
            // Assumes the "Battle" state is a LogicStageBattle. Any other type gives null from the
            // cast.
            var battleState = LogicSingleton<ClientLogicCore>.Inst.StageMgr.GetState("Battle") as LogicStageBattle;
            if (string.IsNullOrEmpty(battleState.mDesStageAfterBattle))
            {
                LogicSingleton<ClientLogicCore>.Inst.ChangeStage("Lobby");
            }
            else
            {
                LogicSingleton<ClientLogicCore>.Inst.ChangeStage(battleState.mDesStageAfterBattle);
            }
        }

        private void PlayPreGameStartAnimImp(long cdms)
        {
        }

        /// <summary>
        /// Has no body, so the residual seconds are ignored.
        /// </summary>
        public void SetResidulaSec(int residual_sec)
        {
        }
        #endregion

        private static readonly Color[] TimeBgColor = new Color[]{new Color(47,47,47), new Color(192,132,0), new Color(188,68,68)};
    }
}
