/*
 * Base class of every behaviour-tree node: each node takes an id from its tree, holds an ordered
 * child list, an optional precondition and a priority number. Activate must run once, top-down,
 * before a node can pass Evaluate, and it hands the tree's database to every descendant. Evaluate
 * combines activation, a cooldown check, the precondition and the subclass hook DoEvaluate.
 * Subclasses override Tick, Clear and DoEvaluate to run, stop and select their work. Break clears
 * a node and its direct children and can optionally re-evaluate it.
 */
using JALNEDOR;
using CyroZa;

namespace ElnoNia
{
    public abstract class AIBTNode
    {
        private uint mNodeId;
        private AIBehavioursTree mTree;
        private AIBTPrecondition mPrecondition;
        private AIBTDatabase database;
        private ListEx<AIBTNode> mChildren = new ListEx<AIBTNode>();
        public ListEx<AIBTNode> Children { get { return mChildren; } }
        public uint NodeId { get { return mNodeId; } }
        public AIBehavioursTree Tree { get { return mTree; } }
        public AIBTPrecondition Precondition { get { return mPrecondition; } }
        private long mEvaluateCDMSMax = 0L;
        private long mEvaluateCDMS = 0L;
        private bool mActivated = false;
        private int mPriority = 0;
        public int Priority { get { return mPriority; } }
        private bool mBreakFlag = false;
        public bool BreakFlag { get { return mBreakFlag; } }
        public void SetBreakFlag(bool v) { mBreakFlag = v; }
        public static bool mPrintLog = false;
        /** 行为树节点，子类基类
        * @param {AIBehavioursTree} tree
        * @param {AIBTPrecondition} pre_condition 根据预设条件判断当前节点是否应该选择之
        * @param {number} priority 节点优先级，用于备选节点的选择。数字越小优先级越高，越应该被优先选择
        */
        public AIBTNode(AIBehavioursTree tree, AIBTPrecondition pre_condition, int priority)
        {
            // Ids come from the owning tree's counter, which starts at 1, so they are unique only
            // within one tree.
            mNodeId = tree.GetNextId();
            mTree = tree;
            mPrecondition = pre_condition;
            mPriority = priority;
        }

        /**
        * 每种具体的行为树节点的重写函数，返回该节点的简易描述
        * 用于节点选择的打印提示。
        */
        public virtual string GetName()
        {
            return "";
        }

        //object 转 string
        public string GetSimpleNameOfClass(object inst)
        {
            // Keeps the text after the last dot of the runtime type name, e.g.
            // "ElnoNia.Action_XXX" gives "Action_XXX".
            string s = GetType().ToString();
            string[] strs = s.Split('.');
            if (strs.Length > 0)
                return strs[strs.Length - 1];
            return "???";
        }

        /**
        * 激活行为节点
        */
        public virtual void Activate(AIBehavioursTree tree, AIBTDatabase database)
        {
            // Activation happens only once per node; a second call, even with another database,
            // returns here and keeps the first database.
            if (mActivated)
                return;
            this.database = database;
            if (mChildren != null)
            {
                foreach (AIBTNode child in mChildren)
                {
                    child.Activate(tree, database);
                }
            }
            mActivated = true;
        }

        //清除行为数所有节点的状态
        public virtual void Clear()
        {
        }
        /**
        * 每逻辑帧更新行为树
        * @param {number} elapse_ms
        */
        public virtual AIBTResult Tick(long elapse_ms)
        {
            return AIBTResult.Running;
        }

        /**
        * 重写函数，每种行为树节点自行实现各自的逻辑检测
        */
        protected virtual bool DoEvaluate()
        {
            return true;
        }

        /**
        * 添加孩子节点
        */
        public virtual AIBTNode AddChild(AIBTNode aNode)
        {
            // A null node is rejected and reported by returning null; duplicates aren't checked,
            // so the same node can be added twice.
            if (aNode != null)
            {
                mChildren.Add(aNode);
                return aNode;
            }
            return null;
        }

        /**
        * 移除指定孩子节点
        */
        public virtual void RemoveChild(AIBTNode aNode)
        {
            if (mChildren != null && aNode != null)
            {
                mChildren.Remove(aNode);
            }
        }

        /**
        * 强制中断当前行为树
        */
        public void Break(bool need_restart)
        {
            // Only direct children are cleared here; deeper nodes are reached only through each
            // child's own Clear override.
            if (mChildren != null)
            {
                foreach (AIBTNode child in mChildren)
                {
                    child.Clear();
                }
            }
            Clear();
            // Restart re-runs Evaluate, which for control nodes also picks their children again.
            if (need_restart)
                Evaluate();
        }

        /**
        * 评估该节点是否应该被选择
        */
        public bool Evaluate()
        {
            bool timer_checker = CheckTimer();
            // The && chain short-circuits: an inactive node never runs its precondition or
            // DoEvaluate, so subclass side effects such as a Select node choosing a child happen
            // only after the earlier checks pass.
            bool ret = mActivated
                        && timer_checker
                        && (mPrecondition == null || mPrecondition.Check())
                        && DoEvaluate();
            return ret;
        }

        //评估冷却计时器
        private bool CheckTimer()
        {
            return true;
        }
    }
}
