/*
 * Scene component that tracks which logic objects belong to it and indexes where they sit on a
 * tile map. Membership is kept three ways: an id set for lookups, an insertion-ordered id list for
 * traversal, and a dictionary from in-scene id to object id. Footprints go into a LocusRectRegMgr
 * bucket index so that area queries only visit nearby buckets before running an exact AABB test.
 * Init must run before placement, flag or query calls, because they use the tile map and bucket
 * manager it creates. Several result lists are reused scratch buffers, so each call overwrites
 * what the previous call returned.
 */
using JALNEDOR;
using CyroZa;
using VectorI2 = UnityEngine.Vector2Int;

namespace ElnoNia
{
	using System.Collections.Generic;
	using System.Linq;
	using IntMath;
	using Log = JALNEDOR.Unity.Log;

    //场景， 只是一个容器， 可用来存储其它LogicObj。
    public class CmpSceneBase : ObjCmp
    {
        public const string CmpName = "CmpSceneBase";

        /// <summary>
        /// Each flag is a distinct single bit (1, 2, 4), so several can be combined with bitwise OR
        /// into one int.
        /// </summary>
        public const int COLLECT_IGNORE_INVALID_AREA = 0x01;
        public const int COLLECT_ORIGIN_CAMP = 0x02;
        public const int COLLECT_IGNORE_INVISIBLE = 0x04;

        public void EnableDebug(bool v) { mDebugMode = v; }

        public CmpGameBoardAirBattle board { get { return m_Board; } }
        private CmpGameBoardAirBattle m_Board = null;

        public TileMap Map { get { return m_TileMap; } }
		private TileMap m_TileMap = null;

        public LocusRectRegMgr LocusRectRegMgr { get { return m_LocusRectRegMgr; } }
        private LocusRectRegMgr m_LocusRectRegMgr = null;

        /// <summary>
        /// Reads straight from the tile map, so using it before Init throws a
        /// NullReferenceException.
        /// </summary>
        public VectorI2 sizeByGrid { get { return m_TileMap.sizeByGrid; } }

        /// <summary>
        /// Separate counters for the two id ranges handed out by GetNextInSceneId; each only grows.
        /// </summary>
        private uint m_NextInSceneId = 0;
        private uint m_NextInSceneIdFarmer = 0;

        /// <summary>
        /// Counts every registered id, including objects that are inactive or can no longer be
        /// found; GetActiveObjCount filters those out.
        /// </summary>
        public int GetObjAmount()
        {
            return m_ObjIdSet.Count;
        }

        public HashSet<ulong> ObjIdSet { get { return m_ObjIdSet; } }
        /// <summary>
        /// Each read clears and refills one shared copy of the order list. A caller can iterate it
        /// while objects are added or removed, but the next read overwrites it.
        /// </summary>
        public List<ulong> ObjIdOrderList { get { mObjIdOrderListCopy.Clear(); mObjIdOrderListCopy.AddRange(m_ObjIdOrderList); return mObjIdOrderListCopy; } }

        /// <summary>
        /// All bits set, so a mask test against any non-zero category or camp bit passes.
        /// </summary>
        public const uint CampMask_All = uint.MaxValue;
        public const uint CategoryMask_All = uint.MaxValue;

        //obj unique id.
        private HashSet<ulong> m_ObjIdSet = new HashSet<ulong>();

        /// <summary>
        /// Maps the in-scene id stored on an object's transform to the object id; entries are added
        /// in AddObj and removed in RemoveObj.
        /// </summary>
        private Dictionary<uint, ulong> m_Isid2ObjId_Dic = new Dictionary<uint, ulong>();

        //obj in the scene(unique id) (for traverse the all obj in order)
        private List<ulong> m_ObjIdOrderList = new List<ulong>();

		private HashSet<ulong> m_ToRemoveSet = new HashSet<ulong>();

		private HashSet<LogicObj> mTempObjSetForQuery = new HashSet<LogicObj>();
        private List<LogicObj> mTempObjList = new List<LogicObj>();

        private bool mDebugMode = false;

        /// <summary>
        /// Increments the chosen counter first, so the first battle id is 450001 and the first
        /// non-battle id is 910001; later calls return 450002, 910002 and so on.
        /// </summary>
        public uint GetNextInSceneId(bool battle_ref)
        {
            if (battle_ref)
            {
                m_NextInSceneId++;
                return m_NextInSceneId + 450000;
            }
            else
            {
                m_NextInSceneIdFarmer++;
                return m_NextInSceneIdFarmer + 910000;
            }
        }

        /// <summary>
        /// Backing buffer for ObjIdOrderList; it is shared across calls and never handed out as a
        /// separate copy.
        /// </summary>
        private List<ulong> mObjIdOrderListCopy = new List<ulong>();

        /// <summary>
        /// Result buffer for CollectObj. It is cleared at the start of every call, so callers must
        /// copy it if they keep results across calls.
        /// </summary>
        private ListEx<LogicObj> mCollectAllTempList = new ListEx<LogicObj>();

        public CmpSceneBase(LogicObj obj) : base(obj)
		{
		}

		public override void OnAttach(ILogicObjFactory factory)
		{
		}

        public override void OnStart()
        {
		}

        public override void OnUpdateMS(long ElapseMS)
        {

        }

        public override void PreDestroy(string reason = "")
        {
        }

        public override void OnLogicEvent(int event_id, params object[] args)
        {

        }

		/// <summary>
		/// Stores the board and map, then builds the bucket index with 1x1-grid buckets over the
		/// map's size, and sets the map center at the world origin. It always returns 0.
		/// </summary>
		public int Init(CmpGameBoardAirBattle board, TileMap map)
        {
            m_Board = board;
			m_TileMap = map;
            m_LocusRectRegMgr = new LocusRectRegMgr(map, VectorI2.one);
            m_TileMap.SetMapCenterPos(DVector3.zero);
            return 0;
        }

        /// <summary>
        /// Convenience overload that places the object at z = 0.
        /// </summary>
        public int AddObj(LogicObj obj, dfloat XNew, dfloat YNew)
		{
            return AddObj(obj, new DVector3(XNew, YNew, dfloat.ZERO));
		}

        /// <summary>
        /// Fails with -1 and a log if the object has no CmpTransform. Otherwise it stamps a new
        /// in-scene id and this scene's id on the transform, registers the object on its first add,
        /// sets its position, and only then sends AddToScene, so handlers see the final position.
        /// </summary>
        public int AddObj(LogicObj obj, DVector3 pos)
		{
            ulong objid = obj.Id;

			CmpTransform trans = obj.GetCmp<CmpTransform>() as CmpTransform;
			if (trans == null)
			{
				Log.ErrorFormat("Exp5077321 Can't find transform cmp!");
				return -1;
			}

			uint visid = 0;

            // A new non-battle id is drawn on every call, whether or not the object is already
            // registered.
            visid = visid = GetNextInSceneId(false);
			trans.SetInSceneId(visid);
			trans.SetLocusSceneId(Obj.Id);

			// The set, list and dictionary are only updated the first time an id is added, so
			// adding the same object again does not duplicate it in the order list.
			if (!m_ObjIdSet.Contains(objid))
			{
                uint visid_value = trans.InSceneId;
                // A clashing in-scene id keeps the earlier mapping and only logs; the object is
                // still added to the set and list.
                if (!m_Isid2ObjId_Dic.ContainsKey(visid_value))
                    m_Isid2ObjId_Dic.Add(visid_value, objid);
                else
                    Log.ErrorFormat("ISID duplicated ! Isid {0}, obj '{1}', {2}.", visid_value, obj.CfgId, obj.Id);

                m_ObjIdSet.Add(objid);
                m_ObjIdOrderList.Add(objid);
			}

            // The position is applied on every call, including re-adds of an object that is
            // already registered.
            trans.SetPos(pos, true, 1);
            obj.SendLogicEvent((int)EGameEvent.AddToScene);
			return 0;
		}

		public void RemoveAllObj()
		{
            // Iterates a snapshot because RemoveObj deletes from m_ObjIdOrderList, which would
            // otherwise shift indices during the loop.
            List<ulong> orderList = new List<ulong>(m_ObjIdOrderList);
			for (int i = 0; i < orderList.Count; ++i)
			{
                LogicObj obj = LogicObj.FindObjById(orderList[i]);
                RemoveObj(obj);
            }
            orderList.Clear();
		}

        /// <summary>
        /// Null objects are ignored, and objects without a transform only log. Otherwise it sends
        /// RemoveFromScene, clears the footprint at the transform's current bottom-left grid,
        /// unregisters the ids, then detaches the transform from the scene and moves it to (0, 0).
        /// </summary>
        public void RemoveObj(LogicObj obj)
        {
            if (obj == null)
                return;

			CmpTransform trans = obj.GetCmp<CmpTransform>() as CmpTransform;
			if (trans == null)
			{
				Log.ErrorFormat("Exp503741 Can't find transform cmp!");
				return;
			}

			ulong objid = obj.Id;

            // The event is sent before any state is cleared, so handlers still see the object
            // registered and at its old position.
            obj.SendLogicEvent((int)EGameEvent.RemoveFromScene);
            // The footprint is released using the transform's current grid, so it must still match
            // the grid that was passed to ObjEnterPos.
            ObjLeavePos(obj, trans.BottomLeftGrid);

			if (m_ObjIdSet.Contains(objid))
            {
                // The in-scene id is read back through a fresh lookup by id, and the dictionary
                // entry is only removed if that lookup finds an object with a transform.
                LogicObj objfind = LogicObj.FindObjById(objid);
                if (objfind != null && objfind.GetCmp<CmpTransform>() != null)
                    m_Isid2ObjId_Dic.Remove(objfind.GetCmp<CmpTransform>().InSceneId);

                m_ObjIdSet.Remove(objid);
                m_ObjIdOrderList.Remove(objid);
            }

            // The locus scene id goes back to 0, the value used when the object is outside any
            // scene.
            trans.SetLocusSceneId(0);
            trans.SetPos(dfloat.ZERO, dfloat.ZERO, true, 0);
        }

        /// <summary>
        /// Objects without CmpUnitBase are skipped silently; a missing transform, map or bucket
        /// manager is logged. The footprint is the transform's CarpetGridSize anchored at
        /// new_topleft_grid and is written into every bucket it covers. Buildings also get tile
        /// flags set from the unit component's own carpet and collision sizes.
        /// </summary>
        public void ObjEnterPos(LogicObj obj, VectorI2 new_topleft_grid)
        {
            CmpUnitBase renderable = obj.GetCmp<CmpUnitBase>();
            if (renderable == null)
                return;

            CmpTransform transform = obj.GetCmp<CmpTransform>();
            if (transform == null)
            {
                Log.ErrorFormat("Exp5077321 Can't find transform cmp!");
                return;
            }

            if (m_TileMap == null)
            {
                Log.ErrorFormat("Exp5077323 Tile-Map is null ! LO-type '{0}'.", Obj.CfgId);
                return;
            }

            if (m_LocusRectRegMgr == null)
            {
                Log.ErrorFormat("Exp5077324 Locus Rect Reg Mgr is null ! LO-type '{0}'.", Obj.CfgId);
                return;
            }

            uint category_mask = obj.CategoryMask;

            VectorI2 carpet_size = transform.CarpetGridSize;
            // A non-zero code from the bucket manager is logged but does not stop the building
            // flags from being applied.
            int ret2 = m_LocusRectRegMgr.AddObjInfo(obj.Id, new_topleft_grid.x, new_topleft_grid.y, carpet_size, category_mask);
            if (ret2 != 0)
            {
                Log.ErrorFormat("Exp5077325 Rect Reg Mgr : Add obj info failed ! '{0}', {1}. fail num {2}.", obj.CfgId, obj.Id, ret2);
            }

            if (renderable.unitType == EUnitType.Building)
            {
                Map.AddFlagByCarpet(new_topleft_grid, renderable.CarpetSize, renderable.CollisionGridSize);
            }
        }

        /// <summary>
        /// Mirror of ObjEnterPos. The caller must pass the same top-left grid that was used to
        /// enter, because the buckets to clear are recomputed from this grid and the current carpet
        /// size. A different grid would leave stale entries in the old buckets.
        /// </summary>
        public void ObjLeavePos(LogicObj obj, VectorI2 old_topleft_grid)
        {
            CmpUnitBase renderable = obj.GetCmp<CmpUnitBase>();
            if (renderable == null)
                return;

            if (m_TileMap == null)
            {
                Log.ErrorFormat("Exp5077325 Can't find transform cmp! Tile-Map is null ! LO-type '{0}'.", Obj.CfgId);
                return;
            }

            CmpTransform transform = obj.GetCmp<CmpTransform>();

            uint category_mask = obj.CategoryMask;

            VectorI2 carpet_size = transform.CarpetGridSize;
            // A missing bucket manager skips only the bucket cleanup; building flags are still
            // removed.
            if (m_LocusRectRegMgr != null)
                m_LocusRectRegMgr.RemoveObjInfo(obj.Id, old_topleft_grid.x, old_topleft_grid.y, carpet_size);

            if (renderable.unitType == EUnitType.Building)
			{
                m_TileMap.RemoveFlagByCarpet(old_topleft_grid, renderable.CarpetSize, renderable.CollisionGridSize);
            }
        }

        /// <summary>
        /// Null and Block tiles forbid walking and Tile clears to no flags. Any other tile value
        /// leaves the cell's flag untouched.
        /// </summary>
        public static void ModifyFlagOnChangeTileImp(TileMap map, int xi, int yi, ushort tile)
        {
            switch (tile)
            {
                case (ushort)ETile.Null:
                    map.SetFlag(xi, yi, TileFlagMask.forbid_walk);
                    break;

                case (ushort)ETile.Block:
                    map.SetFlag(xi, yi, TileFlagMask.forbid_walk);
                    break;

                case (ushort)ETile.Tile:
                    map.SetFlag(xi, yi, TileFlagMask.none);
                    break;
            }
        }
        /// <summary>
        /// Integer division centres a run of cells on center_index. For example, center 10 and side
        /// 3 gives 9, covering 9 to 11; side 4 gives 8, covering 8 to 11, so even sizes extend one
        /// cell further on the low side.
        /// </summary>
        public static int GetLeftIndex(int center_index, int side_len)
        {
            return center_index - side_len / 2;
        }

        /// <summary>
        /// Turns a footprint's world center into its lowest-corner grid cell. It shifts the center
        /// down by half of (size - 1) cells on each axis before converting; with 1-unit cells and a
        /// 3x3 carpet, center (5, 5) becomes (4, 4). Sizes below 1 fall back to the center's own
        /// cell.
        /// </summary>
        public VectorI2 GetTopLeftGrid(DVector3 center_pos, VectorI2 carpet_size)
        {
            if (carpet_size.x < 1 || carpet_size.y < 1)
            {
                return m_TileMap.World2Grid(center_pos);
            }

            dfloat offsetX = (carpet_size.x - 1) * m_TileMap.GridSize.x * dfloat.f0_5;
            dfloat offsetY = (carpet_size.y - 1) * m_TileMap.GridSize.y * dfloat.f0_5;
            center_pos.x -= offsetX;
            center_pos.y -= offsetY;
            return m_TileMap.World2Grid(center_pos);
        }

        /// <summary>
        /// Inverse of GetTopLeftGrid: it takes the corner cell's world position and shifts it up by
        /// half of (size - 1) cells on each axis. For example, a 2-wide carpet on 1-unit cells
        /// moves it by 0.5.
        /// </summary>
        public DVector3 GetCenterPosByTopLeftGrid(VectorI2 topleft_grid, VectorI2 carpet_size)
        {
            if (carpet_size.x < 1 || carpet_size.y < 1)
            {
                return m_TileMap.Grid2World(topleft_grid, dfloat.ZERO);
            }

            DVector3 new_pos = m_TileMap.Grid2World(topleft_grid, dfloat.ZERO);
            new_pos.x += (carpet_size.x - 1) * m_TileMap.GridSize.x * dfloat.f0_5;
            new_pos.y += (carpet_size.y - 1) * m_TileMap.GridSize.y * dfloat.f0_5;
            return new_pos;
        }

        /// <summary>
        /// Round-trips through the corner grid, so any position inside a cell snaps to the center a
        /// footprint of this size would have when aligned to the grid.
        /// </summary>
        public DVector3 AlginBuildingCenterPos(DVector3 pos, VectorI2 carpet_size)
        {
            VectorI2 topLeftGrid = GetTopLeftGrid(pos, carpet_size);
            return GetCenterPosByTopLeftGrid(topLeftGrid, carpet_size);
        }

        /// <summary>
        /// Anchors the rectangle on the center cell via GetLeftIndex, unlike BuildingPlaceTest,
        /// which anchors it through GetTopLeftGrid. A zero size on either axis touches no cells.
        /// </summary>
        public void AddFlag(DVector3 worldPos, VectorI2 gridSize, TileFlagMask mask)
        {
            VectorI2 mapPos = m_TileMap.World2Grid(worldPos);
            int xi = GetLeftIndex(mapPos.x, gridSize.x);
            int yi = GetLeftIndex(mapPos.y, gridSize.y);
            for (int y = yi; y < gridSize.y + yi; ++y)
                for (int x = xi; x < gridSize.x + xi; ++x)
                {
                    m_TileMap.AddFlag(x, y, mask);
                }
        }

        /// <summary>
        /// Same cell rectangle as AddFlag, so a matching call with the same position, size and mask
        /// undoes it.
        /// </summary>
        public void RemoveFlag(DVector3 worldPos, VectorI2 gridSize, TileFlagMask mask)
        {
            VectorI2 mapPos = m_TileMap.World2Grid(worldPos);
            int xi = GetLeftIndex(mapPos.x, gridSize.x);
            int yi = GetLeftIndex(mapPos.y, gridSize.y);
            for (int y = yi; y < gridSize.y + yi; ++y)
                for (int x = xi; x < gridSize.x + xi; ++x)
                {
                    m_TileMap.RemoveFlag(x, y, mask);
                }
        }

        /// <summary>
        /// Converts the world center to its corner cell the same way placement does, then runs the
        /// grid test.
        /// </summary>
        public bool BuildingPlaceTest(DVector3 worldPos, VectorI2 gridSize)
        {
           VectorI2 worldPosToLeftDownMapPos = GetTopLeftGrid(worldPos, gridSize);
            return BuildingPlaceTest(worldPosToLeftDownMapPos, gridSize);
        }

        /// <summary>
        /// Returns false as soon as any cell in the size-by-size rectangle starting at topleft_grid
        /// reports the could_not_build or forbid flags through HasFlag. A zero or negative size
        /// checks no cells and returns true.
        /// </summary>
        public bool BuildingPlaceTest(VectorI2 topleft_grid, VectorI2 gridSize)
        {
            int xi = topleft_grid.x;
            int yi = topleft_grid.y;

			for (int y = yi; y < gridSize.y + yi; ++y)
                for (int x = xi; x < gridSize.x + xi; ++x)
                {
                  if (m_TileMap.HasFlag(x, y, TileFlagMask.could_not_build, TileFlagMask.forbid))
                      return false;
                }

            return true;
        }

        public static readonly dfloat FARFARAWAY_DIS_FROM_VALID_AREA = (dfloat)9999999;
        public static readonly dfloat MAX_DIS_FROM_VALID_AREA = (dfloat)990000;

        /// <summary>
        /// Walks registered ids in insertion order and keeps active objects that have CmpUnitBase
        /// and pass each filter. An empty cfg id, EUnitType.Null and a negative camp each disable
        /// their filter; passing null for fit_cfgid throws on .Length. The returned list is the
        /// shared buffer.
        /// </summary>
        public ListEx<LogicObj> CollectObj(string fit_cfgid = "", EUnitType unit_type = EUnitType.Null, int camp = -1)
        {
            mCollectAllTempList.Clear();

            for (int i = 0; i < m_ObjIdOrderList.Count; ++i)
            {
                ulong obj_id = m_ObjIdOrderList[i];
                LogicObj obj = LogicObj.FindObjById(obj_id);
                if (obj == null)
                    continue;

                if (!obj.active)
                    continue;

                if (fit_cfgid.Length > 0 && fit_cfgid != obj.CfgId)
                    continue;

                CmpUnitBase unit_cmp = obj.GetCmp<CmpUnitBase>();
                if (unit_cmp == null)
                    continue;

                if (unit_type != EUnitType.Null && unit_type != unit_cmp.unitCfgData.UnitType)
                    continue;

                if (camp >= 0 && camp != unit_cmp.campIndex)
                    continue;

                mCollectAllTempList.Add(obj);
            }

            return mCollectAllTempList;
        }

        /// <summary>
        /// Unlike GetObjAmount, this skips ids whose object cannot be found or is inactive.
        /// </summary>
        public int GetActiveObjCount()
        {
            int count = 0;
            for (int i = 0; i < m_ObjIdOrderList.Count; ++i)
            {
                ulong obj_id = m_ObjIdOrderList[i];
                LogicObj obj = LogicObj.FindObjById(obj_id);
                if (obj == null)
                    continue;

                if (!obj.active)
                    continue;

                count++;
            }
            return count;
        }

        /// <summary>
        /// Running statistics for the rectangle query: number of calls, grid cells covered, buckets
        /// visited and candidate entries examined.
        /// </summary>
        private long mQueryByAABB_Count = 0, mQueryByAABB_GridCount = 0, mQueryByAABB_VisitLocusRegCount = 0, mQueryByAABB_VisitObjCount = 0;

        /// <summary>
        /// Holds object ids already returned during the current query, because one object can
        /// appear in several buckets.
        /// </summary>
        private HashSet<ulong> mTempSet_QueryObjSetByAABBRect = new HashSet<ulong>();

        /// <summary>
        /// Builds a square of half-width expand around (x, y); for example, x = 10, y = 4, expand =
        /// 2 queries the rectangle (8, 2) to (12, 6).
        /// </summary>
        public void QueryObjSetByAABBRect(uint camp_mask, uint category_mask, dfloat x, dfloat y, dfloat expand, ICollection<LogicObj> res_collection, ulong debar_objid = 0, HashSet<ulong> debar_objid_set = null, uint state_mask = 0)
        {
            QueryObjSetByAABBRect(camp_mask, category_mask, x - expand, y - expand, x + expand, y + expand, res_collection, debar_objid, debar_objid_set, state_mask);
        }

        /// <summary>
        /// Appends to res_collection without clearing it. Candidates come from the buckets covering
        /// the rectangle's grid range and are filtered by category mask and the excluded ids. Each
        /// object is added at most once per call, and only if its transform's AABB hits the
        /// rectangle.
        /// </summary>
        public void QueryObjSetByAABBRect(uint camp_mask, uint category_mask, dfloat x_min, dfloat y_min, dfloat x_big, dfloat y_big, ICollection<LogicObj> res_collection, ulong debar_objid = 0, HashSet<ulong> debar_objid_set = null, uint state_mask = 0)
        {
            // debar ： 剔除, 回避
            FRect rect = new FRect(x_min, y_min, x_big, y_big);

            // Corners are converted separately. If x_min > x_big, the bucket range is still
            // clamped to at least one bucket per axis.
            VectorI2 b_grid = m_TileMap.World2Grid(x_min, y_min);
            VectorI2 t_grid = m_TileMap.World2Grid(x_big, y_big);

            mQueryByAABB_Count++;
            mQueryByAABB_GridCount += (t_grid.x - b_grid.x + 1) * (t_grid.y - b_grid.y + 1);

            // Clearing per call means duplicates are only suppressed within this call, not against
            // anything already in res_collection.
            mTempSet_QueryObjSetByAABBRect.Clear();

            int x0 = 0, x1 = 0, y0 = 0, y1 = 0;
            // Gives an inclusive range of bucket indices; buckets with no objects are missing from
            // the manager and come back as null.
            m_LocusRectRegMgr.GetLocusRectIndex(b_grid.x, b_grid.y, t_grid.x, t_grid.y, ref x0, ref y0, ref x1, ref y1);

            for (int i = x0; i <= x1; i++)
            {
                for (int j = y0; j <= y1; j++)
                {
                    mQueryByAABB_VisitLocusRegCount++;

                    LocusRectReg reg = m_LocusRectRegMgr.GetLocusRectReg(i, j);
                    if (reg == null)
                        continue;
                    Dictionary<ulong, LocusRectReg.LocusRectRegObjInfo> infoSet = reg.InfoSet;

                    // Iterates over a copied key list rather than enumerating the dictionary
                    // directly.
                    List<ulong> keys = infoSet.Keys.ToList();
                    for (int k = 0; k < keys.Count; k++)
                    {
                        ulong key = keys[k];
                        LocusRectReg.LocusRectRegObjInfo info = infoSet[key];

                        // An entry is kept only if its category bits share at least one bit with
                        // the requested mask; CategoryMask_All accepts any non-zero category.
                        if ((info.CategoryMask & category_mask) == 0)
                            continue;

                        if (debar_objid != 0 && debar_objid == info.ObjId)
                            continue;

                        if (debar_objid_set != null && debar_objid_set.Contains(key))
                            continue;

                        mQueryByAABB_VisitObjCount++;

                        ulong objid = key;
                        // The visit counter above is incremented before this check, so it also
                        // counts repeat sightings of the same object in other buckets.
                        if (mTempSet_QueryObjSetByAABBRect.Contains(objid))
                        {
                            continue;
                        }

                        LogicObj obj = LogicObj.FindObjById(objid);
                        if (obj == null)
                            continue;

                        CmpUnitBase renderable = obj.GetCmp<CmpUnitBase>();
                        if (renderable == null)
                            continue;

                        CmpTransform transform = obj.GetCmp<CmpTransform>();
                        // Bucket overlap is coarse, so the exact AABB test decides membership;
                        // objects whose box misses the rectangle are not remembered and are tested
                        // again if seen in another bucket.
                        if (!transform.AABBFRect.HitTest(rect))
                            continue;
                        mTempSet_QueryObjSetByAABBRect.Add(objid);
                        res_collection.Add(obj);
                    }
                }
            }
        }

    }
}
