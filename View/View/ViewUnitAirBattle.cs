/*
 * Displays one air-battle unit. InitView creates one GameObject per prefab in the unit's prefab
 * list, or the config's single prefab when the list is empty, and keeps only the display at
 * mDisplayIndex active. gocUnit returns that active display, and every direction, position and
 * logic-state update goes to it. OnLogicEvent turns movement, HP, death, facade and pool events
 * into calls on the display, the battle panel and the effect pools. ChangeFacade switches which
 * display is active, and DeInitView destroys all displays and the optional debug gizmo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CyroZa;
using PWClientLogic;
using ElnoNia;
using JALNEDOR;

namespace View
{
    public class ViewUnitAirBattle : IObjView
    {
        private CmpTransform mUnitTsf;
        private CmpUnitBase mUnitBase;
        private CmpUnitMove mUnitMove;
        /// <summary>
        /// One display per prefab, in prefab-list order, so a facade index picks a display by
        /// position.
        /// </summary>
        private List<GOCmpUnit> mDisplayList = new List<GOCmpUnit>();
        /// <summary>
        /// Scratch list of prefab paths, rebuilt on each InitView.
        /// </summary>
        private List<string> mTempPrefabList = new List<string>();

        /// <summary>
        /// Debug marker that follows the logic position. It exists only when RefreshEleGizmo is
        /// set.
        /// </summary>
        private Transform mGizmoTsf;
        private DateTime mLastChangePosTime = DateTime.MinValue;
        /// <summary>
        /// Index of the active display in mDisplayList. It starts at 0 and only ChangeFacade
        /// changes it.
        /// </summary>
        private int mDisplayIndex;

        public ViewUnitAirBattle(){}

        /// <summary>
        /// With no displays this logs an error and returns null, so any caller that dereferences
        /// the result then throws.
        /// </summary>
        public GOCmpUnit gocUnit
        {
            get
            {
                if (mDisplayList.Count > 0)
                { return mDisplayList[mDisplayIndex]; }
                LogHelper.ErrorFormat("Exp389078 No display ! Unit cfg '{0}'.", mUnitBase.unitCfgData.dataId);
                return null;
            }
        }
        public int displayIndex { get { return mDisplayIndex; } }
        #region 实现IObjView接口

        private int mgoldmoveCount = 0;
        /// <summary>
        /// Counts ChangePos events and sums the seconds between consecutive ones. The first event
        /// only records its time. For example, events at 0.0 s, 0.1 s and 0.3 s give a count of 3
        /// and a sum of 0.3.
        /// </summary>
        private int mChangePosIntervalCount = 0;
        private double mChangePosIntervalSum = 0.0;
        public bool IsVisible() => true;
        public void SetVisible(bool visible) {}

        public void InitView(LogicObj lo)
        {
            try
            {
                mUnitTsf = lo.GetCmp<CmpTransform>();
                mUnitBase = lo.GetCmp<CmpUnitBase>();
                mUnitMove = lo.GetCmp<CmpUnitMove>();

                var cfg = mUnitBase.unitCfgData;
                
                mDisplayList.Clear();
                mTempPrefabList.Clear();
                // An empty prefab list falls back to the config's prefab path. A player-camp unit
                // taking this path is logged as an error but is still created.
                if (mUnitBase.prefabList.Count == 0)
                {
                    mTempPrefabList.Add(cfg.PrefabPath);
                    if (cfg.CampType == EUnitCampType.Player)
                    { LogHelper.ErrorFormat("Exp83929013 Invalid camp type ! '{0}'.", cfg.dataId); }
                }
                else
                { mTempPrefabList.AddRange(mUnitBase.prefabList); }
                
                for (int i = 0; i < mTempPrefabList.Count; ++i)
                {
                    string path = mTempPrefabList[i];
        	        // Each prefab must have GOCmpUnit on its root and a "Display" child. A missing
        	        // collider is only logged, while a missing Display child throws and is caught
        	        // below.
        	        GameObject go = GameObjectUtil.CreateGO(Launcher.Inst.m3DSpriteTsf, path, Vector3.up);
        	        var c = go.GetComponent<GOCmpUnit>();
                    mDisplayList.Add(c);

                    var display_tsf = go.transform.Find("Display");
                    var pc = display_tsf.GetComponent<PolygonCollider2D>();
                    if (null == pc)
                    { LogHelper.ErrorFormat("Exp8900212 Get collider failed ! Unit prefab '{0}'.", path); }

                    // These calls act on the display just created.
                    c.SetDirectionImp(mUnitTsf.Dir.ToVector3());
                    c.SetPositionImp(mUnitTsf.Pos.ToVector3());
                    c.InitGOCmpUnit(mUnitBase, cfg, mUnitTsf.InSceneId, path, mUnitTsf.Dir.ToVector3(), mUnitTsf.Pos.ToVector3());

                    // On the first InitView the index is 0, so only the first display stays
                    // active. The others are created but hidden, ready for ChangeFacade.
                    if (i != mDisplayIndex)
                    { go.SetActive(false); }
                }

        	    if (LogicSingleton<DebugConfig>.Inst.RefreshEleGizmo)
                {
                    GameObject goGizmo = GameObjectUtil.CreateGO(
                        Launcher.Inst.m3DSpriteTsf, "Prefab/GameScene/PointGizmo", Vector3.up);
                    mGizmoTsf = goGizmo.transform;
                }
            }
            catch (Exception exp)
            { LogHelper.Error("Exp4930041 " + exp); }
        }

        public void DeInitView()
        {
            // Destroys every display, including the hidden ones, not only the active one.
            for (int i = 0; i < mDisplayList.Count; ++i)
            { GameObject.Destroy(mDisplayList[i].gameObject); }

            if (null != mGizmoTsf)
            {
    	        GameObjectUtil.Destroy(mGizmoTsf.gameObject);
                mGizmoTsf = null;
            }
        }

        public void Refresh() { }
        
        /// <summary>
        /// Direction and position go only to the active display. Hidden displays are re-synced when
        /// ChangeFacade activates them.
        /// </summary>
        public void SetDirection(Vector3 dir)
        {
            gocUnit.SetDirectionImp(dir);
        }

        public void SetPosition(Vector3 pos)
        {
            gocUnit.SetPositionImp(pos);
        }

        public Transform GetTransform() { return gocUnit.transform; }
        public GameObject GetGameObject() { return gocUnit.gameObject; }

        public void OnLogicEvent(int event_id, params object[] args)
        {
            switch ((EGameEvent)event_id)
            {
            // Pool reuse and reclaim are passed on to every display, not just the active one.
            case EGameEvent.ElePreReuse:
                PreUseImp();
                break;
            case EGameEvent.ElePreReclaim:
                PreReclaimImp();
                break;
            case EGameEvent.StartMove:
                // StartMove copies the logic direction and speed to the display, snaps its visible
                // direction, and then starts its move handling.
                RefreshLogicDir();
                RefreshLogicSpeedEtc();
        		SetDirection(mUnitTsf.Dir.ToVector3());
                gocUnit.HandleStartMove();
                break;
            case EGameEvent.StopMove:
                RefreshLogicDir();
                RefreshLogicSpeedEtc();
                // StopMove overrides whatever CurMoveSpeed held with zero after the refresh, so
                // the display's logic speed ends at 0.
                gocUnit.mLogicSpeed = 0;
                gocUnit.HandleStopMove();
                break;
            case EGameEvent.ChangeDir:
                RefreshLogicDir();
                break;
            case EGameEvent.ChangePos:
                RefreshLogicSpeedEtc();
                // Uses UTC wall-clock time, so the intervals do not depend on Unity's frame time.
                var now = DateTime.UtcNow;
                mChangePosIntervalCount++;
                if (mChangePosIntervalCount > 1)
                {
                    double interval_sec = (now - mLastChangePosTime).TotalSeconds;
                    mChangePosIntervalSum += interval_sec;
                }
                mLastChangePosTime = now;
                if (null != mGizmoTsf)
                { mGizmoTsf.localPosition = mUnitTsf.Pos.ToVector3(); }
                break;
            case EGameEvent.UpdateHp:
                Handle_UpdateHp(args);
                break;
            case EGameEvent.UnitDie:
                {                    
                    // UnitDie arguments: position, exp (boxed long), coupon (boxed long), an int
                    // effect kind, and for kind 2 the killed unit's CmpUnitBase.
                    long exp = (long)args[1];
                    long addcoupon = (long)args[2];

                    // Camera.main must carry a ShakeCamera component. The shake uses the config's
                    // time and strength unless the "ShakecCamera" preference is non-zero. The
                    // default of 0 means shaking is on.
                    ShakeCamera cam = Camera.main.transform.GetComponent<ShakeCamera>();
                    var cfg = mUnitBase.unitCfgData;
                    if (Singleton<ClientEnv>.Instance.PlayerPrefs_GetInt("ShakecCamera", 0) == 0)
                    {
                        cam.DoShakeCamera(cfg.ShakeTime, cfg.ShakeStrength);
                    }
                    // The explosion is placed through the board's view, at the active display's
                    // local position.
                    var gb = mUnitTsf.SceneBase.board;
                    var gb_view = gb.Obj.View as ViewGameBoardAirBattle;
                    gb_view.CreateParticle(LogicSingleton<GlobalCfg>.Inst.ExplodeEffect, gocUnit.transform.localPosition);

                    SetUnitDieEffectPlay(args);
                    break;
                }
            case EGameEvent.SetFacadePrefab:
                ChangeFacade(mUnitBase.prefabIndex);
                break;
            }
        }

        /// <summary>
        /// Needs the battle panel and returns early without it. args[3] picks the effect kind: 1
        /// shows exp, 2 shows a kill effect chosen by the killed unit's type, and 3 shows a coupon.
        /// </summary>
        private void SetUnitDieEffectPlay(params object[] args)
        {
            var bp = (SingletonView<UIMgr>.Instance.Get<BattlePanel>() as BattlePanel);

            if (null == bp) { return; }
            IntMath.DVector3 pos = (IntMath.DVector3)args[0];

            long exp = (long)args[1];
            long addcoupon = (long)args[2];
            switch ((int)args[3])
            {
                case 1:                    
                    // Kind 1 shows nothing when exp is zero. Otherwise the fly-word, the gold-star
                    // parabola and the panel's reward animation all run with the same exp and
                    // position.
                    if (exp != 0)
                    {
                        var flyWord = SingletonView<FlyWordPoolSingleton>.Instance.FlyWordParabolePoolGroup.Create("Prefab/Effect/effect_explodeFont");
                        flyWord.StartRun(exp, pos);

                        GoldStarParabola.SetStareRun(exp, pos);
                        bp.SetRewardAnim(exp,pos);
                    }
                    break;

                case 2:
                    // If args[4] is not a CmpUnitBase, kind 2 shows nothing.
                    if (args[4] is CmpUnitBase cub)
                    {
                        if (cub.unitCfgData.UnitL2Type == EUnitL2Type.Bomber)
                        {
                            var eCoin = SingletonView<BomberEffectPoolSingleton>.Instance.GetDiamondElePoolGroup.Create("Prefab/Effect/effect_FighterOfWarhead");
                            // The bomber (the warhead fighter) always shows a fixed 10 on its
                            // effect, whatever exp was passed.
                            exp = 10;
                            eCoin.StartRun(exp, pos);

                            if (Singleton<ClientEnv>.Instance.PlayerPrefs_GetInt("ShakecCamera", 0) == 0)
                            {
                                Launcher.Inst.mAudioSource.GetComponent<AudioManager>().SetShake(0);
                            }

                        }
                        else if (exp != 0)
                        {
                            var eCoin = SingletonView<EleCoronaEffectPoolSingleton>.Instance.GetDiamondElePoolGroup.Create("Prefab/Effect/effect_explodeGlod2");
                            eCoin.StartRun(exp, pos);
                            if (Singleton<ClientEnv>.Instance.PlayerPrefs_GetInt("ShakecCamera", 0) == 0)
                            {
                                Launcher.Inst.mAudioSource.GetComponent<AudioManager>().SetShake(0);
                            }
                        }
                    }
                    break;
                case 3:
                    if (addcoupon != 0)
                    {
                        var eCoin = SingletonView<DiamondElePoolSingleton>.Instance.GetDiamondElePoolGroup.Create("Prefab/Effect/effect_coupon");
                        // The coupon effect is started without a position.
                        eCoin.StartRun(addcoupon);

                        if (Singleton<ClientEnv>.Instance.PlayerPrefs_GetInt("ShakecCamera", 0) == 0)
                        {
                            Launcher.Inst.mAudioSource.GetComponent<AudioManager>().SetShake(0);
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        public void PreUseImp()
        {
            for (int i = 0; i < mDisplayList.Count; ++i)
            {
                // Display names are "Unit_" plus the in-scene id, and player-camp units add
                // "Player_" and the display index. For example, id 12, display 1 of a player unit
                // gives "Unit_12Player_1".
                string name = "Unit_" + mUnitTsf.InSceneId;
                if (mUnitBase.unitCfgData.CampType == EUnitCampType.Player)
                { name += "Player_" + i; }

                // The name is set only when it differs from the current one.
                if (!mDisplayList[i].gameObject.name.Equals(name))
                { mDisplayList[i].gameObject.name = name; }
                
                mDisplayList[i].SetIsInForeGround(true);
                mDisplayList[i].PreUseImp();
            }
        }

        public void PreReclaimImp()
        {
            for (int i = 0; i < mDisplayList.Count; ++i)
            {
                mDisplayList[i].SetIsInForeGround(false);
                mDisplayList[i].PreReclaimImp();
            }
            
            if (null != mGizmoTsf)
            { mGizmoTsf.localPosition = new Vector3(1e10f, 0, 0); }
        }

        private void RefreshLogicDir()
        {
            Vector3 dir = mUnitTsf.Dir.ToVector3();
            dir = mUnitTsf.Dir.ToVector3();
            // Dropping z and normalising gives the display a unit direction in the XY plane. For
            // example, (3, 4, 5) becomes (0.6, 0.8, 0), and a direction with no XY part becomes
            // the zero vector.
            dir.z = 0;
            dir.Normalize();
            gocUnit.SetLogicDir(dir);
        }

        private void RefreshLogicSpeedEtc()
        {
            // Copies the logic position, acceleration and current speed to the active display as
            // floats.
            gocUnit.mLogicPos = mUnitTsf.Pos.ToVector3();
            gocUnit.mLogicAcc = (float)mUnitMove.MoveAcc;
            gocUnit.mLogicSpeed = (float)mUnitMove.CurMoveSpeed;
        }

        private void Handle_UpdateHp(object[] args)
        {
            var prev_hp = (IntMath.dfloat)args[0];
            var cur_hp = (IntMath.dfloat)args[1];
            EChangeHpCause cause = (EChangeHpCause)args[2];

            // The camp check reads the unit's camp info, not the config's CampType.
            if (mUnitBase.campInfo.mCampType == EUnitCampType.Player)
            {
                var p = SingletonView<UIMgr>.Instance.Get<BattlePanel>();
                if (null != p)
                {
                    // The value sent is current HP divided by max HP (the event's first two
                    // arguments), for example 40 of 80 gives 0.5. It is only sent for player-camp
                    // units while the battle panel is open.
                    IntMath.dfloat hp = prev_hp / cur_hp;
                    BattlePanel.UpdatePlayerHpDele.ExecuteCalls(hp);
                }
            }
        }
        #endregion

        public void ChangeFacade(int facade_index)
        {
            // Activates only the display at facade_index and deactivates every other one.
            for (int i = 0; i < mDisplayList.Count; ++i)
            {
                var display = mDisplayList[i];
                if (i == facade_index)
                { display.gameObject.SetActive(true); }
                else
                { display.gameObject.SetActive(false); }
            }

            // The index changes only after the activation loop, so gocUnit below returns the newly
            // active display.
            mDisplayIndex = facade_index;

            Transform display_tsf = gocUnit.transform.Find("Display");

            // The newly active display may have a stale transform from while it was hidden. It
            // gets the current logic direction and position and is re-initialised with the unit's
            // current prefab.
            SetDirection(mUnitTsf.Dir.ToVector3());
            SetPosition(mUnitTsf.Pos.ToVector3());
            gocUnit.InitGOCmpUnit(mUnitBase, mUnitBase.unitCfgData, mUnitTsf.InSceneId, mUnitBase.curPrefab,
                mUnitTsf.Dir.ToVector3(), mUnitTsf.Pos.ToVector3());

            LogHelper.InfoFormat("After change facade : '{0}', facade index {1}. go position {2}.",
                mUnitBase.unitCfgData.dataId, mDisplayIndex, gocUnit.gameObject.transform.localPosition);
        }
    }
}
