/*
 * Leaf node that does the actual work, driven by a two-state machine. The first Tick from Ready
 * calls ActionEnter and switches to Running, then ActionTick runs on every Tick until it returns
 * something other than Running, at which point ActionExit runs and the state goes back to Ready.
 * Clear calls ActionExit only for a Running action, so an interrupted action is exited exactly
 * once. Activate captures the tree, database and context that subclasses use, and the node refuses
 * children. Action_XXX is a skeleton subclass.
 */
using JALNEDOR;
using CyroZa;

namespace ElnoNia
{
    public class AIBTNodeAction : AIBTNode
    {
        public enum AIBTActionStatus
        {
            /// 待机
            Ready = 1,
            /// 执行中
            Running = 2,
        }
        //目前的状态，注意不是运行结果，初始为待机
        private AIBTActionStatus mStatus = AIBTActionStatus.Ready;
        public AIBTActionStatus ActionStatus { get { return mStatus; } }
        public void SetActionStatus(AIBTActionStatus status) { mStatus = status; }

        protected object mContext;
        protected AIBTDatabase mCmpBTDatabase;
        protected AIBehavioursTree mCmpBTTree;

        public AIBTNodeAction(AIBehavioursTree tree, AIBTPrecondition precondition, int priority)
                : base(tree, precondition, priority)
        {
        }

        public override void Activate(AIBehavioursTree tree, AIBTDatabase database)
        {
            base.Activate(tree, database);
            mCmpBTTree = tree;
            mCmpBTDatabase = database;
            // Tree is the tree given to the constructor, which may differ from the tree argument
            // stored above.
            mContext = Tree.Context;
        }

        public override void Clear()
        {
            // Exit runs only for an action that actually entered, so Clear on a Ready action does
            // nothing and ActionExit can't run twice.
            if (mStatus == AIBTActionStatus.Running)
            {
                //打印调试信息，以便运行时观察行为树
                if (LogicSingleton<DebugConfig>.Inst.AITreeLog)
                    LogHelper.InfoFormat("{0} : Action Exit : Select child node '{1}'  -  -  -  -", mCmpBTTree.usage, GetName());
                ActionExit();
                mStatus = AIBTActionStatus.Ready;
            }
            base.Clear();
        }

        public override AIBTResult Tick(long elapse_ms)
        {
            AIBTResult result = AIBTResult.Ended;
            //打印调试信息，以便运行时观察行为树
            if (mStatus == AIBTActionStatus.Ready)
            {
                if (LogicSingleton<DebugConfig>.Inst.AITreeLog)
                    LogHelper.InfoFormat("{0} : Action Enter : Select child node '{1}'  +  +  +  +", mCmpBTTree.usage, GetName());
                ActionEnter();
                mStatus = AIBTActionStatus.Running;
            }
            // Because Ready switches to Running just above, ActionEnter and the first ActionTick
            // happen in the same Tick call.
            if (mStatus == AIBTActionStatus.Running)
            {
                result = ActionTick(elapse_ms);
                // Any non-Running result exits and resets to Ready, so the next Tick enters the
                // action again from the start.
                if (result != AIBTResult.Running)
                {
                    //打印调试信息，以便运行时观察行为树
                    if (LogicSingleton<DebugConfig>.Inst.AITreeLog)
                        LogHelper.InfoFormat("{0} : Action Exit : Select child node '{1}'  -  -  -  -", mCmpBTTree.usage, GetName());
                    ActionExit();
                    mStatus = AIBTActionStatus.Ready;
                }
            }
            return result;
        }

        /**
        * 不允许有子节点
        * @return {null}
        */
        public override AIBTNode AddChild(AIBTNode aNode)
        {
            // Nothing is stored, which keeps actions as leaves; callers get the same null they
            // would get for adding a null node.
            return null;
        }

        public override void RemoveChild(AIBTNode aNode)
        {
        }

        protected virtual void ActionEnter()
        {

        }

        protected virtual void ActionExit()
        {

        }

        protected virtual AIBTResult ActionTick(long elapse_ms)
        {
            // The default action never finishes; subclasses end it by returning a non-Running
            // result.
            return AIBTResult.Running;
        }
    }

    /// <summary>
    /// Skeleton action that reports its runtime type name and keeps running, since its ActionTick
    /// always returns Running.
    /// </summary>
    public class Action_XXX : AIBTNodeAction
    {
        public Action_XXX(AIBehavioursTree tree, AIBTPrecondition precondition, int priority)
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
        protected override AIBTResult ActionTick(long elapse_ms)
        {
            return AIBTResult.Running;
        }
    }
}
