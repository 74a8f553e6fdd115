/*
 * Turns pointer input on the air-battle board into player actions. A press is sorted into a single
 * or a double click by time and grid cell. A drag moves the player's unit by the world-space
 * distance between consecutive drag events. A press or drag switches the player's auto fire on,
 * and a release or end of drag switches it off, unless the battle panel's fire button state is
 * set. The local board is cached in OnShow and fetched again on press if missing, and OnDrag
 * relies on that cache and on OnPointerDown resetting the drag counter first. When the debug
 * config allows it, Update also handles keyboard shortcuts, including drawing air-line routes with
 * LineRenderers.
 */
using System;
using System.Collections.Generic;
using JALNEDOR;
using DG.Tweening;
using IntMath;
using ElnoNia;
using CyroZa;
using GarteVik;
using PWClientLogic;
using UnityEngine;
using UnityEngine.EventSystems;
using VectorI2 = UnityEngine.Vector2Int;

namespace View
{
    public class UIBattleOp : UIBase, IPointerDownHandler, IDragHandler, IEndDragHandler, IPointerUpHandler
    {
        /// <summary>
        /// Click and drag thresholds; these defaults are replaced by the DebugConfig values every
        /// time OnShow runs.
        /// </summary>
        private float fDoubleClickMaxOffsetPixel = 5.0f;
        /// <summary>
        /// Compared against TotalMilliseconds of the gap between two clicks.
        /// </summary>
        private float fDoubleClickMaxIntervalMS = 300;
        private float fDragMiniDisPixel = 6;
        private float fDragMaxDeviationAngle = 35;

        private CmpGameBoardAirBattle mGB;
        private ViewGameBoardAirBattle mViewBoard;

        private bool bInputLog = false;

        /// <summary>
        /// Counts drag events since the last press; at zero, OnDrag has no previous hit position to
        /// measure from.
        /// </summary>
        private int mDragFrameCount;
        private Vector2 mLastPtDownScrPos;
        private DateTime mLastPtDownTime = DateTime.MinValue;
        private VectorI2 mLastPtDownGrid = MathConst.INVALID_GRID;
        /// <summary>
        /// Time of the last press counted as a single click; set back to MinValue after a double
        /// click so a third quick press starts a new pair.
        /// </summary>
        private DateTime mLastClickTime = DateTime.MinValue;
        private DateTime mLastPrintRoomStateTime = DateTime.MinValue;

        private Vector2 mLastOnDragPos;
        private DVector3 mLastOnDragHitPos;
        /// <summary>
        /// Holds the two grids of the most recent failed switch, or nothing.
        /// </summary>
        private List<VectorI2> mLastFailSwitchGrids = new List<VectorI2>();

        private int TestGoldPileCount = 0;
        private int TestDownImageCount = 0;
        private string CurTestDownImageUrl = string.Empty;

        /// <summary>
        /// LineRenderer objects that ClearAirLines destroys.
        /// </summary>
        private List<LineRenderer> mAirLineViewList = new List<LineRenderer>();

        public UIBattleOp()
        {
        }


        void Start()
        {

        }

        void Update()
        {
            // Every keyboard shortcut below runs only while the debug key flag is on.
            if (LogicSingleton<DebugConfig>.Inst.DebugKey)
            {
                if (Input.GetKeyDown(KeyCode.M))
                {
                    this.TestDownImage();
                }
                if (Input.GetKeyDown(KeyCode.UpArrow))
                {
                    // Each Up press speeds the game by 0.05 of normal speed.
                    Time.timeScale += 0.05f;
                    LogHelper.InfoFormat("Inc ts : Cur time scale : {0}.", Time.timeScale);
                }
                if (Input.GetKeyDown(KeyCode.DownArrow))
                {
                    // Decrements only while the scale is above 0.05, so the scale cannot be pushed
                    // to zero or below.
                    if (Time.timeScale > 0.05f)
                    {
                        Time.timeScale -= 0.05f;
                    }
                    LogHelper.InfoFormat("Dec ts : Cur time scale : {0}.", Time.timeScale);
                }
                if (Input.GetKeyDown(KeyCode.P))
                {
                    LogicSingleton<ClientLogicCore>.Inst.PrintPlayProperty();
                    mGB.PrintStatus();
                }
                if (Input.GetKeyDown(KeyCode.U))
                {
                    var gb = LogicSingleton<ClientLogicCore>.Inst.clientGameRoom.gameRoom.GetLocalGameBoard();
                    gb.Shop_GiveUp();
                }
                if (Input.GetKeyDown(KeyCode.O))
                {
                    var gb = LogicSingleton<ClientLogicCore>.Inst.clientGameRoom.gameRoom.GetLocalGameBoard();
                    gb.Shop_AddOperationCountAndProp();
                }
                if (Input.GetKeyDown(KeyCode.C))
                {
                    ClearAirLines();
                }
                if (Input.GetKeyDown(KeyCode.D))
                {
                    DrawAirLines();
                }
                if (Input.GetKeyDown(KeyCode.F))
                {
                    CmpGameBoardAirBattle gb = LogicSingleton<ClientLogicCore>.Inst.clientGameRoom.gameRoom.GetLocalGameBoard();

                    dfloat oldVal = gb.difficulty;
                    // Holding LeftControl doubles the current difficulty; without it the
                    // difficulty is halved.
                    if (Input.GetKey(KeyCode.LeftControl))
                    {

                        gb.SetDifficulty(oldVal * dfloat.f2, 0);
                    }
                    else
                    {
                        gb.SetDifficulty(oldVal * dfloat.f0_5, 0);
                    }

                    LogHelper.InfoFormat("After set difficult : {0}.", gb.difficulty);
                }
                if (Input.GetKeyDown(KeyCode.S))
                {
                    // S logs out and returns to the start stage.
                    LogicSingleton<ClientLogicCore>.Inst.LogoutAndToStageStart();
                }
                if (Input.GetKeyDown(KeyCode.B))
                {
                    TestBomb();
                }
                if (Input.GetKeyDown(KeyCode.Q))
                {
                    LogicSingleton<ClientLogicCore>.Inst.ReqRescueGold();
                }
                if (Input.GetKeyDown(KeyCode.R))
                {
                    // R sends the named GM command to the Center group.
                    LogicSingleton<ClientLogicCore>.Inst.SendGMCmd("ResetCustomData", Group.Center);
                }
            }

            DateTime time_now = DateTime.UtcNow;
            if ((time_now - mLastPrintRoomStateTime).TotalSeconds > 0.2)
            {
                mLastPrintRoomStateTime = time_now;
            }
        }

        void TestDownImage()
        {
            this.TestDownImageCount++;

            DataVessel instance = LogicSingleton<ClientLogicCore>.Inst.exchangeShopCfg;
            int count = instance.TableGetRowCount("ExchangeShop");
            // The counter is raised before the modulo, so the first press uses row 1. With 5 rows,
            // presses pick rows 1, 2, 3, 4, 0, 1 and so on.
            int index = this.TestDownImageCount % count;
            this.CurTestDownImageUrl = instance.TableFieldGetStr("ExchangeShop", index, "IconUrl");

            LogHelper.InfoFormat(
                "Change test down image : cnt {0}, url '{1}'.", this.TestDownImageCount, this.CurTestDownImageUrl);
        }

        public override void OnInitUI()
        {

        }

        public override void OnShow(params object[] args)
        {
            CmpGameBoardAirBattle gb = LogicSingleton<ClientLogicCore>.Inst.clientGameRoom.gameRoom.GetLocalGameBoard();
            this.mGB = gb;
            this.mViewBoard = gb.Obj.View as ViewGameBoardAirBattle;

            // Reread on every show, so config changes apply the next time the panel opens.
            this.fDoubleClickMaxOffsetPixel = LogicSingleton<DebugConfig>.Inst.DoubleClickMaxOffsetPixel;
            this.fDoubleClickMaxIntervalMS = LogicSingleton<DebugConfig>.Inst.DoubleClickMaxIntervalMS;
            this.fDragMiniDisPixel = LogicSingleton<DebugConfig>.Inst.DragMiniDisPixel;
            this.fDragMaxDeviationAngle = LogicSingleton<DebugConfig>.Inst.DragMaxDeviationAngle;
        }

        public override void OnHide()
        {

        }

        public override void OnClose()
        {

        }

        public void OnPointerDown(PointerEventData eventData)
        {
            DateTime time_now = DateTime.UtcNow;
            // Resetting here makes the first OnDrag after this press use a zero offset instead of
            // a stale hit position.
            this.mDragFrameCount = 0;
            this.mLastPtDownScrPos = eventData.position;
            if (null == mGB)
            {
                // Fetched lazily in case a press arrives before OnShow has cached the board.
                mGB = LogicSingleton<ClientLogicCore>.Inst.clientGameRoom.gameRoom.GetLocalGameBoard();
            }

            Vector3 ws_point = CameraUtil.CameraScreenToWorldPoint(eventData.position, Launcher.Inst.mSpriteScale);

            if (null != Launcher.Inst.mPointGizmo)
                Launcher.Inst.mPointGizmo.localPosition = new Vector3(ws_point.x, ws_point.y, 0);

            DVector3 pos_down = MathUtil2D.ToDVector3(ws_point);

            // The grid cell is used to require that both presses of a double click hit the same
            // cell.
            VectorI2 grid = mGB.map.World2Grid(pos_down);

            if (bInputLog)
            {
                LogHelper.InfoFormat(
                    "On pointer down : pt {0:0000.00}, press pt {1:0000.00}. grid {2}. ddddddddddddddddddd",
                    eventData.position, eventData.pressPosition, mLastPtDownGrid);
            }

            {
                // 看是不是双击操作
                float pixel_offset = MathUtil2D.GetVerticalDistanceV2(this.mLastPtDownScrPos, eventData.position);
                // Only presses within the offset threshold count as clicks at all.
                if (pixel_offset < fDoubleClickMaxOffsetPixel)
                {
                    this.mLastPtDownTime = DateTime.MinValue;
                    // With a 300 ms threshold: a press at 0 ms on cell (2,3) is a single click; a
                    // press at 250 ms on (2,3) is a double click; a press at 400 ms compares
                    // against MinValue and is a single click again.
                    if ((time_now - mLastClickTime).TotalMilliseconds < fDoubleClickMaxIntervalMS && grid == mLastPtDownGrid)
                    {
                        // 双击成功
                        mLastClickTime = DateTime.MinValue;
                        OnDoubleClick(eventData.position);
                    }
                    else
                    {
                        OnSingleClick(eventData.position);
                        mLastClickTime = time_now;
                    }
                }
            }

            // Stored after the test, so the next press compares against this press's cell.
            mLastPtDownGrid = grid;
            mLastPtDownTime = time_now;

            // A press counts as the start of firing when the fire button is not toggled on.
            EnterFireStateExtend();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (bInputLog)
            {
                LogHelper.InfoFormat("On pointer up : pt {0}.   u   u   u   u   u   u   u   u   u   u   u ",
                    eventData.position);
            }


            // Release ends the touch-driven firing started on press.
            ExistFireStateExtend();
        }

        public void OnDrag(PointerEventData eventData)
        {
            // On drag 只处理移动

            Vector3 ws_point = CameraUtil.CameraScreenToWorldPoint(eventData.position, Launcher.Inst.mSpriteScale);

            if (null != Launcher.Inst.mPointGizmo)
                Launcher.Inst.mPointGizmo.localPosition = new Vector3(ws_point.x, ws_point.y, 0);

            DVector3 pos_hit = MathUtil2D.ToDVector3(ws_point);

            DVector3 off = DVector3.zero;
            // On the first drag event after a press the offset stays zero, so the unit does not
            // jump toward the finger; after that only the change between events moves it.
            if (this.mDragFrameCount >= 1)
            {
                off = pos_hit - mLastOnDragHitPos;
            }

            this.mDragFrameCount++;
            this.mLastOnDragPos = eventData.position;
            this.mLastOnDragHitPos = pos_hit;

            // The offset is added to the unit's current position, so the unit keeps whatever
            // distance it had from the finger.
            DVector3 player_pos = mGB.unitOfPlayer.tsf.Pos;
            TrySetPlayerPos(player_pos + off);

            if (bInputLog)
            {
                LogHelper.InfoFormat("On drag : pt {0:0000.00}, press pt {1:0000.00}. offset {2:0000.00}.",
                    eventData.position, eventData.pressPosition, off);
            }

            // Runs on every drag event; the autoFire check inside keeps repeated calls from
            // toggling fire off again.
            EnterFireStateExtend();

            return;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // Ending a drag drops any recorded failed switch pair.
            this.ClearLastFailGrids();

            Vector2 pt = eventData.position;
            if (bInputLog)
            {
                float dis = MathUtil2D.GetVerticalDistanceV2(mLastPtDownScrPos, pt);
                LogHelper.InfoFormat(
                    "on en drag, cur pt {0}.  last pt down {1}, dis {2}. 333333333333333",
                    eventData.position, mLastPtDownScrPos, dis);
            }

            // 退出开炮状态
            ExistFireStateExtend();
            return;
        }

        /// <summary>
        /// Raycasts the pointer through all UI under it and runs the handler on every hit object
        /// except the one currently under the pointer, so objects beneath also receive the event.
        /// </summary>
        public void PassEvent<T>(PointerEventData data, ExecuteEvents.EventFunction<T> func) where T : IEventSystemHandler
        {
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(data, results);
            GameObject current = data.pointerCurrentRaycast.gameObject;
            for (int i = 0; i < results.Count; i++)
            {
                if (current != results[i].gameObject)
                {
                    ExecuteEvents.Execute(results[i].gameObject, data, func);
                }
            }
        }

        private void TrySetPlayerPos(DVector3 dp)
        {
            // A dead unit is never moved.
            if (mGB.unitOfPlayer.IsUnitDead())
            {
                return;
            }

            // The field is 10.8 by 19.2 world units centred on the origin, so the bounds are ±5.4
            // on x and ±9.6 on y.
            dfloat size_x = (dfloat)10.8f;
            dfloat size_y = (dfloat)19.199999f;

            DVector3 battle_field_min = new DVector3(-size_x * dfloat.f0_5, -size_y * dfloat.f0_5, dfloat.Zero);
            DVector3 battle_field_max = new DVector3(size_x * dfloat.f0_5, size_y * dfloat.f0_5, dfloat.Zero);

            // The test is strict and the move is dropped, not clamped. A unit at (5.0, 0) dragged
            // by (0.6, 0) would reach 5.6 > 5.4, so it stays at (5.0, 0).
            if (dp.x > battle_field_min.x && dp.y > battle_field_min.y && dp.x < battle_field_max.x && dp.y < battle_field_max.y)
            {
                mGB.unitOfPlayer.tsf.SetPos(dp, true);
            }
            else
            {
                // out 
                if (bInputLog)
                {
                    LogHelper.InfoFormat("Out of battle field !");
                }
            }
        }

        private void OnSingleClick(Vector3 mouse_pose)
        {
            var gb = LogicSingleton<ClientLogicCore>.Inst.clientGameRoom.gameRoom.GetLocalGameBoard();
            var gb_view = gb.Obj.View as ViewGameBoardAirBattle;

            Vector3 pos_world;
            if (CameraUtil.GetHitPointOfMouseRay(mouse_pose, out pos_world, Launcher.Inst.mSpriteScale))
            {
                DVector3 hit_point = MathUtil2D.ToDVector3(pos_world);

                VectorI2 grid = gb.map.World2Grid(hit_point);

                // Click actions need input to be unlocked. The modifier keys are checked in the
                // order W, LeftAlt, T, so only the first one held acts.
                if (!gb.lockUserInput)
                {

                    if (Input.GetKey(KeyCode.W))
                    {
                        this.GM_ChangeEle(gb, grid, 3);
                    }
                    else if (Input.GetKey(KeyCode.LeftAlt))
                    {
                        PrintGridDebugInfo(this.mGB, grid);
                    }
                    else if (Input.GetKey(KeyCode.T))
                    {
                        this.mGB.TestSpawnFighter(hit_point);
                    }
                }
            }
        }

        private void OnDoubleClick(Vector3 mouse_pose)
        {

        }

        private void TestShootBullet()
        {
            CmpUnitBase player = mGB.unitOfPlayer;
            CmpUnitShoot shooter = player.Obj.GetCmp<CmpUnitShoot>();
            if (null != shooter)
            {
                shooter.Shoot(DVector3.up);
            }
        }

        private void TestBomb()
        {
            CmpUnitBase player = mGB.unitOfPlayer;
            // Picks a bomb index; for a non-negative Next() value this is 1, 2 or 3.
            int target = (mGB.random.Next() % 3 + 1);
            LogHelper.InfoFormat("Pre req boom, use bomb {0}.", target);
            mGB.ReqBoom(target);
        }

        private void GM_ChangeEle(CmpGameBoardAirBattle gb, VectorI2 g, int step)
        {
        }

        public static void PrintGridDebugInfo(CmpGameBoardAirBattle gb, VectorI2 g)
        {
        }

        public void HandleSwitchEleResult(int res, VectorI2 g1, VectorI2 g2)
        {
            // Cleared first, so at most the latest failed pair is kept and a success leaves the
            // list empty.
            ClearLastFailGrids();

            if (res == 0)
            {
                //
                //  OK
                //
            }
            else
            {
                if (bInputLog)
                {
                    LogHelper.InfoFormat("Switch failed. Record it.");
                }
                // Both grids of the failed pair are stored for MatchLastFailGrids.
                mLastFailSwitchGrids.Add(g1);
                mLastFailSwitchGrids.Add(g2);
            }
        }

        public void ClearLastFailGrids()
        {
            if (bInputLog)
            {
                LogHelper.InfoFormat("Clear last fail grids.  c  c  c  c  c  c  c  c  c  c  c  c  c");
            }
            mLastFailSwitchGrids.Clear();
        }

        public bool MatchLastFailGrids(VectorI2 g1, VectorI2 g2)
        {
            // The check ignores order, so (g1, g2) and (g2, g1) both match a recorded pair.
            return mLastFailSwitchGrids.Contains(g1) && mLastFailSwitchGrids.Contains(g2);
        }

        private void ClearAirLines()
        {
            for (int i = 0; i < mAirLineViewList.Count; i++)
            {
                // Destroys each tracked object before the list is emptied, so no reference to a
                // destroyed object remains.
                UnityEngine.Object.Destroy(mAirLineViewList[i].gameObject);
            }
            mAirLineViewList.Clear();
        }

        private void DrawAirLines()
        {
            // Runs ClearAirLines before building new renderers.
            this.ClearAirLines();
            LogHelper.InfoFormat("Draw air lines !");

            var gb = LogicSingleton<ClientLogicCore>.Inst.clientGameRoom.gameRoom.GetLocalGameBoard();

            if (null == gb)
                return;

            // Draws every line of every group in mAirLineGroup, then the enemy rectangle.
            for (int j = 0; j < gb.mAirLineGroup.Length; j++)
            {
                var air_line_seq = gb.mAirLineGroup[j];

                for (int i = 0; i < air_line_seq.Count; i++)
                {
                    DrawAirLine(air_line_seq[i]);
                }
            }

            // enemy rect
            DrawFRect(gb.enemyRect);
        }

        private void DrawFRect(FRect rect)
        {
            List<DVector2> line_pts = new List<DVector2>();

            // Fills line_pts with the rectangle's outline points.
            rect.GetPointListForSeg(line_pts);

            GameObject go = GameObjectUtil.CreateGO(
                Launcher.Inst.m3DSpriteTopTsf, "Prefab/GameScene/LineRenderer", Vector3.up);
            go.name = "RC_";
            var line_renderer = go.GetComponent<UnityEngine.LineRenderer>();

            // positionCount must be set before SetPosition, which only accepts indices below that
            // count.
            line_renderer.positionCount = line_pts.Count;
            for (int i = 0; i < line_pts.Count; i++)
            {
                // The 2D points are lifted into the z = 0 plane before conversion to Unity
                // vectors.
                DVector3 v3 = new DVector3(line_pts[i].x, line_pts[i].y, dfloat.Zero);
                UnityEngine.Vector3 pt = MathUtil2D.ToVector3(v3);
                line_renderer.SetPosition(i, pt);
            }
        }


        private void DrawAirLine(AirLine line)
        {
            GameObject go = GameObjectUtil.CreateGO(
                Launcher.Inst.m3DSpriteTopTsf, "Prefab/GameScene/LineRenderer", Vector3.up);
            // Each renderer is named after its line number so it can be found in the scene
            // hierarchy.
            go.name = "AL_" + line.Num;
            var line_renderer = go.GetComponent<UnityEngine.LineRenderer>();

            line_renderer.positionCount = line.ptList.Count;
            for (int i = 0; i < line.ptList.Count; i++)
            {
                UnityEngine.Vector3 pt = MathUtil2D.ToVector3(line.ptList[i]);
                line_renderer.SetPosition(i, pt);
            }
        }


        private void EnterFireStateExtend()
        {
            // Nothing happens if the BattlePanel is not available from the UI manager.
            UIBase uiBase = SingletonView<UIMgr>.Instance.Get<BattlePanel>();
            if (null != uiBase)
            {
                BattlePanel battlePanel = uiBase as BattlePanel;
                bool fireState = battlePanel.GetFireButtonState();
                // Touch-driven firing applies only while the fire button state is off; when it is
                // on, the button owns firing.
                if (!fireState)
                {
                    var gb = LogicSingleton<ClientLogicCore>.Inst.clientGameRoom.gameRoom.GetLocalGameBoard();
                    CmpUnitBase player = gb.unitOfPlayer;
                    CmpUnitShoot shooter = player.Obj.GetCmp<CmpUnitShoot>();
                    bool bAuto = shooter.autoFire;
                    // SwitchAutoFire toggles, so the current state is checked first to make this
                    // only ever turn firing on.
                    if (!bAuto)
                    {
                        shooter.SwitchAutoFire();
                    }
                }
            }
        }

        private void ExistFireStateExtend()
        {
            UIBase uiBase = SingletonView<UIMgr>.Instance.Get<BattlePanel>();
            if (null != uiBase)
            {
                BattlePanel battlePanel = uiBase as BattlePanel;
                bool fireState = battlePanel.GetFireButtonState();
                // As when entering, this does nothing while the fire button state is on.
                if (!fireState)
                {
                    var gb = LogicSingleton<ClientLogicCore>.Inst.clientGameRoom.gameRoom.GetLocalGameBoard();
                    CmpUnitBase player = gb.unitOfPlayer;
                    CmpUnitShoot shooter = player.Obj.GetCmp<CmpUnitShoot>();
                    bool bAuto = shooter.autoFire;
                    // Turns auto fire off only if it is on, because a bare toggle would switch it
                    // back on.
                    if (bAuto)
                    {
                        shooter.SwitchAutoFire();
                    }
                }
            }
        }
    }
}
