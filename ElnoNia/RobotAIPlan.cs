namespace ElnoNia
{
    /// <summary>
    /// Base class for the plans that RobotAIPlanMgr runs in sequence. It holds the plan's state, a
    /// freeze countdown in milliseconds and the owning manager, and it provides virtual hooks that
    /// the manager calls: OnPush when queued, OnEnter when started, OnUpdate each frame, OnExit
    /// when ended, and OnLogicEvent for events. Switching to PreReady arms a 3000 ms countdown,
    /// which the manager decreases until the plan becomes Ready.
    /// </summary>
    public class RobotAIPlan
    {
        private long mFrozenTotMS;
        public long FrozenTotMS { get { return mFrozenTotMS; } }
        public void SetFrozenTotMS(long v) { mFrozenTotMS = v; }

        private RobotAIPlanState mState = RobotAIPlanState.Ready;
        public RobotAIPlanState State { get { return mState; } }
        public void SetState(RobotAIPlanState state)
        {
            mState = state;
            // Only PreReady resets the countdown, so a value set with SetFrozenTotMS before
            // SetState(PreReady) is overwritten.
            if (RobotAIPlanState.PreReady == mState)
            {
                // default max 3 seconds to wait.
                mFrozenTotMS = 3000;
            }
        }

        protected int mLastDebugNumber;
        public int LastDebugNumber
        {
            get
            {
                return mLastDebugNumber;
            }
        }

        private RobotAIPlanMgr mMgr;
        protected RobotAIPlanMgr Mgr
        {
            get
            {
                return mMgr;
            }
        }
        public RobotAIPlan(RobotAIPlanMgr mgr)
        {
            mMgr = mgr;
        }
        public virtual string GetName()
        {
            // This is the full type name including the namespace, which GetPlanByName and
            // FindPlanByName compare against.
            return GetType().ToString();
        }
        public virtual void OnPush()
        {
        }
        public virtual void OnEnter()
        {
        }
        public virtual RobotAIPlanState OnUpdate(long elapse_ms)
        {
            // Returning Ended makes the manager call OnExit and mark the plan Ended; the base plan
            // never ends on its own.
            return RobotAIPlanState.Running;
        }
        public virtual void OnExit()
        {
        }
        public virtual void OnLogicEvent(int event_id, object[] args)
        {
        }
    }

    /// <summary>
    /// Skeleton plan whose OnUpdate keeps it Running until the manager ends it.
    /// </summary>
    public class RobotAIPlan_XXX : RobotAIPlan
    {
        public RobotAIPlan_XXX(RobotAIPlanMgr mgr, long my_param)
            : base(mgr)
        {
        }
        public override void OnPush()
        {
        }
        public override void OnEnter()
        {
        }
        public override RobotAIPlanState OnUpdate(long elapse_ms)
        {
            return RobotAIPlanState.Running;
        }
        public override void OnExit()
        {
        }
        public override void OnLogicEvent(int event_id, object[] args)
        {
        }
    }
}
