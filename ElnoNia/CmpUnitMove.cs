/*
 * Moves a unit along a path of world points one update at a time, with optional acceleration and a
 * brake-until-stop phase. StartMoveImp loads the path and picks the speed. OnUpdateMS steps toward
 * the current node, runs a tile walk test and advances the node index on arrival. OnStopMove
 * resets all move state and sends StopMove to the logic object and its view. OnStart must run
 * before any update, because it caches the transform and unit base components used everywhere
 * else.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALNEDOR;
using IntMath;
using CyroZa;
using VectorI2 = UnityEngine.Vector2Int;

namespace ElnoNia {
    public class CmpUnitMove : ObjCmp {

        public const int USE_ACC = 1;

        CmpTransform mCmpTransform;
        CmpUnitBase mCmpUnitBase;

        UnitCfgData mCfg;

        /// <summary>
        /// True when the acceleration passed to the last StartMoveImp was nonzero; OnStopMove does
        /// not reset m_Acc, so this stays true after a stop.
        /// </summary>
        public bool useAcc {
            get {
                return m_Acc != dfloat.zero;
            }
        }

        void SetAccState(EAccState st) {
            m_AccState = st;
            if (LogicSingleton<DebugConfig>.Inst.AppendUnitLog)
                mCmpUnitBase.AppendUnitLog("Set Acc state to {0}.", st);
        }

        /// <summary>
        /// Signed configured acceleration for the current state: negative while slowing down,
        /// positive while speeding up, zero otherwise.
        /// </summary>
        public dfloat MoveAcc {
            get {
                if (EAccState.SpeedDown == m_AccState) {
                    return -mCmpUnitBase.unitCfgData.MoveAcc;
                } else if (EAccState.SpeedUp == m_AccState) {
                    return mCmpUnitBase.unitCfgData.MoveAcc;
                } else
                    return dfloat.zero;
            }
        }

        DVector3 mCurMoveDir = DVector3.zero;
        List<DVector3> m_Path = new List<DVector3>();

        public dfloat DisPassed {
            get {
                return m_DisPassed;
            }
        }
        /// <summary>
        /// Distance covered since the last StartMoveImp, including the braking phase; OnStopMove
        /// does not clear it.
        /// </summary>
        dfloat m_DisPassed = 0;

        /// <summary>
        /// Index into m_Path of the node being approached; reaching m_Path.Count means the last
        /// node was passed.
        /// </summary>
        int m_CurPathNodeIndex = 0;
        public int CurPathNodeIndex {
            get {
                return m_CurPathNodeIndex;
            }
        }

        /// <summary>
        /// (-1,-1) marks no destination; StartMoveImp sets it from the last path point and
        /// OnStopMove restores it.
        /// </summary>
        VectorI2 m_EndGrid = new VectorI2(-1, -1);
        public VectorI2 EndGrid {
            get {
                return m_EndGrid;
            }
        }

        bool mHitOtherUnits = false;
        public bool hitOtherUnits {
            get {
                return mHitOtherUnits;
            }
        }
        public void SetHitOtherUnits(bool v) {
            mHitOtherUnits = v;
        }

        public void CopyPath(List<DVector3> out_path) {
            out_path.AddRange(m_Path);
        }

        dfloat m_ReqMoveSpeed = dfloat.zero;
        dfloat m_MoveSpeed = dfloat.zero;
        dfloat m_Acc = dfloat.zero;
        EAccState m_AccState = EAccState.Null;
        /// <summary>
        /// Effective speed is the base speed times MoveSpeedScale, so a scale of 0.5 halves each
        /// step; several checks treat zero here as not moving.
        /// </summary>
        public dfloat CurMoveSpeed {
            get {
                return m_MoveSpeed * m_MoveSpeedScale;
            }
        }
        /// <summary>
        /// With the MoveSlowly debug flag, every call quarters the value it is given, e.g. 2
        /// becomes 0.5.
        /// </summary>
        public void SetMoveSpeed(dfloat v) {
            if (LogicSingleton<DebugConfig>.Inst.MoveSlowly)
                v /= dfloat.f4;
            m_MoveSpeed = v;
        }

        dfloat m_MoveSpeedScale = dfloat.one;
        public dfloat MoveSpeedScale {
            get {
                return m_MoveSpeedScale;
            }
        }
        public void SetMoveSpeedScale(dfloat v) {
            m_MoveSpeedScale = v;
        }

        EMoveCause mMoveCause = EMoveCause.JustMove;
        public EMoveCause MoveCause {
            get {
                return mMoveCause;
            }
        }

        CmpSceneBase sceneBase {
            get {
                if (mCmpTransform == null)
                    return null;
                return mCmpTransform.SceneBase;
            }
        }

        public List<DVector3> mNextPath = new List<DVector3>();
        public int MoveCount = 0;

        public CmpUnitMove(LogicObj obj)
             : base(obj) { }

        public override void OnAttach(ILogicObjFactory factory) {
        }
        /// <summary>
        /// Caches the unit config and sibling components; a missing component is logged, but the
        /// field stays null.
        /// </summary>
        public override void OnStart() {
            String cfg_id = Obj.CfgId;
            mCfg = CfgMgr<UnitCfgData>.GetCfgData(cfg_id);

            mCmpTransform = Obj.GetCmp<CmpTransform>();
            if (mCmpTransform == null)
                JALNEDOR.Singleton<LogHelper>.Inst.Log.ErrorFormat("Exp93087732 Can't find cmp transform!");

            mCmpUnitBase = Obj.GetCmp<CmpUnitBase>();
            if (mCmpUnitBase == null)
                JALNEDOR.Singleton<LogHelper>.Inst.Log.ErrorFormat("Exp930877122 Can't find cmp unit base!");
        }

        public override void PreDestroy(String reason = "") {

        }

        /// <summary>
        /// Runs one movement step of ElapseMS milliseconds. An empty path forces speed to zero. A
        /// dead unit, a missing scene, or dizziness (unless the move is a drag) skips the step
        /// without stopping the move.
        /// </summary>
        public override void OnUpdateMS(Int64 ElapseMS) {
            if (m_Path.Count == 0) {
                // when we don't have path
                // move speed should be 0
                if (CurMoveSpeed != dfloat.zero)
                    SetMoveSpeed(dfloat.zero);
                return;
            }
            if (mCmpUnitBase.IsUnitDead())
                return;
            CmpSceneBase scene = sceneBase;
            if (scene == null)
                return;
            if (EAccState.SpeedDown == m_AccState) {
                OnUpdate_SpeedDown(ElapseMS);
                return;
            }


            // Guard for an index past the end; while speeding up, the unit brakes instead of
            // stopping at once.
            if (m_CurPathNodeIndex >= m_Path.Count) {
                JALNEDOR.Singleton<LogHelper>.Inst.Log.InfoFormat("Exp482983183 Self {0}, {1}. Cur path node index {2}, path count {3}.",
                                                   Obj.CfgId, Obj.Level, m_CurPathNodeIndex, m_Path.Count);
                // stop
                if (m_AccState == EAccState.SpeedUp)
                    ReqSpeedDownUntilStop();
                else
                    OnStopMove(false, "Inner error Exp482983183");
                return;
            }

            if (EMoveCause.Drag == mMoveCause) {
                // do not check is dizzy
            } else {
                if (mCmpUnitBase.IsDizzy)
                    return;
            }

            dfloat spd = m_MoveSpeed;

            // Per-tick gain is acceleration per second times elapsed seconds, clamped to the
            // requested speed: acc 2 over 50 ms adds 0.1, so 0.95 with a request of 1 becomes 1.
            if (m_AccState == EAccState.SpeedUp) {
                if (spd < m_ReqMoveSpeed) {
                    dfloat tick_acc = m_Acc * ElapseMS * dfloat.f0_001;
                    dfloat t = spd + tick_acc;
                    if (t > m_ReqMoveSpeed) {
                        t = m_ReqMoveSpeed;
                    }
                    SetMoveSpeed(t);
                }
            }
            DVector3 cur_pos = mCmpTransform.Pos;
            DVector2 cur_pos_lp = MathUtil2D.ToDVector2(cur_pos);
            DVector3 des_node = m_Path[m_CurPathNodeIndex];
            // Direction is the one computed at the last node change, flattened to the ground
            // plane; it is only recomputed after a node is reached.
            DVector3 move_dir = mCurMoveDir;
            move_dir.z = 0;
            VectorI2 start_bl_grid = mCmpTransform.BottomLeftGrid;
            dfloat dis_to_des = DMath.GetVerticalDistance(cur_pos.x, cur_pos.y, des_node.x, des_node.y);

            DVector3 nxt_pos = cur_pos;
            // Step length from a speed in units per second: speed 3 at scale 1 over 100 ms gives
            // 0.3.
            dfloat move_dis = CurMoveSpeed * ElapseMS / dfloat.f1000;
            DVector3 displacement = move_dir * move_dis;

            // NoCrack units always take the full step and may overshoot a node. Other modes snap
            // to the node when the step would reach it, so DisPassed grows only by the remaining
            // distance.
            if (mCmpUnitBase.unitCfgData.MoveMode == EUnitMoveMode.NoCrack) {
                // do not check arrive des
                nxt_pos = cur_pos + displacement;
                m_DisPassed += move_dis;
            } else {
                if (move_dis < dis_to_des) {
                    nxt_pos = cur_pos + displacement;
                    m_DisPassed += move_dis;
                } else {
                    nxt_pos = des_node;
                    m_DisPassed += dis_to_des;
                }
            }

            EUnitMoveMode move_mode = mCmpUnitBase.unitCfgData.MoveMode;

            if (mCmpTransform.Dir != move_dir) {
                mCmpTransform.SetDir(move_dir, false);
                Obj.View.OnLogicEvent((int)EGameEvent.ChangeDir, mCmpTransform.Dir);
            }
            // The position is written first and reverted below if the walk test fails, so a
            // blocked step leaves the unit where it started.
            mCmpTransform.SetPos(nxt_pos, false, 0);
            DVector2 nxt_pos_lp = MathUtil2D.ToDVector2(nxt_pos);
            bool move_test_ok = true;
            DVector2 move_test_block_pos = cur_pos_lp;
            if (move_mode == EUnitMoveMode.NoCrack) {
                move_test_ok = true;
            } else {
                // Tests the straight segment from the old to the new ground position against the
                // tile map, using the hit radius scaled by MOVE_TEST_SCALE; NoCrack units skip
                // this test.
                if (!TileNavigator.DirectWalkTest(scene.Map, cur_pos_lp, nxt_pos_lp, ref move_test_block_pos, mCmpUnitBase.hitRadius * TileNavigator.MOVE_TEST_SCALE, true)) {
                    move_test_ok = false;
                }
            }
            if (move_test_ok) {
                Obj.View.OnLogicEvent((int)EGameEvent.ChangePos, mCmpTransform.Pos.x, mCmpTransform.Pos.y);
            } else {
                // Blocked: restore the old position, then brake if accelerating, or else stop with
                // reached-destination false.
                mCmpTransform.SetPos(cur_pos, false, 0);
                String reason = String.Format("Stop by block. Last pos {0}, cur pos {1}.", cur_pos_lp, nxt_pos_lp);
                if (m_AccState == EAccState.SpeedUp)
                    ReqSpeedDownUntilStop();
                else
                    OnStopMove(false, reason);
                return;
            }

            // Node reached: advance the index. Then either finish the path (braking first while
            // speeding up) or aim at the next node from the new position.
            if (move_dis >= dis_to_des) {
                m_CurPathNodeIndex++;

                if (m_CurPathNodeIndex >= m_Path.Count) {
                    if (m_AccState == EAccState.SpeedUp)
                        ReqSpeedDownUntilStop();
                    else
                        OnStopMove(true, "Get end point.");
                } else {
                    mCurMoveDir = m_Path[m_CurPathNodeIndex] - mCmpTransform.Pos;
                    mCurMoveDir.Normalize();
                }
            }

            if (mCmpUnitBase.unitCfgData.MoveMode == EUnitMoveMode.NoCrack) {
                // do not check dir
                return;
            }

            // For other move modes: when the step crossed into a new grid cell that is not the end
            // cell, an enemy that is not being dragged turns to face the move direction, with the
            // second SetDir argument true.
            VectorI2 cur_bl_grid = mCmpTransform.BottomLeftGrid;
            if (start_bl_grid != cur_bl_grid) {
                if (cur_bl_grid == m_EndGrid)
                    return;
                if (move_dir.magnitude != dfloat.zero) { // Maybe magnitude is 0
                    if (mCmpTransform.Dir != move_dir && mMoveCause != EMoveCause.Drag && mCmpUnitBase.unitType == EUnitType.Enemy) // 拖动的时候就不计算了
                        mCmpTransform.SetDir(move_dir, true);
                }
            }
        }
        public override void OnLogicEvent(Int32 event_id, params object[] args) {
        }


        public void ReqSpeedDownUntilStop() {
            SetAccState(EAccState.SpeedDown);
        }
        /// <summary>
        /// Braking step: speed drops by m_Acc per second, and the unit keeps sliding along the last
        /// direction with no node check or walk test. Once speed would fall below zero, it stops
        /// with reached-destination true; e.g. speed 0.05, acc 2 and 50 ms gives -0.05, which
        /// stops.
        /// </summary>
        void OnUpdate_SpeedDown(Int64 ElapseMS) {
            if (EAccState.SpeedDown != m_AccState)
                return;
            var cur_pos = mCmpTransform.Pos;
            DVector3 move_dir = mCurMoveDir;
            move_dir.z = 0;
            dfloat spd = m_MoveSpeed;
            dfloat tick_acc = -(m_Acc * ElapseMS * dfloat.f0_001);
            dfloat t = spd + tick_acc;
            if (t < dfloat.zero) {
                t = dfloat.zero;
                SetAccState(EAccState.Stopped);
                OnStopMove(true, "SpeedDownToZero");
            } else {
                // Assigned directly, so the MoveSlowly quartering in SetMoveSpeed is not applied
                // on this step.
                m_MoveSpeed = t;
                DVector3 nxt_pos = cur_pos;
                dfloat move_dis = CurMoveSpeed * ElapseMS / dfloat.f1000;
                DVector3 displacement = move_dir * move_dis;
                nxt_pos = cur_pos + displacement;
                m_DisPassed += move_dis;
                mCmpTransform.SetPos(nxt_pos, false, 0);
                Obj.View.OnLogicEvent((int)EGameEvent.ChangePos, mCmpTransform.Pos.x, mCmpTransform.Pos.y);
            }
        }


        public void PreReclaimImp() {
            mNextPath.Clear();
            MoveCount = 0;
            StopMove("Reset");
        }

        /// <summary>
        /// Sums the distance from the current position to the current node and between each later
        /// pair of nodes, then divides by the effective speed; distances 5 and 6 at speed 2 give
        /// 5.5 seconds. Zero speed returns MathConst.FARFARAWAY.
        /// </summary>
        public dfloat GetRemainSecToEndPoint() {
            if (dfloat.zero == CurMoveSpeed)
                return MathConst.FARFARAWAY;
            var cur_pos = mCmpTransform.Pos;
            dfloat tot_dis = dfloat.zero;
            for (int i = m_CurPathNodeIndex; i < m_Path.Count; i++) {
                dfloat part_dis = dfloat.zero;
                if (i == m_CurPathNodeIndex)
                    part_dis = DMath.GetVerticalDistance(cur_pos.x, cur_pos.y, m_Path[i].x, m_Path[i].y);
                else
                    part_dis = DMath.GetVerticalDistance(m_Path[i - 1].x, m_Path[i - 1].y, m_Path[i].x, m_Path[i].y);
                tot_dis += part_dis;
            }
            return tot_dis / CurMoveSpeed;
        }

        /// <summary>
        /// Without a scene, nothing is reset or sent. Otherwise StopMove goes to the logic object
        /// and then the view, carrying the position, the reached flag and the move cause before
        /// that cause is cleared; then all path, speed and acceleration state returns to idle.
        /// </summary>
        void OnStopMove(bool ReachDes = false, String reason = "") {
            CmpSceneBase scene = sceneBase;
            if (scene == null)
                return;
            if (LogicSingleton<DebugConfig>.Inst.AppendUnitLog)
                mCmpUnitBase.AppendUnitLog("Stop walk at grid {0}. reason '{1}'. Self pos {2}. Self '{3}', In scene id {4}. Tick {5}. Cause {6}.",
                                 mCmpTransform.BottomLeftGrid, reason, mCmpTransform.Pos, Obj.CfgId, mCmpTransform.InSceneId, mCmpTransform.CurTickIndex, mMoveCause);
            DVector3 pos = mCmpTransform.Pos;
            Obj.SendLogicEvent((int)EGameEvent.StopMove, pos.x, pos.y, ReachDes, mMoveCause);
            Obj.View.OnLogicEvent((int)EGameEvent.StopMove, pos.x, pos.y, ReachDes, mMoveCause);

            if (m_Path.Count > 0) {
                m_Path.Clear();
            }
            m_CurPathNodeIndex = 0;
            mCurMoveDir = DVector3.zero;
            m_EndGrid = new VectorI2(-1, -1);
            m_ReqMoveSpeed = dfloat.zero;
            SetMoveSpeed(dfloat.zero);
            SetAccState(EAccState.Null);
            mMoveCause = EMoveCause.Null;
        }
        /// <summary>
        /// Zero effective speed counts as already stopped, so nothing is sent.
        /// </summary>
        public void StopMove(String reason) {
            // No move now
            if (dfloat.zero == CurMoveSpeed)
                return;
            OnStopMove(false, reason);
        }

        /// <summary>
        /// The first path point is taken as the start and dropped, so m_Path[0] is path[1] and
        /// fewer than two points are rejected. Enemies use specify_speed when it is positive;
        /// otherwise they use the unit base speed, with 0.5 when that is not positive. Other units
        /// always use specify_speed. A zero move_acc sets that speed at once; otherwise
        /// acceleration starts from the current speed.
        /// </summary>
        public void StartMoveImp(EMoveCause move_cause, List<DVector3> path,
                                 dfloat specify_speed, dfloat move_acc) {
            if (path.Count == 0) {
                JALNEDOR.Singleton<LogHelper>.Inst.Log.ErrorFormat("Exp03938872 Path is empty!");
                return;
            }
            if (path.Count < 2) {
                JALNEDOR.Singleton<LogHelper>.Inst.Log.InfoFormat("Exp3093985920 Invalid path ! Self {0}, {1}. Path node count {2}.", Obj.Id, Obj.CfgId, path.Count);
                return;
            }

            if (m_Path.Count() > 0) {
                m_Path.Clear();
            }
            m_Path.AddRange(path);
            m_Path.RemoveAt(0);

            CmpSceneBase scene = sceneBase;
            if (scene == null)
                return;
            m_DisPassed = 0;
            m_CurPathNodeIndex = 0;
            mCurMoveDir = path[1] - mCmpTransform.Pos;
            mCurMoveDir.Normalize();
            mMoveCause = move_cause;
            m_Acc = move_acc;
            TileMap map = scene.Map;

            dfloat new_move_speed = specify_speed;
            if (mCfg.UnitType == EUnitType.Enemy) {
                if (specify_speed > dfloat.zero) {
                    new_move_speed = specify_speed;
                    if (LogicSingleton<DebugConfig>.Inst.AppendUnitLog)
                        mCmpUnitBase.AppendUnitLog("Use specify speed. '{0}', {1}, speed {2}.", Obj.CfgId, Obj.Id, new_move_speed);
                } else {
                    new_move_speed = mCmpUnitBase.GetMoveSpeed();

                    if (new_move_speed <= dfloat.zero) {
                        JALNEDOR.Singleton<LogHelper>.Inst.Log.ErrorFormat("Exp440393821 Invalid cfg move speed {0}. Army {1}.", new_move_speed, Obj.CfgId);
                        new_move_speed = dfloat.f0_5;
                    }

                }
            } else {
                new_move_speed = specify_speed;
            }
            m_ReqMoveSpeed = new_move_speed;
            if (dfloat.zero == m_Acc) {
                SetMoveSpeed(m_ReqMoveSpeed);
                SetAccState(EAccState.Null);
            } else {
                // The 0.001 nudge keeps effective speed nonzero unless the scale is zero, so
                // StopMove and GetRemainSecToEndPoint treat the unit as moving from the first
                // tick.
                SetMoveSpeed(m_MoveSpeed + dfloat.f0_001);
                SetAccState(EAccState.SpeedUp);
            }

            // The end cell comes from the caller's last point and is compared with the current
            // cell in OnUpdateMS.
            m_EndGrid = map.World2Grid(path[path.Count - 1]);
            DVector3 first_pos = m_Path[0];

            DVector3 first_dir = first_pos - mCmpTransform.Pos;
            if (first_dir != DVector3.zero && mMoveCause != EMoveCause.Drag && mCmpUnitBase.unitType == EUnitType.Enemy) // 拖动的时候就不计算了
                mCmpTransform.SetDir(first_dir, true);

            Obj.View.OnLogicEvent((int)EGameEvent.StartMove, move_cause, CurMoveSpeed, m_Path);
        }

    }
}
