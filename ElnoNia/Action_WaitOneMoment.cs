/*
 * Behaviour-tree action that pauses for a short random delay picked once at construction, then
 * counts it down with each tick's elapsed milliseconds and reports Accomplished at zero or below.
 */
using ElnoNia;
using CyroZa;

namespace ElnoNia
{
    /// <summary>
    /// 等一小会儿～
    /// </summary>
    public class Action_WaitOneMoment : AIBTNodeAction
    {
        private long mCDMS = 0;

        /// <summary>
        /// The delay is (Next() % 5) * 100 ms, e.g. Next() = 12 gives 200 ms; a draw of 0 ms ends
        /// on the first tick.
        /// </summary>
        public Action_WaitOneMoment(AIBehavioursTree tree, AIBTPrecondition precondition, int priority, CmpGameBoardAirBattle board, long max_cdms)
            : base(tree, precondition, priority)
        {
            // init random ....
            if (mCDMS <= 0)
                mCDMS = (BlockAIBlackBoard.Instance.random.Next() % 5) * 100;
        }

        public override string GetName()
        {
            return GetSimpleNameOfClass(this);
        }

        protected override void ActionEnter()
        {
        }

        protected override void ActionExit()
        {
        }

        protected override AIBTResult ActionTick(long elapse_ms)
        {
            if (NeedSkipMe()) return AIBTResult.Accomplished;

            mCDMS -= elapse_ms;
            if (mCDMS <= 0)
            {
                return AIBTResult.Accomplished;
            }

            return AIBTResult.Continue;
        }

        private bool NeedSkipMe()
        {
            return false;
        }
    }
}
