/*
 * Composite node that runs several children at the same time. DoEvaluate evaluates every child,
 * records which passed and how many, and resets the cached child results, then passes in And mode
 * only if all children passed and in Or mode if at least one passed. Tick stays Running unless the
 * last evaluation met the mode. When it has, And ticks every child until each has Ended, and Or
 * ticks only the children that passed and ends as soon as one of them ends. mResultList is indexed
 * in step with Children, so AddChild and RemoveChild keep the two aligned.
 */
using JALNEDOR;
using CyroZa;

namespace ElnoNia
{
    public class AIBTNodeControlParallel : AIBTNodeControl
    {
        //mEvaluateList所有子节点的评估结果缓存
        private ListEx<AIBTResult> mResultList;

        public enum AIParallelFunction
        {
            ///必须所有子节点的评估都ok，该节点才算评估ok
            And = 1,
            ///有一个子节点的评估ok，该节点就算评估ok了
            Or = 2,
        }
        private AIParallelFunction mMode;
        //所有子节点评估结果的缓冲池
        private ListEx<bool> mEvaluateList;
        private int mEvaluateOkCount;

        public AIBTNodeControlParallel(AIBehavioursTree tree, AIBTPrecondition precondition, int priority, AIParallelFunction func)
                : base(tree, precondition, priority)
        {
            mMode = func;
            mResultList = new ListEx<AIBTResult>();
            mEvaluateList = new ListEx<bool>();
        }

        //重写
        protected override bool DoEvaluate()
        {
            // Results are reset before evaluating so that each successful evaluation starts a
            // fresh run in which every child is ticked again.
            for (int i = 0; i < mResultList.Count; i++)
            {
                mResultList[i] = AIBTResult.Running;
            }
            mEvaluateList.Clear();
            mEvaluateOkCount = 0;
            foreach (AIBTNode node in Children)
            {
                if (node.Evaluate() == false)
                {
                    mEvaluateList.Add(false);
                }
                else
                {
                    mEvaluateList.Add(true);
                    mEvaluateOkCount++;
                }
            }

            // With no children, And passes because 0 equals 0, while Or fails.
            if (mMode == AIParallelFunction.And)
                return mEvaluateOkCount == mEvaluateList.Count;
            return mEvaluateOkCount > 0;
        }

        //打印调试
        public override string GetName()
        {
            return "BTNodeControlParallel";
        }

        //每逻辑帧 重写
        public override AIBTResult Tick(long elapse_ms)
        {
            if (mMode == AIParallelFunction.And)
            {
                // Tick relies on the counts from the last DoEvaluate; after Clear sets the count
                // to 0, both modes stay Running (when there are children) until the node is
                // evaluated again.
                if (mEvaluateOkCount != mEvaluateList.Count)
                    return AIBTResult.Running;
            }
            else
            {
                if (mEvaluateOkCount == 0)
                    return AIBTResult.Running;
            }
            int endedNum = 0;
            //这里会同时执行多个节点，由于mResult记录每个子节点执行后的状态(running,ok,failed)
            //只有返回running的节点才会被继续执行
            for (int i = 0; i < Children.Count; i++)
            {
                if (mMode == AIParallelFunction.And)
                {
                    // A child that has already finished keeps its cached result and isn't ticked
                    // again during this run.
                    if (mResultList[i] == AIBTResult.Running)
                    {
                        mResultList[i] = Children[i].Tick(elapse_ms);
                    }
                    if (mResultList[i] == AIBTResult.Ended)
                    {
                        endedNum++;
                    }
                }
                else
                {
                    // Or mode ticks only children that passed evaluation; the bounds check covers
                    // children added since the last DoEvaluate.
                    if (mResultList[i] == AIBTResult.Running && i < mEvaluateList.Count && mEvaluateList[i])
                    {
                        mResultList[i] = Children[i].Tick(elapse_ms);
                    }
                    if (mResultList[i] == AIBTResult.Ended)
                    {
                        // The first child to end ends the whole node, even while others are still
                        // Running, and they aren't cleared here.
                        return AIBTResult.Ended;
                    }
                }
            }
            // Example: three children in And mode, with two Ended and one Running, give endedNum
            // 2, so the node stays Running.
            if (endedNum == Children.Count)
            {
                return AIBTResult.Ended;
            }
            //只要任一子节点的执行结果为Running，最终结果为Running
            return AIBTResult.Running;
        }

        //清除节点 时子节点的执行状态缓存
        public override void Clear()
        {
            ResetResults();
            foreach (AIBTNode node in Children)
            {
                node.Clear();
            }
        }

        //重写父类
        public override AIBTNode AddChild(AIBTNode aNode)
        {
            base.AddChild(aNode);
            // Each added child gets a Running slot at the same index, so Tick can read
            // mResultList[i] for Children[i].
            mResultList.Add(AIBTResult.Running);
            return aNode;
        }

        //重写父类
        public override void RemoveChild(AIBTNode aNode)
        {
            // The index is taken before removal so the matching result slot can be dropped too; a
            // node that isn't a child gives -1, and RemoveAt then throws.
            int index = Children.IndexOf(aNode);
            //移除实例后，上一个实例相关的执行结果或条件评估结果都无效了
            mResultList.RemoveAt(index);
            base.RemoveChild(aNode);
        }

        /// <summary>
        /// Only values are reset and the list sizes are kept, so index-based access in Tick stays
        /// valid.
        /// </summary>
        private void ResetResults()
        {
            for (int i = 0; i < mResultList.Count; i++)
            {
                mResultList[i] = AIBTResult.Running;
            }
            for (int i = 0; i < mEvaluateList.Count; i++)
            {
                mEvaluateList[i] = false;
            }
            mEvaluateOkCount = 0;
        }
    }
}
