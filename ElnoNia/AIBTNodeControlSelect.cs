/*
 * Composite node that runs exactly one child at a time. DoEvaluate first clears any running child,
 * then evaluates all children, sorts the passing ones by ascending Priority number and picks one,
 * either the last entry or, in Random mode, a random index. Tick forwards to the chosen child
 * until that child returns something other than Running, then clears it and forgets it. With no
 * active child, a looping node re-runs selection on each Tick and reports Running, while a
 * non-looping node reports Ended.
 */
using JALNEDOR;
using CyroZa;

namespace ElnoNia
{
    public class AIBTNodeControlSelect : AIBTNodeControl
    {
        public enum AISelectMode
        {
            Priority = 1,
            Random = 2,
            Sequence = 3,
        }
        //是否是循环树
        private bool mLoop;
        //目前正在进行的子节点
        private AIBTNode _activeChild;
        //子节点评估优先级排序后的缓冲列表
        private ListEx<AIBTNode> mSortedList = new ListEx<AIBTNode>();
        private AISelectMode mSelectMode = AISelectMode.Priority;

        public AIBTNodeControlSelect(AIBehavioursTree tree, AIBTPrecondition precondition, int priority, bool loop = false
                , AISelectMode mode = AISelectMode.Priority)
                : base(tree, precondition, priority)
        {
            mLoop = loop;
            mSelectMode = mode;
        }

        /**
        * 若有子节点评估ok，则选择其中优先级最高的节点，同时停止节点中的其余子节点
        */
        protected override bool DoEvaluate()
        {
            //清除当前激活子节点
            if (_activeChild != null)
            {
                // Any running child is cleared before reselection, so its ActionExit runs even if
                // the same child is chosen again.
                _activeChild.Clear();
                _activeChild = null;
            }
            ListEx<AIBTNode> children = Children;
            mSortedList.Clear();
            foreach (AIBTNode node in children)
            {
                if (node.Evaluate())
                {
                    // Inserting at the front reverses child order. Example: children A, B and C
                    // with equal priority give [C, B, A], and since the sort keeps equal entries
                    // in place, the last entry, A, is the first child added.
                    mSortedList.Insert(0, node);
                }
            }
            //没有子节点评估ok，则返回false
            if (mSortedList.Count == 0)
                return false;
            SortList(mSortedList);
            int rnd = 0;
            if (AISelectMode.Random == mSelectMode)
            {
                // Random mode draws from the generator shared by the whole tree;
                // its Next(min, max) includes max.
                rnd = Tree.GetRandom().Next(0, mSortedList.Count - 1);
            }
            else
            {
                // Priority and Sequence modes both take the last entry, which is the passing child
                // with the largest Priority number.
                rnd = mSortedList.Count - 1;
            }
            _activeChild = mSortedList[rnd];
            return true;
        }
        private static void AddToSortedList(ListEx<AIBTNode> list, AIBTNode node)
        {
            list.Add(node);
            for (int i = list.Count - 1; i > 0; i--)
            {
                if (list[i].Priority < list[i - 1].Priority)//优先级别数越高，越排在后；每次将优先级最高的节点排在最后
                {
                    AIBTNode tmp = list[i - 1];
                    list[i - 1] = list[i];
                    list[i] = tmp;
                }
                else
                    return;
            }
        }

        //从小到大排序
        private void SortList(ListEx<AIBTNode> list)
        {
            // This is a bubble sort by ascending Priority that swaps only on strictly greater
            // values, so equal priorities keep their relative order.
            for (int i = 0; i < list.Count; i++)
            {
                for (int j = 0; j < list.Count - 1 - i; j++)
                {
                    if (list[j].Priority > list[j + 1].Priority)
                    {
                        AIBTNode tmp = list[j + 1];
                        list[j + 1] = list[j];
                        list[j] = tmp;
                    }
                }
            }
        }

        //重写
        public override void Clear()
        {
            // Only the active child is cleared; the other children aren't touched.
            if (_activeChild != null)
            {
                _activeChild.Clear();
                _activeChild = null;
            }
        }

        public override string GetName()
        {
            return "BTNodeControlSelect";
        }

        //重写
        public override AIBTResult Tick(long elapse_ms)
        {
            //不带子节点直接返回ok
            if (_activeChild == null)
            {
                //是否是循环树，是则每帧都进行节点选择；否则直接返回节点执行完毕；
                if (mLoop)
                {
                    // Loop mode retries selection on each tick; calling DoEvaluate directly skips
                    // this node's own activation and precondition checks.
                    DoEvaluate();
                    return AIBTResult.Running; //继续下一帧
                }
                else
                {
                    return AIBTResult.Ended;
                }
            }
            //执行子节点的tick
            AIBTResult ret = _activeChild.Tick(elapse_ms);
            // A finished child is cleared and dropped, and its result is passed up, so the next
            // Tick either returns Ended or, in loop mode, selects again.
            if (ret != AIBTResult.Running)
            {
                _activeChild.Clear();
                _activeChild = null;
            }

            return ret;
        }
    }
}
