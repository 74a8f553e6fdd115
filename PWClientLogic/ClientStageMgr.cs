/*
 * Finite-state machine for the client's top-level stages. Init registers seven stages and makes
 * Start the default. The enter and exit hooks log when SceneLoad is on, forward to the client
 * Environment and record the last stage exited. A change to the current stage is ignored, and at
 * most one delayed change is kept; UpdateMachine counts it down and fires it before the base
 * update runs.
 */
using JALNEDOR;
using ElnoNia;
using CyroZa;
using System;
using GarteVik;

namespace PWClientLogic
{
    public class ClientStageMgr : CyroZa.FSMMachine
    {
        public LogicStageStart mLogicStageStart { get; private set; }

        public LogicStageLogin mLogicStageLogin { get; private set; }

        public LogicStageLobby mLogicStageLobby { get; private set; }

        public LogicStageBattle mLogicStageGame { get; private set; }

        public LogicStageCatchCat mLogicStageCatchCat { get; private set; }

        public LogicStageB2B mLogicStageB2B { get; private set; }

        public LogicStageSearchOppo mLogicStageSearchOppo { get; private set; }

        public ClientStageMgr(float tick_interval_sec)
            : base(tick_interval_sec, 0, false)
        {
        }

        /// <summary>
        /// Must run before any ChangeState, because the stages are registered only here.
        /// </summary>
        public int Init()
        {
            this.mChangeStateLog = LogicSingleton<DebugConfig>.Inst.FSMLog;

            this.SetDebugMode(true);

            this.mLogicStageStart = new LogicStageStart(this);
            this.AddState(this.mLogicStageStart);

            this.mLogicStageLogin = new LogicStageLogin(this);
            this.AddState(this.mLogicStageLogin);

            this.mLogicStageLobby = new LogicStageLobby(this);
            this.AddState(this.mLogicStageLobby);

            this.mLogicStageGame = new LogicStageBattle(this);
            this.AddState(this.mLogicStageGame);

            this.mLogicStageCatchCat = new LogicStageCatchCat(this);
            this.AddState(this.mLogicStageCatchCat);

            this.mLogicStageB2B = new LogicStageB2B(this);
            this.AddState(this.mLogicStageB2B);

            this.mLogicStageSearchOppo = new LogicStageSearchOppo(this);
            this.AddState(this.mLogicStageSearchOppo);

            this.SetDefaultState(LogicStageStart.StateId);

            return 0;
        }

        /// <summary>
        /// Exits the current stage without entering another one, and does nothing when no stage is
        /// active.
        /// </summary>
        public int Exit()
        {
            CyroZa.FSMState cur_state = this.GetCurrentState();

            if (null != cur_state)
                cur_state.Exit();

            return 0;
        }

        /// <summary>
        /// Returns false for every name, so a change to the current stage never re-enters it.
        /// </summary>
        static public bool IsStageAllowedReEnter(string stage_name)
        {
            return false;
        }
 
        public override void PreStateEnter(string state)
        {
            if (LogicSingleton<DebugConfig>.Inst.SceneLoad)
                LogHelper.Inst.Log.InfoFormat("Pre state enter : {0}  +  +  +  +", state);
        }

        public override void PostStateEnter(string state)
        {
            if (LogicSingleton<DebugConfig>.Inst.SceneLoad)
                LogHelper.Inst.Log.InfoFormat("Pos state enter : {0}   +  +  +  +  +  +  +  +  +  +  +  +  +  +  +", state);

            // Stage enter and exit notices reach the Environment only through these overrides.
            LogicSingleton<ClientLogicCore>.Inst.Environment.PostStageEnter(state);
        }

        public override void PreStateExit(string state)
        {
            if (LogicSingleton<DebugConfig>.Inst.SceneLoad)
                LogHelper.Inst.Log.InfoFormat("Pre state exit exit exit: {0}  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -  -", state);

            LogicSingleton<ClientLogicCore>.Inst.Environment.PreStageExit(state);
        }

        public override void PostStateExit(string state)
        {
            if (LogicSingleton<DebugConfig>.Inst.SceneLoad)
                LogHelper.Inst.Log.InfoFormat("Set last state id to : {0}.", state);

            // Holds the stage just left; GetLastStateId returns it, and it is empty until the
            // first exit.
            mLastStateId = state;
        }

        public string GetLastStateId()
        {
            return mLastStateId;
        }

        private string mLastStateId = "";
  
        public class DelayTaskChangeStage
        {
            public float mCDSec;

            public string mTargetStageName;

            public DelayTaskChangeStage(float cd_sec, string stage_name)
            {
                mCDSec = cd_sec;
                mTargetStageName = stage_name;
            }
        }

        private ListEx<DelayTaskChangeStage> mDelayTaskList = new ListEx<DelayTaskChangeStage>();

        /// <summary>
        /// Replaces any pending delayed change, so only the latest request survives.
        /// </summary>
        public int AddDelayChangeTask(float delay_sec, string state)
        {
            if (mDelayTaskList.Count > 0)
                mDelayTaskList.Clear();

            mDelayTaskList.Add(new DelayTaskChangeStage(delay_sec, state));

            return 0;
        }

        public override void ChangeState(string state, bool delay = true)
        {
            if (LogicSingleton<DebugConfig>.Inst.VitalLog)
                LogHelper.Inst.Log.InfoFormat("Client stage mgr : Change to '{0}', delay {1}.  C  C  C  C  C  C  C  C  C  C  C  C", state, delay);

            ChangeStateAux(state, delay);
        }

        private void ChangeStateAux(string state, bool delay = true, bool add_delay_task_for_reenter = true)
        {
            string cur_name = GetCurrentStateID();

            // A request for the current stage returns here without reaching the base machine.
            if (cur_name == state)
            {
                if (IsStageAllowedReEnter(GetCurrentStateID()))
                {
                    this.ReenterCurrentState(null);
                    return;
                }

                return;
            }

            base.ChangeState(state, delay);
        }

        public override void UpdateMachine(float dt)
        {
            try
            {
                bool any_delay_task_return = false;
                foreach (DelayTaskChangeStage dly_task in mDelayTaskList)
                {
                    // Counts down in seconds. For example, a 0.5 s task updated with dt 0.2 drops
                    // to 0.3, then 0.1, then -0.1, and fires on the third update.
                    dly_task.mCDSec -= dt;

                    if (dly_task.mCDSec <= 0)
                    {
                        any_delay_task_return = true;
                        // A fired task changes stage with delay set to false; the list is cleared
                        // after the loop rather than inside it.
                        ChangeStateAux(dly_task.mTargetStageName, false, false);
                    }
                }

                if (any_delay_task_return)
                    mDelayTaskList.Clear();

                LogicSingleton<ClientLogicCore>.Inst.Environment.OnStageUpdate(dt);
            }
            catch (Exception e)
            {
                // A failing delayed change or stage update is logged, and the base machine still
                // updates below.
                LogHelper.ErrorFormat("Exp38309882 Client-Stage-Mgr update failed ! " + e.ToString());
            }

            base.UpdateMachine(dt);
        }
    }
}
