/*
 * Behaviour-tree action that waits a random whole number of seconds, drawn once at construction
 * from the shared blackboard random, subtracting each tick's elapsed milliseconds until the
 * countdown reaches zero.
 */
using ElnoNia;
using CyroZa;

namespace ElnoNia
{
    public class Action_WaitAfterGameOver : AIBTNodeAction
    {
        private long mCDMS = 0;

        public Action_WaitAfterGameOver(AIBehavioursTree tree, AIBTPrecondition precondition, int priority, CmpGameBoardAirBattle board)
            : base(tree, precondition, priority)
        {
            // mCDMS is still 0 here, so the draw always runs: e.g. Next() = 23 gives (3 + 1) *
            // 1000 = 4000 ms.
            if (mCDMS <= 0)
                mCDMS = (BlockAIBlackBoard.Instance.random.Next() % 10 + 1) * 1000;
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

            // The countdown isn't restored on enter, so the wait is spent once per node instance.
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
