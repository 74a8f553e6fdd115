/*
 * Behaviour-tree action that hands its unit back to the scene board on entry and then waits. Tick
 * reports Success once the object is active and Runing while it stays inactive.
 */
namespace ElnoNia
{
    public class Action_ReclaimUnit : AIBTNodeAction
    {
        LogicObj mObj;
        CmpUnitBase mUB;

        public Action_ReclaimUnit( AIBehavioursTree tree, AIBTPrecondition precondition, int priority) : base(tree, precondition, priority)
        {
            mObj = tree.Context as LogicObj;
            mUB = mObj.GetCmp<CmpUnitBase>();
        }

        public override string GetName()
        {
            return GetSimpleNameOfClass(this);
        }

        protected override void ActionEnter()
        {
            CmpTransform tsf = mObj.GetCmp<CmpTransform>();
            mUB.AppendUnitLog("{0} Enter :   +  +  +  +  +  + ", GetType());
            // Runs only on entry, so the board receives the unit once per activation of this node.
            tsf.SceneBase.board.ReclaimUnit( mUB);
            
        }

        protected override void ActionExit()
        {
            mUB.AppendUnitLog("{0} Exit :   --  --  --  --  --  -- ", GetType());
        }

        protected override AIBTResult ActionTick( long elapse_ms)
        {
            if (mObj.active) return AIBTResult.Success;
            return AIBTResult.Runing;
        }
    }
}
