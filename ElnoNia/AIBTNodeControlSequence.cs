namespace ElnoNia
{
    /// <summary>
    /// Ticks its children one after another: a child that ends hands on to the next, and the node
    /// ends when the last child has ended.
    /// </summary>
    public class AIBTNodeControlSequence : AIBTNodeControl
    {
        private int mCurIndex = 0;

        public AIBTNodeControlSequence(AIBehavioursTree tree, AIBTPrecondition precondition, int priority = 0)
                : base(tree, precondition, priority)
        {
        }

        // Selectable while the child due next evaluates ok.
        protected override bool DoEvaluate()
        {
            return mCurIndex < Children.Count && Children[mCurIndex].Evaluate();
        }

        public override AIBTResult Tick(long elapse_ms)
        {
            if (mCurIndex >= Children.Count)
                return AIBTResult.Ended;
            if (Children[mCurIndex].Tick(elapse_ms) == AIBTResult.Running)
                return AIBTResult.Running;
            mCurIndex++;
            if (mCurIndex < Children.Count)
                return AIBTResult.Running;
            mCurIndex = 0;
            return AIBTResult.Ended;
        }

        public override void Clear()
        {
            if (mCurIndex < Children.Count)
                Children[mCurIndex].Clear();
            mCurIndex = 0;
        }

        public override string GetName()
        {
            return "BTNodeControlSequence";
        }
    }
}
