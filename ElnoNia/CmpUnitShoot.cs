/*
 * Handles a unit's firing. An optional auto-fire timer asks the game board for permission and
 * calls Shoot, which either counts a bullet resolved in the logic layer or launches a pooled
 * bullet object, then reports the shot to the board. Each update with counted bullets pending
 * resolves at most one hit. It reuses the last target while that target is alive, otherwise picks
 * one by level-weighted random choice, and on a 30% roll swaps to a random live enemy. Damage is
 * applied locally for targets below the board's level threshold and requested from the server
 * otherwise.
 */
using System.Collections.Generic;
using IntMath;
using CyroZa;
using System;
using JALNEDOR;

namespace ElnoNia {
    /// <summary>
    /// One parsed entry of the AutoSelTargetRateList setting.
    /// </summary>
    public class LevelToRateCfg {
        public int UnitLevel;
        public double SelRate;
    }

    public class CmpUnitShoot : ObjCmp {
        
        CmpTransform mTsf;
        CmpUnitBase mUB;

        /// <summary>
        /// Refreshed every update from FireIntervalSec; the default of 0.2 seconds gives 200 ms.
        /// </summary>
        long mFireIntervalMS = 250;
        /// <summary>
        /// The countdown starts at zero, so the first update with auto fire on shoots at once.
        /// </summary>
        long mAutoFireCDMS = 0;
        bool mAutoFire = false;
        public bool autoFire {
            get {
                return mAutoFire;
            }
        }
        public void SetAutoFire(bool v) {
            mAutoFire = v;
        }

        ulong mLastTargetId = 0UL;

        /// <summary>
        /// Bullets fired in logic-layer mode that have not hit yet.
        /// </summary>
        int mLogicFlyingBullet = 0;

        DateTime mLastPrintTime = DateTime.MinValue;

        RandomNumber mRand = new RandomNumber(0);

        List<LevelToRateCfg> mLevelToRateCfgList = new List<LevelToRateCfg>();
        /// <summary>
        /// Each configured level is repeated by its weight, so a uniform draw from this list is a
        /// weighted level draw.
        /// </summary>
        List<int> mUnitLevelList = new List<int>();

        List<CmpUnitBase> tempTargetList = new List<CmpUnitBase>();
        List<CmpUnitBase> mTempTargetList = new List<CmpUnitBase>();

        public CmpUnitShoot(LogicObj obj)
             : base(obj) { }

        public override void OnAttach(ILogicObjFactory factory) { }
        public override void OnStart() {
            mTsf = Obj.GetCmp<CmpTransform>();
            mUB = Obj.GetCmp<CmpUnitBase>();
        }
        public override void OnUpdateMS(Int64 ElapseMS) {
            if (mTsf.SceneBase == null)
                return;
            CmpGameBoardAirBattle gb = mTsf.SceneBase.board;
            mFireIntervalMS = (Int64)(gb.clientGlobalCopy.VarGetDouble("FireIntervalSec", 0.2) * 1000);
            if (mAutoFire) {
                // On expiry the countdown resets to the full interval and drops any overshoot:
                // with 200 ms and 33 ms ticks, shots come every seventh tick.
                mAutoFireCDMS -= ElapseMS;
                if (mAutoFireCDMS <= 0) {
                    mAutoFireCDMS = mFireIntervalMS;
                    // A zero result from ReqFirePermission allows the shot. Any other result goes
                    // to the not-enough-gold handler and still restarts the countdown.
                    if (gb.ReqFirePermission() == 0) {
                        Shoot(DVector3.up);
                    } else {
                        gb.Handle_NoEnoughGoldToFire();
                    }
                }
            }

            if (mLogicFlyingBullet > 0) {
                var scene = mTsf.SceneBase;
                var cur_board = scene.board;
                CmpUnitBase tar_unit = null;
                {
                    // The last target is reused if its object still exists and is not dead,
                    // without the active and camp checks applied below.
                    LogicObj tar_obj = LogicObj.FindObjById(mLastTargetId);
                    if (tar_obj != null) {
                        tar_unit = tar_obj.GetCmp<CmpUnitBase>();
                        if (tar_unit.IsUnitDead())
                            tar_unit = null;
                    }
                }

                mTempTargetList.Clear();
                // Live, active enemy-camp units form the candidate list for both the weighted pick
                // and the random swap.
                var found = scene.CollectObj("", EUnitType.Enemy);
                for (int i = 0; i < found.Count; ++i) {
                    var orgi = found[i].GetCmp<CmpUnitBase>();
                    if (orgi != null && orgi.Obj.active && orgi.campInfo.mCampType == EUnitCampType.Enemy && (orgi.IsUnitDead() == false)) {
                        mTempTargetList.Add(orgi);
                    }
                }

                if (tar_unit == null) {
                    if (mTempTargetList.Count > 0) {
                        tar_unit = SelectTarget(cur_board, mTempTargetList);
                    }
                }


                if (tar_unit != null) {
                    // A roll below 30 swaps to the candidate at roll modulo count, e.g. roll 17
                    // with 5 candidates picks index 2.
                    int randNum = mRand.Next() % 100;
                    if (randNum < 30) {
                        if (mTempTargetList.Count > 0) {
                            int tempIndex = randNum % mTempTargetList.Count;
                            tar_unit = mTempTargetList[tempIndex];
                        }
                    }
                }


                if (tar_unit != null) {
                    // hit here
                    var target_pos = tar_unit.Obj.GetCmp<CmpTransform>().Pos;
                    // One bullet is resolved per update: the view draws it toward the target, the
                    // board's hit counter rises, and the target's level decides between local
                    // damage and a server hit request.
                    Obj.View.OnLogicEvent((int)EGameEvent.CreateBullet, target_pos, tar_unit);
                    dfloat harm = LogicSingleton<GlobalCfg>.Inst.PlayerBulletDamage;
                    cur_board.sUnitGetHitCount++;
                    // 只有特定低等级的怪物可以使用本地扣血,高等级的怪物都要走 服务器伤害的逻辑
                    if (tar_unit.unitCfgData.Level < cur_board.GetMiniUnitLevelToReqHitDown())
                        tar_unit.ChangeHp(-harm, EChangeHpCause.BulletHit, true, 0);
                    else
                        cur_board.ReqHitDownUnitBySrv(tar_unit, EChangeHpCause.BulletHit);
                    mLogicFlyingBullet--;
                    mLastTargetId = tar_unit.Obj.Id;
                    if (LogicSingleton<DebugConfig>.Inst.HitLog)
                        LogHelper.InfoFormat("Unit Shoot : In logic layer. Cur flying bullet {0}. Hit unit '{1}', '{2}', hp {3}.  <==  <==", mLogicFlyingBullet, mLastTargetId, tar_unit.unitCfgData.dataId, tar_unit.hp);
                }
            }

            // debug info
            if (mUB.campInfo.mCampType == EUnitCampType.Player) {
                DateTime now_t = DateTime.Now;
                if ((now_t - mLastPrintTime).TotalSeconds > 3) {
                    mLastPrintTime = now_t;
                }
            }
        }
        public override void PreDestroy(String reason = "") { }
        public override void OnLogicEvent(Int32 event_id, params object[] args) { }


        // 读取敌人掉落配置 记录敌人等级与权重比例,用于之后的随机权重判断
        private void ReadLevelToRateCfgList(CmpGameBoardAirBattle gb) {
            // Parses entries of the form level,rate separated by '|'. Each entry adds 100 × rate
            // copies of its level, truncated, so '1,0.5|3,0.25' gives 50 ones and 25 threes, and
            // level 1 is drawn two times in three. An entry that fails to parse is logged and adds
            // nothing.
            mLevelToRateCfgList.Clear();
            mUnitLevelList.Clear();
            string cfgStr = gb.clientGlobalCopy.VarGetStr("AutoSelTargetRateList", "");
            double normalBaseValue = 100;
            string[] allLevelInfos = cfgStr.Split('|');
            for (int i = 0; i < allLevelInfos.Length; i++) {
                try {
                    string[] levelInfo = allLevelInfos[i].Split(',');
                    LevelToRateCfg cfg = new LevelToRateCfg();
                    cfg.UnitLevel = Int32.Parse(levelInfo[0]);
                    cfg.SelRate = Double.Parse(levelInfo[1]);
                    mLevelToRateCfgList.Add(cfg);
                    int addCount = (int)(normalBaseValue * cfg.SelRate);
                    for (int j = 0; j < addCount; j++) {
                        mUnitLevelList.Add(cfg.UnitLevel);
                    }

                } catch (Exception e) {
                    LogHelper.ErrorFormat("Exp399105 " + e.ToString());
                }
            }
        }


        /// <summary>
        /// Uniform index into the weighted list; returns 0 when the list is empty.
        /// </summary>
        public Int32 RandSelTargetLevel(CmpGameBoardAirBattle gb) {
            if (mUnitLevelList.Count == 0)
                return 0;
            int randNum = gb.random.Next() % mUnitLevelList.Count;
            return mUnitLevelList[randNum];
        }


        /// <summary>
        /// The table is loaded on first use and reloaded while it stays empty. Candidates whose
        /// config level is at least the drawn level are kept, and one is chosen with gb.random. If
        /// none qualify, the pick comes from mTempTargetList, which OnUpdateMS fills.
        /// </summary>
        public CmpUnitBase SelectTarget(CmpGameBoardAirBattle gb, List<CmpUnitBase> TargetList) {
            if (mLevelToRateCfgList.Count == 0) {
                ReadLevelToRateCfgList(gb);
            }

            int sltLevel = RandSelTargetLevel(gb);

            // 找到一个敌人等级与权重, 提取出所有等级比这个随机等级高的敌人, 在去随机一个
            tempTargetList.Clear();
            for (int i = 0; i < TargetList.Count; i++) {
                if (TargetList[i].unitCfgData.Level >= sltLevel) {
                    tempTargetList.Add(TargetList[i]);
                }
            }

            if (tempTargetList.Count >= 1) {
                int index = gb.random.Next(tempTargetList.Count - 1);
                return tempTargetList[index];
            } else {
                int index = gb.random.Next() % mTempTargetList.Count;
                return mTempTargetList[index];
            }
        }

        public bool SwitchAutoFire() {
            mAutoFire = !mAutoFire;
            return mAutoFire;
        }
        /// <summary>
        /// In logic-layer mode, only the pending count grows, and OnUpdateMS resolves the hit
        /// later. Otherwise a bullet is created only when the pool reports objects; it is placed at
        /// the shooter, aimed along dir, and given the global speed and damage and the shooter's
        /// cloned camp info. Handle_Fire is reached in both modes, even with an empty pool; only a
        /// failed Create returns before it.
        /// </summary>
        public void Shoot(DVector3 dir, bool print = false) {
            var scene = mTsf.SceneBase;
            var gb = scene.board;
            if (gb.calBulletMoveInLogicLayer) {
                mLogicFlyingBullet++;
                if (LogicSingleton<DebugConfig>.Inst.HitLog)
                    LogHelper.InfoFormat("Unit Shoot : In logic layer. Cur flying bullet {0}.  <==  <==  <==  <==  <==  <==  <==  <==  <==  <==  <==  <==", mLogicFlyingBullet);
            } else {
                var pool = gb.bulletPoolGroup.GetPool(gb.GetBulletCfgId());
                if (pool.objCount > 0) {
                    var bullet = gb.bulletPoolGroup.Create(gb.GetBulletCfgId());
                    if (bullet == null) {
                        LogHelper.ErrorFormat("Exp38910036 Create bullet failed ! ");
                        return;
                    }
                    var bullet_tsf = bullet.Obj.GetCmp<CmpTransform>();
                    bullet.mPrint = print;
                    bullet_tsf.SetPos(mTsf.Pos, true, 0);
                    bullet_tsf.SetDir(dir, true);
                    dfloat bullet_speed = LogicSingleton<GlobalCfg>.Inst.PlayerBulletSpeed;
                    bullet.mDamage = LogicSingleton<GlobalCfg>.Inst.PlayerBulletDamage;
                    bullet.mCampInfo = mUB.campInfo.Clone();
                    bullet.StartMove(dir, bullet_speed);
                } else {
                    LogHelper.InfoFormat("Unit Shoot : Too many flying bullets. Ignore create here.");
                }
            }
            gb.Handle_Fire(this);
        }
    }
}
