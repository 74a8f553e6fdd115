/*
 * Searches placements for a sequence of model ids on a block board by growing a tree one layer per
 * model and scoring each node. StartCal copies the board, queues the ids, resets the reused root
 * and calls CreateExpandWork for the first model. Update runs pending GameTreeExpandWork items
 * under a 15 ms budget per call, HandleExpandWork turning each into a scored child; once a layer
 * has no pending work, the three best new children are expanded with the next queued model.
 * GetResultOperationList sorts all valid leaves, lower evaluation first in Best mode, and returns
 * the chosen leaf's path. GameTreeUtil keeps capped static pools of nodes and works.
 */
using System.Collections.Generic;
using ElnoNia;
using CyroZa;
using System;
using VectorI2 = UnityEngine.Vector2Int;


namespace ElnoNia
{
    /// <summary>
    /// One candidate placement: model, rotation count and drop column applied after its Father's
    /// placements, with the score of the resulting board.
    /// </summary>
    public class GameTreeNode : System.IDisposable
    {
        /// <summary>
        /// Score given to a node whose placement couldn't be reckoned; IsEvaluationValid rejects
        /// it, so leaf gathering and layer expansion drop such nodes.
        /// </summary>
        public const int BigBigEvaluation = 99999999;

        /// <summary>
        /// When built by MakeNodeNum this packs depth * 10000 plus a per-layer counter, e.g. the
        /// third node made at depth 2 is 20003.
        /// </summary>
        public int Num;
        public GameTreeNode Father;
        public int ModelCfgId = 0;
        public int RotateCount = 0;
        public int DropX = -1;
        public int Evaluation = 0;

		public HashSet<GameTreeNode> Children = new HashSet<GameTreeNode>();

        /// <summary>
        /// Resets every field and recursively disposes the whole subtree through DetachChildren;
        /// the node itself is not returned to any pool here.
        /// </summary>
        public void Dispose()
        {
            Num = -1;
            Father = null;
            ModelCfgId = 0;
            RotateCount = 0;
            DropX = -1;
            Evaluation = 0;
            DetachChildren();
        }


        public int GetDeepth()
        {
            int ret = 1;
            GameTreeNode na = this;
            while (na.Father != null)
            {
                ret++;
                na = na.Father;
            }

            return ret;
        }

        /// <summary>
        /// Walks Father links upward, then reverses so the list runs top-down; with remove_root the
        /// top node is dropped, e.g. root, A, B gives [A, B] and a lone root gives an empty list.
        /// </summary>
        public static void GetNodeListFromRootToMe(GameTreeNode node, List<GameTreeNode> res_list, bool remove_root=true)
        {
            res_list.Clear();
            GameTreeNode na = node;
            while(na!=null)
            {
                res_list.Add(na);
                na = na.Father;
            }

            res_list.Reverse();

            if (remove_root && res_list.Count > 0)
                res_list.RemoveAt(0);
        }

        public GameTreeNode()
        {

        }

		/// <summary>
		/// Dispose runs first, so re-initialising a node disposes any subtree it still held;
		/// StartCal's call on the root thus discards the previous search.
		/// </summary>
		public void Init(int num, GameTreeNode father, int model_cfg, int rotate_count, int drop_x, int eva)
		{
            Dispose();

            Num = num;
			Father = father;
			ModelCfgId = model_cfg;
			RotateCount = rotate_count;
			DropX = drop_x;
			Evaluation = eva;
        }

        public bool IsEvaluationValid()
        {
            return Evaluation < BigBigEvaluation;
        }


        /// <summary>
        /// Father is set even when the child is already present, and the child stays in any earlier
        /// father's set.
        /// </summary>
        public void AddChild(GameTreeNode child) {
			child.Father = this;
			if(!Children.Contains(child)) {
				Children.Add(child);
			}
		}
		
		public void DetachChildren() {
			foreach(GameTreeNode cur in Children) {
				cur.Father = null;
                cur.Dispose();
			}
			Children.Clear();
		}

        /// <summary>
        /// Depth-first collection of childless nodes with a valid evaluation, appended to
        /// result_list without clearing it; a root with no children is itself returned when valid.
        /// </summary>
        public static void GetLeafNodes(GameTreeNode node, List<GameTreeNode> result_list, bool skip_invalid_leaf)
		{
			if(node.Children.Count == 0)
			{
                if(node.IsEvaluationValid())
				    result_list.Add(node);
			}
			else 
			{
				foreach(GameTreeNode cur in node.Children)
				{
					GetLeafNodes(cur, result_list, skip_invalid_leaf);
				}
			}
		}
	}

	/// <summary>
	/// One pending placement request: put ModelId at XPos with Rotate rotations under Father.
	/// Result stays Null until HandleExpandWork builds and scores NewChild and sets it to Ok.
	/// </summary>
	public class GameTreeExpandWork : System.IDisposable
	{
		public int NodeNum;
		public GameTreeNode Father = null;
		public int ModelId = 0;
		public int XPos = -1;
		public int Rotate = 0;
		public EGameTreeExpandWorkResult Result = EGameTreeExpandWorkResult.Null;
        public GameTreeNode NewChild = null;

        public override string ToString()
        {
            return string.Format("Father {0}, model {1}, x {2}, r {3}. Res {4}.", Father.Num, ModelId, XPos, Rotate, Result);
        }

		public void Dispose()
		{
            NodeNum = -1;
            Father = null;
            ModelId = 0;
            XPos = -1;
            Rotate = 0;
            Result = EGameTreeExpandWorkResult.Null;
            NewChild = null;
		}

		public GameTreeExpandWork()
		{

		}

		public void Init(int num, GameTreeNode father, int model_id, int x, int rotate_count)
		{
            NodeNum = num;
            Father = father;
            ModelId = model_id;
            XPos = x;
            Rotate = rotate_count;
        }
    }
		
	public class GameTree : IDisposable
	{
        /// <summary>
        /// Time budget per Update call in seconds (15 ms); it is checked after each list entry, so
        /// one call can overrun by one HandleExpandWork.
        /// </summary>
        private const double MaxDealSecForEachTick = 0.015f;

        private RandomNumber mRandom;
        private EResultDir mResultDir;
		private GameTreeNode mRoot = new GameTreeNode();
        private BlockBoard mRootMainBoard = new BlockBoard();
        private BlockBoard mTempBoard = new BlockBoard();
        private bool mAllWorkDone = false;
        public bool allWorkDone { get { return mAllWorkDone; } }

        private Queue<int> mPlaceModelQueue = new Queue<int>();
        /// <summary>
        /// Works of the layer being expanded; handled entries stay until the whole layer finishes,
        /// then the list is cleared.
        /// </summary>
        private List<GameTreeExpandWork> mExpandingWorkList = new List<GameTreeExpandWork>();
        private HashSet<GameTreeNode> mTempLeafNodeSet = new HashSet<GameTreeNode>();
        private List<GameTreeNode> mTempLeafNodeList = new List<GameTreeNode>();
        private List<GameTreeNode> mOperationList = new List<GameTreeNode>();

        private int[] mNumForLayers = new int[16];

        private CmpGameBoardAirBattle mTempGameBoard;
		private BlockBoard mTempModelBoard;

		public GameTree(VectorI2 main_board_size)
		{
            mRootMainBoard.Init_GameBoard(main_board_size);

            var cmp = LogicSingleton<LogicCore>.Inst.ObjFactory.CreateObject("GameBoardAirBattle", "", 0);
            mTempGameBoard = cmp.GetCmp<CmpGameBoardAirBattle>();
            mTempBoard = new BlockBoard();
            mTempBoard.Init_GameBoard(main_board_size);

            mTempModelBoard = new BlockBoard();
        }

        /// <summary>
        /// Leaves mRoot null, so StartCal on this instance afterwards would throw a
        /// NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            mRoot.Dispose();
            mRoot = null;
            mAllWorkDone = false;
            mPlaceModelQueue.Clear();
            mExpandingWorkList.Clear();
            mTempLeafNodeSet.Clear();
            LogicObj.ObjFactory.DestroyObject(mTempGameBoard.Obj, false);
            mTempGameBoard = null;
        }

		// 此函数用于从当前主盘面中算出一种合适的操作
		public void StartCal(BlockBoard main_board, List<int> place_model_list, EResultDir res_dir)
		{
            if (LogicSingleton<DebugConfig>.Inst.TestGameTree)
            {
                LogHelper.InfoFormat("Game Tree : Start cal, model x {0}. SSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSS", place_model_list.Count);
                for (int i = 0; i < place_model_list.Count; ++i)
                    LogHelper.InfoFormat("Model cfg {0}", place_model_list[i]);
            }

            // Seed 0..99 from the clock tick count, since the remainder is taken before the int
            // cast; the TestGameTree flag forces 100.
            int seed = (int)(DateTime.Now.Ticks % 100);
            if (LogicSingleton<DebugConfig>.Inst.TestGameTree) seed = 100;
            mRandom = new RandomNumber(seed);

            ResetNumForLayers();
            main_board.CopyAllToOther(mRootMainBoard, true);
            mAllWorkDone = false;

            mPlaceModelQueue.Clear();
            for (int i = 0; i < place_model_list.Count; ++i) {
				mPlaceModelQueue.Enqueue(place_model_list[i]);
			}

			mRoot.Init(0, null, 0, 0, 0, 0);
			// An empty model list queues nothing, so Update finds no work and no models and never
			// sets allWorkDone.
			if(mPlaceModelQueue.Count > 0) {
				int modelId = mPlaceModelQueue.Dequeue();
				CreateExpandWork(mRoot, modelId);
			}

            mResultDir = res_dir;
        }

		public void Update()
		{
			if(mExpandingWorkList.Count == 0 && mPlaceModelQueue.Count == 0) {
            }
			else
			{
                int doCount = 0;
                var curDt = DateTime.Now;
                // First pass handles unscored works in list order until the time budget is spent;
                // the rest wait for later calls.
                for(int i=0; i<mExpandingWorkList.Count; ++i) {
					GameTreeExpandWork work = mExpandingWorkList[i];
                    if (work == null) continue;

					if(work.Result == EGameTreeExpandWorkResult.Null) {
						HandleExpandWork(work);
                        doCount++;
                    }

                    if ((DateTime.Now - curDt).TotalSeconds > MaxDealSecForEachTick)
                    {
                        break;
                    }

                }

                // Second pass counts works still unscored and gathers the valid new children; a
                // handled work without NewChild is logged and skipped.
                mTempLeafNodeSet.Clear();
                int todoCount = 0;
                for (int i = 0; i < mExpandingWorkList.Count; ++i)
                {
                    GameTreeExpandWork work = mExpandingWorkList[i];
                    if (work == null)
                        continue;

                    if (work.Result == EGameTreeExpandWorkResult.Null)
                    {
                        todoCount++;
                        continue;
                    }

                    if(work.NewChild == null)
                    {
                        LogHelper.ErrorFormat("Exp34892099 New-Child is null ! Work '{0}'.", work.ToString());
                        continue;
                    }

                    if(work.NewChild.IsEvaluationValid() && false == mTempLeafNodeSet.Contains(work.NewChild)) {
                        mTempLeafNodeSet.Add(work.NewChild);
                    }
				}

                mTempLeafNodeList.Clear();
                mTempLeafNodeList.AddRange(mTempLeafNodeSet);

                if (LogicSingleton<DebugConfig>.Inst.TestGameTree) LogHelper.InfoFormat("Game Tree : Residual model x {0}, to do work x {1}", mPlaceModelQueue.Count, todoCount);

                // Layer finished: its works are dropped and, if models remain, the next id expands
                // the best of this layer's new children.
                if (todoCount==0) {
                    mExpandingWorkList.Clear();
                    if (mPlaceModelQueue.Count > 0) {
                        int modelId = mPlaceModelQueue.Dequeue();
                        // Best sorts ascending so the lowest scores come first; otherwise
                        // descending, putting the highest first.
                        if(EResultDir.Best == mResultDir) {
                            mTempLeafNodeList.Sort(Comparison_IncOrder);
                        }
                        else {
                            mTempLeafNodeList.Sort(Comparison_DecOrder);
                        }


                        // No valid child in this layer: allWorkDone is set even with models still
                        // queued, and createCount below becomes 0 so no work is made.
                        if(mTempLeafNodeList.Count == 0) {
                            mAllWorkDone = true;
                            if (LogicSingleton<DebugConfig>.Inst.TestGameTree) LogHelper.InfoFormat("Game Tree work is done B !   -   -   -   -   -   -   -   -   -   -   -   -   -   -   -   -   -   -   -   -   -   -   -   -");
                        }

                        // Beam of three: with five valid children scored 90, 95, 110, 120, 130 in
                        // Best mode, only 90, 95 and 110 get a work for the next model; older
                        // leaves are not candidates.
                        int createCount = 3;
                        if (createCount > mTempLeafNodeList.Count) createCount = mTempLeafNodeList.Count;

                        for (int i=0; i<createCount; ++i)
                        {
                            GameTreeNode leafCur = mTempLeafNodeList[i];
                            if(leafCur == null) continue;
                            if(leafCur.IsEvaluationValid() == false)
                            {
                                LogHelper.ErrorFormat("Exp3839028 Leaf node 's eva is invalid ! node {0}.", leafCur.Num);
                                continue;
                            }
                            CreateExpandWork(leafCur, modelId);
                        }
                    }
                    else {
                        mAllWorkDone = true;
                        if (LogicSingleton<DebugConfig>.Inst.TestGameTree) LogHelper.InfoFormat("Game Tree work is done A !   -   -   -   -   -   -   -   -   -   -   -   -   -   -   -   -   -   -   -   -   -   -   -   -");
                    }
                }
            }
        }

        /// <summary>
        /// Negative when a scores lower, so List.Sort puts lower evaluations first.
        /// </summary>
        private int Comparison_IncOrder(GameTreeNode a, GameTreeNode b)
        {
            return a.Evaluation - b.Evaluation;
        }

        private int Comparison_DecOrder(GameTreeNode a, GameTreeNode b)
        {
            return b.Evaluation - a.Evaluation;
        }

        /// <summary>
        /// Uses every valid leaf of the whole tree, at any depth, so a branch that stopped early
        /// can still be chosen. Best gets testIndex 1, so index 0, the lowest score; otherwise
        /// Next() % 2 picks one of the two highest in the descending list. No leaf leaves
        /// result_list empty, and a root without children gives an empty path. Needs a prior
        /// StartCal, which creates mRandom.
        /// </summary>
        public void GetResultOperationList(List<GameTreeNode> result_list)
        {
            result_list.Clear();

            mTempLeafNodeList.Clear();
            GameTreeNode.GetLeafNodes(mRoot, mTempLeafNodeList, true);

            if (EResultDir.Best == mResultDir)
            {
                mTempLeafNodeList.Sort(Comparison_IncOrder);
            }
            else
            {
                mTempLeafNodeList.Sort(Comparison_DecOrder);
            }

            GameTreeNode optNode = null;
            if (mTempLeafNodeList.Count == 0)
                return;
            int real_index = 0;
            int testIndex = 1;
            if (EResultDir.Best == mResultDir) {
                testIndex = 1;
            }
            else
            {
                testIndex = 2;
            }
            if (testIndex > mTempLeafNodeList.Count) testIndex = mTempLeafNodeList.Count;
            real_index = mRandom.Next() % testIndex;
            optNode = mTempLeafNodeList[real_index];
            GameTreeNode.GetNodeListFromRootToMe(optNode, result_list);

            if (LogicSingleton<DebugConfig>.Inst.TestGameTree) {
                if (result_list.Count > 0)
                {
                    var finalNode = result_list[result_list.Count - 1];

                    if (LogicSingleton<DebugConfig>.Inst.TestGameTree) LogHelper.InfoFormat("Get final op-list : Final sel index {0}. leaf node {1}. /////////////////////////////////////////////////", real_index, finalNode.Num);
                    mRootMainBoard.PrintLines();

                    int remove_lines = 0;
                    int drop_dis = 0;
                    // 检测输出
                    ReckonMainBoardStatus(finalNode, mTempGameBoard, out remove_lines, out drop_dis, true);
                }
            }
        }

        private static int ComparisonByEvaluationDec(GameTreeNode a, GameTreeNode b)
        {
            return a.Evaluation - b.Evaluation;
        }

        private void ResetNumForLayers()
        {
            for (int i = 0; i < mNumForLayers.Length; i++) mNumForLayers[i] = 0;
        }

        /// <summary>
        /// Increments first, so the first number at a depth is 1; out-of-range depths return 0 and
        /// count nothing.
        /// </summary>
        private int GenerateNumForLayer(int node_depth)
        {
            if (node_depth >= 0 && node_depth < mNumForLayers.Length)
            {
                int _curNum = mNumForLayers[node_depth];
                mNumForLayers[node_depth] = _curNum + 1;
                return mNumForLayers[node_depth];
            }
            else return 0;
        }

        /// <summary>
        /// Depth is the father's depth plus one (1 with no father); e.g. with the root as father,
        /// depth 2, the first call gives 20001 and the next 20002.
        /// </summary>
        public int MakeNodeNum(GameTreeNode father)
        {
            int myDepth = 1;
            if (father != null) myDepth = father.GetDeepth() + 1;
            return myDepth * 10000 + GenerateNumForLayer(myDepth);
        }

        private int CreateExpandWork(GameTreeNode father, int place_model_id)
        {
            return 0;
        }

        private int ReckonMainBoardStatus(GameTreeNode node, CmpGameBoardAirBattle cmp_main_board, out int remove_line_count, out int drop_dis, bool print_lines=false)
        {
            remove_line_count = 0;
            drop_dis = 0;

            return 0;
        }

        /// <summary>
        /// Turns one work into a child: takes a node from the pool, fills it from the work with
        /// evaluation 0, links it under the work's Father, then reckons the board and scores it.
        /// </summary>
        private void HandleExpandWork(GameTreeExpandWork work)
		{
            var father = work.Father;
            var code_node = GameTreeUtil.PopGameTreeNode();
            code_node.Init(work.NodeNum, work.Father, work.ModelId, work.Rotate, work.XPos, 0);
            father.AddChild(code_node);
            work.NewChild = code_node;

            int remove_line_count = 0;
            int drop_dis = 0;
            // A non-zero result from ReckonMainBoardStatus marks the node with BigBigEvaluation
            // instead of a score.
            int reckonRs = ReckonMainBoardStatus(code_node, mTempGameBoard, out remove_line_count, out drop_dis);

            int new_evaluation = 0;
            if (reckonRs == 0)
            {
                var curBoard = mTempGameBoard.unitBoard;
                if (LogicSingleton<DebugConfig>.Inst.TestGameBoard)
                    curBoard.CheckTopLine();
                int hold_count = GetHoldCount(curBoard);
                int hold_cover = GetHoldCover(curBoard);
                int avg_height = GetAvgHeight(curBoard);
                int height_mm = GetHeightMMDelta(curBoard, avg_height);
                int zanjon_score = GetZanjonScore(curBoard);
                int hill_score = GetHillScore(curBoard);
                // Best mode prefers low values: hold count and cover weigh 10, zanjon score 5,
                // hill score 2, average height and spread 1; each removed line subtracts 16 and
                // each unit of drop distance 1. E.g. 2 holds, 1 cover, average 5, spread 1, other
                // scores 0, 1 line, drop 3: 100 + 20 + 10 + 5 + 1 - 16 - 3 = 117.
                new_evaluation = 100
                    + hold_count * 10 + hold_cover * 10 + avg_height + height_mm + zanjon_score * 5 + hill_score * 2
                    - remove_line_count * 16
                    - drop_dis;
                code_node.Evaluation = new_evaluation;
            }
            else
            {
                code_node.Evaluation = GameTreeNode.BigBigEvaluation;
            }

            // Ok is set on both paths, so a failed placement still counts as done and the layer
            // can finish.
            work.Result = EGameTreeExpandWorkResult.Ok;
        }

        /// <summary>
        /// Counts empty cells below each column's top, scanning y = top - 1 down to 0; e.g. top 4
        /// with y = 1 empty adds 1. Columns with top 0 add nothing.
        /// </summary>
        private static int GetHoldCount(BlockBoard m)
        {
            int ret = 0;
            for (int x = 0; x < m.size.x; x++)
            {
                int _topY = m.GetTopY(x);
                if (_topY > 0)
                {
                    for (int y = _topY - 1; y >= 0; y--)
                    {
                        if (m.GetUnit(x, y) == 0)
                        {
                            ret++;
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Per column, finds the highest empty cell below the top and adds the filled cells above
        /// it: top 5 with the first empty cell at y = 2 adds 5 - 2 - 1 = 2; an empty cell right
        /// under the top adds 0.
        /// </summary>
        private static int GetHoldCover(BlockBoard m)
        {
            int ret = 0;
            for (int x = 0; x < m.size.x; x++)
            {
                int _topY = m.GetTopY(x);
                if (_topY > 0)
                {
                    for (int y = _topY - 1; y >= 0; y--)
                    {
                        if (m.GetUnit(x, y) == 0)
                        {
                            if (_topY - y > 1)
                            {
                                ret += _topY - y - 1;
                            }
                            break;
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Truncated integer mean of column tops: tops 3, 4, 4 give 11 / 3 = 3. size.x must be
        /// non-zero.
        /// </summary>
        private static int GetAvgHeight(BlockBoard m)
        {
            int ret = 0;
            for (int x = 0; x < m.size.x; x++)
            {
                ret += m.GetTopY(x);
            }

            return ret / m.size.x;
        }

        /// <summary>
        /// Sums how far each column top strays beyond 2 from the average: average 3 and top 7 add 4
        /// - 2 = 2; within 2 adds nothing.
        /// </summary>
        private static int GetHeightMMDelta(BlockBoard m, int avg_y)
        {
            int ret = 0;
            for (int x = 0; x < m.size.x; x++)
            {
                int _topY = m.GetTopY(x);
                int dis = Math.Abs(avg_y - _topY);
                if (dis > 2)
                    ret += dis - 2;
            }
            return ret;
        }

        private static int GetZanjonScore(BlockBoard m)
        {
            int ret = 0;
            return ret;
        }

        /// <summary>
        /// Adds how far each column top rises above size.y - 8: with size.y 20 the line is 12, and
        /// a top of 15 adds 3.
        /// </summary>
        private static int GetHillScore(BlockBoard m)
        {
            int ret = 0;
            for (int x = 0; x < m.size.x; ++x)
            {
                int _topY = m.GetTopY(x);
                int valueY = m.size.y - 8;
                int dis = _topY - valueY;
                if (dis > 0)
                {
                    ret += dis;
                }
            }
            return ret;
        }
    }

    // Util
    public class GameTreeUtil
    {
        /// <summary>
        /// Pool caps; push enqueues while the count is at most the cap, so a pool can reach cap +
        /// 1, e.g. 1025 nodes.
        /// </summary>
        public const int DefaultMaxNodeInPool = 1024;
        public const int DefaultMaxWorkInPool = 128;

        private static Queue<GameTreeNode> mNodePool = new Queue<GameTreeNode>();
        private static Queue<GameTreeExpandWork> mWorkPool = new Queue<GameTreeExpandWork>();

        public static GameTreeNode PopGameTreeNode()
        {
            if(mNodePool.Count == 0)
            {
                return new GameTreeNode();
            }
            else
            {
                var ret = mNodePool.Dequeue();
                return ret;
            }
        }

        /// <summary>
        /// Dispose resets the node and disposes its subtree, but only this node goes into the pool;
        /// past the cap it is just dropped.
        /// </summary>
        public static void PushGameTreeNode(GameTreeNode node)
        {
            node.Dispose();
            if(mNodePool.Count <= DefaultMaxNodeInPool)
            {
                mNodePool.Enqueue(node);
            }
        }

        public static GameTreeExpandWork PopGameTreeExpandWork()
        {
            if (mWorkPool.Count == 0)
            {
                return new GameTreeExpandWork();
            }
            else
            {
                return mWorkPool.Dequeue();
            }
        }

        public static void PushGameTreeExpandWork(GameTreeExpandWork work)
        {
            work.Dispose();
            if (mWorkPool.Count <= DefaultMaxWorkInPool)
            {
                mWorkPool.Enqueue(work);
            }
        }
    }
}
