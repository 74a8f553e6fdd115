/*
 * Owns one behaviour tree: its root, the context object, the shared database, the node id counter
 * and a random generator for Random selectors. After SetRoot, ActivateBTTree must run once to
 * activate every node and do the first evaluation. UpdateMS then ticks the root each frame while
 * the running flag is set, first honouring a reset flag stored in the database under RESET. Close
 * clears the tree and raises that flag.
 */
using CyroZa;

namespace ElnoNia
{
    public class AIBehavioursTree
    {
        private RandomNumber mRandom = null;
        public RandomNumber GetRandom()
        {
            if (mRandom == null)
                mRandom = new RandomNumber(0);
            return mRandom;
        }
        public void SetRandom(RandomNumber r) { mRandom = r; }
        /// <summary>
        /// Database key of the reset flag; any code sharing the database can set it so the next
        /// UpdateMS clears the tree.
        /// </summary>
        public const string RESET = "Rest";

        private uint mLastId = 0;
        public uint GetNextId()
        {
            // Incrementing before returning makes the first id 1.
            mLastId++;
            return mLastId;
        }

        private AIBTNode mRoot = null;
        //上下文属性赋值
        private object mContext = null;
        private AIBTDatabase mCmpBTDatabase;
        //行为树的标注太鸡肋了！不同行为树里面的节点，可以交叉使用，打印Log的时候搞不清是哪个。
        private string mUsage = "";
        public string usage
        {
            get
            {
                return mUsage;
            }
        }
        public AIBTNode Root { get { return mRoot; } }
        public AIBTNode SetRoot(AIBTNode v)
        {
            mRoot = v;
            return mRoot;
        }
        public object Context { get { return mContext; } }
        public AIBTDatabase Database { get { return mCmpBTDatabase; } }

        private bool mIsRunning = false;
        public bool IsRunning { get { return mIsRunning; } }
        public void SetIsRunning(bool running) { mIsRunning = running; }

        public AIBehavioursTree(object context, AIBTDatabase database, string usage = "")
        {
            mContext = context;
            mCmpBTDatabase = database;
            mUsage = usage;
        }

        public void ActivateBTTree()
        {
            // Activation has to come first because Evaluate fails for inactive nodes; a root must
            // have been set.
            mRoot.Activate(this, mCmpBTDatabase);
            mRoot.Evaluate();
        }

        public void UpdateMS(long ElapseMS)
        {
            if (!mIsRunning)
                return;
            // The flag is consumed: it is cleared right after the reset, so each setting triggers
            // one reset.
            if (mCmpBTDatabase.GetData<bool>(RESET, false) == true)
            {
                Reset();
                mCmpBTDatabase.SetData<bool>(RESET, false);
            }
            if (mIsRunning)
                mRoot.Tick(ElapseMS);
        }
        public void Close()
        {
            Reset();
            // Close doesn't stop the tree, so if it is still running the next UpdateMS sees the
            // flag, clears the tree again and then ticks it.
            mCmpBTDatabase.SetData<bool>(RESET, true);
        }

        protected void Reset()
        {
            if (mRoot != null)
            {
                mRoot.Clear();
            }
        }
    }
}
