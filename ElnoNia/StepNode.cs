/*
 * Holds one grid cell of a path search, with a link to the node it was reached from, the distance
 * already passed, a measure left and a distance to the target. GetMeasure sums the first two
 * measures into one ranking value. A shared static pool hands out nodes, and Dispose clears a node
 * to an invalid cell with zero distances.
 */
using System;
using System;

using IntMath;

using CyroZa;
using VectorI2 = UnityEngine.Vector2Int;

namespace ElnoNia
{
    public class StepNode : IDisposable
    {
        public const int kMaxY = 10000;

        /// <summary>
        /// Sentinel cell (-1, -1) that Dispose writes into a cleared node.
        /// </summary>
        public static VectorI2 INVALID_GRID = new VectorI2(-1, -1);

        private VectorI2 mGrid;

        /// <summary>
        /// Following father links until a null father walks a path back to its start.
        /// </summary>
        public StepNode mFather = null;
        public dfloat mDisPassed = (dfloat)0;
        public dfloat mMeasureLeft = (dfloat)0;
        public dfloat mDisToTarget = (dfloat)0;
        // 属性该用就用起来啊，有的是
        public VectorI2 Grid { get { return mGrid; } }
        public int X { get { return mGrid.x; } }
        public int Y { get { return mGrid.y; } }
        public dfloat DisPassed { get { return mDisPassed; } }
        public dfloat MeasureLeft { get { return mMeasureLeft; } }
        public dfloat DisToTarget { get { return mDisToTarget; } }

        public StepNode Father { get { return mFather; } }

        public StepNode()
        {
        }

        public StepNode(StepNode father, int x, int y, dfloat dis_passed, dfloat ml, dfloat dis_to_target)
        {
            Set(father, x, y, dis_passed, ml, dis_to_target);
        }

        public void Set(StepNode father, int x, int y, dfloat dis_passed, dfloat ml, dfloat dis_to_target)
        {
            mFather = father;
            mGrid = new VectorI2(x, y);
            mDisPassed = dis_passed;
            mMeasureLeft = ml;
            mDisToTarget = dis_to_target;
        }

        /// <summary>
        /// The copy points at the same father object, so both nodes share one chain behind them.
        /// </summary>
        public StepNode Clone()
        {
            return new StepNode(mFather, mGrid.x, mGrid.y, mDisPassed, mMeasureLeft, mDisToTarget);
        }

        public override string ToString()
        {
            string father = "null";
            if (mFather != null)
                father = $"{mFather.Grid.x} - {mFather.Grid.y}";
            return $"{X} - {Y}, dis pass {mDisPassed}, ml {mMeasureLeft}, father '{father}'.";
        }

        public void Dispose()
        {
            mFather = null;
            mGrid = INVALID_GRID;
            mDisPassed = (dfloat)0;
            mMeasureLeft = (dfloat)0;
            mDisToTarget = (dfloat)0;
        }

        private static ObjPool<StepNode> mPool = new ObjPool<StepNode>(50, 600);

        public static void SetPoolMaxCapacity(int v)
        {
            mPool.SetMaxCapacity(v);
        }

        public static ObjPool<StepNode> Pool { get { return mPool; } }

        /// <summary>
        /// Packs a cell into one int. For example, (3, 2) gives 3 + 2 * 10000 = 20003. Two cells
        /// get distinct keys only while x stays within 0 to 9999.
        /// </summary>
        public static int MakeNodeKey(int x, int y)
        {
            return x + y * kMaxY;
        }

        public int GetNodeKey()
        {
            return MakeNodeKey(mGrid.x, mGrid.y);
        }

        /// <summary>
        /// Sum of distance passed and measure left. For example, 4 + 6 gives 10.
        /// </summary>
        public dfloat GetMeasure()
        {
            return mMeasureLeft + mDisPassed;
        }
    }
}
