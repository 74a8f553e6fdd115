/*
 * Runs one current state out of a set registered by string id. Every change goes through
 * DoChangeState: the current state's CheckTransform may refuse it; otherwise the old state gets
 * PreStateExit, Exit and PostStateExit, and the new one gets PreStateEnter, Enter and
 * PostStateEnter. A delayed change only stores the id. ApplyPending runs at the start of both
 * UpdateMachine and TickMachine, and it carries out that stored change or falls back to the
 * default state. UpdateMachine can also drive TickMachine at a fixed interval out of the frame
 * time.
 */
using System;
using System.Collections.Generic;

namespace CyroZa
{
    /// <summary>
    /// One state of an FSMMachine, known by its string id.
    /// </summary>
    public class FSMState
    {
        /// <summary>
        /// Set once in the constructor. AddState uses it as the dictionary key, so renaming it
        /// after registration would not re-key the state.
        /// </summary>
        protected string mID;
        public FSMMachine myFSM { get; private set; }

        public FSMState(string id, FSMMachine control, object owner = null)
        {
            mID = id;
            myFSM = control;
        }

        public string GetID() { return mID; }

        // Asked before leaving this state for des_state; false keeps the machine here.
        public virtual bool CheckTransform(string des_state) { return true; }
        public virtual void Enter() { }
        public virtual void Exit() { }
        public virtual void Tick(long elapse_ms) { }
        public virtual void Update(float dt) { }
    }

    /// <summary>
    /// State machine over string ids. A change asked with delay takes effect at the next
    /// UpdateMachine/TickMachine; the default state is entered there too when nothing else was.
    /// </summary>
    public class FSMMachine
    {
        public enum eOwnerType { Unit }

        protected bool mChangeStateLog = false;
        bool mDebugMode;
        /// <summary>
        /// Keyed by GetID at the time of AddState. Adding a second state with the same id replaces
        /// the first.
        /// </summary>
        Dictionary<string, FSMState> mStates = new Dictionary<string, FSMState>();
        FSMState mCurState;
        string mDefaultStateID;
        /// <summary>
        /// Holds only one id. A second delayed ChangeState before the next update overwrites the
        /// first, so only the latest request is carried out.
        /// </summary>
        string mPendingStateID;
        // with an interval, UpdateMachine ticks the current state once for each interval elapsed
        float mTickIntervalSec;
        /// <summary>
        /// Time left over between updates. For example, with an interval of 0.1 and dt 0.25,
        /// UpdateMachine runs two ticks of 100 ms and keeps 0.05 for the next call.
        /// </summary>
        float mTickAccSec;

        /// <summary>
        /// Written only when an existing state exits inside DoChangeState. It stays "" until the
        /// first change away from a state, and ReenterCurrentState leaves it alone.
        /// </summary>
        public string lastStateID { get; private set; }

        public FSMMachine(float tick_interval_sec = 0, int owner_type = 0, bool debug = false)
        {
            mDebugMode = debug;
            mTickIntervalSec = tick_interval_sec;
            lastStateID = "";
        }

        /// <summary>
        /// Both overloads build a machine with no tick interval, so UpdateMachine never ticks on
        /// its own.
        /// </summary>
        public FSMMachine(int owner_type, bool debug) : this(0, owner_type, debug) { }

        public FSMMachine(eOwnerType owner_type, bool debug) : this(0, (int)owner_type, debug) { }

        public void SetDebugMode(bool debug) { mDebugMode = debug; }

        public void AddState(FSMState state)
        {
            mStates[state.GetID()] = state;
        }

        public FSMState GetState(string id)
        {
            FSMState st;
            // TryGetValue leaves st null for an unknown id, so callers get null instead of an
            // exception.
            mStates.TryGetValue(id, out st);
            return st;
        }

        public FSMState GetCurrentState() { return mCurState; }

        public string GetCurrentStateID() { return mCurState == null ? "" : mCurState.GetID(); }

        public void SetDefaultState(string id) { mDefaultStateID = id; }

        // No state here starts enter tasks of its own.
        public int GetEnterCoTaskCount() { return 0; }

        public virtual void ChangeState(string state, bool delay = true)
        {
            // With delay, Exit and Enter run later, inside the next UpdateMachine or TickMachine.
            // Without delay, they run before this call returns.
            if (delay)
                mPendingStateID = state;
            else
                DoChangeState(state);
        }

        /// <summary>
        /// Runs the exit and enter steps on the same state. It skips CheckTransform and does not
        /// touch lastStateID. It does nothing when no state has been entered yet.
        /// </summary>
        public void ReenterCurrentState(object param)
        {
            if (mCurState == null) return;
            string id = mCurState.GetID();
            PreStateExit(id);
            mCurState.Exit();
            PostStateExit(id);
            PreStateEnter(id);
            mCurState.Enter();
            PostStateEnter(id);
        }

        void DoChangeState(string state)
        {
            FSMState next = GetState(state);
            // An unknown id drops the change and leaves the current state running. When the id
            // came from the pending slot, ApplyPending has already cleared it, so the change is
            // not retried.
            if (next == null)
            {
                if (mDebugMode) LogHelper.ErrorFormat("FSM : no state '{0}'.", state);
                return;
            }
            if (mCurState != null)
            {
                // A refusal leaves the current state, lastStateID and the hooks untouched.
                if (!mCurState.CheckTransform(state))
                {
                    if (mDebugMode) LogHelper.InfoFormat("FSM : '{0}' refuses change to '{1}'.", mCurState.GetID(), state);
                    return;
                }
                string cur = mCurState.GetID();
                PreStateExit(cur);
                mCurState.Exit();
                // Assigned after Exit but before PostStateExit, so PostStateExit already sees the
                // leaving state as lastStateID.
                lastStateID = cur;
                PostStateExit(cur);
            }
            if (mChangeStateLog) LogHelper.InfoFormat("FSM : '{0}' -> '{1}'.", lastStateID, state);
            // Assigned before PreStateEnter, so the enter hooks and Enter see the new state
            // through GetCurrentState.
            mCurState = next;
            PreStateEnter(state);
            next.Enter();
            PostStateEnter(state);
        }

        void ApplyPending()
        {
            // The default is used only while no state is current and nothing is pending. If the
            // default id is unknown, it is tried again on every update.
            if (mPendingStateID == null && mCurState == null && mDefaultStateID != null)
                mPendingStateID = mDefaultStateID;
            if (mPendingStateID == null) return;
            string id = mPendingStateID;
            // Cleared before DoChangeState runs. A delayed ChangeState made from inside Exit or
            // Enter therefore sets a fresh pending id, which is taken at the next update instead
            // of being wiped.
            mPendingStateID = null;
            DoChangeState(id);
        }

        public virtual void UpdateMachine(float dt)
        {
            ApplyPending();
            if (mCurState != null) mCurState.Update(dt);
            // An interval of zero or less turns off the fixed ticks. TickMachine must then be
            // called directly.
            if (mTickIntervalSec <= 0) return;
            mTickAccSec += dt;
            while (mTickAccSec >= mTickIntervalSec)
            {
                mTickAccSec -= mTickIntervalSec;
                // The milliseconds are truncated, so an interval of 0.0333 s gives ticks of 33 ms.
                // Each call also runs ApplyPending, so a delayed change asked in Update takes
                // effect before the tick.
                TickMachine((long)(mTickIntervalSec * 1000));
            }
        }

        public void TickMachine(long elapse_ms)
        {
            ApplyPending();
            if (mCurState != null) mCurState.Tick(elapse_ms);
        }

        /// <summary>
        /// Empty hooks for subclasses. They run around every Enter and Exit, including the ones
        /// from ReenterCurrentState.
        /// </summary>
        public virtual void PreStateEnter(string state) { }
        public virtual void PostStateEnter(string state) { }
        public virtual void PreStateExit(string state) { }
        public virtual void PostStateExit(string state) { }
    }
}
