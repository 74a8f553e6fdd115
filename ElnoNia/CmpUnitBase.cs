/*
 * Keeps the per-unit state of a board game unit: configuration, camp, hit points, armor, prefab
 * skins, a behaviour tree and an FSM. OnStart must load the configuration before InitUnit runs,
 * because InitUnit reads the unit type to build the AI, and OnUpdateMS reads the camp info that
 * InitUnit sets. Each tick, OnUpdateMS advances working time, player self-cure, the behaviour tree
 * and the FSM, in that order. ChangeHp is the central damage path: it consumes armor, may roll a
 * one-shot kill for neutral units, clamps hp, notifies the view and, on death, settles drops and
 * returns the unit to the board's pool. InitPreUse, PreReclaim and Revive serve that pool cycle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroZa;
using IntMath;
using VectorI2 = UnityEngine.Vector2Int;

namespace ElnoNia
{
    public class CmpUnitBase : ObjCmp, IObjInPoolEx, IDisposable
    {
        #region base

        /// <summary>
        /// Set by InitUnit. hpMaxBase and ChangeHp read the room level from it, so neither can run
        /// before InitUnit.
        /// </summary>
        private CmpGameBoardAirBattle mBoard;
        /// <summary>
        /// Filled in OnStart and, failing that, lazily by the tsf property.
        /// </summary>
        private CmpTransform mTsf;
        /// <summary>
        /// Holds the shared sDummyCampInfo (index -1, Neutral) from InitUnit until SetCampInfo
        /// assigns the real camp.
        /// </summary>
        private CampInfo mUnitCampInfo;
        private ulong mOwnerId;
        private UnitFSM mUnitFSM;
        private dfloat mMiniAttackRange;
        private dfloat mBestAttackRange;
        private dfloat mMaxAttackRange;
        /// <summary>
        /// Skin prefab paths. mCurPrefabIndex selects one, so curPrefab needs a non-empty list and
        /// an index within it.
        /// </summary>
        List<string> mPrefabList = new List<string>();
        int mCurPrefabIndex = 0;
        /// <summary>
        /// Starts at 0.3 and is exposed through hitRadius. MakeAABBRect uses the configuration's
        /// HitRadius instead of this field.
        /// </summary>
        dfloat mHitRadius = dfloat.f0_3;
        private int mUnitRandomSeed;
        private UnitCfgData mCfgData;
        private dfloat mDamageBase;
        private AIBehavioursTree mBT;

        private dfloat mOutputDamage;

        /// <summary>
        /// Bit flags for ChangeHp's option argument and may be OR-ed together. ChangeHpByServer
        /// forces a kill: it wipes armor, sets change to minus the current hp and skips the
        /// below-one guard. ChangeHpByBomberUnit only changes the death log line.
        /// </summary>
        public const int ChangeHpByServer = 1;
        public const int ChangeHpByBomberUnit = 2;
        /// <summary>
        /// Converts coupons to gold-valued income points and back. For example, DropCoupon 2 at
        /// betMultiple 10 counts as 2*18*10 = 360 points, and 360/18 = 20 coupons are paid out.
        /// </summary>
        const long COUPON_TO_GOLD = 18;

        /// <summary>
        /// mWorkingMS accumulates in OnUpdateMS and is zeroed by InitPreUse. InitPreUse also sets
        /// the target to 999999000 ms, and SetTargetWorkingMS replaces it.
        /// </summary>
        public long workingMS { get { return mWorkingMS; } }
        public long targetWorkingMS { get { return mTargetWorkingMS; } }
        long mWorkingMS;
        long mTargetWorkingMS;
        public void SetTargetWorkingMS(long v)
        {
            mTargetWorkingMS = v;
        }
        #endregion
        #region common cotent

        /// <summary>
        /// Cached by GetCmpSceneBase. TryTurnUp refuses to run while this is still null.
        /// </summary>
        CmpSceneBase mCmpSceneBase;
        public CmpTransform tsf
        {
            get
            {
                if (null == mTsf)
                    mTsf = Obj.GetCmp<CmpTransform>();
                return mTsf;
            }
        }

        public UnitFSM unitFSM
        {
            get { return mUnitFSM; }
        }

        public UnitCfgData unitCfgData
        {
            get { return mCfgData; }
        }

        /// <summary>
        /// Configured speed times the debug scale. Needs mCfgData to be loaded.
        /// </summary>
        public dfloat GetMoveSpeed()
        {
            return mCfgData.MoveSpeed * DebugConfig.Inst.MoveSpeedScale;
        }

        public List<string> prefabList { get { return mPrefabList; } }
        /// <summary>
        /// Copies the entries, so later changes to the caller's list do not reach this unit.
        /// mCurPrefabIndex is left unchanged and must still fit the new list.
        /// </summary>
        public void SetPrefabList(List<string> list)
        {
            mPrefabList.Clear();
            mPrefabList.AddRange(list);
        }
        public string curPrefab
        {
            get
            {
                return mPrefabList[mCurPrefabIndex];
            }
        }

        public dfloat hitRadius
        {
            get { return mHitRadius; }
        }

        /// <summary>
        /// -1 when no camp info is set. The dummy camp from InitUnit also reports -1.
        /// </summary>
        public int campIndex
        {
            get
            {
                if (null != mUnitCampInfo)
                    return mUnitCampInfo.campIndex;
                return -1;
            }
        }

        public ulong ownerId
        {
            get { return this.mOwnerId; }
        }
        public CampInfo campInfo { get { return this.mUnitCampInfo; } }

        public VectorI2 CarpetSize
        {
            get
            {
                return mCfgData.CarpetSize;
            }
        }
        public VectorI2 CollisionGridSize
        {
            get { return mCfgData.CollisionSize; }
        }
        public dfloat MiniAttackRange { get { return mMiniAttackRange; } }
        public dfloat BestAttackRange { get { return mBestAttackRange; } }
        public dfloat MaxAttackRange { get { return mMaxAttackRange; } }

        /// <summary>
        /// Reports None until OnStart has loaded the configuration.
        /// </summary>
        public EUnitType unitType
        {
            get
            {
                if (null != mCfgData)
                    return mCfgData.UnitType;
                return EUnitType.None;
            }
        }

        public bool IsDizzy { get { return mIsDizzy; } }

        public ulong lastAttackTargetId { get { return mLastAttackTargetId; } }
        public void SetLastAttackTargetId(ulong v)
        {
            mLastAttackTargetId = v;
        }

        #endregion

        /// <summary>
        /// Swaps camps 0 and 1. Traced: 0 gives 1, 1 gives 0, and -1 gives 0.
        /// </summary>
        public static int GetOppositeCamp(int camp)
        {
            return (camp + 1) % 2;
        }

        bool mIsDizzy = false;

        int mHitMeCount = 0;
        long mArmor = 0;
        dfloat mHp = 0;
        dfloat mHpMax = 1;
        dfloat mAmplifyDamageValue = 0;
        dfloat mAmplifyDamageRate = 0;


        /// <summary>
        /// Handed to the behaviour tree when InitUnit builds it. Because the tree is built only
        /// once, the same database stays with a pooled unit across reuses.
        /// </summary>
        AIBTDatabase mAIDB = new AIBTDatabase();
        ulong mLastAttackTargetId = 0;
        ulong mLastKillTargetId = 0;
        List<string> mUnitLogList = new List<string>();
        public CmpUnitBase(LogicObj obj) : base(obj) { }
        public override void OnAttach(ILogicObjFactory factory)
        {
        }

        FSMMachine mUnitState = new FSMMachine();

        // Execute self info 
        public override void OnStart()
        {
            // A failed configuration lookup is only logged. Every member that reads mCfgData needs
            // it non-null afterwards.
            mTsf = Obj.GetCmp<CmpTransform>();

            mCfgData = CfgMgr<UnitCfgData>.GetCfgData(this.Obj.CfgId);
            if (null == mCfgData)
                LogHelper.ErrorFormat("Exp38209011 Get cfg failed ! '{0}'.", Obj.CfgId);
        }

        public override void PreDestroy(string reason = "")
        {
            // Closes the behaviour tree only if InitUnit created one.
            if (null != mBT)
                mBT.Close();
        }

        int mAdjustHpCount = 0;
        /// <summary>
        /// Cleared by InitPreUse, together with mAdjustHpCount and mFindPathCount, whenever the
        /// pool hands the unit out again.
        /// </summary>
        public bool mReqReclaim = false;

        public int mFindPathCount = 0;

        public override void OnUpdateMS(long ElapseMS)
        {
            // Dereferences mUnitCampInfo, so InitUnit must have run; the dummy camp it sets is
            // never Player1.
            mWorkingMS += ElapseMS;

            // 己方单位的自动回血
            if (mUnitCampInfo.mCampType == EUnitCampType.Player1)
            {
                // Countdown that restarts at the interval, so any overshoot is dropped. It starts
                // at 0, so the first tick cures at once. With 33 ms ticks and a 1000 ms interval,
                // the 31st tick reaches -23 and cures, which is about every 1023 ms.
                mSelfCureCDMS -= ElapseMS;
                if (mSelfCureCDMS <= 0)
                {
                    mSelfCureCDMS = mSelfCureIntervalMS;
                    // Goes through the full ChangeHp path. A zero cure amount returns ErrorParam,
                    // and under the WeekActivity rule a Player1 unit gets no change.
                    ChangeHp(GlobalCfg.Inst.PlayerSelfCurePerSec, EChangeHpCause.Cure);
                }
            }


            // This debug switch stops only the behaviour tree. The FSM below still ticks.
            if (!DebugConfig.Inst.NoUnitAI)
            {
                if (null != mBT)
                    mBT.UpdateMS(ElapseMS);
            }

            if (null != mUnitFSM)
                mUnitFSM.TickMachine(ElapseMS);
        }

        public override void OnLogicEvent(int event_id, params object[] args)
        {
        }

        #region ObjInPool

        public void Dispose()
        {

        }

        public string GetUniqueKey()
        {
            // Units are pooled per configuration dataId.
            return unitCfgData.dataId;
        }
        public void InitPreUse(string prefab_path, object pool)
        {
            // Reactivates the object, then restores full hp and zeroes armor, hit count, per-use
            // counters and working time. The log line reads mTsf, which OnStart fills.
            Obj.SetActive(true);
            ResetHp();
            mAdjustHpCount = 0;
            mReqReclaim = false;
            mFindPathCount = 0;
            mWorkingMS = 0;
            mTargetWorkingMS = 999999000L;
            if (DebugConfig.Inst.AppendUnitLog)
                AppendUnitLog("Unit Base : Init pre use, {0} - '{1}'. hp {2} / {3}.", mTsf.InSceneId, mTsf.Obj.CfgId, hp, hpMax);
        }

        public void PreReclaim()
        {
            // Deactivates first, then lets the move component, if any, clean up before the unit is
            // reclaimed.
            Obj.SetActive(false);
            CmpUnitMove cmpMove = Obj.GetCmp<CmpUnitMove>();
            if (null != cmpMove)
                cmpMove.PreReclaimImp();
        }

        public void Revive()
        {
            // Uses ResetHp, so armor and hit count are cleared along with refilling hp.
            ResetHp();
        }
        #endregion

        #region unit config

        /// <summary>
        /// Requires OnStart's configuration. It resets camp to the dummy and owner to 0, so
        /// SetCampInfo must follow to give the unit a real camp. A new FSM with only the idle state
        /// is built on every call. The behaviour tree is built and started only when none exists,
        /// so pooled units keep theirs. Always returns Success.
        /// </summary>
        public int InitUnit(CmpGameBoardAirBattle board)
        {
            mBoard = board;

            mUnitCampInfo = sDummyCampInfo;
            mOwnerId = 0;

            ResetHp(false);

            VectorI2 pos = Obj.GetCmp<CmpTransform>().BottomLeftGrid;

            mUnitFSM = new UnitFSM(0, Obj);
            mUnitFSM.AddState(new ArmyStateIdle("StateIdle", mUnitFSM, this));
            mUnitFSM.SetDefaultState("StateIdle");

            if (null == mBT)
            {
                // The tree name joins unit type and object id, for example "Normal_42".
                mBT = new AIBehavioursTree(Obj, mAIDB, mCfgData.UnitType.ToString() + "_" + Obj.Id.ToString());
                var cmpMove = Obj.GetCmp<CmpUnitMove>();
                
                if (mCfgData.UnitType == EUnitType.Normal)
                {
                    InitAI_Army();
                }
                else if (mCfgData.UnitType == EUnitType.Building)
                {
                    // Buildings must carry a CmpUnitMove, because it is disabled here without a
                    // null check.
                    cmpMove.SetEnable(false);
                    InitAI_Building();
                }

                StartAIBehavioursTree();

            }

            return (int)ECreateUnitRet.Success;
        }

        public void SetCampInfo(CampInfo ci)
        {
            this.mUnitCampInfo = ci;
            // ci must be non-null. The owner id is copied from the camp info.
            this.mOwnerId = ci.mOwnerId;
        }

        private void StartAIBehavioursTree()
        {
            // Returns if the tree is already running, so repeated calls do not reactivate it.
            if (mBT.IsRunning)
                return;
            
            mBT.ActivateBTTree();
            mBT.SetIsRunning(true);
        }

        void InitAI_Army()
        {
            // A random selector over two sequences with opposite preconditions. While
            // Precondition_DoNotNeedReclaim holds, the unit finds a path and then watches its
            // movement. While Precondition_NeedReclaim holds, the unit is reclaimed.
            var selectorNode = mBT.SetRoot(new AIBTNodeControlSelect(mBT, null, 0, true, AIBTNodeControlSelect.AISelectMode.Random));

            // wait move
            var _1 = selectorNode.AddChild(new AIBTNodeControlSequence(mBT, new Precondition_DoNotNeedReclaim(this.Obj)));
            _1.AddChild(new Action_FindNewPath(mBT, null, 0));
            _1.AddChild(new Action_WatchMove(mBT, null, 0));

            var _2 = selectorNode.AddChild(new AIBTNodeControlSequence(mBT, new Precondition_NeedReclaim(this.Obj)));
            _2.AddChild(new Action_ReclaimUnit(mBT, null, 0));
        }

        void InitAI_Building()
        {
            // Buildings get a root selector with no children.
            var selectorNode = mBT.SetRoot(new AIBTNodeControlSelect(mBT, null, 0, true, AIBTNodeControlSelect.AISelectMode.Random));
        }
        #endregion

        #region record info
        public void AppendUnitLog(string s)
        {
            // Does nothing unless unit logging is enabled in DebugConfig.
            if (false == DebugConfig.Inst.AppendUnitLog)
                return;
            if (DebugConfig.Inst.PrintUnitLog)
                LogHelper.Info(s);
            mUnitLogList.Add(s);

            // Once the list passes 800 entries it drops the oldest five. Traced: 801 entries
            // become 796, so the list stays between 796 and 801.
            if (mUnitLogList.Count > 800)
            {
                mUnitLogList.RemoveRange(0, 5);
            }
        }

        public void AppendUnitLog(string format, params object[] args)
        {
            if (false == DebugConfig.Inst.AppendUnitLog)
                return;

            // Prefixes the object's tick count, for example "1200 | message".
            string s = string.Concat(Obj.TickCount.ToString(), " | ", string.Format(format, args));

            AppendUnitLog(s);
        }
        public void PrintUnitLog(int max_count)
        {
            if (mUnitLogList.Count == 0)
            {
                LogHelper.Info("No unit log.");
                return;
            }
            // Prints only the newest max_count entries. With 10 entries and max 3, indices 7 to 9
            // are printed. A larger max starts at 0, and a zero or negative max prints nothing.
            int start = mUnitLogList.Count - max_count;
            if (start < 0)
                start = 0;

            for (int i = start; i < mUnitLogList.Count; i++)
            {
                LogHelper.Info(mUnitLogList[i]);
            }
        }

        public void PrintUnitInfo()
        {
            // Needs both mCfgData and mTsf to be set.
            LogHelper.InfoFormat("Cfg '{0}', hp {1} / {2}. InSceneId {3}. oid {4}, active {5}.", mCfgData.ToString(), hp, hpMax, mTsf.InSceneId, Obj.Id, Obj.active);
        }
        #endregion
        //获得单位的中心坐标，在二维空间
        public DVector2 GetCenterPosV2()
        {
            // Drops z and keeps the transform's x and y.
            DVector3 pos = Obj.GetCmp<CmpTransform>().Pos;
            return new DVector2(pos.x, pos.y);
        }

        //获得AABB的矩形范围，在二维空间
        public FRect MakeAABBRect(dfloat edge_add)
        {
            // Calling GetCmpSceneBase here fills the mCmpSceneBase cache that TryTurnUp checks.
            FRect rect = default(FRect); CmpSceneBase csb = GetCmpSceneBase();
            DVector3 pos = Obj.GetCmp<CmpTransform>().Pos;
            dfloat x = pos.x, y = pos.y, hit_radius = mCfgData.HitRadius;

            // A square of side twice the configured HitRadius centred on the unit. For position
            // (5,3) and radius 0.5, it spans (4.5,2.5) to (5.5,3.5).
            rect.Set(x - hit_radius, y - hit_radius, x + hit_radius, y + hit_radius);
            return rect;
        }


        #region player's card

        public int hitMeCount { get { return mHitMeCount; } }

        /// <summary>
        /// 护盾次数。
        /// </summary>
        public long armor { get { return mArmor; } }

        /// <summary>
        /// Any hp of zero or below counts as dead.
        /// </summary>
        public bool IsUnitDead()
        {
            if (mHp <= 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 当前血量。
        /// </summary>
        public dfloat hp { get { return mHp; } }

        /// <summary>
        /// 当前最大血量限制。受等级影响。
        /// </summary>
        public dfloat hpMax { get { return mHpMax; } }

        public dfloat hpMaxBase
        {
            get
            {
                // Starts from the configured level and takes the room configuration's UnitLevel
                // instead when one exists above 0. Traced: level 3, room level 5 and ratio 100
                // give 500. Needs mBoard from InitUnit.
                int unitLevel = mCfgData.Level;
                var roomUnitCfg = mBoard.roomUnitCfgMgr.Get(mBoard.roomLevel, unitCfgData.dataId);
                if (roomUnitCfg != null && roomUnitCfg.UnitLevel > 0)
                {
                    unitLevel = roomUnitCfg.UnitLevel;
                }
                return unitLevel * GlobalCfg.Inst.UnitLevelToHpRatio;
            }
        }

        public dfloat CalHpMax(bool random_float = true)
        {
            dfloat hp_max = hpMaxBase;
            // A zero or negative base becomes 1, so hpMax is never below one.
            if (hp_max <= dfloat.zero)
            {
                hp_max = dfloat.one;
            }

            return hp_max;
        }

        /// <summary>
        /// 重置血量限制与当前血量。
        /// </summary>
        public void ResetHp(bool random_float = true)
        {
            // Resetting hp also clears armor charges and the hit counter.
            mArmor = 0;
            mHitMeCount = 0;

            mHpMax = CalHpMax(random_float);
            mHp = mHpMax;
            if (DebugConfig.Inst.UnitHpLog)
                LogHelper.InfoFormat("Unit reset hp : {0}. '{1}', lvl {2}, armor {3}. Hp {4}.  -------------------------  ", Obj.Id, unitCfgData.dataId, unitCfgData.Level, armor, hp);

        }

        /// <summary>
        /// 直接设置当前血量。
        /// </summary>
        public void SetHp(dfloat v)
        {
            // Sets hp directly, with no clamping and no death handling. It still logs the event
            // and refreshes the view.
            mHp = v;
            LogHelper.AddEventLog("Set hp : self {0}, '{1}', hp {2}.", tsf.InSceneId, Obj.CfgId, mHp);
            Obj.View.OnLogicEvent((int)EGameEvent.UpdateHp, mHp, hpMax);
        }



        /// <summary>
        /// 调整血量。change 为负时扣血。
        /// </summary>
        /// <param name="change"></param>
        /// <returns></returns>
        public int ChangeHp(dfloat change, EChangeHpCause cause, bool allow_drop = true, int option = (int)0)
        {
            // A zero change is rejected before any other check.
            if (change == dfloat.zero)
                return (int)ECreateUnitRet.ErrorParam;

            // Under the WeekActivity rule, Player1 units and units that drop coupons ignore every
            // hp change and return their own codes. campInfo must be non-null here.
            if (change != dfloat.zero && null != tsf && null != tsf.SceneBase && null != tsf.SceneBase.board && (int)tsf.SceneBase.board.gameRule == (int)EGameRule.WeekActivity)
            {
                if (campInfo.mCampType == EUnitCampType.Player1)
                    return (int)ECreateUnitRet.PlayerInWeekActivity;
                else if (unitCfgData.DropCoupon != 0)
                    return (int)ECreateUnitRet.DropCouponUnitInWeekActivity;
            }

            if (null == tsf)
            {
                LogHelper.ErrorFormat("Exp3829092 tsf is null ! '{0}'.", unitCfgData.dataId);
                return (int)EMaterialRet.TSF_IS_NULL;
            }
            if (null == tsf.SceneBase)
            {
                LogHelper.ErrorFormat("Exp3829093 scene base is null !'{0}'.", unitCfgData.dataId);
                return (int)EMaterialRet.SceneBase_IS_NULL;
            }
            var board = tsf.SceneBase.board;
            if (null == board)
                return (int)EMaterialRet.PWBoard_IS_NULL;


            double difficulty = (double)board.difficulty;
            if (difficulty < 0.001)
                difficulty = 0.001;

            long regPayMultiple = board.betMultiple;

            long realMulti = (long)(regPayMultiple / difficulty);

            // Armor snapshot. The one-shot roll below runs only when this is zero or less.
            long __armor = armor;
            // Both flags are read from the same option, so an option of 3 sets both.
            bool isOptionOnlyCD = ((int)ChangeHpByServer & option) != 0;
            bool isOptionBomber = ((int)ChangeHpByBomberUnit & option) != 0;
            
            // Only damaging bullet hits count toward mHitMeCount. The server option wipes all
            // armor. Otherwise one armor charge absorbs the whole hit, refreshes the view with
            // unchanged hp and returns Armor. Traced: with armor 2, the first two bullets are
            // absorbed and the third deals damage.
            if (EChangeHpCause.BulletHit == cause)
            {
                if (change < dfloat.zero)
                {

                    mHitMeCount += 1;

                    if (isOptionOnlyCD)
                    {
                        mArmor = 0;
                    }
                    else
                    {
                        if (armor > 0)
                        {
                            mArmor--;

                            Obj.View.OnLogicEvent((int)EGameEvent.UpdateHp, mHp, hpMax, cause);
                            return (int)ECreateUnitRet.Armor;
                        }
                    }
                }
            }

            dfloat last_hp = mHp;
            // Drop worth in gold-valued points. For example, DropGold 5 at betMultiple 10 gives
            // 50.
            long last_gold_drop = unitCfgData.DropGold * board.betMultiple;
            long last_coupon_drop = unitCfgData.DropCoupon * COUPON_TO_GOLD * board.betMultiple;

            bool drop_hit = false;

            bool canDropHit = false;
            // A kill may pay out only for L2 types below Robot, and only if gold plus coupon worth
            // fits the board's combined income points. Traced: 50 + 360 = 410 against a budget of
            // 500 gives true.
            if (unitCfgData.UnitL2Type < EUnitL2Type.Robot)
            {
                canDropHit = last_gold_drop + last_coupon_drop <= board.goldIP + board.couponIP;
            }
            else
            {
                canDropHit = false;
            }

            // The inverse of difficulty, for example 0.5 gives 2. A non-positive difficulty leaves
            // it at 1.
            double hundred = 1.0;
            if (board.difficulty > dfloat.zero)
                hundred = 1.0 / (double)board.difficulty;

            double level = unitCfgData.Level;

            // Per-shot kill chance scaled by the inverse difficulty and divided by unit level. For
            // example, 0.02 * 2 / 4 = 0.01.
            double unitOneShootDownChance = (double)GlobalCfg.Inst.UnitOneShootDownChance * hundred / level;

            double boostExRate = 1.0;
            // The server option bypasses the roll and kills outright. Otherwise boost comes from
            // client variables: BoostExRateInDrawoff (default 1) below difficulty 1,
            // BoostExRateInSuck (default 0.2) at or above it, and 0 when no payout fits, which
            // disables the roll.
            if (isOptionOnlyCD)
            {
                drop_hit = true;
            }
            else
            {
                if (canDropHit)
                {
                    if (board.difficulty < dfloat.f1)
                    {
                        boostExRate = board.clientGlobalCopy.VarGetDouble("BoostExRateInDrawoff", 1);
                    }
                    else
                    {
                        boostExRate = board.clientGlobalCopy.VarGetDouble("BoostExRateInSuck", 0.2);
                    }
                }
                else
                {
                    boostExRate = 0;
                }

            }

            // WeekActivity forces payout eligibility and a boost of 2. Units blocked at the top of
            // the method never reach this point.
            if ((int)tsf.SceneBase.board.gameRule == (int)EGameRule.WeekActivity)
            {
                canDropHit = true;
                boostExRate = 2;
            }

            // Room configuration coefficient with a default of 0.0, so without a room entry the
            // one-shot chance is zero.
            double crtCoefficient = board.roomUnitCfgMgr.GetHitDownRate(mBoard.roomLevel, unitCfgData.dataId, 0.0);

            double oneHitRate = unitOneShootDownChance * boostExRate * crtCoefficient;

            // Caps the chance at 60%. For example, 0.01 * 1 * 3 = 0.03 passes through unchanged.
            if (oneHitRate > 0.6)
            {
                oneHitRate = 0.6;
            }

            int chk_dmg_up = 0;
            int dice = 0;
            bool hitMeRightNow = false;

            if (drop_hit)
            {
                change = -last_hp;    // 减。
            }
            else
            {
                // The roll applies only to neutral units taking damage that can pay out, have a
                // positive boost and carry no armor.
                if (campInfo.mCampType == EUnitCampType.Neutral && change < 0)
                {
                    if (canDropHit && boostExRate > 0)
                    {
                        if (__armor <= 0)
                        {
                            // 10^3
                            int denoHundredThou = 1000;

                            // The chance is compared in thousandths. Traced: a rate of 0.03 gives
                            // a threshold of 30, and dice in 0 to 999 kills when below 30, about
                            // 3% of tries.
                            chk_dmg_up = (int)(oneHitRate * denoHundredThou);

                            // Mixes the board's random value with a term taken from the current
                            // tick count, then reduces it modulo 1000.
                            dice = (board.randomSystem.Next() + (int)DateTime.Now.Ticks % 10 * 100) % denoHundredThou;

                            // Counts roll attempts. The difficulty log prints only every 30th one.
                            mTryOneShootCount++;
                            if (dice < chk_dmg_up)
                            {
                                change = -(last_hp);
                                hitMeRightNow = true;
                            }

                            if (DebugConfig.Inst.DiffcultyControlLog)
                            {
                                if (mTryOneShootCount % 30 == 0)
                                {
                                    LogHelper.InfoFormat("Try one shoot down : unit '{0}', last hp {1}. u-cal_lvl {2}. rr {3} / {4}. Hit it {5}.", unitCfgData.dataId, last_hp, level, dice, chk_dmg_up, hitMeRightNow);
                                }
                            }
                        }
                    }
                }
            }
            // The server option always applies the change. When no payout fits, damage that would
            // leave hp below 1 is discarded outright. Traced: hp 3 and change -5 give -2, so hp
            // stays 3 and such units cannot be killed by ordinary hits.
            if (isOptionOnlyCD)
            {
                mHp += change;
            }
            else
            {
                if (!canDropHit)
                {
                    if (!(mHp + change < dfloat.f1))
                        mHp += change;
                }
                else
                {
                    mHp += change;
                }
            }
            // Keeps hp within 0 to hpMax. Cures can therefore never exceed the maximum.
            if (mHp < dfloat.zero)
                mHp = dfloat.zero;
            else if (mHp > hpMax)
                mHp = hpMax;

            // The view is refreshed on any hp change and on every bullet hit, even one that
            // changed nothing.
            if (last_hp != mHp || (int)cause == (int)EChangeHpCause.BulletHit)
            {
                Obj.View.OnLogicEvent((int)EGameEvent.UpdateHp, mHp, hpMax, cause);
            }

            if (mHp > dfloat.zero)
            {
                // Only a surviving unit that took bullet damage reports the hit to the board.
                if (EChangeHpCause.BulletHit == cause && change < dfloat.zero)
                {
                    board.Handle_UnitGetHit(this);
                }
            }
            else//死了
            {
                if (DebugConfig.Inst.HitDownLog)
                {
                    if (isOptionBomber)
                    {
                        LogHelper.InfoFormat("Change Hp : Kill unit : unit '{0}', last hp {1}. unit lvl {2}.  --X--  --X--  --X--  --X--  --X-- By BomberUnit", unitCfgData.dataId, last_hp, level);
                    }
                    else
                    {
                        if (hitMeRightNow)
                            LogHelper.InfoFormat("Change Hp : One shoot down : unit '{0}', last hp {1}. unit lvl {2}. hdr {3:f4} * {4:f4} * {5:f4} = {6:f4} --@-- --@-- --@-- --@-- --@-- --@-- --@-- ", unitCfgData.dataId, last_hp, level, unitOneShootDownChance, boostExRate, crtCoefficient, oneHitRate);
                        else
                            LogHelper.InfoFormat("Change Hp : Kill unit : unit '{0}', last hp {1}. unit lvl {2}.  --X--  --X--  --X--  --X--  --X--  --X--", unitCfgData.dataId, last_hp, level);
                    }

                }



                long scarebet = board.betMultiple;
                long goldDrop = 0;
                long couponDrop = 0;

                // If the drop worth exceeds the board's local income points, the kill pays
                // nothing.
                if (last_gold_drop + last_coupon_drop > board.localIP)
                {
                    allow_drop = false;
                    if (DebugConfig.Inst.HitDownLog)
                        LogHelper.Info(
                            string.Format(
                                "No enough local ipt. Unit '{0}', drop gold {1}, c {2}.",
                                unitCfgData.dataId,
                                goldDrop,
                                couponDrop));
                }

                // Only units whose configuration camp is Neutral pay out. Income points drop by
                // the gold-valued amounts, and the coupon part is converted back before being
                // credited.
                if (allow_drop && mCfgData.CampType == EUnitCampType.Neutral)
                {
                    board.ChangeIncomePoint(EChangeIncomePointCause.DecByClient, -last_gold_drop, -last_coupon_drop);
                    goldDrop = last_gold_drop;
                    couponDrop = last_coupon_drop / COUPON_TO_GOLD;

                    board.AddIncome(goldDrop, couponDrop, unitCfgData.dataId);
                }
                else
                {
                    if (DebugConfig.Inst.HitDownLog)
                        LogHelper.InfoFormat(string.Format("Pre send unit die : No drop, '{0}', g {1}, c {2}.", unitCfgData.dataId, goldDrop, couponDrop));
                }

                // The game-over report and the view's die event receive the paid amounts, which
                // are 0 when nothing dropped. The unit is then destroyed through the board's pool
                // group, after these notifications, and the method still returns Success.
                board.TryReport_GameOver(this, goldDrop, couponDrop);
                Obj.View.OnLogicEvent((int)EGameEvent.UnitDie, tsf.Pos, goldDrop, couponDrop, unitCfgData.nDieEffectType, this);


                tsf.SceneBase.board.unitPoolPoolGroup.Destroy(this);
            }

            return (int)ECreateUnitRet.Success;
        }

        #endregion

        #region turn up

        public void TryTurnUp()
        {
            // mCmpSceneBase is filled only by GetCmpSceneBase, for example through MakeAABBRect.
            // Until then this method only logs an error.
            if (null == mCmpSceneBase)
            {
                LogHelper.ErrorFormat("Exp38392093 Scene base is null ! Unit '{0}','{1}'. level {2}, cur hp {3}.", Obj.CfgId, Obj.Id, Obj.Level, mHp);
                return;
            }

            // Below half of max, hp is refilled and both values are scaled by the ratio. Traced:
            // max 500, hp 200 and ratio 1.5 give 750 / 750. ResetHp also clears armor on the way.
            if(mHp < mHpMax / 2)
            {
                var board = mCmpSceneBase.board;
                ResetHp(false);
                mHp *= GlobalCfg.Inst.UnitTurnUpHpRatio;
                mHpMax *= GlobalCfg.Inst.UnitTurnUpHpRatio;
                if (DebugConfig.Inst.DiffcultyControlLog)
                    LogHelper.InfoFormat("Turn up hp. Unit '{0}','{1}'. level {2}, cur hp {3}.  UP  UP  UP  UP  UP  UP  UP  UP  UP  UP  UP  UP", Obj.CfgId, Obj.Id, Obj.Level, mHp);
            }

        }

        #endregion

        #region facade skin
        public int prefabIndex { get { return mCurPrefabIndex; } }
        public void SetFacadePrefab(int prefab_index)
        {

            // An index outside the prefab list is ignored without notifying the view.
            if (prefab_index < 0 || prefab_index >= mPrefabList.Count)
                return;
            
            mCurPrefabIndex = prefab_index;
            // Only a valid index updates the selection and tells the view to swap its prefab.
            Obj.View.OnLogicEvent((int)EGameEvent.SetFacadePrefab);
        }
        #endregion

        private CmpSceneBase GetCmpSceneBase()
        {
            if (null == mCmpSceneBase)
            {
                // Looks up the scene object by the transform's LocusSceneId. A failed lookup is
                // not cached, so the next call tries again.
                LogicObj sb = LogicObj.FindObjById(Obj.GetCmp<CmpTransform>().LocusSceneId);
                if (null == sb)
                    return null;
                mCmpSceneBase = sb.GetCmp<CmpSceneBase>();
            }
            return mCmpSceneBase;
        }

        #region skill

        /// <summary>
        /// The self-cure countdown starts at 0 and restarts at mSelfCureIntervalMS, 1000 ms, after
        /// each cure.
        /// </summary>
        long mSelfCureCDMS = 0;
        long mSelfCureIntervalMS = 1000;
        int mTryOneShootCount = 0;
        int mTryBoostCount = 0;
        #endregion
        /// <summary>
        /// A single shared instance with index -1, Neutral camp and owner 0, given to every unit by
        /// InitUnit.
        /// </summary>
        static readonly CampInfo sDummyCampInfo = new CampInfo(-1, EUnitCampType.Neutral, 0);
    }
}
