/*
 * Behaviour-tree action whose tick first asks NeedSkipMe and would end with Accomplished if that
 * returned true; since NeedSkipMe returns false, every tick yields Continue.
 */
using ElnoNia;

namespace ElnoNia
{
    /// <summary>
    /// 发东西
    /// </summary>
    public class Action_SendBrow : AIBTNodeAction
    {
        public Action_SendBrow(AIBehavioursTree tree, AIBTPrecondition precondition, int priority, CmpGameBoardAirBattle board)
            : base(tree, precondition, priority)
        {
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

        protected override AIBTResult ActionTick(long elapse_ms) {
            if (NeedSkipMe()) return AIBTResult.Accomplished;

            return AIBTResult.Continue;
        }

        /// <summary>
        /// Skip hook checked at the start of each tick; returning true here would end the action on
        /// that tick.
        /// </summary>
        private bool NeedSkipMe()
        {
            return false;
        }
    }
}
