/*
 * Drives a unit's on-screen transform from its logic state. InitGOCmpUnit binds the logic unit and
 * config and sets the starting logic direction and position; afterwards mLogicPos, mLogicDir and
 * mLogicSpeed are set from outside. Each frame, while in the foreground, a living player unit
 * tests overlap with units of other camps and takes collision damage. After HandleStartMove, it
 * also moves toward a point projected mReckonSec ahead of the logic position and turns toward the
 * logic direction at a bounded rate. Context-menu methods print the debug records that are kept
 * during movement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CyroZa;
using UnityEngine;
using ElnoNia;
using IntMath;
using UnityEngine.Events;
using GarteVik;
using UnityEngine.UI;

namespace View
{
    public class GOCmpUnit : MonoBehaviour, System.IDisposable
    {
        public const bool SmoothMove = true;
        /// <summary>
        /// Update uses this as a yaw-difference threshold in radians: above it, the turn rate grows
        /// with the difference; below it, the fixed minimum rate applies.
        /// </summary>
        public const float MiniAbsSpeed = 0.06f;
        public const float DisAlmostZero = 0.05f;
        public const float AvgRotateSpeedRPS = 15.0f;
        /// <summary>
        /// Look-ahead horizon in seconds: Update aims at the logic position extrapolated this far
        /// along the logic direction, then divides the remaining gap by it to get a speed.
        /// </summary>
        const float mReckonSec = 0.5f;
        const float RecAvgSpeedInterval = 0.02f;

        ElnoNia.CmpUnitBase mUB;
        ElnoNia.UnitCfgData mUnitCfg;
        uint mInSceneId; 
        Transform mTsf;
        Transform mDisplay;
        bool mIsInForeground = false;
        bool mIsMoving = false;
        bool mIsPlayerUnit = false;
        DateTime mLastRecAvgSpeedTime;
        float mCacheSec;
        float mCacheDistance;
        int mCacheFrameCount;
        /// <summary>
        /// Holds at most 200 entries, because AddFrameLog drops the oldest entry on overflow.
        /// </summary>
        List<string> mFrameLogList = new List<string>();
        /// <summary>
        /// Run-length record of directions, capped at 100 runs by AddDirRec.
        /// </summary>
        List<DirRec> mDirList = new List<DirRec>();
        /// <summary>
        /// Cleared on HandleStartMove and printed by PrintAvgSpeed.
        /// </summary>
        List<AvgSpeedRec> mAvgSpeedList = new List<AvgSpeedRec>();
          
        Vector3 mLogicDir = Vector3.up;
        public Vector3 mLogicPos = Vector3.zero; 
        public Vector3 mCurReckonDes = Vector3.zero; 
        Vector3 mLastViewDir = Vector3.zero; 
        /// <summary>
        /// Position written at the end of the previous moving frame; if the transform differs at
        /// the next frame, something else moved it, and Update logs that.
        /// </summary>
        Vector3 mLastViewPosAfterUpdate = Vector3.zero; 
        public float mLogicAcc = 0f;
        /// <summary>
        /// Set when the config locks the yaw; it blocks both SetDirectionImp and the turning step
        /// in Update.
        /// </summary>
        bool mForbitChangeDir = false;
        public float mLogicSpeed = 0; // 用于动画的状态机，以及UI显示

        public long MyArmor;
        public float MyHp;
        const float mini_avg_speed_to_warnning = 1.6f;

        DateTime mLastHitTime = DateTime.MinValue;
        DateTime mLastFlashRedTime = DateTime.MinValue;

        /// <summary>
        /// One run in mDirList: a direction and how many consecutive AddDirRec calls repeated it.
        /// </summary>
        public class DirRec
        {
            public int CollapseCount = 0;
            public Vector3 Dir = Vector3.zero;
        }

        public class AvgSpeedRec
        {
            public float Speed = 0f;
            public float Sec = 0f;
        }

        long mFrameNum = 0;
        public bool isInForeGround { get { return mIsInForeground; } }
        public void SetIsInForeGround(bool v)
        {
            mIsInForeground = v;
        }
        public bool isPlayerUnit { get { return mIsPlayerUnit; } }
        public void SetIsPlayerUnit(bool v)
        {
            mIsPlayerUnit = v;
        }
        public ElnoNia.CmpUnitBase ub { get { return mUB; } }
        public Vector3 logicDir { get { return mLogicDir; } }
        public void SetLogicDir(Vector3 dir)
        {
            mLogicDir = dir;
        }

        #region private method
        void AddFrameLog(string s)
        {
            mFrameLogList.Add(s);
            if (mFrameLogList.Count > 200)
            {
                mFrameLogList.RemoveAt(0);
            }
        }

        /// <summary>
        /// Compares exactly against the last run only: an equal direction bumps that run's count,
        /// and a different one starts a new run with count 1. Adding up, up, right gives
        /// [(up,2),(right,1)].
        /// </summary>
        void AddDirRec(Vector3 dir)
        {
            DirRec tar = null;
            bool will_add = false;
             
            if (mDirList.Count == 0)
            {
                will_add = true;
            }
            else
            { 
                tar = mDirList[mDirList.Count - 1];
                will_add = tar.Dir != dir;
            }

            if (will_add)
            {
                DirRec item = new DirRec() { Dir = dir, CollapseCount = 1 };
                mDirList.Add(item);
                if (mDirList.Count > 100)
                {
                    mDirList.RemoveAt(0);
                }
            }
            else
            {
                tar.CollapseCount++;
            }
        }
        #endregion

        #region MonoBehaviour Method

        #endregion

        #region Frame Event 
        void Awake()
        {
            // visible and SetVisible both act on this child.
            mDisplay = transform.Find("Display");
        }

        /// <summary>
        /// Looks up Display again rather than using mDisplay, and only restores its scale; the
        /// logic unit is left untouched.
        /// </summary>
        public void Dispose()
        {
            LogHelper.InfoFormat("Unit dispose {0}.", mInSceneId);
            Transform display = transform.Find("Display");
            if (null != display)
            {
                display.localScale = Vector3.one;
            }
        }

        void Update()
        {
            // Background units skip everything, including the collision test.
            if (!mIsInForeground)
            {
                return;
            }

            mFrameNum++;
            Vector3 oldp = transform.localPosition;
            // Depth is flattened so the distance and angle math below stays in the XY plane.
            oldp.z = 0f;

            // Runs even when the unit is not moving, so a standing player unit still takes contact
            // damage.
            if (isPlayerUnit && !mUB.IsUnitDead())
            {
                // 在移动中实时检测
                HitTestWithOtherUnits(oldp);
            }

            if (!mIsMoving)
            {
                return;
            }

            float delta_sec = Time.deltaTime; 
            // Target point ahead of the logic position: for mLogicPos (0,0), direction (1,0) and
            // speed 2, it is (1,0), one half-second ahead.
            Vector3 logicp = mLogicPos + mLogicDir * mLogicSpeed * mReckonSec;

            logicp.z = 0f;
            Vector3 denorm_dir = logicp - oldp;
            float distance = denorm_dir.magnitude;
            denorm_dir.Normalize();

            // These checks only log; they do not change the movement. The first compares last
            // frame's view movement direction with the current logic direction.
            if (mLastViewDir != Vector3.zero
                && Vector3.AngleBetween(mLastViewDir, mLogicDir) > 120f)
            {
                LogHelper.ErrorFormat("Epx9300983 Logic dir changed : {0} to {1}.", mLastViewDir, mLogicDir);
            }
            if (mLastViewPosAfterUpdate != transform.localPosition)
            {
                LogHelper.ErrorFormat("Epx9300982 Last view pos : {0} to {1}.", mLastViewPosAfterUpdate, transform.localPosition);
            }

            // 判断与面朝方向的夹角
            float yaw = Vector3.Angle(mLogicDir, denorm_dir); 
            //position move
            float speed = mLogicSpeed + mLogicAcc * delta_sec;
            if (speed < 0)
            {
                speed = 0f;
            }
            // If the target lies more than 90 degrees off the logic facing, the view stops;
            // otherwise the speed closes 95% of the gap over mReckonSec. For example, a gap of 1
            // gives 0.95 / 0.5 = 1.9 units per second.
            if (yaw > 90f)
            {
                speed = 0f;
            }
            else
            {
                speed = ((float)0.95f) * distance / mReckonSec;
            }
            // The step is 1.9 × delta_sec × distance, so it overshoots the target only if a frame
            // lasts longer than about 0.53 s; at 60 fps it covers about 3% of the gap.
            float delta_dis = speed * delta_sec;
            Vector3 newp = oldp + denorm_dir * delta_dis;
            SetPositionImp(newp);

            //dir change
            Vector3 olddir = transform.up;
            // A locked yaw keeps the facing fixed by InitGOCmpUnit, no matter the move direction.
            if (mForbitChangeDir)
            {
                //do nothing.
            } 
            else
            {
                Vector2 tv = Vector2.zero;

                tv.x = olddir.x; tv.y = olddir.y;
                // transform.up is the current facing, because SetDirectionImp points up along the
                // given direction.
                float yaw_old = MathUtil2D.DirToYawLeftHand(tv, 0f);

                tv.x = mLogicDir.x; tv.y = mLogicDir.y;
                float yaw_new = MathUtil2D.DirToYawLeftHand(tv, 0f);

                float yaw_diff = MathUtil2D.NormalizeYaw(yaw_new - yaw_old);
                float mini_speed_sign = 1f;//逆时针

                // Differences above π are treated as clockwise and shifted into the negative
                // range, so the turn takes the shorter way round.
                if (yaw_diff > Mathf.PI)//顺时针
                {
                    mini_speed_sign = -1f;
                    yaw_diff -= 2f * Mathf.PI;
                }
                float abs_yaw_diff = Mathf.Abs(yaw_diff); 
                // Gaps under 0.001 rad are left alone, which avoids jitter around the target yaw.
                if (abs_yaw_diff > 0.001f)
                {
                    // The rate is at least 0.1 rad/s; above MiniAbsSpeed it becomes 0.1 + diff ×
                    // 4.5 / π. For example, a gap of π/2 turns at 2.35 rad/s, while a gap of 0.05
                    // turns at 0.1.
                    float mini_speed = 0.1f * mini_speed_sign;
                    if (abs_yaw_diff > MiniAbsSpeed)
                    {
                        mini_speed = (0.1f + abs_yaw_diff * 4.5f / Mathf.PI) * mini_speed_sign;
                    }

                    float new_yaw = yaw_old + mini_speed * delta_sec;
                    Vector2 nd = MathUtil2D.YawToDirLeftHand(new_yaw);
                    Vector3 nd3 = Vector3.zero;
                    nd3.x = nd.x;
                    nd3.y = nd.y;
                    nd3.z = 0f;
                    SetDirectionImp(nd3); 
                }
            }
            

            // Saved for the consistency checks at the start of the next moving frame.
            mLastViewPosAfterUpdate = transform.localPosition;
            mLastViewDir = denorm_dir;

            // 调试
            if (CyroZa.LogicSingleton<ElnoNia.DebugConfig>.Inst.DiffcultyControlLog)
            {
                // Copies armor and HP into public fields only while the difficulty debug flag is
                // on.
                MyArmor = mUB.armor;
                MyHp = (float)mUB.hp;
            }
        }

        #region Hit Test
        /// <summary>
        /// Scratch fields reused by every HitTestWithOtherUnits call; they hold only the last
        /// call's values.
        /// </summary>
        RaycastHit2D[] hits = null;
        RaycastHit2D hit_item;
        Transform hit_tsf = null;
        Transform hit_tsf_parent = null;
        GOCmpUnit goc_unit = null;
        private bool HitTestWithOtherUnits(Vector3 new_pos)
        {
            hits = null;
            // Gathers every 2D collider the ray hits at the unit's current view position, not only
            // the first.
            hits = Physics2D.RaycastAll(new_pos, Vector3.forward, 2f);
            if(null == hits || hits.Length <= 0)
            {
                return false;
            }

            for(int i = 0, c = hits.Length; i < c; i++)
            {
                hit_item = hits[i];

                hit_tsf = null;
                hit_tsf = hit_item.transform;

                hit_tsf_parent = null;
                hit_tsf_parent = hit_tsf.parent;

                // The collider's parent is treated as the unit root. Hits with no parent, or whose
                // parent has this object's name, are skipped.
                if (null == hit_tsf_parent)
                {
                    continue;
                }
                if (gameObject.name.Equals(hit_tsf_parent.name))
                {
                    continue;
                }
                 
                goc_unit = null;
                goc_unit = hit_tsf_parent.GetComponent<GOCmpUnit>();
                if (null != goc_unit && goc_unit != this)
                {
                    // Only a different camp counts; same-camp overlaps keep the scan going.
                    if(mUB.campIndex != goc_unit.ub.campIndex)
                    { 
                        // Damage is limited to once per CollisionHurtCDSec of real UTC time. Since
                        // mLastHitTime starts at MinValue, the first contact hurts at once;
                        // contacts at 0, 0.5 and 0.8 s deal damage at 0 and 0.8.
                        double sec_from_last_hit = (DateTime.UtcNow - mLastHitTime).TotalSeconds;
                        if (sec_from_last_hit > CollisionHurtCDSec)
                        {
                            mLastHitTime = DateTime.UtcNow;
                            mUB.ChangeHp(-LogicSingleton<GlobalCfg>.Inst.CollisionDamage, EChangeHpCause.Collision, true, 0);
                        }

                        // The flash runs on every contact frame, without the damage cooldown.
                        if(mUB.campInfo.mCampType == EUnitCampType.Player)
                        {
                            UtilTools.SetHitFlashWhite(gameObject, false);
                        }

                        // Stops at the first enemy-camp unit, so overlapping several enemies still
                        // deals one hit.
                        return true;
                    }
                }
            }
            return false;
        }

        public const double CollisionHurtCDSec = 0.7;
        const float mini_block_dis = 0.02f;
        const double FlashRedCDSec = 0.05;
        #endregion 
        #endregion

        #region public method
        public void HandleStartMove()
        {
            if (mIsMoving)// 不是从静止到移动，不用处理
            {
                return;
            }

            // Clears the debug records and cache counters so they cover only this move. The last
            // view position is seeded so the first moving frame does not log a false jump.
            mIsMoving = true;
            mFrameLogList.Clear();
            mDirList.Clear();
            mAvgSpeedList.Clear();
            mLastRecAvgSpeedTime = DateTime.UtcNow;
            mCacheSec = 0f;
            mCacheDistance = 0f;
            mCacheFrameCount = 0;
            mLastViewPosAfterUpdate = transform.localPosition;
        }

        public void HandleStopMove()
        {
            // Only clears the flag; the transform stays where it is, and the logic fields are
            // kept.
            mIsMoving = false;
        }

        public void SetDirectionImp(Vector3 dir)
        {
            if (mForbitChangeDir)
            {
                return;
            }
            // Rotates in the XY plane around +z so that transform.up points along dir.
            transform.localRotation = Quaternion.LookRotation(Vector3.forward, dir);
        }

        public void SetPositionImp(Vector3 pos)
        {
            transform.localPosition = pos;
        }

        [ContextMenu("PrintUnitLog")]
        public void PrintUnitLog()
        {
            mUB.PrintUnitLog(300);
        }

        [ContextMenu("PrintUnitInfo")]
        public void PrintUnitInfo()
        {
            mUB.PrintUnitInfo();
        }

        [ContextMenu("PrintFramLog")]
        public void PrintFramLog()
        {
            PrintFramLog(100);
        }

        /// <summary>
        /// Prints newest first: with 250 entries and a limit of 100, it prints entries 249 down to
        /// 150.
        /// </summary>
        public void PrintFramLog(int max_print_count)
        {
            int cur_p = 0;
            LogHelper.InfoFormat("Print frame log x {0}.", max_print_count);
            for (int i = mFrameLogList.Count - 1; i >= 0; i--)
            {
                LogHelper.Info(mFrameLogList[i]);
                cur_p++;
                if (cur_p >= max_print_count)
                {
                    break;
                }
            }
        }

        [ContextMenu("PrintDirList")]
        public void PrintDirList()
        {
            LogHelper.InfoFormat("Dir list rec x {0}.", mDirList.Count);
            for (int i = 0; i < mDirList.Count; i++)
            {
                float yaw = MathUtil2D.DirToYawLeftHand(mDirList[i].Dir, 0f);
                yaw = MathUtil2D.NormalizeYaw(yaw);
                LogHelper.InfoFormat("Dir : collapse {0}, yaw {1}.", mDirList[i].CollapseCount, yaw);
            }
        }

        [ContextMenu("PrintAvgSpeed")]
        public void PrintAvgSpeed()
        {
            LogHelper.InfoFormat("Avg speed rec x {0}.", mAvgSpeedList.Count);
            for (int i = 0; i < mAvgSpeedList.Count; i++)
            {
                AvgSpeedRec tar = mAvgSpeedList[i];
                // Draws one bar per 0.1 of speed, truncated, so 0.37 prints three bars.
                int show_x = (int)(tar.Speed / ((float)0.1f));
                StringBuilder sb = new StringBuilder();
                for (int j = 0; j < show_x; j++)
                {
                    sb.Append("|");
                }
                string s2 = sb.ToString();
                LogHelper.InfoFormat("Print avg speed :  sec {0:000.0000}, avg spd {1:000.0000}. {2}", tar.Sec, tar.Speed, s2);
            }
        }
        /// <summary>
        /// Reports the Display child's own active flag, not the unit root's.
        /// </summary>
        public bool visible { get { return mDisplay.gameObject.activeSelf; } }
        public void SetVisible(bool v)
        {
            mDisplay.gameObject.SetActive(v);
        }
        public void InitGOCmpUnit(ElnoNia.CmpUnitBase ub, ElnoNia.UnitCfgData cfg,
            uint isid, string prefab_path, UnityEngine.Vector3 lo_face_dir, UnityEngine.Vector3 lo_pos) 
        {
            mUB = ub;
            mUnitCfg = cfg;
            mInSceneId = isid;
            mLogicDir = lo_face_dir;
            mLogicPos = lo_pos;
            // Cleared before the lock check, so a reused object drops an earlier lock, and so that
            // SetDirectionImp is not blocked below.
            mForbitChangeDir = false;
            mIsPlayerUnit = cfg.CampType == EUnitCampType.Player;

            // A non-negative LockYawAngleOfView sets the facing once and then forbids changes. The
            // flag must be set after SetDirectionImp, or that call would be ignored.
            if (mUnitCfg.LockYawAngleOfView >= dfloat.zero)
            {
                float lock_dir_angle = (float)mUnitCfg.LockYawAngleOfView;
                Vector3 lock_dir = (Vector3)MathUtil2D.AngleToDirLeftHand(lock_dir_angle);
                SetDirectionImp(lock_dir);
                mForbitChangeDir = true;
            } 
        } 

        /// <summary>
        /// Pool hooks: reuse enables the component and activates the object; reclaim reverses both,
        /// which also stops Update.
        /// </summary>
        public void PreUseImp()
        {
            this.enabled = true;
            UtilTools.SetActiveSafe(gameObject, true);
        }

        public void PreReclaimImp()
        {
            this.enabled = false;
            UtilTools.SetActiveSafe(gameObject, false);
        }
        #endregion
    }
}
