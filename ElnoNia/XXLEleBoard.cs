using System;
using System.Collections.Generic;
using System.Linq;
using IntMath;
using CyroZa;
using VectorI2 = UnityEngine.Vector2Int;

namespace ElnoNia
{
    /// <summary>
    /// Grid of cells for either the game board or a falling piece model; a cell value of 0 means
    /// empty.
    /// </summary>
    public class XXLEleBoard
    {
        public class HitTestDetailResult
        {
            public bool HitLeft = false;
            public bool HitRight = false;
            public bool HitBottom = false;
            public bool HitTop = false;
            public bool HitBorder = false;
            public bool HitUnit = false;

            public VectorI2 HitBorderDir = VectorI2.zero;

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
        }

        public enum EHitTarget
        {
            Null,
            Unit,
            Border,
        }

        public const int ROTATE_ABORIGINAL = 1;

        private const int FingerBucketSize = 8;

        /// <summary>
        /// Bit flags for the hit mask of HitTestWithUnitOrBound; HIT_ALL enables both tests.
        /// </summary>
        public const uint HIT_ALL = uint.MaxValue;
        public const uint HIT_BOUND = 1u;
        public const uint HIT_UNIT = 2u;

        private EBlockBoardUsage mUsage = EBlockBoardUsage.Null;

        private VectorI2 mBottomLeftOffset;

        private int mValidUnitCountOfModel = 0;

        private VectorI2 mSize;

        private ListEx<uint> mGraph = new ListEx<uint>();
        private ListEx<uint> mTempGraph = new ListEx<uint>();
        private VectorI2 mPos = VectorI2.zero;

        /// <summary>
        /// Per column, the highest non-empty row, or -1 for an empty column; only allocated by
        /// Init_GameBoard.
        /// </summary>
        private int[] mTopPointList = null;

        public VectorI2 BottomLeftOffset { get { return mBottomLeftOffset; } }

        public VectorI2 BottomLeftPos { get { return mPos + mBottomLeftOffset; } }

        public VectorI2 BottomLeft2AxisOffset { get { return mBottomLeftOffset * -1; } }

        public int validUnitCountOfModel { get { return mValidUnitCountOfModel; } }

        public VectorI2 size { get { return mSize; } }

        public VectorI2 GetSize() { return mSize; }

        private VectorI2 mLocalOffset = VectorI2.zero;

        public VectorI2 localOffset { get { return mLocalOffset; } }
        public void SetLocalOffset(VectorI2 offset) { mLocalOffset = offset; }

        /// <summary>
        /// Inclusive bounds in global coordinates; a 10x20 board at the origin spans 0..9 by 0..19.
        /// </summary>
        public CyroZa.RectI2 rect
        {
            get { return new CyroZa.RectI2(mPos.x + mBottomLeftOffset.x, mPos.y + mBottomLeftOffset.y, mPos.x + mBottomLeftOffset.x + mSize.x - 1, mPos.y + mBottomLeftOffset.y + mSize.y - 1); }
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
        /// Offset from the axis down to the row holding the top cell.
        /// </summary>
        public VectorI2 GetTop2CenterOffset()
        {
            int vert = mSize.y - 1 - BottomLeft2AxisOffset.y;
            return new VectorI2(0, -vert);
        }

        public VectorI2 GetBottomLeftAbsPos()
        {
            return mPos + mBottomLeftOffset;
        }

        public void PrintStatus(string head = "")
        {
            LogHelper.InfoFormat("{0} : Pos {1}, local offset {2}, mask '{3}'.", head, mPos, mLocalOffset, GetMaskString());
        }

        /// <summary>
        /// Negative bounds default to the full height; rows read as e.g. "0|_,x;1|x,x;".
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
            for (int i = y_small; i <= y_big; ++i)
            {
                for (int j = 0; j < mSize.x; ++j)
                {
                    if (0 == j)
                        str = str + i + "|";
                    else
                        str += ",";
                    uint v = GetUnit(j, i);
                    if (0 == v)
                        str += "_";
                    else
                        str += "x";
                }
                str += ";";
            }
            return str;
        }

        /// <summary>
        /// Returns 0, not -1, when there is no top line or every column is empty.
        /// </summary>
        public int GetTopYOverall()
        {
            if (null == mTopPointList)
                return 0;
            int r = 0;
            for (int i = 0; i < mTopPointList.Length; ++i)
            {
                if (r < mTopPointList[i])
                    r = mTopPointList[i];
            }
            return r;
        }

        public int GetTopY(int x)
        {
            if (null == mTopPointList)
                return -1;
            if (x >= 0 && x < mTopPointList.Length)
            {
                return mTopPointList[x];
            }
            return -1;
        }

        /// <summary>
        /// Allocates width*height empty cells and marks every column as empty (-1).
        /// </summary>
        public bool Init_GameBoard(VectorI2 board_size)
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
            mTopPointList = new int[mSize.x];
            for (int i = 0; i < mSize.x; ++i)
                mTopPointList[i] = -1;
            return true;
        }

        /// <summary>
        /// Copies geometry and cells but not the top line or usage; des is resized to this board's
        /// size first.
        /// </summary>
        public void CloneTo(XXLEleBoard des)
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
            CopyAllToOther(des, true);
        }

        /// <summary>
        /// Row-major index: on a board 10 wide, (3, 2) maps to 23.
        /// </summary>
        public static int MakeGridKey(VectorI2 board_size, int xi, int yi)
        {
            return board_size.x * yi + xi;
        }

        /// <summary>
        /// Neighbours share an edge; diagonal cells differ by 2 and do not count.
        /// </summary>
        public static bool IsNeighourGrid(VectorI2 g1, VectorI2 g2)
        {
            if (g1 == g2)
                return false;
            int diff = Math.Abs(g1.x - g2.x) + Math.Abs(g1.y - g2.y);
            return 1 == diff;
        }

        public uint GetUnit(VectorI2 g)
        {
            return GetUnit(g.x, g.y);
        }


        /// <summary>
        /// Out-of-range coordinates read as empty; the bounds check is done after the local offset
        /// is applied.
        /// </summary>
        public uint GetUnit(int x, int y)
        {
            x -= mLocalOffset.x;
            y -= mLocalOffset.y;
            if (x < 0 || x >= mSize.x || y < 0 || y >= mSize.y)
                return 0;
            int gi = MakeGridKey(mSize, x, y);
            if (gi >= 0 && gi < (mSize.x * mSize.y))
                return mGraph[gi];
            return 0;
        }

        public static uint GetUnitImp(ListEx<uint> graph, VectorI2 size, int x, int y, VectorI2 localOffset)
        {
            x -= localOffset.x;
            y -= localOffset.y;
            int gi = size.x * y + x;
            if (gi >= 0 && gi < (size.x * size.y))
                return graph[gi];
            return 0;
        }

        public void SwitchTwoEle(VectorI2 g1, VectorI2 g2)
        {
            uint t1 = GetUnit(g1);
            SetUnit(g1, GetUnit(g2));
            SetUnit(g2, t1);
        }

        public bool SetUnit(VectorI2 g, uint v, int board_index = -1, bool debug_print = false)
        {
            return SetUnit(g.x, g.y, v, board_index, debug_print);
        }

        public bool SetUnit(int x, int y, uint v, int board_index = -1, bool debug_print = false)
        {
            x -= mLocalOffset.x;
            y -= mLocalOffset.y;
            int gi = mSize.x * y + x;
            if (x >= 0 && x < mSize.x && gi >= 0 && gi < mGraph.Count)
            {
                mGraph[gi] = v;
                return true;
            }
            LogHelper.ErrorFormat("Exp4890002 Set unit failed. Graph count {0}. size {1}. x {2}, y {3}.", mGraph.Count, mSize, x, y);
            return false;
        }

        public void CheckTopLine()
        {
            // 用于检查 this board 与 mTopPointList 一致的情况
            for (int i = 0; i < mSize.x; i++)
            {
                CheckTopLineOneCol(i);
            }
        }

        private void CheckTopLineOneCol(int x)
        {
            if (null == mTopPointList)
                return;
            if (x >= 0 && x < mSize.x)
            {
                int yt = -1;
                // Stops at -1 so an empty column yields -1.
                for (int j = mSize.y - 1; j >= -1; j--)
                {// 暴力遍历写法;
                    if (0 != GetUnit(x, j))
                    {
                        yt = j;
                        break;
                    }
                }

                if (yt != mTopPointList[x])
                {
                    LogHelper.ErrorFormat("Exp38390992 Invalid top y on x {0}. usage {1}. Actual yt {2}, cur yt {3}.", x, mUsage, yt, mTopPointList[x]);
                }
            }
        }

        public void RefreshTopLine()
        {
            for (int i = 0; i < mSize.x; i++)
            {
                RefreshTopLineOneCol(i);
            }
        }

        public void RefreshTopLineOneCol(int x)
        {
            if (null == mTopPointList)
                return;
            if (x >= 0 && x < mSize.x)
            {
                int yt = -1;
                for (int j = mSize.y - 1; j >= -1; j--)
                {
                    if (0 != GetUnit(x, j))
                    {
                        yt = j;
                        break;
                    }
                }
                mTopPointList[x] = yt;
            }
        }

        public string GetTopPointListStr()
        {
            string str = "";
            for (int i = 0; i < mTopPointList.Length; ++i)
            {
                if (i > 0)
                    str += ",";
                str += mTopPointList[i];
            }
            return str;
        }

        /// <summary>
        /// Rotates cells about the axis cell and recomputes top points.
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

        private Dictionary<long, int> mTempFingerPrintList = new Dictionary<long, int>();

        /// <summary>
        /// Encodes the shape after shifting it to the bottom-left, so translated copies get the
        /// same code; one bit per cell, so width*height must not exceed 64.
        /// </summary>
        public long GetFingerPrintCode()
        {
            long r = 0;
            XXLEleBoard t = new XXLEleBoard();

            CloneTo(t);
            t.AlignToBottomLeft();

            long idx = 1;

            for (int j = 0; j < t.mSize.y; j++)
            {
                for (int i = 0; i < t.mSize.x; i++)
                {
                    if (0 != t.GetUnit(i, j))
                        r |= idx;
                    idx <<= 1;
                }
            }
            return r;
        }

        /// <summary>
        /// Tries three plus rotations and keeps the first count producing each distinct shape;
        /// counts are 0-based, so 0 means one turn.
        /// </summary>
        public void GetUsableAngleList(ListEx<int> res_rotate_count)
        {// 0,1,2,3 -> 0,1,2 ;
            mTempFingerPrintList.Clear();
            XXLEleBoard t = new XXLEleBoard();
            CloneTo(t);
            for (int i = 0; i < 3; i++)
            {
                t.Rotate(true);
                long fpc = t.GetFingerPrintCode();
                if (!mTempFingerPrintList.ContainsKey(fpc))
                {
                    mTempFingerPrintList.Add(fpc, i);
                }
            }
            // 拷贝到返回结构
            res_rotate_count.Clear();
            // 对当前方向排序;
            List<int> rot_list = mTempFingerPrintList.Values.ToList();
            for (int i = 0; i < rot_list.Count; i++)
            {
                int rc = rot_list[i];
                res_rotate_count.Add(rc);
            }
            res_rotate_count.Sort(IntComparison);
        }

        private int IntComparison(int a, int b)
        {
            return a - b;
        }

        /// <summary>
        /// Shifts left then down one step at a time until a filled cell would leave the grid.
        /// </summary>
        private void AlignToBottomLeft()
        {
            VectorI2 left_offs = new VectorI2(-1, 0);
            for (int i = 1; i <= mSize.x - 1; i++)
            {
                if (TestOffsetAllUnits(left_offs))
                {
                    OffsetAllUnits(left_offs);
                }
                else
                {
                    break;
                }
            }
            VectorI2 down_offs = new VectorI2(0, -1);
            for (int i = 1; i <= mSize.y - 1; i++)
            {
                if (TestOffsetAllUnits(down_offs))
                {
                    OffsetAllUnits(down_offs);
                }
                else
                {
                    break;
                }
            }
        }

        private bool TestOffsetAllUnits(VectorI2 offset)
        {
            for (int j = 0; j < mSize.x; ++j)
            {
                for (int i = 0; i < mSize.y; ++i)
                {
                    uint u = GetUnitImp(mGraph, mSize, j, i, VectorI2.zero);
                    if (0u == u)
                        continue;
                    int nj = j + offset.x;
                    int ni = i + offset.y;
                    if (nj >= 0 && nj < mSize.x && ni >= 0 && ni < mSize.y)
                    { }else
                    {
                        return false;
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// Reads from a snapshot so shifted cells do not overwrite cells still to be read; vacated
        /// cells wrap around and are cleared.
        /// </summary>
        private bool OffsetAllUnits(VectorI2 offset)
        {
            mTempGraph.Clear();
            mTempGraph.AddRange(mGraph);
            for (int j = 0; j < mSize.x; ++j)
            {
                for (int i = 0; i < mSize.y; ++i)
                {
                    uint u =  GetUnitImp(mTempGraph, mSize, j, i, VectorI2.zero);
                    int nj = j + offset.x;
                    int ni = i + offset.y;
                    if (nj >= 0 && nj < mSize.x && ni >= 0 && ni < mSize.y)
                    {
                        SetUnit(nj, ni, u);
                    }else
                    {
                        nj = (nj + mSize.x) % mSize.x;
                        ni = (ni + mSize.y) % mSize.y;
                        SetUnit(nj, ni, 0);
                    }
                }
            }
            return true;
        }

        public bool IsLineNotEmpty(int y)
        {
            for (int x = 0; x < mSize.x; x++)
            {
                uint r = GetUnit(x, y);
                if (0 != r)
                    return true;
            }
            return false;
        }

        public bool IsLineEmpty(int y)
        {
            for (int x = 0; x < mSize.x; x++)
            {
                uint r = GetUnit(x, y);
                if (0 != r)
                    return false;
            }
            return true;
        }

        public bool IsColEmpty(int x)
        {
            for (int y = 0; y < mSize.y; y++)
            {
                uint r = GetUnit(x, y);
                if (0 != r)
                    return false;
            }
            return true;
        }

        public bool IsLineFull(int y)
        {
            for (int x = 0; x < mSize.x; x++)
            {
                uint r = GetUnit(x, y);
                if (0 == r)
                    return false;
            }
            return true;
        }

        public void SetUnitByRect(int x_small, int y_small, int x_big, int y_big, uint v)
        {
            for (int x = x_small; x <= x_big; ++x)
            {
                for (int y = y_small; y <= y_big; ++y)
                {
                    SetUnit(x, y, v);
                }
            }
        }

        /// <summary>
        /// Writes every cell, including empty ones, so the matching area of other is overwritten.
        /// </summary>
        public bool CopyAllToOther(XXLEleBoard other, bool modify_topline = true)
        {
            VectorI2 abs_pos = mPos + mBottomLeftOffset;
            for (int i = 0; i < mSize.x; i++)
            {
                for (int j = 0; j < mSize.y; j++)
                {
                    uint unit = GetUnit(i, j);
                    VectorI2 upos = new VectorI2(abs_pos.x + i, abs_pos.y + j);
                    other.SetUnitByGlobalPos(upos, unit, false);
                }
                if (modify_topline)
                    other.RefreshTopLineOneCol(i);
            }
            return true;
        }

        public delegate void OnAddUnitToBoard(int x_g, int y_g, uint v);

        /// <summary>
        /// Only filled cells inside other's rect are written; the top line refreshed is this
        /// board's, indexed by local column.
        /// </summary>
        public bool CopyValidUnitsToOther(XXLEleBoard other, OnAddUnitToBoard handler, bool modify_topline = true)
        {
            VectorI2 abs_pos = mPos + mBottomLeftOffset;
            for (int i = 0; i < mSize.x; i++)
            {
                for (int j = 0; j < mSize.y; j++)
                {
                    uint unit = GetUnit(i, j);
                    if (0 == unit)
                        continue;
                    VectorI2 upos = new VectorI2(abs_pos.x + i, abs_pos.y + j);
                    if (other.rect.HitTest(upos))
                    {
                        other.SetUnitByGlobalPos(upos, unit, true);
                        if (null != handler && unit != 0)
                            handler(upos.x, upos.y, unit);
                    }
                }
                if (modify_topline)
                    RefreshTopLineOneCol(i);
            }
            return true;
        }

        public uint GetUnitByGlobalPos(VectorI2 global_pos)
        {
            VectorI2 abs_pos = mPos + mBottomLeftOffset;
            int x = global_pos.x - abs_pos.x;
            int y = global_pos.y - abs_pos.y;
            return GetUnit(x, y);
        }

        public bool SetUnitByGlobalPos(VectorI2 global_pos, uint v, bool modify_topline = true)
        {
            VectorI2 abs_pos = mPos + mBottomLeftOffset;
            int x = global_pos.x - abs_pos.x;
            int y = global_pos.y - abs_pos.y;
            bool r = SetUnit(x, y, v);
            if (modify_topline)
                RefreshTopLineOneCol(x);
            return r;
        }


        public RectI2 GetFilledRect()
        {
            RectI2 r = RectI2.invalid;
            for (int i = 0; i < size.x; i++)
            {
                for (int j = 0; j < size.y; j++)
                {
                    uint v = GetUnit(i, j);
                    if (0 == v)
                        continue;
                    if (i < r.XSmall) r.SetXSmall(i);
                    if (i > r.XBig) r.SetXBig(i);
                    if (j < r.ZSmall) r.SetZSmall(j);
                    if (j > r.ZBig) r.SetZBig(j);
                }
            }
            return r;
        }

        public static readonly VectorI2 INVALID_MODEL_POS = new VectorI2(-1, -1);

        /// <summary>
        /// Return value is always false; only detail is updated. For borders only one axis of
        /// direction is kept, x first.
        /// </summary>
        private static bool HitTest_SetHitDirFlag(EHitTarget hit_target, VectorI2 hit_dir, HitTestDetailResult detail)
        {
            if (VectorI2.zero == hit_dir) return false;
            if (hit_dir.x < 0) detail.HitLeft = true;
            else if (hit_dir.x > 0) detail.HitRight = true;
            if (hit_dir.y < 0) detail.HitBottom = true;
            else if(hit_dir.y > 0) detail.HitTop = true;
            if (EHitTarget.Border == hit_target)
            {
                if (hit_dir.x != 0) detail.HitBorderDir.x = hit_dir.x;
                else if (hit_dir.y != 0) detail.HitBorderDir.y = hit_dir.y;
            }
            return false;
        }

        /// <summary>
        /// Returns on the first collision; each filled cell is checked against bound before other's
        /// cells.
        /// </summary>
        public bool HitTestWithUnitOrBound(XXLEleBoard other, RectI2 bound, VectorI2 my_offset, uint hit_mask = uint.MaxValue, HitTestDetailResult detail = null)
        {
            // 自身的点 是否 与 other 的点 或 bound 的点 位置判断; 
            VectorI2 ap = mPos + mBottomLeftOffset;
            for (int i = 0; i < mSize.x; i++)
            {
                for (int j = 0; j < mSize.y; j++)
                {
                    uint u = GetUnit(i, j);
                    if (0 != u)
                    {// 碰撞点 则在 other 对应位置上检查;
                        VectorI2 bpg = new VectorI2(ap.x + i + my_offset.x, ap.y + j + my_offset.y);
                        if (0 != (HIT_BOUND & hit_mask))
                        {
                            if (!bound.HitTest(bpg.x, bpg.y))
                            {
                                if (null != detail)
                                {
                                    detail.HitBorder = true;
                                    HitTest_SetHitDirFlag(EHitTarget.Border, bpg - mPos, detail);
                                }
                                return true;
                            }
                        }
                        if (0 != (HIT_UNIT & hit_mask))
                        {
                            if (other.HitTestOneUnit(bpg, u))
                            {
                                if (null != detail)
                                {
                                    detail.HitUnit = true;
                                    HitTest_SetHitDirFlag(EHitTarget.Unit, bpg - mPos, detail);
                                }
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        public bool HitTestOneUnit(VectorI2 global_pos, uint other_unit)
        {
            // global_pos 碰撞点位置
            if (0 == other_unit)
                return false;
            VectorI2 ap = mPos + mBottomLeftOffset;
            VectorI2 l_pos = global_pos - ap;
            uint my_unit = GetUnit(l_pos.x, l_pos.y);
            if (0 == my_unit)
                return false;
            return true;
        }

        /// <summary>
        /// Steps the piece down by dy until it first collides and returns the row reached; if
        /// nothing is hit within board height, default_pos is returned.
        /// </summary>
        public static VectorI2 GetLandPosOfModel(XXLEleBoard main_board, XXLEleBoard block_board, VectorI2 default_pos, int dy = -1)
        {
            VectorI2 pos = block_board.GetPos();
            int prev_y = pos.y - dy;
            for (int i = 0; i < main_board.size.y; i++)
            {
                prev_y += dy;
                int dt_y = prev_y - pos.y + dy;
                if (block_board.HitTestWithUnitOrBound(main_board, main_board.rect, new VectorI2(0, dt_y)))
                {
                    pos = new VectorI2(pos.x, prev_y);
                    return pos;
                }
            }
            return default_pos;
        }

        public void PrintLines()
        {
            // Rounds the top up to a multiple of 3; a top of 4 prints from row 6, capped at the
            // last row.
            int h3 = (GetTopYOverall() + 2) / 3 * 3;
            if (h3 > size.y - 1)
                h3 = size.y - 1;
            for (int y = h3; y >= 0; --y)
            {
                string str = "";
                // 显示标志是简单的 两种方块;
                for (int x = 0; x < mSize.x; ++x)
                {
                    uint v = GetUnit(x, y);
                    if (0 != v)
                    {
                        // The left six columns print as x and the rest as o.
                        if (x < 6)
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
    }
}
