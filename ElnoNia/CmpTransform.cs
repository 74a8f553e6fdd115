/*
 * Keeps an object's position and yaw both relative to a parent transform and in world space, and
 * keeps the scene's grid occupancy in step with the world position. SetPos turns a target world
 * position into an offset for SetPosOffset. SetPosOffset adds the offset to the local position and
 * rebuilds the world position from the parent chain. When the object has a scene and registration
 * is on, it also recomputes the bottom-left grid cell and bounds, tells the scene about any cell
 * change, and then refreshes every child with a zero offset. Rotate works the same way for yaw and
 * passes its delta down to each child. The cached scene component is used by EnablePosReg,
 * GetCarpetRectSize and GetLocusScene, while PreDestroy and SetPosOffset look the scene up again
 * by m_LocusSceneId.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using IntMath;
using VectorI2 = UnityEngine.Vector2Int;

namespace ElnoNia
{
    public class CmpTransform : ObjCmp
    {
        public CmpTransform(LogicObj obj) : base(obj)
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




        /// <summary>
        /// Looks the scene up by id rather than using the cached component, and asks it to remove
        /// this object; if no scene with that id exists, nothing is removed or logged.
        /// </summary>
        public override void PreDestroy(string reason = "")
        {
            LogicObj scene = LogicObj.FindObjById(m_LocusSceneId);
            if (null != scene)
            {
                CmpSceneBase cmpSceneBase = scene.GetCmp<CmpSceneBase>(false);
                if (CyroZa.LogicSingleton<DebugConfig>.Inst.EventLog)
                    CyroZa.LogHelper.AddEventLog("Pre destroy : self {0}, reason '{1}', cur tick {2}.", InSceneId, reason, cmpSceneBase.board.curTick);
                cmpSceneBase.RemoveObj(Obj);
            }
        }

        public override void OnLogicEvent(int event_id, params object[] args)
        {
            // CmpTransform can be mount on construction or object like object before receive the event "mount signal".
        }

        /// <summary>
        /// Both coordinates of INVALID_VECTORI2 use this value, and mBottomLeftGrid starts as that
        /// vector until a grid cell is first computed.
        /// </summary>
        public const int INVALID_INT = int.MinValue;
        public static readonly VectorI2  INVALID_VECTORI2 = new VectorI2(INVALID_INT, INVALID_INT);

        /// <summary>
        /// Initial value of m_WorldDir, returned by Dir, Yaw and Angle until the first Rotate or
        /// SetDir recomputes it from the world yaw.
        /// </summary>
        public static readonly DVector3 m_StartDir = new DVector3(dfloat.f0, dfloat.f1, dfloat.f0);

        public static readonly dfloat BUILDING_Y_ABS_MAX = dfloat.f10;

        /// <summary>
        /// Same bit (bit 0) that SetPosOffset tests; with it set the object enters its new cell
        /// without leaving the old one.
        /// </summary>
        public const int OPTION_DURING_ADD_OBJ = 1;

        #region attach and detach.

        /// <summary>
        /// Returns 1801 and changes nothing when the child already has a father. Otherwise the
        /// child is linked and stored under its object id. Its world position and yaw are not
        /// recomputed here; that happens on its next SetPosOffset or Rotate, or when this parent
        /// moves or turns.
        /// </summary>
        public int AttachChild(CmpTransform child)
        {
            if (null != child.Father)
                return 1801;

            ulong id = child.Obj.Id;
            child.SetFather(this);
            if (!m_ChildDic.ContainsKey(id))
                m_ChildDic.Add(id, child);

            return 0;
        }
        /// <summary>
        /// Returns 2001 when no child has that id. A detached child keeps its local position and
        /// yaw, and its cached world values go stale until it is next moved or rotated.
        /// </summary>
        public int DetachChild(ulong obj_id)
        {
            if (m_ChildDic.ContainsKey(obj_id))
            {
                var child = m_ChildDic[obj_id];
                child.SetFather(null);
                m_ChildDic.Remove(obj_id);

                return 0;
            }

            return 2001;
        }

        /// <summary>
        /// Children lose their father link but keep their local values. The dictionary is cleared
        /// only after every child has been unlinked.
        /// </summary>
        public void DetachAllChildren()
        {
            List<CmpTransform> dic = m_ChildDic.Values.ToList();
            for (int i = 0; i < dic.Count; ++i)
            {
                dic[i].SetFather(null);
            }

            m_ChildDic.Clear();
        }
        #endregion

        #region es pos

        public bool IsInValidArea()
        {
            return IsInValidArea(m_WorldPos);
        }

        /// <summary>
        /// Only an upper bound is checked, strictly on x and y. If the limit were 100, (-500, 50)
        /// would return true and (100, 0) false; z is ignored.
        /// </summary>
        public static bool IsInValidArea(DVector3 world_pos)
        {
            if (world_pos.x < CmpSceneBase.MAX_DIS_FROM_VALID_AREA &&
                world_pos.y < CmpSceneBase.MAX_DIS_FROM_VALID_AREA)
                return true;

            return false;
        }

        #endregion

        #region scene.

        /// <summary>
        /// While true, SetPosOffset updates scene grid cells on each move; EnablePosReg switches it
        /// and adjusts the occupancy to match.
        /// </summary>
        private bool m_PosReg = true;
        public bool NeedPosReg { get { return m_PosReg; } }

        private bool mRegFlagOfTileMap = false;

        private CmpSceneBase m_CmpSceneBase;

        /// <summary>
        /// Zero means no scene. SetPosOffset then skips grid registration and bounds refresh, but
        /// still moves the object and its children.
        /// </summary>
        private ulong m_LocusSceneId = 0;
        public ulong LocusSceneId { get { return m_LocusSceneId; } }

        private uint m_InSceneId = 0;
        public uint InSceneId { get { return m_InSceneId; } }

        private int m_CurTickIndex = 0;
        public int CurTickIndex { get { return m_CurTickIndex; } }

        /// <summary>
        /// The id is stored even when the lookup fails. In that case the cached component is null
        /// while the id stays nonzero, so the cache-based methods act as if there were no scene.
        /// </summary>
        public void SetLocusSceneId(ulong id)
        {
            m_LocusSceneId = id;
            LogicObj scene = LogicObj.FindObjById(id);
            if (null == scene)
               m_CmpSceneBase = null;
            else
                m_CmpSceneBase = scene.GetCmp<CmpSceneBase>(false);
        }

        public void SetInSceneId(uint v)
        {
            m_InSceneId = v;
        }

        public void SetCurTickIndex(int v)
        {
            m_CurTickIndex = v;
        }

        public DVector3 LocalPos { get { return m_LocalPos; } }
        public DVector3 WorldPos { get { return m_WorldPos; } }
        public dfloat LocalYaw { get { return m_LocalYaw; } }
        public dfloat WorldYaw { get { return m_WorldYaw; } }
        public DVector3 Dir { get { return m_WorldDir; } }

        dfloat m_LocalYaw = dfloat.f0;
        dfloat m_WorldYaw = dfloat.f0;
        DVector3 m_WorldDir = m_StartDir;
        DVector3 m_LocalPos = DVector3.zero;
        DVector3 m_WorldPos = DVector3.zero;

        public LogicObj GetLocusScene()
        {
            if (null == m_CmpSceneBase)
                return null;
            return m_CmpSceneBase.Obj;
        }

        public CmpSceneBase SceneBase { get { return m_CmpSceneBase; } }

        public DVector3 Pos { get { return m_WorldPos; } }

        #region calculates.
        

        /// <summary>
        /// current is the core grid which carpet's node belongs to.
        /// left bottom is the 0, 0 base on current core.
        /// </summary>
        VectorI2 mBottomLeftGrid = INVALID_VECTORI2;
        public VectorI2 BottomLeftGrid { get { return mBottomLeftGrid; } }

        /// <summary>
        /// Carpet : a object which occupy some space on the map.
        /// </summary>

        VectorI2 m_CarpetGridSize = VectorI2.one;
        public VectorI2 CarpetGridSize { get { return m_CarpetGridSize; } }
        /// <summary>
        /// Carpet cells times map cell size. For example, a 2 x 3 carpet on cells of 1.5 gives 3 x
        /// 4.5. Without a cached scene it returns zero.
        /// </summary>
        public DVector2 GetCarpetRectSize()
        {
            if (null == m_CmpSceneBase)
                return DVector2.zero;

            return new DVector2(((dfloat)m_CarpetGridSize.x) * m_CmpSceneBase.Map.GridSize.x,
                                ((dfloat)m_CarpetGridSize.y) * m_CmpSceneBase.Map.GridSize.y);
        }

        int m_SpaceIndexInGrid = 0; // must integer number.
        public int SpaceIndexInGrid { get { return m_SpaceIndexInGrid; } }
        public void SetSpaceIndexInGrid(int index)
        {
            m_SpaceIndexInGrid = index;
        }

        int m_TakeSpaceInGrid = 1;
        public int TakenSpaceInGrid { get { return m_TakeSpaceInGrid; } }
        public void SetTakenSpaceInGrid(int v)
        {
            m_TakeSpaceInGrid = v;
        }

        CmpTransform m_Father = null;
        /// <summary>
        /// Keyed by the child's object id; filled by AttachChild and emptied by DetachChild and
        /// DetachAllChildren.
        /// </summary>
        Dictionary<ulong, CmpTransform> m_ChildDic = new Dictionary<ulong, CmpTransform>();

        public CmpTransform Father { get { return m_Father; } }

        public void SetFather(CmpTransform father)
        {
            m_Father = father;
        }

        #endregion
        /// <summary>
        /// Fills the reused tempPosDev3 field with z forced to zero, then hands it to the vector
        /// overload.
        /// </summary>
        public void SetPos(dfloat x, dfloat y, bool set_view_pos = true, int option = 0)
        {
            tempPosDev3.x = x;
            tempPosDev3.y = y;
            tempPosDev3.z = dfloat.zero;
            SetPos(tempPosDev3, set_view_pos, option);
        }
        /// <summary>
        /// Converts the absolute target into an offset from the cached world position. For example,
        /// world (5,5) and target (7,4) give (2,-1), added to the local position. Because world
        /// position is the sum of local positions up the chain, this lands on the target only if
        /// m_WorldPos was current. The view is moved to NewPos as given.
        /// </summary>
        public void SetPos(DVector3 NewPos, bool set_view_pos = true, int option = 0)
        {
            var pos_offset = NewPos - m_WorldPos;
            SetPosOffset(pos_offset, option);

            if (set_view_pos)
                Obj.View.SetPosition(CyroZa.MathUtil2D.ToVector3(NewPos));
        }
        /// <summary>
        /// Does nothing without a cached scene or when the flag is already at the requested value.
        /// Disabling leaves the last registered cell. Enabling recomputes the cell from the current
        /// world position, because moves made while disabled did not update mBottomLeftGrid.
        /// </summary>
        public void EnablePosReg(bool enable)
        {
            if (null == m_CmpSceneBase)
                return;

            if (m_PosReg == enable)
                return;

            m_PosReg = enable;

            if (false == enable)
            {
                m_CmpSceneBase.ObjLeavePos(Obj, mBottomLeftGrid);
            }
            else
            {
                mBottomLeftGrid = m_CmpSceneBase.Map.GetCarpetBottomLeftGrid(m_WorldPos, m_CarpetGridSize);
                m_CmpSceneBase.ObjEnterPos(Obj, mBottomLeftGrid);
            }
        }
        /// <summary>
        /// Sums local positions from this node up to the root; no parent yaw is applied to the
        /// offsets. For example, parent local (10,0) and child local (1,2) give world (11,2).
        /// </summary>
        public DVector3 CalculateWorldPos()
        {
            DVector3 world_pos = DVector3.zero;
            CmpTransform node = this;
            do
            {
                world_pos += node.m_LocalPos;
                node = node.Father;
            } while (null != node);

            return world_pos;
        }
        /// <summary>
        /// The old cell is captured before the local position changes, so it can be left if the
        /// move crosses into another cell.
        /// </summary>
        public void SetPosOffset(DVector3 pos_offset, int option)
        {
            DVector3 oldWorldPos = m_WorldPos;
            VectorI2 oldCoreGridIdx = mBottomLeftGrid;

            m_LocalPos += pos_offset;
            m_WorldPos = CalculateWorldPos();

            // construction and high building not has locus scene.
            if (0 != m_LocusSceneId && m_PosReg)
            {
                // A missing scene logs an error and returns early, so children are not refreshed
                // on that call.
                LogicObj scenetmp = LogicObj.FindObjById(m_LocusSceneId);
                if (null == scenetmp)
                {
                    JALNEDOR.Singleton<CyroZa.LogHelper>.Inst.Log.ErrorFormat("Exp3039838982 Can't find scene {0}.", m_LocusSceneId);
                    return;
                }

                CmpSceneBase cmpSceneBase = scenetmp.GetCmp<CmpSceneBase>(false);
                mBottomLeftGrid = cmpSceneBase.Map.GetCarpetBottomLeftGrid(m_WorldPos, m_CarpetGridSize);
                RefreshAABB();
                // Bit 0 set: enters the new cell without leaving any old one.
                if (0 != (option & (1 << 0)))
                {
                    cmpSceneBase.ObjEnterPos(Obj, mBottomLeftGrid);
                }
                else
                {
                    // Leaves the old cell before entering the new one, and only when the cell
                    // actually changed, so moves within one cell cost no scene calls.
                    if (oldCoreGridIdx != mBottomLeftGrid)
                    {
                        cmpSceneBase.ObjLeavePos(Obj, oldCoreGridIdx);
                        cmpSceneBase.ObjEnterPos(Obj, mBottomLeftGrid);
                    }
                }
            }

            // Children keep their local position and only refresh their world position, with the
            // same option, so with OPTION_DURING_ADD_OBJ each child also enters its cells without leaving.
            var children = m_ChildDic.Values.ToList();
            for (int i = 0; i < children.Count; ++i)
            {
                children[i].SetPosOffset(DVector3.zero, option);
            }
        }
        DVector3 tempPosDev3 = DVector3.zero;

        List<DVector3> mTempLocalPosList = new List<DVector3>();


        /// <summary>
        /// Derived from the cached world direction, not read from m_WorldYaw.
        /// </summary>
        public dfloat Yaw
        {
            get { return DMath.DirToYawLeftHand(Dir.x, Dir.y, 0); }
        }
        public dfloat Angle
        {
            get { return DMath.DirToAngleLeftHand(Dir.x, Dir.y, 0); }
        }

        /// <summary>
        /// A zero vector is ignored. Otherwise it rotates by the normalized difference between the
        /// target yaw and the current world yaw. For example, world yaw 30 and target 90 add 60 to
        /// the local yaw.
        /// </summary>
        public void SetDir(DVector3 dir, bool set_view_dir = true)
        {
            if (DVector3.zero == dir)
                return;

            dfloat newYaw = DMath.DirToYawLeftHand(dir.x, dir.y, dfloat.f0);
            dfloat oriYaw = (newYaw - m_WorldYaw);
            oriYaw = DMath.NormalizeYaw(oriYaw);

            Rotate(oriYaw, set_view_dir);
        }

        /// <summary>
        /// The local yaw is normalized after the delta is added, and the world yaw is rebuilt from
        /// the whole parent chain. Each child then gets the same delta added to its own local yaw
        /// and recomputes its world yaw from its chain.
        /// </summary>
        public void Rotate(dfloat delta_yaw, bool set_view_dir)
        {
            m_LocalYaw += delta_yaw;
            m_LocalYaw = DMath.NormalizeYaw(m_LocalYaw);

            m_WorldYaw = CalculateWorldRotation();
            m_WorldDir = DMath.YawToDirLeftHandV3(m_WorldYaw, dfloat.f0);

            if (set_view_dir)
                Obj.View.SetDirection(CyroZa.MathUtil2D.ToVector3(m_WorldDir));

            var children = m_ChildDic.Values.ToList();
            for (int i = 0; i < children.Count; ++i)
            {
                children[i].Rotate(delta_yaw, set_view_dir);
            }
        }

        List<dfloat> local_rotation_list = new List<dfloat>();
        /// <summary>
        /// Collects local yaws from this node up to the root, sums them from root down, and
        /// normalizes once at the end.
        /// </summary>
        private dfloat CalculateWorldRotation()
        {
            local_rotation_list.Clear();

            CmpTransform node = this;
            do
            {
                local_rotation_list.Add(node.LocalYaw);
                node = node.Father;
            } while (null != node);

            dfloat yaw = (dfloat)0;
            if (local_rotation_list.Count > 0)
            {
                for (int i = local_rotation_list.Count - 1; i >= 0; --i)
                {
                    yaw += local_rotation_list[i];
                }
            }

            yaw = DMath.NormalizeYaw(yaw);
            return yaw;
        }
        #endregion

        #region aabb.
        public Bounds2D AABBBound { get { return m_AABB; } }
        public FRect AABBFRect { get { return m_AABBRect; } }

        /// <summary>
        /// A unit component supplies its own rectangle. Otherwise a square of half-side 0.01 around
        /// the world position is used. The bounds take their center from the rectangle's X and Z
        /// extents and their size from its Width and Height. For example, world (3,4) gives a
        /// rectangle from (2.99,3.99) to (3.01,4.01) centered on (3,4).
        /// </summary>
        public void RefreshAABB()
        {
            var unitBase = Obj.GetCmp<CmpUnitBase>(false);
            if (null != unitBase)
                m_AABBRect = unitBase.MakeAABBRect((dfloat)0);
            else
            {
                // calculate by world pos!
                dfloat offset = dfloat.f0_01;
                m_AABBRect.Set(m_WorldPos.x - offset, m_WorldPos.y - offset,
                               m_WorldPos.x + offset, m_WorldPos.y + offset);
            }

            var center = DVector3.zero;
            center.x = (m_AABBRect.XBig + m_AABBRect.XSmall) * dfloat.f0_5;
            center.y = (m_AABBRect.ZBig + m_AABBRect.ZSmall) * dfloat.f0_5;
            var size = DVector2.zero;
            size.x = m_AABBRect.Width;
            size.y = m_AABBRect.Height;

            m_AABB.Set(center, size);
        }

        Bounds2D m_AABB = new Bounds2D();
        FRect m_AABBRect = new FRect();

        #endregion
    }
}
