/*
 * Behaviour-tree action that stores its board, does nothing on enter or exit, and answers every
 * tick with Continue, so it never returns Accomplished by itself.
 */
using ElnoNia;
using CyroZa;

namespace ElnoNia
{
	public class Action_LaunchModel : AIBTNodeAction
	{
		private CmpGameBoardAirBattle mBoard;

		public Action_LaunchModel(AIBehavioursTree tree, AIBTPrecondition precondition, int priority, CmpGameBoardAirBattle board)
			: base(tree, precondition, priority)
		{
			mBoard = board;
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
			return AIBTResult.Continue;
		}
	}
}
