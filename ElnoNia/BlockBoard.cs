/*
 * Stores a rectangular grid of uint cells, where zero means empty, and serves both as a game board
 * and as a movable block mask placed on it. Cells are kept row-major in one list. Local reads and
 * writes subtract a local offset, and global coordinates are mapped through the position plus the
 * bottom-left offset. A board set up by Init_GameBoard also keeps a per-column cache of the
 * highest filled row, which rotation, copying and global writes refresh. Blocks are tested against
 * a board's bounds and filled cells, dropped to a landing row, and merged into it. Distinct
 * rotations are found by cloning, aligning to the bottom-left and turning the mask into a bit
 * fingerprint.
 */
using System;
using System.Collections.Generic;

using VectorI2 = UnityEngine.Vector2Int;
using VectorI3 = UnityEngine.Vector3Int;

using CyroZa;
using IntMath;

namespace ElnoNia
{
    public class BlockBoard
    {
        /// <summary>
        /// Called by CopyValidUnitsToOther once for each non-empty cell it writes, with the cell's
        /// global x, y and value.
        /// </summary>
        public delegate void OnAddUnitToBoard(int x_g, int y_g, uint v);

        public static readonly VectorI2 INVALID_MODEL_POS = new VectorI2(-1, -1);

        public const int ROTATE_ABORIGINAL = 1;

        private const int FingerBucketSize = 8;

        /// <summary>
        /// Bit flags for the hit_mask of HitTestWithUnitOrBound: bit 0 enables the bound check, bit
        /// 1 the check against the other board's cells, and HIT_ALL has every bit set so both run.
        /// </summary>
        public const uint HIT_ALL = 4294967295u;
        public const uint HIT_BOUND = 1u;
        public const uint HIT_UNIT = 2u;

        //随即产生block使用的image图像的偏移，当stage_origin被产生出来，是panle的中心
        private VectorI2 mBottomLeftOffset;
        /// <summary>
        /// Width and height in cells; the graph always holds x * y entries after Init_GameBoard or
        /// CloneTo.
        /// </summary>
        private VectorI2 mSize;
        private EBlockBoardUsage mUsage = EBlockBoardUsage.Null;
        private int mValidUnitCountOfModel = 0;
        /// <summary>
        /// Cell values in row-major order, with index = width * y + x; zero is an empty cell.
        /// </summary>
        private ListEx<uint> mGraph = new ListEx<uint>();
        /// <summary>
        /// Scratch copy used by OffsetAllUnits so that shifted writes never read cells that were
        /// already overwritten.
        /// </summary>
        private ListEx<uint> mTempGraph = new ListEx<uint>();

        //放置区的位置
        private VectorI2 mPos = VectorI2.zero;// pos是放置区array元素（bottom-left）偏离棋盘区（bottom-left）的绝对值
        private VectorI2 mLocalOffset = VectorI2.zero;// 基于棋盘区的一组相对偏移，mCenterOffseas是基于LocalOffset的
        public VectorI2 BottomLeftOffset
        {
            get { return mBottomLeftOffset; }
        }

        public VectorI2 BottomLeftPos
        {
            get { return mPos + mBottomLeftOffset; }
        }

        /// <summary>
        /// The distance from the bottom-left cell back to the position's axis; this is what Rotate
        /// hands to the mask rotation as its pivot.
        /// </summary>
        public VectorI2 BottomLeft2AxisOffset
        {
            get { return mBottomLeftOffset * -1; }
        }

        public int validUnitCountOfModel
        {
            get { return mValidUnitCountOfModel; }
        }

        public VectorI2 size
        {
            get { return mSize; }
        }

		public VectorI2 GetSize()
		{
			return mSize;
		}

        public VectorI2 localOffset
        {
            get { return mLocalOffset; }
        }

        public void SetLocalOffset(VectorI2 offset)
        {
            mLocalOffset = offset;
        }

        /// <summary>
        /// The global cells the board covers, both corners inclusive. Example: pos (3,5),
        /// bottom-left offset (-1,-1), size (4,3) gives (2,4) to (5,6).
        /// </summary>
        public RectI2 rect
        {
            get
            {
                return new RectI2(mPos.x + mBottomLeftOffset.x, mPos.y + mBottomLeftOffset.y, mPos.x + mBottomLeftOffset.x + mSize.x - 1, mPos.y + mBottomLeftOffset.y + mSize.y - 1);
            }
        }

        public VectorI2 GetPos()
        {
            return mPos;
        }
        public void SetPos(VectorI2 v)
        {
            mPos = v;
        }

        public VectorI2 GetPosWithLocalOffset()
        {
            return mPos + mLocalOffset;
        }

        /// <summary>
        /// The y is the top row's height above the axis, returned negated. Example: size.y 4 and
        /// bottom-left offset y -1 give y = 4 - 1 - 1 = 2, so the result is (0,-2).
        /// </summary>
        public VectorI2 GetTop2CenterOffset()
        {
            int y = mSize.y - 1 - BottomLeft2AxisOffset.y;
            return new VectorI2(0, -y);
        }

        public VectorI2 GetBottomLeftAbsPos()
        {
            return mPos + mBottomLeftOffset;
        }

        /// <summary>
        /// Resets to an all-empty board of board_size cells. This is the only place the top-line
        /// cache is allocated; each column starts at -1, meaning empty. Other boards keep a null
        /// cache, so the top-line methods do nothing for them.
        /// </summary>
        public virtual bool Init_GameBoard(VectorI2 board_size)
        {
            mUsage = EBlockBoardUsage.GameBoard;
            mValidUnitCountOfModel = 0;

            mBottomLeftOffset = new VectorI2(0, 0);
            mSize = board_size;
            mGraph.Clear();
            int count = board_size.x * board_size.y;
            for (int i = 0; i < count; ++i)
            {
                mGraph.Add(0);
            }

            mTopPointList = new int[ mSize.x ];
            for (int i = 0; i < mSize.x; ++i)
                mTopPointList[i] = -1;

            return true;
        }

        public virtual uint GetUnit(VectorI2 g)
        {
            return GetUnit(g.x, g.y);
        }

        /// <summary>
        /// Out-of-range coordinates read as empty (0) instead of failing. The range check runs
        /// after the local offset is subtracted.
        /// </summary>
        public virtual uint GetUnit(int x, int y)
        {
            x -= mLocalOffset.x;
            y -= mLocalOffset.y;

            if (x < 0 || x >= mSize.x || y < 0 || y >= mSize.y) return 0;

            int gk = MakeGridKey(mSize, x, y);
            if (gk >= 0 && gk < mSize.x * mSize.y) return mGraph[gk];
            return 0;
        }

        public virtual bool SetUnit(VectorI2 g, uint v, int board_index = -1, bool debug_print = false)
        {
            return SetUnit(g.x, g.y, v, board_index, debug_print);
        }
        /// <summary>
        /// The range check is on x within a row and on the flat index within the graph, which
        /// together bound y. A rejected write logs an error and returns false, leaving the graph
        /// unchanged.
        /// </summary>
        public virtual bool SetUnit(int x, int y, uint v, int board_index = -1, bool debug_print = false)
        {
            x -= mLocalOffset.x;
            y -= mLocalOffset.y;

            int index = (mSize.x) * y + x;
            if (x >= 0 && x < mSize.x && index >= 0 && index < mGraph.Count)
            {
                mGraph[index] = v;
                return true;
            }
            else
            {
                LogHelper.ErrorFormat("Exp4890002 Set unit failed. Graph count {0}. size {1}. x {2}, y {3}.", mGraph.Count, mSize, x, y);
                return false;
            }
        }

        public void PrintStatus(string head = "")
        {
            LogHelper.InfoFormat("{0} : Pos {1}, local offset {2}, mask '{3}'.", head, mPos, mLocalOffset, GetMaskString());
        }

        /// <summary>
        /// One section per row from y_small to y_big, each starting "y|", with comma-separated "x"
        /// for filled and "_" for empty, ending with ";". Example: a 2x2 board with only (0,0)
        /// filled gives "0|x,_;1|_,_;". Negative bounds default to the full height.
        /// </summary>
        public string GetMaskString(int y_small = -1, int y_big = -1)
        {
            string str = "";

            if (y_small < 0)
                y_small = 0;
            if (y_big < 0)
                y_big = mSize.y - 1;
            if (y_big < y_small)
                y_big = y_small;

            for (int y = y_small; y <= y_big; ++y)
            {
                for (int x = 0; x < mSize.x; ++x)
                {
                    if (x == 0) str += y.ToString() + "|";
                    else str += ",";

                    uint v = GetUnit(x, y);
                    if (v == 0) str += "_";
                    else str += "x";
                }
                str += ";";
            }
            return str;
        }

        /// <summary>
        /// The highest cached top row over all columns. The running maximum starts at 0, so a board
        /// whose columns are all empty (-1) returns 0. A board without a cache also returns 0.
        /// </summary>
        public int GetTopYOverall()
        {
            if (mTopPointList == null) return 0;

            int y = 0;

            for (int i = 0; i < mTopPointList.Length; i++)
            {
                if (y < mTopPointList[i])
                    y = mTopPointList[i];
            }
            return y;
        }

        /// <summary>
        /// The cached top row of column x; -1 for an empty column, for x outside the board, or when
        /// no cache exists.
        /// </summary>
        public int GetTopY(int x)
        {
            if (mTopPointList == null) return -1;
            
            if (x >= 0 && x < mTopPointList.Length)
            {
                return mTopPointList[x];
            }
            return -1;
        }

        /// <summary>
        /// Copies geometry and offsets, rebuilds des's graph as all-empty, then copies every cell
        /// through global positions. Because des now shares pos and offsets, each cell lands at the
        /// same index. The usage and the top-line cache are not copied, so a clone has no cache
        /// unless it already had one.
        /// </summary>
        public void CloneTo(BlockBoard des)
        {
            des.mBottomLeftOffset = mBottomLeftOffset;
            des.mValidUnitCountOfModel = mValidUnitCountOfModel;

            des.mSize = mSize;

            des.mPos = mPos;
            des.mLocalOffset = mLocalOffset;

            des.mGraph.Clear();
            int count = des.mSize.x * des.mSize.y;
            for (int i = 0; i < count; ++i)
            {
                des.mGraph.Add(0);
            }

            CopyAllToOther(des);
        }

        /// <summary>
        /// Row-major flat index. Example: width 4, (x 1, y 2) gives 4 * 2 + 1 = 9.
        /// </summary>
        public static int MakeGridKey(VectorI2 board_size, int xi, int yi)
        {
            return board_size.x * yi + xi;
        }

        /// <summary>
        /// True only for cells one step apart horizontally or vertically (Manhattan distance 1);
        /// diagonal cells have distance 2 and give false.
        /// </summary>
        public static bool IsNeighourGrid(VectorI2 g1, VectorI2 g2)
        {
            if (g1 == g2) return false;

            int dis = Math.Abs(g1.x - g2.x) + Math.Abs(g1.y - g2.y);
            return dis == 1;
        }

        /// <summary>
        /// Only the flat index is bounds-checked, so an x past the row width would read into the
        /// next row. The callers in this class pass in-range x and y with a zero offset.
        /// </summary>
        public static uint GetUnitImp(ListEx<uint> graph, VectorI2 size, int x, int y, VectorI2 localOffset)
        {
            x -= localOffset.x;
            y -= localOffset.y;

            int gk = MakeGridKey(size, x, y);
            if (gk >= 0 && gk < size.x * size.y) return graph[gk];
            return 0;
        }

        /// <summary>
        /// Swaps two cell values; each coordinate goes through the local-offset mapping of GetUnit
        /// and SetUnit.
        /// </summary>
        public void SwitchTwoEle(VectorI2 g1, VectorI2 g2)
        {
            uint v1 = GetUnit(g1);
            SetUnit(g1, GetUnit(g2), -1, false);
            SetUnit(g2, v1, -1, false);
        }

        #region For mask test
        //top line相对座标
        private int[] mTopPointList = null;

        /// <summary>
        /// Only verifies the cache: each column's real top row is compared with the cached one, and
        /// mismatches are logged without being corrected.
        /// </summary>
        public void CheckTopLine()
        {
            for (int i = 0; i < mSize.x; ++i)
            {
                CheckTopLineOneCol(i);
            }
        }

        private void CheckTopLineOneCol(int x)
        {
            if (mTopPointList == null) return;

            if (x >= 0 && x < mSize.x)
            {
                int yt_actual = -1;
                // The scan runs from the top row down and stops at the first non-empty cell. An
                // empty column leaves -1. The extra j of -1 reads as empty unless the local offset
                // brings it into range.
                for (int j = mSize.y - 1; j >= -1; --j)
                {
                    if (GetUnit(x, j) != 0)
                    {
                        yt_actual = j;
                        break;
                    }
                }

                if (yt_actual != mTopPointList[x])
                {
                    LogHelper.ErrorFormat("Exp38390992 Invalid top y on x {0}. usage {1}. Actual yt {2}, cur yt {3}.", x, mUsage, yt_actual, mTopPointList[x]);
                }
            }
        }

        /// <summary>
        /// Recomputes the cached top row of every column; it is a no-op when no cache exists.
        /// </summary>
        public void RefreshTopLine()
        {
            for (int i = 0; i < mSize.x; ++i)
            {
                RefreshTopLineOneCol(i);
            }
        }

        public void RefreshTopLineOneCol(int x)
        {
            if (mTopPointList == null) return;

            if (x >= 0 && x < mSize.x)
            {
                int yt_actual = -1;
                for (int j = mSize.y - 1; j >= -1; --j)
                {
                    if (GetUnit(x, j) != 0)
                    {
                        yt_actual = j;
                        break;
                    }
                }
                mTopPointList[x] = yt_actual;
            }
        }

        /// <summary>
        /// The cached top rows joined with commas, for example "2,-1,0"; this expects a board built
        /// by Init_GameBoard.
        /// </summary>
        public string GetTopPointListStr()
        {
            string str = "";
            for (int i = 0; i < mTopPointList.Length; ++i)
            {
                if (i > 0)
                    str += ",";

                str += mTopPointList[i].ToString();
            }
            return str;
        }

        #endregion

        #region Mask

        /// <summary>
        /// Turns the mask in place around the axis given by BottomLeft2AxisOffset, then refreshes
        /// the top-line cache so it matches the new layout.
        /// </summary>
        public void Rotate(bool plus_dir = true)
        {
            BlockMathUtil.RotateBlockMask(mGraph, mSize, BottomLeft2AxisOffset, plus_dir);

            RefreshTopLine();
        }

        public void Move(VectorI2 offset)
        {
            mPos += offset;
        }

        #endregion

        #region Get usuable rotate

        /// <summary>
        /// Works on a clone so this board is untouched. Once the clone is aligned to the
        /// bottom-left, two masks that differ only by a shift give the same code. Each cell maps to
        /// one bit in row-major order from the bottom row. Example: a 2x2 mask with (0,0) and (1,0)
        /// filled sets bits 0 and 1, giving 3.
        /// </summary>
        public long GetFingerPrintCode()
        {
            long fpc = 0L;

            BlockBoard board = new BlockBoard();
            CloneTo(board);

            board.AlignToBottomLeft();
            long mask = 1;
            for (int i = 0; i < board.mSize.y; ++i)
            {
                for (int j = 0; j < board.mSize.x; ++j)
                {
                    if (board.GetUnit(j, i) != 0)
                        fpc |= mask;

                    // Moves to the next cell's bit. After 64 cells the mask has shifted out to
                    // zero, so any later cells add nothing to the code.
                    mask = mask << 1;
                }
            }

            return fpc;
        }

        /// <summary>
        /// Reused across calls: maps each distinct rotated fingerprint to the first loop index that
        /// produced it.
        /// </summary>
        private Dictionary<long, int> mTempFingerPrintList = new Dictionary<long, int>();
        /// <summary>
        /// Rotates a clone three times and records each new fingerprint. The stored value i is the
        /// state after i + 1 calls to Rotate. Rotations that repeat an earlier shape are dropped,
        /// so a shape that looks the same after every turn yields a single entry.
        /// </summary>
        public void GetUsableAngleList(ListEx<int> res_rotate_count)
        {
            mTempFingerPrintList.Clear();

            BlockBoard board = new BlockBoard();
            CloneTo(board);

            for(int i = 0; i < 3; ++i)
            {
                board.Rotate(true);

                long fpc  = board.GetFingerPrintCode();
                if (!mTempFingerPrintList.ContainsKey(fpc))
                {
                    mTempFingerPrintList.Add(fpc, i);
                }
            }

            res_rotate_count.Clear();
            foreach (KeyValuePair<long, int> kp in mTempFingerPrintList)
            {
                int angle = kp.Value;
                res_rotate_count.Add(angle);
            }

            // Dictionary order is not guaranteed, so the indices are sorted ascending.
            res_rotate_count.Sort(IntComparison);
        }

        private int IntComparison(int a, int b)
        {
            return a - b;
        }

        #endregion

        #region 操作区域 --- 平移，整边切换
        /// <summary>
        /// First shifts all cells left one column at a time while every filled cell stays inside,
        /// then shifts them down one row at a time the same way. Each loop stops at the first shift
        /// that would push a filled cell out.
        /// </summary>
        private void AlignToBottomLeft()
        {
            VectorI2 offset = new VectorI2(-1, 0);
            for (int i = 1; i <= mSize.x - 1; ++i)
            {
                if (TestOffsetAllUnits(offset))
                {
                    OffsetAllUnits(offset);
                }
                else
                {
                    break;
                }
            }

            VectorI2 offset2 = new VectorI2(0, -1);
            for (int i = 1; i <= mSize.y - 1; ++i)
            {
                if (TestOffsetAllUnits(offset2))
                {
                    OffsetAllUnits(offset2);
                }
                else
                {
                    // Returning here and breaking in the first loop both end the shifting along
                    // that axis.
                    return;
                }
            }
        }

        /// <summary>
        /// True when every filled cell would still be on the board after the shift. Cells are read
        /// straight from the graph with no local offset.
        /// </summary>
        private bool TestOffsetAllUnits(VectorI2 offset)
        {
            for (int x = 0; x < mSize.x; ++x)
            {
                for (int y = 0; y < mSize.y; ++y)
                {
                    uint unit = GetUnitImp(mGraph, mSize, x, y, VectorI2.zero);
                    if (unit == 0)
                        continue;

                    int x1 = x + offset.x;
                    int y1 = y + offset.y;

                    if (x1 >= 0 && x1 < mSize.x && y1 >= 0 && y1 < mSize.y)
                        continue;

                    return false;
                }
            }
            return true;
        }

        //因为model都具有border属性，只要不是model陷到墙里面，即不会掉出去
        private bool OffsetAllUnits(VectorI2 offset)
        {
            // A snapshot of the graph taken first, so every moved value comes from before the
            // shift.
            mTempGraph.Clear();
            mTempGraph.AddRange(mGraph);

            for (int x = 0; x < mSize.x; ++x)
            {
                for (int y = 0; y < mSize.y; ++y)
                {
                    uint unit = GetUnitImp(mTempGraph, mSize, x, y, VectorI2.zero);

                    int x1 = x + offset.x;
                    int y1 = y + offset.y;

                    if (x1 >= 0 && x1 < mSize.x && y1 >= 0 && y1 < mSize.y)
                    {
                        SetUnit(x1, y1, unit, -1, false);
                    }
                    else
                    {
                        // A destination outside the board wraps to the opposite edge and is
                        // cleared, which empties the vacated column or row. Example: width 4,
                        // shift -1, x 0 gives -1, and (-1 + 4) % 4 = 3, so column 3 becomes empty.
                        x1 = (x1 + mSize.x) % mSize.x;
                        y1 = (y1 + mSize.y) % mSize.y;
                        SetUnit(x1, y1, 0, -1, false);
                    }
                }
            }
            return true;
        }

        #endregion

        #region Line

        /// <summary>
        /// True as soon as any cell in row y is filled; it is the inverse of IsLineEmpty.
        /// </summary>
        public bool IsLineNotEmpty(int y)
        {
            for (int x = 0; x < mSize.x; ++x)
            {
                uint v = GetUnit(x, y);
                if (v != 0)
                    return true;
            }
            return false;
        }

        public bool IsLineEmpty(int y)
        {
            for (int x = 0; x < mSize.x; ++x)
            {
                uint v = GetUnit(x, y);
                if (v != 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// True when column x has no filled cell across the full height.
        /// </summary>
        public bool IsColEmpty(int x)
        {
            for (int y = 0; y < mSize.y; ++y)
            {
                uint v = GetUnit(x, y);
                if (v != 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// True only when every cell of row y is filled; a single empty cell returns false.
        /// </summary>
        public bool IsLineFull(int y)
        {
            for (int x = 0; x < mSize.x; ++x)
            {
                uint v = GetUnit(x, y);
                if (v == 0)
                    return false;
            }
            return true;
        }
        #endregion
        #region Rect test
        /// <summary>
        /// Fills the rectangle including both corners, so (0,0,1,1) sets four cells. Cells that
        /// fall outside the board are rejected by SetUnit, which logs them.
        /// </summary>
        public void SetUnitByRect(int x_small, int y_small, int x_big, int y_big, uint v)
        {
            for (int x = x_small; x <= x_big; ++x)
            {
                for (int y = y_small; y <= y_big; ++y)
                {
                    SetUnit(x, y, v, -1,false);
                }
            }
        }

        // 上方移动谁来测试 #测试结果在mask 坐标系 #
        public class HitTestDetailResult
        {
            /// <summary>
            /// The hit test only sets flags and never clears them, so a shared result must be reset
            /// before each test.
            /// </summary>
            public void Reset()
            {
                HitLeft = false;
                HitRight = false;
                HitBottom = false;
                HitTop = false;
                HitBorder = false;
                HitUnit = false;

                HitBorderDir = VectorI2.zero;
            }

            public bool HitLeft = false;
            public bool HitRight = false;
            public bool HitBottom = false;
            public bool HitTop = false;

            public bool HitBorder = false;
            public bool HitUnit = false;

            /// <summary>
            /// The side of the border that was hit, as a sign on one axis. An x component is
            /// recorded in preference to y.
            /// </summary>
            public VectorI2 HitBorderDir = VectorI2.zero;
        }

        public enum EHitTarget
        {
            Null = 0,
            Unit = 1,
            Border = 2,
        }

        /// <summary>
        /// Writes every cell, including empty ones, into other at the same global position. Top
        /// lines are refreshed per column only after all of that column's rows have been written.
        /// Cells outside other are rejected by its SetUnit.
        /// </summary>
        public bool CopyAllToOther(BlockBoard other, bool modify_topline = true)
        {
            VectorI2 bl = mPos + mBottomLeftOffset;

            for (int i = 0; i < mSize.x; ++i)
            {
                for (int j = 0; j < mSize.y; ++j)
                {
                    uint unit = GetUnit(i, j);
                    VectorI2 absPos = new VectorI2(bl.x + i, bl.y + j);
                    other.SetUnitByGlobalPos(absPos, unit, false);
                }

                if (modify_topline)
                    other.RefreshTopLineOneCol(i);
            }
            return true;
        }

        /// <summary>
        /// Copies only filled cells that fall inside other's rect, so the target's existing cells
        /// under empty mask cells are kept. The handler is reported once for each written cell. The
        /// top-line refresh here runs on this board's columns.
        /// </summary>
        public bool CopyValidUnitsToOther(BlockBoard other, OnAddUnitToBoard handler, bool modify_topline = true)
        {
            VectorI2 bl = mPos + mBottomLeftOffset;

            for (int i = 0; i < mSize.x; ++i)
            {
                for (int j = 0; j < mSize.y; ++j)
                {
                    uint unit = GetUnit(i, j);
                    if(unit == 0)
                        continue;

                    VectorI2 absPos = new VectorI2(bl.x + i, bl.y + j);
                    // Cells outside the target board are skipped silently instead of failing in
                    // SetUnit.
                    if (other.rect.HitTest(absPos))
                    {
                        other.SetUnitByGlobalPos(absPos, unit);
                        if (handler != null && unit != 0)
                            handler(absPos.x, absPos.y, unit);
                    }
                }
                if(modify_topline)
                    RefreshTopLineOneCol(i);
            }
            return true;
        }

        /// <summary>
        /// Subtracting pos plus the bottom-left offset gives a local cell. Example: pos (5,8),
        /// offset (0,0), global (6,10) reads local (1,2); anything outside reads 0.
        /// </summary>
        public uint GetUnitByGlobalPos(VectorI2 global_pos)
        {
            VectorI2 bl = mPos + mBottomLeftOffset;
            int x = global_pos.x - bl.x;
            int y = global_pos.y - bl.y;
            return GetUnit(x, y);
        }

        /// <summary>
        /// Writes one cell addressed globally and, by default, refreshes the top-line cache for the
        /// resulting local column.
        /// </summary>
        public bool SetUnitByGlobalPos(VectorI2 global_pos, uint v, bool modify_topline = true)
        {
            VectorI2 bl = mPos + mBottomLeftOffset;
            int x = global_pos.x - bl.x;
            int y = global_pos.y - bl.y;
            bool b = SetUnit(x, y, v, -1, false);

            if (modify_topline)
                RefreshTopLineOneCol(x);

            return b;
        }

        //return RectI2::invalidRect, if no valid unit
        public RectI2 GetFilledRect()
        {
            // Each filled cell widens the X bounds with its x and the Z bounds with its y. A mask
            // with no filled cell returns RectI2.invalid unchanged.
            RectI2 filled_rect = RectI2.invalid;
            for (int x = 0; x < size.x; ++x)
            {
                for (int y = 0; y < size.y; ++y)
                {
                    uint unit = GetUnit(x, y);
                    if(unit == 0)
                        continue;

                    if (x < filled_rect.XSmall)
                    {
                        filled_rect.SetXSmall(x);
                    }
                    if (x > filled_rect.XBig)
                    {
                        filled_rect.SetXBig(x);
                    }
                    if (y < filled_rect.ZSmall)
                    {
                        filled_rect.SetZSmall(y);
                    }
                    if (y > filled_rect.ZBig)
                    {
                        filled_rect.SetZBig(y);
                    }
                }
            }
            return filled_rect;
        }

        /// <summary>
        /// Translates a hit cell's position relative to the block into side flags: a negative x
        /// sets left, a positive x sets right, and likewise bottom and top for y. Only a border hit
        /// also records HitBorderDir. The return value is false on every path.
        /// </summary>
        private static bool HitTest_SetHitDirFlag(EHitTarget hit_target, VectorI2 hit_dir, HitTestDetailResult detail)
        {
            if (VectorI2.zero == hit_dir) return false;

            if (hit_dir.x < 0) detail.HitLeft = true;
            else if (hit_dir.x > 0) detail.HitRight = true;

            if (hit_dir.y < 0) detail.HitBottom = true;
            else if (hit_dir.y > 0) detail.HitTop = true;

            if (EHitTarget.Border == hit_target)
            {
                // When both axes are non-zero, only the x direction is stored.
                if (hit_dir.x != 0) detail.HitBorderDir.x = hit_dir.x;
                else if (hit_dir.y != 0) detail.HitBorderDir.y = hit_dir.y;
            }

            return false;
        }

        /// <summary>
        /// For each filled cell, shifted by my_offset, the bound check runs first and then the
        /// check against the other board's filled cells, each only if its bit is in hit_mask. The
        /// test stops at the first hit, so detail describes only that one cell. Returns false when
        /// no filled cell hits anything.
        /// </summary>
        public bool HitTestWithUnitOrBound(BlockBoard other, RectI2 bound, VectorI2 my_offset, uint hit_mask = HIT_ALL, HitTestDetailResult detail = null)
        {
            //这个棋盘区的元素，放到活动区域的坐标系中的bl
            VectorI2 bl = mPos + mBottomLeftOffset;
            //左下角开始，i是元素在x坐标的偏移，j是元素在y坐标的偏移
            for (int i = 0; i < mSize.x; ++i)
            {
                for (int j = 0; j < mSize.y; ++j)
                {
                    uint unit = GetUnit(i, j);
                    if (unit == 0)
                        continue;

                    // The cell's global position after the trial offset.
                    VectorI2 g = new VectorI2(bl.x + i + my_offset.x, bl.y + j + my_offset.y);

                    //是否要hit wall
                    if ((HIT_BOUND & hit_mask) != 0u)
                    {
                        if (!bound.HitTest(g.x, g.y))
                        {
                            if (null != detail)
                            {
                                detail.HitBorder = true;
                                HitTest_SetHitDirFlag(EHitTarget.Border, g - mPos, detail);
                            }

                            //hit了四面墙中的任一，退出
                            return true;
                        }
                    }

                    //如果坐标在棋盘内
                    if ((HIT_UNIT & hit_mask) != 0u)
                    {
                        if (other.HitTestOneUnit(g, unit))
                        {
                            if (null != detail)
                            {
                                detail.HitUnit = true;
                                HitTest_SetHitDirFlag(EHitTarget.Unit, g - mPos, detail);
                            }
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        //g是unit的绝对坐标（这里左下角是零点）,unit等于0返回false
        public bool HitTestOneUnit(VectorI2 global_pos, uint other_unit)
        {
            // A hit needs both the incoming value and this board's cell at that global position to
            // be non-zero; positions off this board read as empty.
            if (other_unit == 0) return false;

            VectorI2 bl = mPos + mBottomLeftOffset;
            VectorI2 g_self = global_pos - bl;
            uint v = GetUnit(g_self.x, g_self.y);
            if (v == 0) return false;

            return true;
        }

        /// <summary>
        /// Steps the block by dy per iteration, testing each next position against the main board's
        /// bounds and cells. It returns the last free position before the first hit. After size.y
        /// steps without a hit it returns default_pos.
        /// </summary>
        public static VectorI2 GetLandPosOfModel(BlockBoard main_board, BlockBoard block_board, VectorI2 default_pos, int dy = -1)
        {
            VectorI2 bl = block_board.GetPos();

            int kePosY = bl.y - dy;
            for (int j = 0; j < main_board.size.y; ++j)
            {
                kePosY += dy;

                // Tests one step beyond kePosY. Example: dy -1, block y 10: the first pass tests
                // offset -1 (y 9) and, on a hit, lands at y 10; otherwise the next pass tests
                // offset -2 and would land at y 9.
                int test_relative_offset = (kePosY - bl.y + dy);
                if (block_board.HitTestWithUnitOrBound(main_board, main_board.rect, new VectorI2(0, test_relative_offset)))
                {
                    bl = new VectorI2(bl.x, kePosY);
                    return bl;
                }
            }

            return default_pos;
        }

        #region log tools

        /// <summary>
        /// Logs rows from the top down, one line per row, with filled cells as "x" in columns 0 to
        /// 5, "o" from column 6 on, and empty cells as "_".
        /// </summary>
        public void PrintLines()
        {
            // The overall top row plus 2, rounded down to a multiple of 3, then capped at the last
            // row. Example: top 4 gives 6 / 3 * 3 = 6; top 3 gives 5 / 3 * 3 = 3.
            int max_y_up3 = (GetTopYOverall() + 2) / 3 * 3;
            if (max_y_up3 > size.y - 1)
                max_y_up3 = size.y - 1;

            //这里没有必要从boundry进行且模的计算的
            for (int j = max_y_up3; j >= 0; j--)
            {
                string str = "";

                for (int i = 0; i < mSize.x; ++i)
                {
                    uint grid = GetUnit(i, j);
                    if (grid != 0)
                    {
                        if(i < 6)
                            str += "x ";
                        else
                            str += "o ";
                    }
                    else
                    {
                        str += "_ ";
                    }
                }
                LogHelper.Info(str);
            }
        }

        #endregion
        #endregion
    }
}
