/*
 * Runs the lobby stage, which here only checks balances after a battle. Enter records which state
 * the machine came from and when it entered. About three seconds later, Tick runs the comparison
 * once. The comparison logs an error for each of gold, coupon and bomb whose current
 * ClientLogicCore value differs from the snapshot that LogicStageBattle.Exit stored.
 */
using JALNEDOR;
using JALNEDOR.Base;
using JALNEDOR.Unity;
using ElnoNia;
using CyroZa;
using System;

namespace PWClientLogic {
    public class LogicStageLobby : FSMState
    {
        public const string StateId = "Lobby";
        public string ReqFirstUI = "";

        //Debug
        string mLastStateId = "";
        //Debug
        DateTime mEnterTime = DateTime.MinValue;

        long mTickCount = 0;

        public LogicStageLobby(FSMMachine control)
            : base(StateId, control, null)
        {

        }

        public override void Enter()
        {
            mLastStateId = base.myFSM.lastStateID;
            mEnterTime = DateTime.Now;
        }

        public override void Exit()
        {
            ReqFirstUI = "";
        }

        public override void Tick(long elapse_ms)
        {
            mTickCount++;

            // Setting the time to MaxValue makes the difference negative, so the check fires only
            // once per visit, until Enter resets the time.
            if ((DateTime.Now - mEnterTime).TotalSeconds > 3) {
                mEnterTime = DateTime.MaxValue;
                CompareLastPropertyInBattle();
            }
        }
        void CompareLastPropertyInBattle()
        {
            // Runs only when the lobby was entered from Battle. Slot 2 is skipped, matching the
            // slots the battle stage writes.
            if (mLastStateId == ClientStageName.Battle)
            {
                ClientLogicCore logic = LogicSingleton<ClientLogicCore>.Inst;
                long[] last_prop_exit = LogicSingleton<ClientLogicCore>.Inst.mLastPropertyOnExitBattle;
                if (last_prop_exit[0] != logic.GetGold())
                {
                    LogHelper.ErrorFormat("Exp38209382 Gold {0} >> {1}.", last_prop_exit[0], logic.GetGold());
                }
                if (last_prop_exit[1] != logic.GetCoupon())
                {
                    LogHelper.ErrorFormat("Exp38209382 Coupon {0} >> {1}.", last_prop_exit[1], logic.GetCoupon());
                }
                if (last_prop_exit[3] != logic.GetBomb())
                {
                    LogHelper.ErrorFormat("Exp38209382 Bomb {0} >> {1}.", last_prop_exit[3], logic.GetBomb());
                }
            }
        }
    }
}
