/*
 * Pooled node for a hex-grid path search. Each node stores a grid cell, a link to the node it was
 * reached from, the distance travelled, a remaining estimate and a distance to the target.
 * Following Father links back from a node yields the path in reverse. Nodes live in a shared
 * static pool. Set fills every field, and Dispose resets them so no old father link or distance
 * remains.
 */
using System;
using IntMath;
using CyroZa;
using VectorI2 = UnityEngine.Vector2Int;

namespace ElnoNia
{
    public class HexTileStepNode : IDisposable
    {
        public HexTileStepNode mFather = null;
        VectorI2 mGrid;
        public dfloat mDisPassed = (dfloat)0;
        public dfloat mMeasureLeft = (dfloat)0;
        public dfloat mDisToTarget = (dfloat)0;
        static ObjPool<HexTileStepNode> mPool = new ObjPool<HexTileStepNode>(50, 600);

        static public VectorI2 INVALID_GRID = new VectorI2(-1, -1);
        static public void SetPoolMaxCapacity( int v)
        {
            mPool.SetMaxCapacity( v);
        }

        static public ObjPool<HexTileStepNode> Pool
        {
            get { return mPool; }
        }

        /// <summary>
        /// Packs a cell into one int, so (3, 7) gives 3 + 70000 = 70003. Keys stay distinct only
        /// while x is within 0..9999, since (10000, 0) and (0, 1) both give 10000.
        /// </summary>
        static public int MakeNodeKey(int x, int y)
        {
            return (x + (y*10000));
        }

        public int GetNodeKey()
        {
            return MakeNodeKey(mGrid.x, mGrid.y);
        }

        /// <summary>
        /// Score combining distance already travelled with the remaining estimate, so 4 passed plus
        /// 6 left gives 10.
        /// </summary>
        public dfloat GetMeasure()
        {
            return mMeasureLeft + mDisPassed;
        }

        public HexTileStepNode()
        {
            
        }
        public HexTileStepNode(HexTileStepNode father, int x, int y, dfloat dis_passed, dfloat ml, dfloat dis_to_target)
        {
            Set(father, x, y, dis_passed, ml, dis_to_target);
        }

        /// <summary>
        /// The copy is built with new rather than taken from the pool, and it refers to the same
        /// father node.
        /// </summary>
        public HexTileStepNode Clone()
        {
            return new HexTileStepNode(mFather, mGrid.x, mGrid.y, mDisPassed, mMeasureLeft, mDisToTarget);
        }

        public void Set(HexTileStepNode father, int x, int y, dfloat dis_passed, dfloat ml, dfloat dis_to_target)
        {
            mFather = father;
            mGrid = new VectorI2(x, y);
            mDisPassed = dis_passed;
            mMeasureLeft = ml;
            mDisToTarget = dis_to_target;
        }

        public HexTileStepNode Father
        {
            get { return mFather; }
        }

        public VectorI2 Grid
        {
            get { return mGrid; }
        }


        public int X
        {
            get { return mGrid.x; }
        }

        public int Y
        {
            get { return mGrid.y; }
        }

        public dfloat DisPassed
        {
            get { return mDisPassed; }
        }

        public dfloat MeasureLeft
        {
            get { return mMeasureLeft; }
        }

        public dfloat DisToTarget
        {
            get { return mDisToTarget; }
        }

        public override string ToString()
        {
            string father = "null";
            if (mFather != null) father = string.Format("{0} - {1}", mFather.Grid.x, mFather.Grid.y);
            return string.Format("{0} - {1}, dis pass {2}, ml {3}, father '{4}'.", X, Y, mDisPassed, mMeasureLeft, father);
        }

        public void Dispose()
        {
            mFather = null;
            // Marks the node with the (-1, -1) grid, whose key is -1 + (-10000) = -10001.
            mGrid = INVALID_GRID;
            mDisPassed = (dfloat)0;
            mMeasureLeft = (dfloat)0;
            mDisToTarget = (dfloat)0;
        }
    }
}
