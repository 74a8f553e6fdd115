/*
 * Buckets object footprints by grid area so that area queries only visit nearby objects. Grid
 * coordinates are shifted by 1000 and divided by the bucket size to get bucket indices. Each
 * bucket is a pooled LocusRectReg holding the ids and category masks of the objects overlapping
 * it. AddObjInfo creates buckets on first use and RemoveObjInfo returns buckets to the pool once
 * they empty, so the dictionary only holds occupied buckets. Readers call GetLocusRectIndex for a
 * grid range, then GetLocusRectReg per index, treating null as empty.
 */
using VectorI2 = UnityEngine.Vector2Int;
namespace ElnoNia
{
	using System;
	using System.Collections.Generic;
	using CyroZa;
	using JALNEDOR;

	using FPP = IntMath.dfloat;
    using IntMath;
    using Log = JALNEDOR.Unity.Log;

    /// <summary>
    /// One bucket: its index pair and the objects overlapping it, keyed by object id.
    /// </summary>
    public class LocusRectReg : IDisposable
	{
		/// <summary>
		/// The id is stored both as the dictionary key and in ObjId; readers use either.
		/// </summary>
		public struct LocusRectRegObjInfo
		{
			public ulong ObjId;
            public uint CategoryMask;
		}

		private int mXIndex;
		private int mZIndex;
		private Dictionary<ulong, LocusRectRegObjInfo> mInfoSet = new Dictionary<ulong, LocusRectRegObjInfo>();

        public int XIndex { get { return mXIndex; } }
		public int ZIndex { get { return mZIndex; } }
		public Dictionary<ulong, LocusRectRegObjInfo> InfoSet { get { return mInfoSet; } }
		public int ObjCount { get { return mInfoSet.Count; } }

		public LocusRectReg() { }

		/// <summary>
		/// Sets only the indices. A bucket reused from the pool arrives empty, because the manager
		/// pools buckets only once their count reaches 0.
		/// </summary>
		public void Init(int xi_rc, int zi_rc)
		{
            mXIndex = xi_rc;
			mZIndex = zi_rc;
        }

		/// <summary>
		/// Marks the bucket as unassigned with -1 indices and drops all entries.
		/// </summary>
		public void Dispose()
        {
            mXIndex = -1;
			mZIndex = -1;
			mInfoSet.Clear();
        }

        /// <summary>
        /// Returns false and keeps the existing entry, including its old category mask, if the id
        /// is already present.
        /// </summary>
        public bool Add(ulong obj_id, uint category_mask)
        {
			if (mInfoSet.ContainsKey(obj_id))
				return false;

			LocusRectRegObjInfo info;
			info.ObjId = obj_id;
            info.CategoryMask = category_mask;
            mInfoSet.Add(obj_id, info);
			return true;
        }

        /// <summary>
        /// Removing an id that is not present does nothing.
        /// </summary>
        public void Remove(ulong obj_id)
        {
            mInfoSet.Remove(obj_id);
        }
    }

	/// <summary>
	/// Maps bucket keys to buckets and draws buckets from a pool shared by every manager.
	/// </summary>
	public class LocusRectRegMgr : IDisposable
	{
        /// <summary>
        /// Lowest grid coordinate accepted on each axis; subtracting it shifts grid -1000 to offset
        /// 0, so indices stay non-negative for grids at or above it.
        /// </summary>
        private static readonly VectorI2 mSmallGrid = new VectorI2(-1000, -1000);

		private Dictionary<int, LocusRectReg> mDic = new Dictionary<int, LocusRectReg>();

        private VectorI2 mMapSizeByGrid;
		private VectorI2 mRectSizeByGrid;
		/// <summary>
		/// Number of buckets per row and column; only the x value is used, as the row stride in
		/// MakeRectIndex.
		/// </summary>
		private VectorI2 mArraySizeByRect;

		/// <summary>
		/// Static, so SetPoolMaxCapacity affects pooling for every manager instance.
		/// </summary>
		private static CyroZa.ObjPool<LocusRectReg> mPool = new CyroZa.ObjPool<LocusRectReg>(30, 400);

		public static void SetPoolMaxCapacity(int max)
        {
            mPool.SetMaxCapacity(max);
        }

		/// <summary>
		/// Defaults everything to 1x1, giving a row stride of 1.
		/// </summary>
		public LocusRectRegMgr()
		{
            mMapSizeByGrid = new VectorI2(1, 1);
            mRectSizeByGrid = new VectorI2(1, 1);
            mArraySizeByRect = new VectorI2(1, 1);
        }

        /// <summary>
        /// Non-positive bucket sizes are forced to 1 so the index divisions never divide by zero.
        /// </summary>
        public LocusRectRegMgr(TileMap map, VectorI2 rect_size_by_grid)
		{
            mMapSizeByGrid = map.sizeByGrid;
            if (!(rect_size_by_grid.x > 0))
                rect_size_by_grid.x = 1;
            if (!(rect_size_by_grid.y > 0))
                rect_size_by_grid.y = 1;
			mRectSizeByGrid = rect_size_by_grid;
            // One extra bucket per axis covers the remainder: a 64x48 map with 10x10 buckets gives
            // 7x5, and with 1x1 buckets gives 65x49.
            mArraySizeByRect = new VectorI2(mMapSizeByGrid.x / mRectSizeByGrid.x + 1, mMapSizeByGrid.y / mRectSizeByGrid.y + 1);
        }

        /// <summary>
        /// Empties the dictionary without returning its buckets to the pool.
        /// </summary>
        public void Dispose()
		{
            mDic.Clear();
		}

        /// <summary>
        /// Row-major key: for example, with a row stride of 65, indices (1000, 1002) give 1000 +
        /// 1002 * 65 = 66130.
        /// </summary>
        public int MakeRectIndex(int xi_rc, int zi_rc)
		{
            return xi_rc + zi_rc * mArraySizeByRect.x;
        }

		/// <summary>
		/// Returns null for any index whose bucket has never been filled or has already emptied.
		/// </summary>
		public LocusRectReg GetLocusRectReg(int xi_rc, int zi_rc)
        {
            int rc_zip_key = MakeRectIndex(xi_rc, zi_rc);
            if (mDic.ContainsKey(rc_zip_key))
                return mDic[rc_zip_key];
            return null;
        }

		/// <summary>
		/// Converts an inclusive grid range to an inclusive bucket range: (grid + 1000) / size,
		/// with the low end clamped to 0 and the high end raised to at least the low end. For
		/// example, grids 0 to 2 with size 1 give buckets 1000 to 1002. It always returns true.
		/// </summary>
		public bool GetLocusRectIndex(int x_grid_small, int y_grid_small, int x_grid_big, int y_grid_big, ref int xi_rc_small, ref int yi_rc_small, ref int xi_rc_big, ref int yi_rc_big)
        {
            xi_rc_small = (x_grid_small - mSmallGrid.x) / mRectSizeByGrid.x;
            if (xi_rc_small < 0)
                xi_rc_small = 0;

            yi_rc_small = (y_grid_small - mSmallGrid.y) / mRectSizeByGrid.y;
            if (yi_rc_small < 0)
                yi_rc_small = 0;

			xi_rc_big = (x_grid_big - mSmallGrid.x) / mRectSizeByGrid.x;
			if (xi_rc_big < xi_rc_small)
				xi_rc_big = xi_rc_small;

            yi_rc_big = (y_grid_big - mSmallGrid.y) / mRectSizeByGrid.y;
            if (yi_rc_big < yi_rc_small)
                yi_rc_big = yi_rc_small;

            return true;
        }

        /// <summary>
        /// Same as the other overload, but the far corner is derived from the footprint size.
        /// </summary>
        public bool GetLocusRectIndex(int x_grid_small, int y_grid_small, VectorI2 carpet_size, ref int xi_rc_small, ref int yi_rc_small, ref int xi_rc_big, ref int yi_rc_big)
		{
            // Subtracting 1 makes the range inclusive, so a 3x2 carpet at (4, 7) covers grids 4 to
            // 6 and 7 to 8.
            int x_grid_big = x_grid_small + carpet_size.x - 1;
            int y_grid_big = y_grid_small + carpet_size.y - 1;

            xi_rc_small = (x_grid_small - mSmallGrid.x) / mRectSizeByGrid.x;
			if (xi_rc_small < 0)
				xi_rc_small = 0;

            yi_rc_small = (y_grid_small - mSmallGrid.y) / mRectSizeByGrid.y;
            if (yi_rc_small < 0)
                yi_rc_small = 0;

            xi_rc_big = (x_grid_big - mSmallGrid.x) / mRectSizeByGrid.x;
            if (xi_rc_big < xi_rc_small)
                xi_rc_big = xi_rc_small;

            yi_rc_big = (y_grid_big - mSmallGrid.y) / mRectSizeByGrid.y;
            if (yi_rc_big < yi_rc_small)
                yi_rc_big = yi_rc_small;

            return true;
        }

        /// <summary>
        /// Rejects footprints whose corner lies below -1000 on either axis with code 296001.
        /// Otherwise it adds the object to every bucket its carpet covers and returns 0. If the
        /// object is already in a bucket, that bucket keeps its existing entry.
        /// </summary>
        public int AddObjInfo(ulong obj_id, int x_grid_small, int y_grid_small, VectorI2 carpet_size, uint category_mask)
        {
            // The check applies only to the lowest corner; a footprint starting at or above -1000
            // is accepted whatever its size.
            if (x_grid_small < mSmallGrid.x || y_grid_small < mSmallGrid.y)
            {
                Log.ErrorFormat("Exp3982000  Obj id {0}. Obj small grid {1}, {2}. carpet size {3}. Mgr small grid {4}.", obj_id, x_grid_small, y_grid_small, carpet_size, mSmallGrid);
                return 296001;
            }

			int xi_rc_small = -1, yi_rc_small = -1, xi_rc_big = -1, yi_rc_big = -1;
			if (!GetLocusRectIndex(x_grid_small, y_grid_small, carpet_size, ref xi_rc_small, ref yi_rc_small, ref xi_rc_big, ref yi_rc_big))
				return 296002;

            int loopCount = 0;
            for (int i = xi_rc_small; i <= xi_rc_big; ++i)
            {
                for (int j = yi_rc_small; j <= yi_rc_big; ++j)
                {
                    loopCount++;
                    if (loopCount > 90000)
                    {
                        Log.ErrorFormat("Exp3982001 Infinity loop detected !");
                        break;
                    }
                    int rc_zip_key = MakeRectIndex(i, j);

                    // A missing bucket is drawn from the pool, given its indices and stored under
                    // its key before the object is added.
                    LocusRectReg reg = null;
                    if (!(mDic.ContainsKey(rc_zip_key)))
                    {
                        reg = mPool.Create();
                        reg.Init(i, j);
                        mDic.Add(rc_zip_key, reg);
                    }
                    else
					  reg = mDic[rc_zip_key];
                    reg.Add(obj_id, category_mask);
                }
            }

            if (loopCount <= 0)
                Log.ErrorFormat("Exp8790344 Rect reg : Loop count is 0 ! Add obj info failed ! xi {0} ~ {1}, zi {2} ~ {3}, obj id {4}. Rect array size {5}.", xi_rc_small, xi_rc_big, yi_rc_small, yi_rc_big, obj_id, mArraySizeByRect);
            return 0;
		}

        /// <summary>
        /// Must receive the same corner and carpet size as the matching AddObjInfo, or the object
        /// stays in the buckets outside the new range. It returns false only for a corner below
        /// -1000.
        /// </summary>
        public bool RemoveObjInfo(ulong obj_id, int x_grid_small, int y_grid_small, VectorI2 carpet_size)
        {
            if (x_grid_small < mSmallGrid.x || y_grid_small < mSmallGrid.y)
            {
                return false;
            }

			int xi_rc_small = -1, yi_rc_small = -1, xi_rc_big = -1, yi_rc_big = -1;
			if (!GetLocusRectIndex(x_grid_small, y_grid_small, carpet_size, ref xi_rc_small, ref yi_rc_small, ref xi_rc_big, ref yi_rc_big))
				return false;

            int loopCount = 0;

            for (int i = xi_rc_small; i <= xi_rc_big; ++i)
            {
                for (int j = yi_rc_small; j <= yi_rc_big; ++j)
                {
                    loopCount++;
                    if (loopCount > 90000)
                    {
                        Log.ErrorFormat("Exp3982002 Infinity loop detected !");
                        break;
                    }
                    int rc_zip_key = MakeRectIndex(i, j);
                    if (!(mDic.ContainsKey(rc_zip_key)))
                    {
                        continue;
                    }

                    LocusRectReg reg = mDic[rc_zip_key];
                    reg.Remove(obj_id);

                    // Emptied buckets are returned to the pool and removed from the dictionary,
                    // which keeps the rule that only occupied buckets are stored.
                    if (reg.ObjCount == 0)
                    {
                        mPool.Destroy(reg);
                        mDic.Remove(rc_zip_key);
                    }
                }
            }

            return true;
        }
    }
}
