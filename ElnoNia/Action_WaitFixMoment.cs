/*
 * Behaviour-tree action that waits a fixed number of milliseconds given at construction, counting
 * down by each tick's elapsed time and then reporting Accomplished; with EnterBattleLog set,
 * entering logs the board index.
 */
using ElnoNia;
using CyroZa;

namespace ElnoNia
{
    public class Action_WaitFixMoment : AIBTNodeAction
    {
        private CmpGameBoardAirBattle mBoard;
        private long mCDMS = 0;

        public Action_WaitFixMoment(AIBehavioursTree tree, AIBTPrecondition precondition, int priority, CmpGameBoardAirBattle board, long cdms)
            : base(tree, precondition, priority)
        {
            mBoard = board;
            // mCDMS starts at 0, so cdms is always taken; a cdms of zero or less finishes on the
            // first tick.
            if (mCDMS <= 0)
                mCDMS = cdms;
        }

        public override string GetName()
        {
            return GetSimpleNameOfClass(this);
        }

        protected override void ActionEnter()
        {
            if (LogicSingleton<DebugConfig>.Inst.EnterBattleLog) LogHelper.InfoFormat("Board {0} : Action Enter : wait fix moment !", mBoard.boardIndex);
        }

        protected override void ActionExit()
        {
            
        }

        protected override AIBTResult ActionTick(long elapse_ms)
        {
            if (NeedSkipMe()) return AIBTResult.Accomplished;

            // The remainder is not reset on enter, so the wait is spent once per node instance.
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
