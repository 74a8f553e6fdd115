/*
 * A group of board grid positions with bit flags that describe its shape. RemoveBranch prunes
 * every grid that is neither in a straight horizontal or vertical run of at least three grids
 * within the group nor part of a 2x2 square inside it, and it records the shapes it finds in
 * mFeatureMask. Normalize sorts the grids by row and then by column, which fixes fingerMark and
 * lets the order-sensitive == work as a set comparison. A static scratch set is shared by all
 * instances during pruning, so pruning calls must not overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroZa;
using VectorI2 = UnityEngine.Vector2Int;

namespace ElnoNia
{
    public class XXLGraph
    {
        /// <summary>
        /// These are distinct bits, so several shapes can be OR-ed into mFeatureMask and tested
        /// together with CheckFeatureMask.
        /// </summary>
        public const int MASK_LINE_X    = 1;
        public const int MASK_LINE_Y    = 2;
        public const int MASK_LINE_TIAN = 4;
        public const int MASK_LINE_5    = 8;
        static HashSet<VectorI2> sTempGridsInGraph = new HashSet<VectorI2>();
        

        const int MAX_MAP_SIDE_LEN = 32;

        /// <summary>
        /// Offsets from a tested grid to the lowest-x, lowest-y corner of each of the four 2x2
        /// squares that can contain it.
        /// </summary>
        static VectorI2[] TryDirInTian = {
            new VectorI2(0, 0),
            new VectorI2(0,-1),
            new VectorI2(-1,-1),
            new VectorI2(-1, 0)
        };

        /// <summary>
        /// Offsets from that corner to the square's other three grids. Example: testing (5,5) with
        /// offset (-1,-1) gives corner (4,4), then checks (4,5), (5,5) and (5,4).
        /// </summary>
        static VectorI2[] TryDirFromBottomLeft = {
            new VectorI2(0, 1),
            new VectorI2(1, 1),
            new VectorI2(1, 0)
        };


        int mId = 0;
        public int id { get { return mId; } }

        ListEx<VectorI2> mGridList = new ListEx<VectorI2>();
        public ListEx<VectorI2> gridList { get { return mGridList; } }

        public VectorI2 fingerMark {
            get {
                // Returns the first grid, or INVALID_GRID when the list is empty; after Normalize
                // this is the grid with the lowest y, then the lowest x.
                if (mGridList.Count > 0)
                    return mGridList[0];
                else         
                    return MathConst.INVALID_GRID;
            }
        }

        public int mFeatureMask = 0;

        public XXLGraph(int _id)
        {
            mId = _id;
        }

        public void Reset()
        {
            mId = 0;
            mGridList.Clear();
            mFeatureMask = 0;
        }

        public bool IsValid()
        {
            return mGridList.Count >= 3;
        }

        public XXLGraph Clone()
        {
            var clone = new XXLGraph(mId);
            // The clone has its own new list filled from this one, so Reset or RemoveBranch on one
            // graph leaves the other's list alone.
            clone.mGridList.AddRange(mGridList);
            clone.mFeatureMask = mFeatureMask;  
            return clone;  
        }

        public bool CheckFeatureMask(int fit_mask)
        {
            // True if any bit of fit_mask is set. Example: mask 9 (X and 5) passes MASK_LINE_5 but
            // fails MASK_LINE_Y | MASK_LINE_TIAN, which is 6.
            return (mFeatureMask & fit_mask) != 0;
        }

        public void Normalize()
        {
            mGridList.Sort(SortImp);
        }

        static int SortImp(VectorI2 a, VectorI2 b)
        {
            // y is weighted by 10000 so that the row decides the order first, as long as x stays
            // within 0 to 9999. Example: (7,0) keys to 7 and (3,1) to 10003, so (7,0) sorts first.
            int value_a = a.x + a.y * 10000;
            int value_b = b.x + b.y * 10000;
            int judge = value_a - value_b;
            return judge;
        }

        public VectorI2 GetCenterGrid()
        {
            // Sums the Manhattan distances from each grid to all the others and keeps the smallest
            // sum. The scan runs from the last grid with a strict comparison, so on a tie the grid
            // with the higher index wins. Example: (0,0), (1,0), (2,0) give sums 3, 2, 3, so (1,0)
            // is returned; an empty list returns INVALID_GRID and a single grid returns itself.
            int min_dis = 899990000;
            VectorI2 center = MathConst.INVALID_GRID;

            for (int i = mGridList.Count - 1; i >= 0; i--) 
            {
                var grid = mGridList[i];
                int cp_dis = 0;
                for (int j = 0; j < mGridList.Count; j++)
                {
                    if (j == i)
                        continue;
                    var cp = mGridList[j];
                    int dis = Math.Abs(grid.x - cp.x) + Math.Abs(grid.y - cp.y);
                    cp_dis += dis;
                }
                if (cp_dis < min_dis)
                {
                    min_dis = cp_dis;
                    center = grid;
                }
            }
            return center;
        }

        public override string ToString()
        {
            string info = "Graph : ";
            foreach (var grid in mGridList)
            {
                info += grid.ToString();
                info += '|';
            }
            return info;
        }

        public void RemoveBranch()
        {
            // Cleared first so that the mask reflects only the shapes found in this pruning pass.
            mFeatureMask = 0;

            RemoveBranchImp(this);
        }

        static void RemoveBranchImp(XXLGraph graph)
        {
            if (LogicSingleton<DebugConfig>.Inst.ReactionLog)
                LogHelper.InfoFormat("Pre Remove branch : f-mark {0}. '{1}'.", graph.fingerMark, graph.ToString());

            // The set mirrors the list for constant-time lookups and is cleared again at the end,
            // so nothing lingers in the shared static.
            sTempGridsInGraph.Clear();
            for (int i = 0; i < graph.mGridList.Count; i++ )
            {
                sTempGridsInGraph.Add(graph.mGridList[i]);
            }

            // Makes one forward pass. A failing grid leaves both the set and the list at once, so
            // later grids are tested against the smaller set, while grids already kept are not
            // tested again. The index advances only when a grid stays.
            for(int i = 0; i < graph.mGridList.Count;)
            {
                var grid = graph.mGridList[i];
                if (!IsChunkGrid(graph, grid, sTempGridsInGraph))
                {
                    sTempGridsInGraph.Remove(grid);
                    graph.mGridList.RemoveAt(i);

                    if (LogicSingleton<DebugConfig>.Inst.ReactionLog)
                        LogHelper.InfoFormat("Remove branch : Remove {0}.", grid);
                }
                else
                {
                    ++i;
                }
            }

            if (LogicSingleton<DebugConfig>.Inst.ReactionLog)
                LogHelper.InfoFormat("After Remove branch : f-mark {0}. '{1}'.", graph.fingerMark, graph.ToString());

            sTempGridsInGraph.Clear();
        }

        static bool IsChunkGrid(XXLGraph graph, VectorI2 test_grid, HashSet<VectorI2> all_grid_set)
        {
            int line_len = 0;
            // Checked in the order X line, Y line, 2x2 square, and the first match returns. A grid
            // in both an X run and a Y run therefore adds only MASK_LINE_X for itself.
            if (IsChunkGrid_InLine(test_grid, all_grid_set, new VectorI2(1, 0), out line_len))
            {
                graph.mFeatureMask |= MASK_LINE_X;
                if (line_len >= 5)
                    graph.mFeatureMask |= MASK_LINE_5;
                return true;
            }
            if (IsChunkGrid_InLine(test_grid, all_grid_set, new VectorI2(0, 1), out line_len))
            {

                graph.mFeatureMask |= MASK_LINE_Y;
                if (line_len >= 5)
                    graph.mFeatureMask |= MASK_LINE_5;
                return true;
            }
            if (IsChunkGrid_InTian(test_grid, all_grid_set))
            {
                graph.mFeatureMask |= MASK_LINE_TIAN;
                return true;
            }
            return false;
        }

        static bool IsChunkGrid_InLine(VectorI2 test_grid, HashSet<VectorI2> all_grid_set, VectorI2 dir, out int line_len)
        {
            line_len = 0;

            // Counts the run through test_grid: forward from step 0, which includes test_grid
            // itself, then backward from step 1. Example: with the set {(1,0),(2,0),(3,0)},
            // testing (2,0) in direction (1,0) counts 2 forward and 1 back, giving 3.
            int chunk_len = 0;

            for (int k = 0; k < MAX_MAP_SIDE_LEN; ++k)
            {
                var cp = test_grid + dir * k;
                if (!all_grid_set.Contains(cp))
                    break;
                ++chunk_len;

            }

            var oppo_dir = dir * -1;
            for (int j = 1; j < MAX_MAP_SIDE_LEN; ++j)
            {
                var cp = test_grid + oppo_dir * j;
                if (!all_grid_set.Contains(cp))
                    break;
                ++chunk_len;
            }

            line_len = chunk_len;

            if (chunk_len >= 3)
            {
                if (LogicSingleton<DebugConfig>.Inst.ReactionLog)
                    LogHelper.InfoFormat("Remove branch : grid is in line, {0}. dir {1}.", test_grid, dir);
                return true;
            }
            return false;
        }

        static bool IsChunkGrid_InTian(VectorI2 test_grid, HashSet<VectorI2> all_grid_set)
        {
            for (int i = 0; i < TryDirInTian.Length; ++i)
            {
                var dir = TryDirInTian[i];
                var bottom_left_test_grid = test_grid + dir;
                // A missing corner rules out that square without checking its other grids.
                if (!all_grid_set.Contains(bottom_left_test_grid))
                    continue;

                bool match = true;

                for (int j = 0; j < TryDirFromBottomLeft.Length; ++j)
                {
                    var test_grid_tian = bottom_left_test_grid + TryDirFromBottomLeft[j];
                    if (!all_grid_set.Contains(test_grid_tian))
                    {
                        match = false;
                        break;
                    }
                }

                if (match)
                {
                    if (LogicSingleton<DebugConfig>.Inst.ReactionLog)
                        LogHelper.InfoFormat("Remove branch : grid is in tian [ -|- ], {0}. bl-dir {1}.", test_grid, dir);
                    return true;
                }
            }

            return false;
        }

        public static bool operator !=(XXLGraph a, XXLGraph b)
        {
            return !(a == b);
        }

        public static bool operator ==(XXLGraph _a, XXLGraph _b)
        {
            // Object.Equals is used so that these null checks do not call this operator again. Two
            // nulls are equal, and a single null is not.
            if (Object.Equals(_a, null) && Object.Equals(_b, null))
                return true;
            if (Object.Equals(_a, null) || Object.Equals(_b, null))
                return false;
            // Ids and feature masks are ignored. The grids must match in count and in order, so
            // normalize both graphs to compare them as sets.
            if (_a.mGridList.Count != _b.mGridList.Count)
                return false;
            for (int i = 0; i < _a.mGridList.Count; ++i)
            {
                if (_a.mGridList[i] != _b.mGridList[i])
                    return false;
            }
            return true;
        }
    }
}
