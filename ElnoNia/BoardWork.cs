/*
 * Timed units of board work. BoardWork counts a millisecond cooldown down from its starting
 * maximum on each Update and then calls the subclass hook, while Init and Dispose are routed to
 * OnStartWork and PreDispose. Both subclasses here set done once the cooldown is used up.
 */
using System;
using IntMath;

namespace ElnoNia
{
    public abstract class BoardWork : IDisposable
    {
        public abstract EBoardWorkType GetBoardWorkType();
        long mStartDelayMS = 0;
        public long startDelayMS { get { return mStartDelayMS; } }
        public void setStartDelayMS(long ms) { mStartDelayMS = ms; }

        protected int mTick;
        public int tick { get { return mTick; } }
        protected long mCDMSMax;
        public long cdmsMax { get { return mCDMSMax; } }
        protected long mCDMS;
        public long cdms { get { return mCDMS; } }
        protected bool mDone;
        public bool done { get { return mDone; } }

        public BoardWork(int tick, long cdms_max)
        {
            mTick = tick;
            mCDMSMax = cdms_max;
            mCDMS = cdms_max;
            mDone = false;
        }


        public void Dispose()
        {
            PreDispose();
        }

        public void Init()
        {
            OnStartWork();
        }

        public void Update(long elapse_ms)
        {
            // The cooldown drops only while it is positive, so it can overshoot below zero once
            // and then stays there. Example: 100 with an elapse of 150 becomes -50 and is left at
            // -50 afterwards.
            if (mCDMS > 0)
                mCDMS -= elapse_ms;
            // The hook runs after the decrement, so a subclass sees the cooldown already reduced
            // by this frame.
            OnUpdate(elapse_ms);
        }

        protected virtual void OnStartWork(){}

        protected virtual void OnUpdate(long elapse_ms) { }

        protected virtual void PreDispose(){}

    }


    public class BoardWorkEliminateGraph : BoardWork
    {
        CmpGameBoardAirBattle mGB;
        XXLGraph mGraph;

        public static int ValidEliminateGraphCheck(CmpGameBoardAirBattle gb, XXLGraph graph)
        {
            // Returns 0 for every graph and board.
            return 0;
        }

        public BoardWorkEliminateGraph(int tick, long cdms, CmpGameBoardAirBattle gb, XXLGraph graph)
            : base(tick, cdms)
        {
            mGB = gb;
            mGraph = graph;
        }

        public override EBoardWorkType GetBoardWorkType()
        {
            return EBoardWorkType.EliminateEle;
        }

        protected override void OnStartWork()
        {
        }

        protected override void OnUpdate(long elapse_ms)
        {
            // Marks done on the first Update whose decrement reaches zero. With 300 and updates of
            // 100, the third call marks it done; a maximum of 0 finishes on the first call.
            if (mCDMS <= 0)
                mDone = true;

        }

        protected override void PreDispose()
        {
        }
    }

    public class BoardWorkWaitAnim : BoardWork
    {
        CmpGameBoardAirBattle mGB;

        public BoardWorkWaitAnim(int tick, long cdms_max, CmpGameBoardAirBattle gb)
            : base(tick, cdms_max)
        {
            mGB = gb;
        }

        public override EBoardWorkType GetBoardWorkType()
        {
            return EBoardWorkType.WaitAnim;
        }

        protected override void OnStartWork()
        {
        }

        protected override void OnUpdate(long elapse_ms)
        {
            // Follows the same rule as BoardWorkEliminateGraph: done once the cooldown is at or
            // below zero after the decrement.
            if (mCDMS <= 0)
                mDone = true;
        }

        protected override void PreDispose()
        {
        }
    }


}
