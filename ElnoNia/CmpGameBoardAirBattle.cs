using IntMath;
using CyroZa;
using System;
using System.Collections.Generic;
using VectorI2 = UnityEngine.Vector2Int;
using EPropertyIndex = JALNEDOR.fn.EPropertyIndex;

namespace ElnoNia
{
    public class CmpGameBoardAirBattle : ObjCmp
    {
        public const int DirCount = 8;
        public static readonly VectorI2[] DirValue = new VectorI2[DirCount] {
            new VectorI2(  0 , 1 ),
            new VectorI2(  1 , 1 ),
            new VectorI2(  1 , 0 ),
            new VectorI2(  1 , -1 ),
            new VectorI2(  0 , -1 ),
            new VectorI2( -1 , -1 ),
            new VectorI2( -1 , 0 ),
            new VectorI2( -1 , 1 )
        };

        public const long MAX_ACC_SCALE = 16;
        public const int PrintBoardIndex = 1;
        private const long RemoveAnimLenMS = 700;
        private const long SpeciaFallIntervalMS = 200;
        private const long FallIntervalMS = 800;
        private const int StandByModleListCount = 6;
        private const int MAX_X_ADJUST_DIS = 3;


        public CmpGameBoardAirBattle(LogicObj obj)
            : base(obj)
        {
        }

        /// <summary>
        /// Packs the source, board and serial into one number: source × 10000 + board × 1000 +
        /// serial. For example, source 2, board 1, serial 5 gives 21005. A serial of 1000 or more
        /// runs into the board digits.
        /// </summary>
        public static int MakeRecordEventNum(ERecordEventNumSrc src, int board_index, int sn)
        {
            var num = (int)src * 10000
                + board_index * 1000
                + sn;
            return num;
        }

        /// <summary>
        /// Bit bd_index of PrintGameBoardMask turns on event printing for that board.
        /// </summary>
        public static bool NeedPrintEvent(int bd_index)
        {
            int t = 1 << bd_index;
            return (DebugConfig.Inst.PrintGameBoardMask & t) != 0;
        }

        #region cfg and variables

        //localcopy of member
        DataVessel mRoomRuleCopy = new DataVessel(false);
        public DataVessel roomRuleCopy { get { return mRoomRuleCopy; } }

        //member of  client-global
        int mFitMinFireSec = 90;

        RoomUnitCfgMgr mRoomUnitCfgMgr = new RoomUnitCfgMgr();

        DataVessel mClientGlobalCopy = new DataVessel(false);
        public DataVessel clientGlobalCopy { get { return mClientGlobalCopy; } }
        int mMaxDelayTickCount = 10;
        double mReqHitDownIntervalSec = 0.95;
        dfloat mBulletBoostDamage = (dfloat)5;

        dfloat mUnitHpMaxFloatScale = dfloat.f0_5;
        int mMiniUnitLevelToCutDownHp = 5;
        int mMiniUnitLevelToReqHitDown = 100;
        double mFireIntervalSec = 0.2;
        double mBorrowCouponIPRate = 2.0f;

        public RoomUnitCfgMgr roomUnitCfgMgr { get { return mRoomUnitCfgMgr; } }

        #endregion cfg and variables

        #region vars of cur game.

        double mCalPPResidualSecRatio = 1.0;
        public double calPPResidualSecRatio { get { return mCalPPResidualSecRatio; } }

        int mRoomLevel = 0;         

        //map cfg
        private string mTmxName = "";

        TileMapMgr mMapMgr;

        dfloat mDifficulty = dfloat.one;
        public dfloat difficulty { get { return mDifficulty; } }
        /// <summary>
        /// Difficulty has a floor of 0.1. Setting the same value again returns early, so the goal
        /// change is not stored either. With UnitHpLog on, each change logs the HP totals so far
        /// and resets them.
        /// </summary>
        public void SetDifficulty(dfloat dp, long change_to_goal)
        {
            if (dp < dfloat.f0_1) dp = dfloat.f0_1;
            if (mDifficulty == dp) return;
            if ( DebugConfig.Inst.UnitHpLog )
            {
                LogHelper.InfoFormat("Unit Hp statistic : Unit x {0}, avg hp per level {1}. Cur dif {2}.  --  --  --  --  --  --  --  --  --  --  --  --  --  --  --  --  --  --  --", mUnitCreateCount, (double)mUnitHpSum / (double)mUnitLevelSum, mDifficulty);
                mUnitCreateCount = 0;
                mUnitHpSum = 0;
                mUnitLevelSum = 0;
            }

            mDifficulty = dp;
            mChangeToGoal = change_to_goal;
        }

        long mUnitCreateCount = 0;
        long mUnitHpSum = 0;
        long mUnitLevelSum = 0;
        List<dfloat> mHpScalePool = new List<dfloat>();

        long mChangeToGoal = 0;
        public long changeToGoal {get{return mChangeToGoal;}}

        bool mGotGameResult = false;
        public bool gotGameResult { get { return mGotGameResult; } }

        long mReqBoomCDMS = 0;
        public long reqBoomCDMS { get { return mReqBoomCDMS; } }
        public long reqBoomIntervalMS { get { return (long)(LogicSingleton<GlobalCfg>.Inst.ReqBoomCDSec * dfloat.f1000); } }

        ObjPoolExGroup<CmpUnitBase> mUnitPoolPoolGroup = new ObjPoolExGroup<CmpUnitBase>();
        public ObjPoolExGroup<CmpUnitBase> unitPoolPoolGroup { get { return mUnitPoolPoolGroup; } }

        ObjPoolExGroup<CmpBullet> mBulletPoolGroup = new ObjPoolExGroup<CmpBullet>();
        public ObjPoolExGroup<CmpBullet> bulletPoolGroup { get { return mBulletPoolGroup; } }

        LevelCfgData mLevelCfgData;
        public LevelCfgData levelCfgData { get { return mLevelCfgData; } }

        #region aa board data system

        //Main game-board data     
        BoardStateMgr mBoardStateMgr = new BoardStateMgr();

        HashSet<VectorI2> mDropLockDic = new HashSet<VectorI2>();
        public HashSet<VectorI2> dropLockData { get { return mDropLockDic; } }

        #endregion aa board data system

        public int roomLevel { get { return mRoomLevel; } }

        #region info of PropNecessity.

        CmpSceneBase mCmpSceneBase;
        public BoardStateMgr boardStateMgr { get { return mBoardStateMgr; } }

        public CmpSceneBase sceneBase { get { return mCmpSceneBase; } }

        /// <summary>
        /// Init is done once mLastInitEleX has stepped across every map column, one per update.
        /// </summary>
        public bool IsInitDone()
        {
            return mLastInitEleX >= map.sizeByGrid.x - 1;
        }

        bool mGiveUp = false;
        public bool giveUp { get { return mGiveUp; } }
        
        public void SetGiveUp(bool v)
        {
            mGiveUp = v;
        }

        //dynamic and object pool.

        List<BoardWork> mWorkList = new List<BoardWork>();
        List<BoardWork> mScheduledWorkList = new List<BoardWork>();

        #endregion info of PropNecessity.

        #region for predication

        /// <summary>
        /// Returns shots per second × bet multiple. For example, a 0.2 s interval at ×10 gives 50.
        /// Intervals below 0.01 s are clamped, so this never divides by zero.
        /// </summary>
        public double GetAvgGoldConsumeForOneSec()
        {
            double fire_interval_sec = (double)clientGlobalCopy.VarGetDouble("FireIntervalSec", 0.2);
            if (fire_interval_sec < 0.01d)
            {
                LogHelper.Error(string.Format("Exp3929092 Invalid fire interval, {0:f4}.", fire_interval_sec));
                fire_interval_sec = 0.01d;
            }
            double time_s_per_fire = 1 / fire_interval_sec;

            return time_s_per_fire * mBetMultiple;
        }

        #endregion for predication

        #endregion vars of cur game.

        #region origin

        public TileMap map { get { return mCmpSceneBase.Map; } }

        EGameStatus mGameStatus = EGameStatus.Cover;
        public EGameStatus gameStatus { get { return mGameStatus; } }

        dfloat mTimeScale = dfloat.one;
        public dfloat timeScale { get { return mTimeScale; } }
        dfloat mLocalTimeScale = dfloat.one;
        long mElapseMSCache = 0;

        //use for npc appear.
        FRect mEnemyRect;
        public FRect enemyRect { get { return mEnemyRect; } }

        int mLastModelNum = 0;
        public int lastModelNum { get { return mLastModelNum; } }

        RandomNumber mRandom = null;
        public RandomNumber random { get { return mRandom; } }

        System.Random mRandomSystem = new System.Random((int)(DateTime.Now.Ticks % 100));
        public System.Random randomSystem { get { return mRandomSystem; } }

        //mode cd info
        int mCDToInsertSepecialModel;       

        BlockGameBoardEventSender mEventSender = null;
        public BlockGameBoardEventSender eventSender { get { return mEventSender; } }

        public List<AirLine>[] mAirLineGroup = new List<AirLine>[2] { new List<AirLine>(), new List<AirLine>() };

        public CmpGameRoom gameScene { get { return mCmpGameRoom; } }
        CmpGameRoom mCmpGameRoom = null;

        bool mPrint = false;
        public bool printEvent { get { return mPrint; } }

        public void EnablePrint( bool v )
        {
            mPrint = v;
        }

        bool mAutoPlay = false;
        public bool autoPlay { get { return mAutoPlay; } }

        ulong mRoleId;
        public ulong roleId { get { return mRoleId; } }

        EGameBoardMode mWorkMode = EGameBoardMode.Unknown;
        public EGameBoardMode workMode { get { return mWorkMode; } }

        EGameRule mGameRule = EGameRule.Unknown;
        public EGameRule gameRule { get { return mGameRule; } }

        BlockBoard mUnitBoard = new BlockBoard();
        public BlockBoard unitBoard { get { return mUnitBoard; } }

        int mLastInitEleX = -1;
        List<VectorI2> mEleEntryList = new List<VectorI2>();
        HashSet<VectorI2> mModifyLockDic = new HashSet<VectorI2>();

        int mDelWorkCount = 0;

        bool mLockUserInput = false;

        int mContinueHit = 0;
       
        int mMyScore = 0;
        public int myScore { get { return mMyScore; } } 
     
        int mGameBoardIndex = -1;
        public int boardIndex { get { return mGameBoardIndex; } }

        EGameBoardDir mDir = EGameBoardDir.Cur;
        public EGameBoardDir dir { get { return mDir; } }

        int mLastEventSN = -1;
        public uint GenerateRecordEventNum()
        {
            mLastEventSN++;
            return (uint)MakeRecordEventNum(ERecordEventNumSrc.GameBoard, boardIndex, mLastEventSN);
        }

        int mReactionCount = 0;

        EGameRunSubStatus mRunSubStatus = EGameRunSubStatus.Start;
        public EGameRunSubStatus runSubStatus { get { return mRunSubStatus; } }

        EGameResultForPlayer mMyResult = EGameResultForPlayer.Unknown;
        public EGameResultForPlayer myResult { get { return mMyResult; } }

        bool mGravityOn = true;
        public bool gravityOn { get { return mGravityOn; } }

        int mReqResumeCount = 0;

        int mGameOverTick = -1;
        public bool gameOver { get { return mGameOverTick > 0; } }

        DateTime mFoundNoEnoughGoldTime = DateTime.MaxValue;

        int mResidulaSec;

        /// <summary>
        /// Track this to prevent sending multiple req to srv side.
        /// </summary>
        bool mReqEndBattle = false;
               
        #region property

        long mBetMultiple = 10;
        public long betMultiple { get { return mBetMultiple; } }

        int mBetMultipleIndex = 0;
        public int betMultipleIndex { get { return mBetMultipleIndex; } }

        List<long> mBetMultipleList = new List<long>();
        public List<long> betMultipleList { get { return mBetMultipleList; } }

        int mPlayerFacadeIndex = 0;
        public int playerFacadeIndex { get { return mPlayerFacadeIndex; } }

        long mGold = 0;
        public long gold { get { return mGold; } }

        long mCoupon = 0;
        public long coupon { get { return mCoupon; } }

        long mAccPoint = 0;
        public long accPoint { get { return mAccPoint; } }

        long mBomb = 0;
        public long bomb { get { return mBomb; } }

        public void ChangeGold(long inc)
        {
            mGold += inc;
        }

        public void ChangeCoupon(long inc)
        {
            mCoupon += inc;
        }

        public void ChangeAccPoint(long inc)
        {
            mAccPoint += inc;
        }

        public void ChangeBomb(long inc)
        {
            mBomb += inc;
        }

        public long GetProperty(string name)
        {
            if ("Gold"== name)
            {
                return gold;
            }
            else if ("Coupon" == name)
            {
                return coupon;
            }
            else if ("AccPoint" == name)
            {
                return accPoint;
            }
            else if ("Bomb" == name)
            {
                return bomb;
            }
            else
            {
                LogHelper.ErrorFormat("Exp890422 Invalid property field name '{0}' !", name);
                return 0;
            }
        }

        //local cache copy of money info from play data vessel, need save to player data vessel.

        long mGoldIncTemp = 0;

        long mCouponIncTemp = 0;
        long mConsume = 0;
        long mConsumeTemp = 0;
        long mIncome = 0;
        long mIncomeTemp = 0;

        #endregion property

        #region local income cache data (IP)

        long mGoldIP = 0;
        public long goldIP { get { return mGoldIP; } }

        long mCouponIP = 0;
        public long couponIP { get { return mCouponIP; } }

        public long localIP { get { return mGoldIP + mCouponIP; } }

        public void ChangeIncomePoint( EChangeIncomePointCause cause, long gold_ip_inc, long coupon_ip_inc )
        {
            // A change that would make the total negative is logged but still applied.
            if ( mGoldIP + mCouponIP + gold_ip_inc + coupon_ip_inc < 0)
                LogHelper.ErrorFormat("Exp38392093 Invalid change i-p : cause {0}, gold-ip {1}, c-ip {2}.  I-P change gold {3}, c {4}.", cause, mGoldIP, mCouponIP, gold_ip_inc, coupon_ip_inc);
            mGoldIP += gold_ip_inc;
            mCouponIP += coupon_ip_inc;
            if (gold_ip_inc != 0 || coupon_ip_inc != 0)
            {
                if (DebugConfig.Inst.IncomePointLog) LogHelper.InfoFormat("Change income point : cause {0}, gold p + {1} = {2}, coupon p + {3} = {4}.", cause, gold_ip_inc, mGoldIP, coupon_ip_inc, mCouponIP);
            }
        }

        long mPPResidualMS = 0;
        public long ppResidualMS { get { return mPPResidualMS; } }

        /// <summary>
        /// Moves income points from coupon to gold so that gold reaches req_gold_ip, keeping the
        /// total the same. It fails without change if the total is too small or gold already covers
        /// the request. For example, req 70 with gold 50 and coupon 40 gives gold 70 and coupon 20.
        /// </summary>
        public static bool BalanceIncomeIP(long req_gold_ip, long gold_ip, long c_ip,
            out long gold_ip_new, out long c_ip_new)
        {
            gold_ip_new = gold_ip;
            c_ip_new = c_ip;

            if (req_gold_ip > gold_ip + c_ip)
            {
                return false;
            }

            if (req_gold_ip <= gold_ip)
            {
                return false;
            }

            gold_ip_new = req_gold_ip;
            c_ip_new = gold_ip + c_ip - gold_ip_new;
            return true;
        }

        long mPPStateStartGoldIp = 0;
        public long ppStateStartGoldIP { get { return mPPStateStartGoldIp; } }

        long mPPStateStartCouponIP = 0;
        public long ppStateStartCouponIP { get { return mPPStateStartCouponIP; } }

        long mPPStateStartResidualMS = 0;
        public long ppStateStartResidualMS { get { return mPPStateStartResidualMS; } }

        long mPPStartWater = 0;
        public long ppStartWater { get { return mPPStartWater; } }

        long mPPWater = 0;
        public long ppWater { get { return mPPWater; } }

        long mPPGoal = 0;
        public long ppGoal { get { return mPPGoal; } }

        public void SetPPInfo(long start_water, long water, long goal)
        {
            mPPStartWater = start_water;
            mPPWater = water;
            mPPGoal = goal;
        }   

        #endregion local income cache  data (IP)
        
        #region effect of pp state change

        EGoldPoolState mPPState = EGoldPoolState.Free;

        public void OnNotifyPPSChangeMessage(EGoldPoolState state_value, long residual_ms)
        {            
            mPPState = state_value;
            mPPResidualMS = residual_ms;
            mPPStateStartGoldIp = mGoldIP;
            mPPStateStartCouponIP = mCouponIP;
            mPPStateStartResidualMS = residual_ms;
        }

        #endregion effect of pp state change

        public int MakeGraphId()
        {
            mLastGraphId++;
            return mLastGraphId;
        }

        int mLastGraphId = 0;

        #region seg of updatems and board tick

        public void SetGameOverTick( int v )
        {
            mGameOverTick = v;
        }

        int mCurTick = -1;
        public int curTick { get { return mCurTick; } }
        public int GetInputTick()
        {
            return mCurTick;
        }

        int mLastSendTailTick = -1;        

        int mLockInputSegTailTick = -1; //util this tick, user modify input could be lock.
        public int lockInputSegTailTick { get { return mLockInputSegTailTick; } }

        int mLastUsedInputIndex = -1;

        //client and room refurbish input progress
        int mTailTickOfSrvInput = -1;
        public int tailTickOfSrvInput { get { return mTailTickOfSrvInput; } }
        public void SetTailTickOfSrvInput(int v)
        {
            if (v % 10 == 0)
            {
                if (DebugConfig.Inst.BoardLog) LogHelper.InfoFormat("Set tail tick of srv input : {0}.                      TT  TT  TT  TT", v);
            }
            mTailTickOfSrvInput = v;
        }

        #region refurbish progress of ownner
        
        public bool IsCurBoard()
        {
            return mDir == EGameBoardDir.Cur;
        }
              

        #region about my player data

        public string at { get { if (mPlayerData == null) return ""; else  return mPlayerData.TableFieldGetStr("role", 0, "AccountToken"); } }
        public string nick { get { if (mPlayerData == null) return ""; else return mPlayerData.TableFieldGetStr("role", 0, "Nick"); } }

        #endregion about my player data

        int mCupChange = 0;
        public int cupChange { get { return mCupChange; } }
        
        public int delWorkCount { get { return mDelWorkCount; } }

        #endregion refurbish progress of ownner

        #endregion seg of updatems and board tick

        #region boom stage related

        // twin of the fuller top-level EBoomStage (EBoomStage.cs), which is the one built
#if TWIN_IN_EBOOMSTAGE_CS
        enum EBoomStage
        {
            Null,            
            GetResult,
        }
#endif
        EBoomStage mBoomStage = EBoomStage.Null;

        /// <summary>
        /// Indexed by EPropertyIndex; it holds what a boom paid, for the view.
        /// </summary>
        long[] mPropertyGetFromBoom = new long[5];
        #endregion boom stage related

        #region print lock data

        public bool lockUserInput { get { return mLockUserInput; } }

        public void SetLockUserInput(bool v)
        {
            if (mLockUserInput == v)
            {            
                return;
            }
            mLockUserInput = v;
            if (DebugConfig.Inst.BoardLog) LogHelper.InfoFormat("Set lock user input : {0}.", v);
        }

        #endregion print lock data

        #region update and input

        ListEx<RecordEvent> mSrvInputList = new ListEx<RecordEvent>();

        #endregion update and input

        #region srv input

        public int GetLastSrvSideInputTick()
        {
            if (mSrvInputList.Count == 0) return -1;

            return mSrvInputList[mSrvInputList.Count - 1].Tick;
        }

        #endregion srv input

        #region player control
        

        #region input process core
                
        DateTime mLastPrintWaitTime = DateTime.MinValue;
        public int mPrintWait = 0;

        #endregion input process core


        #region client layer reflection

        List<VectorI2> mPropose = new List<VectorI2>();
        public List<VectorI2> propose { get { return mPropose; } }
        XXLGraph mProposeGraph;
        public XXLGraph proposeGraph { get { return mProposeGraph; } }
        public void ClearPropose()
        {
            mPropose.Clear();            
        }
        /// <summary>
        /// The pair is ordered so that g2 lies on the graph, and the graph is stored as a clone.
        /// </summary>
        public void SetPropose(VectorI2 g1, VectorI2 g2, XXLGraph graph)
        {
            if (graph.gridList.IndexOf(g2) < 0)
            {
                var t = g1;
                g1 = g2;
                g2 = t;
            }             
                        
            mPropose.Clear();
            mPropose.Add(g1);
            mPropose.Add(g2);
            mProposeGraph = graph.Clone();
        }
        #endregion client layer reflection
        #region continue-hiit reflection

        public int continueHit { get { return mContinueHit; } }
        public void ResetContinueHit()
        {
            mContinueHit = 0;
        }
        public void ChangeContinueHit(int inc = 1)
        {
            mContinueHit += inc;
            Obj.View.OnLogicEvent((int)EGameEvent.ContinueHit, mContinueHit);
        }
        public int reactionCount { get { return mReactionCount; } }
        public void ResetReactionCount()
        {
            mReactionCount = 0;
        }
        /// <summary>
        /// Only the first reaction of a chain counts as a continued hit.
        /// </summary>
        public void ChangeReactionCount(int inc = 1)
        {
            mReactionCount += inc;
            if (mReactionCount == 1)
            {
                ChangeContinueHit();
            }
        }

        #endregion continue-hiit reflection

        #endregion player control

        #region unit effects

        CmpUnitBase mUnitOfPlayer;
        public CmpUnitBase unitOfPlayer { get { return mUnitOfPlayer; } }

       
        int mLastAddWorkTick;
        public int lastAddWorkTick { get { return mLastAddWorkTick; } }
        public void SetLastAddWorkTick( int v )
        {
            mLastAddWorkTick = v;
        }

        bool mCalBulletMoveInLogicLayer = false;
        public bool calBulletMoveInLogicLayer { get { return mCalBulletMoveInLogicLayer; } }
        public void SetCalBulletMoveInLogicLayer(bool v)
        {
            mCalBulletMoveInLogicLayer = v;
        }

        #region unit pool

        Dictionary<string, string> mBulletCfgId2Prefab = new Dictionary<string, string>();

        Dictionary<int, string> mNum2UnitCfgId = new Dictionary<int, string>();

        List<int> mUnitCfgNumList = new List<int>();

        const long AirLineUseCDMS = 3000;

        public string GetBulletCfgId()
        {
            return CmpBullet.MakeBulletCfg( playerFacadeIndex );
        }
        #endregion unit pool

        public long sUnitGetHitCount = 0;
        public long sReqHitDownBySrcCount = 0;

        DateTime mLastReqHitDownTime = DateTime.Now;
        List<ulong> mReqBoomEnemyList = new List<ulong>();
        List<ulong> mBoomEnemyList = new List<ulong>();
        long mBoomEnemyDropGold = 0;
        List<LogicObj> mTempCollectList = new List<LogicObj>();               

        long mGateOfReportReportCI = 1000;
        List<BoardWork> mToDelWorkList = new List<BoardWork>();

        Dictionary<EUnitL2Type, int> mCountDicByUnitL2Type = new Dictionary<EUnitL2Type, int>();

        List<ObjPoolEx<CmpUnitBase>> mTempPoolList = new List<ObjPoolEx<CmpUnitBase>>(), mTempPoolListLowPri = new List<ObjPoolEx<CmpUnitBase>>();
        List<ObjPoolEx<CmpUnitBase>> mUsablePoolList = new List<ObjPoolEx<CmpUnitBase>>();


        int mHistoryBornCount = 0;

        long mBornEnemyCDMS = 0;
        List<BornUnitTask> mBornTask = new List<BornUnitTask>();

        #region pool kKeep
        private static readonly int DefaultCDToInsertSepecialModel = 4;


        #endregion pool Kkeep

        #endregion unit effects

        #endregion origin

        public override void OnAttach(ILogicObjFactory factory)
        {

        }

        public override void OnStart()
        {
        }

        /// <summary>
        /// Turns frame time into fixed 50 ms ticks. During the first frames it only steps
        /// mLastInitEleX across the map width, one column per frame, and no tick runs until that
        /// finishes (see IsInitDone).
        /// </summary>
        public override void OnUpdateMS(long ElapseMSInput)
        {          
            mUpdateCount++;

            if (mLastInitEleX < map.sizeByGrid.x - 1)
            {
                mLastInitEleX++;
            }
            else
            {

                var can_run = AllowRun();
                // The delay base is MaxDelayTickCount rounded down to a multiple of 5, and never
                // below 5. For example, 12 gives 10 and 3 gives 5.
                var delay_base = mMaxDelayTickCount / 5 * 5;
                if (delay_base < 5) delay_base = 5;
                int delayed_tick = mTailTickOfSrvInput - mCurTick;

                if (!can_run)
                {
                    // While paused or covered, elapsed time still piles up in the cache unscaled,
                    // so the loop below can catch up with up to 40 ticks in one frame after a
                    // resume.
                    mElapseMSCache += ElapseMSInput;
                }
                else
                {                    
                    // Speed adapts to lag. More than delay_base ticks behind the server runs at
                    // 1.1x. Fewer than half of it runs at 0.9x. In between runs at 0.95x, so
                    // normal play drains the buffer slowly.
                    if ( delayed_tick > delay_base )
                    {
                        mLocalTimeScale = FastSpeed;
                    }
                    else if (delayed_tick < delay_base / 2)
                    {
                        mLocalTimeScale = SlowSpeed;                        
                    }
                    else
                    {
                        mLocalTimeScale = NormalSpeed;                        
                    }

                    mElapseMSCache += (long)(ElapseMSInput * mTimeScale * mLocalTimeScale);
                }

                int loop = 0;
                DateTime print_time = DateTime.MinValue;
                // At most 40 ticks run per frame, which is 2 s of game time, so one frame cannot
                // stall indefinitely. Any time left over stays in the cache for later frames.
                while (mElapseMSCache > 50 && loop < 40)
                {
                    loop++;
                    mElapseMSCache -= 50;         //update will taken 50ms each time.
                    long elapse_ms_local = 50;
                    switch (gameStatus)
                    {
                        case EGameStatus.Pausing:
                            {
                                var t = System.DateTime.Now;
                                if ((t - print_time).TotalSeconds > 3)
                                {
                                    print_time = t;
                                }
                            }                            
                            break;
                        case EGameStatus.Boom:
                        case EGameStatus.Running:
                            OnUpdateMS_Running(elapse_ms_local);                            
                            break;
                        case EGameStatus.Cover:
                            break;                            
                        default:
                            break;
                    }
                    // Catch-up stops once the server lead drops below delay_base, which keeps a
                    // buffer of unapplied input in hand.
                    if (mTailTickOfSrvInput - mCurTick < delay_base)
                    {   //can not continue if no infomation received.
                        break;
                    }
                }

                if (CyroZa.LogicSingleton<DebugConfig>.Inst.BoardLog && can_run)
                {
                    if (loop > 1)
                        LogHelper.InfoFormat("Board on update : Hurry up. Board {0}, tick-behind {1}. continue tick x {2}.", boardIndex, delayed_tick, loop);
                }

                if (mEventSender != null)
                    mEventSender.Update(ElapseMSInput);
            }
        }

        public override void PreDestroy(string reason = "")
        {
            if (null != mCmpSceneBase) mCmpSceneBase.RemoveAllObj();
            mUnitPoolPoolGroup.Dispose();            
            mBulletPoolGroup.Dispose();

            if (null != mAiTree)
            {
                mAiTree.Close();
            }
        }

        public override void OnLogicEvent(int event_id, params object[] args)
        {

        }

        public bool AllowRun()
        {
            return mGameStatus == EGameStatus.Running || mGameStatus == EGameStatus.Boom;
        }

        #region pause and resume


        EGameStatus mGameStatusPrePause = EGameStatus.Unknown;

        public void PauseGame()
        {
            mGameStatusPrePause = gameStatus;
            SetGameStatus(EGameStatus.Pausing);
        }
        /// <summary>
        /// Resuming jumps the board to MaxDelayTickCount ticks behind the server tail, applying the
        /// inputs in between without simulating the ticks. After game over it only goes back to
        /// Cover.
        /// </summary>
        public void ResumeGame()
        {            
            if (gameOver) SetGameStatus(EGameStatus.Cover);
            else
            {
                var to_tick = mTailTickOfSrvInput - mMaxDelayTickCount;
                AlignToSrvTick(to_tick);
                SetGameStatus(EGameStatus.Running);
                mReqResumeCount++;
            }
        }
        #endregion pause and resume

        public void SetGameStatus(EGameStatus v)
        {
            mGameStatus = v;
            if ( DebugConfig.Inst.BoardLog ) LogHelper.InfoFormat("Board {0}, Set Game Status to {1}   s   s   s   s   s   s   s   s   s   s   s   s   s   s   s   s", boardIndex, v);
        }
       
        public void SetRunSubStatus(EGameRunSubStatus v)
        {
            mRunSubStatus = v;           
            if (DebugConfig.Inst.BoardLog) LogHelper.InfoFormat("Set run sub status to {0}.   ~   ~   ~   ~   ~   ~   ~   ~   ~", v);
        }
        
        #region init and reset       

        /// <summary>
        /// Returns 0 on success, or an error code when the level cfg is missing. The order matters:
        /// the scene and map must exist before the air lines and unit pools, the pools before the
        /// player unit, and the player unit before SetAutoFire.
        /// </summary>
        public int InitGameBoard(TileMapMgr map_mgr, DataVessel player_data, ulong role_id, EGameBoardMode mode, BlockGameBoardEventSender sender, CmpGameRoom cmp_game_scene, int gb_index, EGameBoardDir gb_dir, DataVessel room_param, DataVessel room_rule, DataVessel room_unit_cfg, DataVessel client_global)
        {
            int level_id = room_param.VarGetInt("LevelId", -1);

            mRoomRuleCopy.Clear(false);
            mRoomRuleCopy.CopyFrom(room_rule);

            mRoomUnitCfgMgr.Clear();
            mRoomUnitCfgMgr.Load(room_unit_cfg);

            mFitMinFireSec = 90;
            try
            {
                // RoomRule rows are taken as level id minus one here, but InitLevelParam looks the
                // row up by RoomLevel instead.
                int row = level_id - 1;
                mFitMinFireSec = mRoomRuleCopy.TableFieldGetInt("RoomRule", row, "FitMinFireSec");
            }
            catch (Exception e)
            {
                LogHelper.Error("Exp3829093 " + e.ToString());
            }

            mClientGlobalCopy.Clear(false);
            mClientGlobalCopy.CopyFrom(client_global);
            mMaxDelayTickCount = mClientGlobalCopy.VarGetInt("MaxDelayTickCount", 10);
            mReqHitDownIntervalSec = mClientGlobalCopy.VarGetDouble("ReqHitDownSec", 1.0);
            mBulletBoostDamage = mClientGlobalCopy.VarGetFloat("BulletBoostDamage", dfloat.f10);
            mUnitHpMaxFloatScale = mClientGlobalCopy.VarGetFloat("UnitHpMaxFloatScale", dfloat.f0_5);
            mMiniUnitLevelToCutDownHp = mClientGlobalCopy.VarGetInt("MiniUnitLevelToCutDownHp", 5);
            mMiniUnitLevelToReqHitDown = mClientGlobalCopy.VarGetInt("MiniUnitLevelToReqHitDown", 100);
            mFireIntervalSec = mClientGlobalCopy.VarGetDouble("FireIntervalSec", 0.2);
            mBorrowCouponIPRate = mClientGlobalCopy.VarGetDouble("BorrowCouponIPRate", 2.0);

            dfloat tile_side_len = BoardDefine.TileSideLen;
            bool auto_play = player_data.VarGetBool("AutoPlay", false);

            if (NeedPrintEvent(gb_index)) EnablePrint(true);

            mReqResumeCount = 0;
            mGameStatus = EGameStatus.Cover;
            mLastModelNum = 0;
            mPlayerData.Clear(false);
            mPlayerData.CopyFrom(player_data);
            mRoleId = role_id;
            mWorkMode = mode;
            mGameRule = (EGameRule)room_param.VarGetInt("GameRule", 0);
            // Only the Normal rule reads the room's bet multiple. InitLevelParam overwrites it a
            // little later with the first multiple in the list.
            if (EGameRule.Normal == mGameRule) mBetMultiple = room_param.VarGetLong("BetMultiple", 100);
            else mBetMultiple = 100;
            mEventSender = sender;
            mCmpGameRoom = cmp_game_scene;
            mGameBoardIndex = gb_index;
            mDir = gb_dir;
            mLastEventSN = -1;

            if (DebugConfig.Inst.VitalLog) LogHelper.InfoFormat("Pre init game board, room param : '{0}'. sender '{1}'. bet multiple {2}.", room_param.ToString(), sender.GetType(), mBetMultiple);
            if (DebugConfig.Inst.VitalLog) LogHelper.InfoFormat("Pre init game board, client global : \n {0}", mClientGlobalCopy.ToString());
            if (DebugConfig.Inst.VitalLog) LogHelper.InfoFormat("Pre init game board, room rule : \n {0}", mRoomRuleCopy.ToString());

            mMapMgr = map_mgr;
            var level_cfg = LevelCfg.GetCfgData(level_id);
            if (level_cfg == null)
            {
                LogHelper.ErrorFormat("Exp3890933 Get level cfg failed! level id '{0}'.", level_id);
                return 10568;
            }

            mLevelCfgData = level_cfg;
            mRoomLevel = level_id;
            mTmxName = LogicSingleton<GlobalCfg>.Inst.MapName;

            var tile_map = mMapMgr.GetMap((uint)level_id, tile_side_len, mTmxName, true);
            mCmpSceneBase = Obj.GetCmp<CmpSceneBase>(false);
            mCmpSceneBase.Init(this, tile_map);
            tile_map.SetMapCenterPos(BoardDefine.MapPos);
            mEnemyRect = MakeEnemyRect(tile_map);

            // The shared seed makes spawning in mRandom reproduce the same way on every client.
            // mRandomSystem is seeded from the clock and must not drive game state.
            int random_seed = room_param.VarGetInt("RandomSeed", 200);
            mRandom = new RandomNumber(random_seed);

            mTimeScale = dfloat.one;
            mElapseMSCache = 0;
            mCDToInsertSepecialModel = DefaultCDToInsertSepecialModel;
            mCupChange = 0;
            mBoomStage = EBoomStage.Null;

            mBoardStateMgr.Init(this);
            mUnitBoard.Init_GameBoard(tile_map.sizeByGrid);

            mLastInitEleX = -1;
            SetLastAddWorkTick(-1);
            mCurTick = -1;
            mLastSendTailTick = -1;
            mLockInputSegTailTick = -1;
            mResidulaSec = 1440;

            if (auto_play)
            {
                EnableAutoPlay(auto_play);
            }

            InitLevelParam(room_rule);
            mCalPPResidualSecRatio = client_global.VarGetDouble("CalPPResidualSecRatio", 1.0);

            InitAllAirLine();
            InitUnitPool(room_rule);
            InitUnitOfPlayer();
            LoadPropertyFromDV();

            if (DebugConfig.Inst.CalBulletMoveInLogicLayer) SetCalBulletMoveInLogicLayer(true);

            if (DebugConfig.Inst.VitalLog) LogHelper.InfoFormat("Init Game Board : {0}, role {1}, work mode {2}, auto play {3}. r-seed {4}. time scale {5}. Level '{6}', rule '{7}'. cal bullet in ll {8}. Enemy rect '{9}'.  =  =  =  =  =  =  =  =  =  =  =  =  =  =  =  =",
                gb_index, role_id, mWorkMode, auto_play, random_seed, mTimeScale, mLevelCfgData.dataId, mGameRule, calBulletMoveInLogicLayer, enemyRect.ToString());

            if (gameRule == EGameRule.Mission)
            {
                SetAutoFire(true);
            }

            RefreshGateOfReportCI();
            return 0;
        }

        public void SetAutoFire(bool v)
        {
            var shoot = unitOfPlayer.Obj.GetCmp<CmpUnitShoot>(false);
            if (shoot != null) shoot.SetAutoFire(v);
        }

        public void LoadPropertyFromDV()
        {
            mGold = CmpBlockPlayerData.GetProperty(mPlayerData, "Gold");
            mCoupon = CmpBlockPlayerData.GetProperty(mPlayerData, "Coupon");
            mAccPoint = CmpBlockPlayerData.GetProperty(mPlayerData, "AccPoint");
            mBomb = CmpBlockPlayerData.GetProperty(mPlayerData, "Bomb");
        }

        public void SavePropertyToDV()
        {
            CmpBlockPlayerData.SetProperty(mPlayerData, "Gold", mGold);
            CmpBlockPlayerData.SetProperty(mPlayerData, "Coupon", mCoupon);
            CmpBlockPlayerData.SetProperty(mPlayerData, "AccPoint", mAccPoint);
            CmpBlockPlayerData.SetProperty(mPlayerData, "Bomb", mBomb);
        }

        public static FRect MakeEnemyRect(TileMap map)
        {
            dfloat left = map.MapBottomLeftCornerPos.x;
            dfloat bottom = map.MapBottomLeftCornerPos.y;
            dfloat width = map.MapRectSize.x;
            dfloat height = map.MapRectSize.y;

            dfloat x_min = left + LogicSingleton<GlobalCfg>.Inst.EnemyRect_XMiniScale * width;
            dfloat x_max = left + LogicSingleton<GlobalCfg>.Inst.EnemyRect_XMaxScale * width;
            dfloat y_min = bottom + LogicSingleton<GlobalCfg>.Inst.EnemyRect_YMiniScale * height;
            dfloat y_max = bottom + LogicSingleton<GlobalCfg>.Inst.EnemyRect_YMaxScale * height;
            return new FRect(x_min, y_min, x_max, y_max);
        }

        /// <summary>
        /// The first listed multiple becomes the bet. An entry that cannot be parsed falls back to
        /// 10. If the level has no RoomRule row the list stays empty and the bet keeps its multiple.
        /// </summary>
        private void InitLevelParam(DataVessel room_rule)
        {
            mBetMultipleList.Clear();

            int level = int.Parse(mLevelCfgData.dataId);
            int row = room_rule.TableRowFind("RoomRule", "RoomLevel", new XVar(level));
            if (row >= 0)
            {
                string mul_str = room_rule.TableFieldGetStr("RoomRule", row, "MultipleList");
                string[] mul_array = mul_str.Split(new char[] { ',' });
                for (int i = 0; i < mul_array.Length; i++)
                {
                    long mul = 10;
                    try
                    {
                        mul = long.Parse(mul_array[i]);
                    }
                    catch (Exception)
                    {
                        LogHelper.ErrorFormat("Exp8901503 Parse multiple failed ! Level '{0}', mul '{1}'.", level, mul);
                    }
                    mBetMultipleList.Add(mul);
                    if (DebugConfig.Inst.BoardLog) LogHelper.InfoFormat("Add bet mul : Level '{0}', mul '{1}'.", level, mul);
                }

                mBetMultiple = mBetMultipleList[0];
                if (DebugConfig.Inst.BoardLog) LogHelper.InfoFormat("Debug usage : First multiple {0}.  First bet mul {1}. $  $  $  $  $  $  $  $  $  $  $  $  $  $  $  $  $", mBetMultipleList[0], betMultiple);
            }
        }

        /// <summary>
        /// Picks the highest bet multiple in the list, in order, that leaves at least 60 seconds of
        /// fire at 4 shots per second. Multiples below 10 are costed as 10. For example, 30000 gold
        /// over [10, 50, 100] gives 100 (75 s); 20000 gold gives 50, because 100 would leave 50 s.
        /// </summary>
        public static long GetRecommendedBetMultiple(long gold, List<long> mul_list, out int final_sel_index)
        {
            final_sel_index = 0;
            long sel_multiple = 10;
            for (int i = 0; i < mul_list.Count; i++)
            {
                long mul = mul_list[i];
                if (mul < 10) mul = 10;
                long fire_sec = gold / (4 * mul);
                if (fire_sec < 60)
                {
                    break;
                }
                sel_multiple = mul_list[i];
                final_sel_index = i;
            }
            return sel_multiple;
        }

        /// <summary>
        /// Each curve is loaded twice: as is in group 0, and mirrored in group 1.
        /// </summary>
        private void InitAllAirLine()
        {
            List<AirCurveLine> curve_list = AirCurveDataCfg.LoadXmlData(LogicSingleton<LogicCore>.Inst.Environment, "/Config/", "AirCurveData");
            mAirLineGroup[0].Clear();
            mAirLineGroup[1].Clear();
            for (int i = 0; i < curve_list.Count; i++)
            {
                AirLine line = new AirLine(curve_list[i].nIndex);
                List<UnityEngine.Vector3> pt_list = AirPathBezier.InitbyBessel(curve_list[i].pointList);
                for (int j = 0; j < pt_list.Count; j++)
                {
                    line.ptList.Add(MathUtil2D.ToDVector3(pt_list[j]));
                }
                mAirLineGroup[0].Add(line);

                AirLine mirror_line = AirLine.GetMirror(line, dfloat.zero, IntMath.DVector3.zero);
                mAirLineGroup[1].Add(mirror_line);
            }
        }

        /// <summary>
        /// Pools are built only once per board. A repeat init keeps the existing pools even if the
        /// room level changed.
        /// </summary>
        private void InitUnitPool(DataVessel room_rule)
        {
            if (mUnitPoolPoolGroup.GetPoolCount() > 0) return;

            List<UnitCfgData> cfg_list = new List<UnitCfgData>();
            if (DebugConfig.Inst.LimitEnemyBorn)
            {
                mLimitEnemyDic.Clear();
                mLimitEnemyList.Clear();
                string[] id_array = DebugConfig.Inst.LimitEnemyCfgIdList.Split(new char[] { ',' });
                for (int i = 0; i < id_array.Length; i++)
                {
                    string cfg_id = id_array[i];
                    mLimitEnemyDic.Add(cfg_id);
                    mLimitEnemyList.Add(cfg_id);
                    var cfg = CfgMgr<UnitCfgData>.GetCfgData(cfg_id);
                    if (cfg != null) cfg_list.Add(cfg);
                }
                cfg_list.Add(CfgMgr<UnitCfgData>.GetCfgData("FighterOfPlayer"));
            }
            else
            {
                var player_cfg = CfgMgr<UnitCfgData>.GetCfgData("FighterOfPlayer");
                if (player_cfg != null) cfg_list.Add(player_cfg);
                else LogHelper.ErrorFormat("Exp3930091 Get cfg failed ! '{0}'.", "FighterOfPlayer");

                for (int i = 0; i < mRoomUnitCfgMgr.list.Count; i++)
                {
                    var s = mRoomUnitCfgMgr.list[i];
                    var cfg_id = s.UnitID;
                    if (s.RoomLevel == roomLevel)
                    {
                        var cfg = CfgMgr<UnitCfgData>.GetCfgData(cfg_id);
                        if (cfg != null) cfg_list.Add(cfg);
                        else LogHelper.Error("Exp3939209 Get unit cfg failed ! cfgid '" + cfg_id + "'.");
                    }
                }
            }

            for (int i = 0; i < cfg_list.Count; i++)
            {
                var cfg = cfg_list[i];
                if (cfg == null) continue;

                if (cfg.CampType == EUnitCampType.Monster)
                {
                    // When an enemy limit list is set, only monster cfgs on the list get pools.
                    // The player cfg still gets one.
                    if (mLimitEnemyDic.Count > 0 && !mLimitEnemyDic.Contains(cfg.dataId))
                    {
                        LogHelper.InfoFormat("Debug usage : Ignore unit cfg {0}.", cfg.dataId);
                        continue;
                    }
                }

                int store_count = cfg.StoreCount;
                if (DebugConfig.Inst.VitalLog) LogHelper.InfoFormat("Add pool for unit : room {0}, unit '{1}', store cnt {2}.", roomLevel, cfg.dataId, store_count);
                mUnitPoolPoolGroup.AddPool(store_count, store_count, cfg.dataId,
                    new ObjPoolEx<CmpUnitBase>.CreateObjFun(UnitPool_Create),
                    new ObjPoolEx<CmpUnitBase>.InitPreReuse(UnitPool_PreReuse),
                    new ObjPoolEx<CmpUnitBase>.ReclaimObjFun(UnitPool_Reclaim),
                    new ObjPoolEx<CmpUnitBase>.FinalDestoryObjFun(UnitPool_FinalDestroy));
            }

            mBulletCfgId2Prefab.Clear();
            for (int i = 0; i < mLevelCfgData.BulletPrefabList.Count; i++)
            {
                string prefab = mLevelCfgData.BulletPrefabList[i];
                string bullet_cfg_id = CmpBullet.MakeBulletCfg(i);
                mBulletCfgId2Prefab.Add(bullet_cfg_id, prefab);
                mBulletPoolGroup.AddPool(LogicSingleton<GlobalCfg>.Inst.BulletStoreCount, LogicSingleton<GlobalCfg>.Inst.BulletStoreCountMax, bullet_cfg_id,
                    new ObjPoolEx<CmpBullet>.CreateObjFun(Bullet_Create),
                    new ObjPoolEx<CmpBullet>.InitPreReuse(Bullet_PreReuse),
                    new ObjPoolEx<CmpBullet>.ReclaimObjFun(Bullet_Reclaim),
                    new ObjPoolEx<CmpBullet>.FinalDestoryObjFun(Bullet_FinalDestroy));
            }
        }

        private void InitUnitOfPlayer()
        {
            var cfg = UnitCfg.GetPlayerCfgData();
            mUnitOfPlayer = mUnitPoolPoolGroup.Create(cfg.dataId);
            if (mUnitOfPlayer == null)
            {
                LogHelper.ErrorFormat("Exp8900315 Create unit of player failed !");
                return;
            }

            mUnitOfPlayer.SetCampInfo(new CampInfo(1, EUnitCampType.Player, roleId));
            mUnitOfPlayer.tsf.SetPos(new IntMath.DVector3(dfloat.zero, (dfloat)"-7.0", dfloat.zero), true);

            var unit_move = mUnitOfPlayer.Obj.GetCmp<CmpUnitMove>(false);
            if (unit_move != null)
            {
                unit_move.SetHitOtherUnits(true);
            }
        }

        private void Init_BehavioursTree()
        {
            mAiDb = new AIBTDatabase();
            mAiTree = new AIBehavioursTree(this, mAiDb, "");
            mAiPlanMgr = new RobotAIPlanMgr();
            mAiTree.SetRoot(new AIBTNodeControlSelect(mAiTree, null, 0, true, AIBTNodeControlSelect.AISelectMode.Sequence));
        }

        public void EnableAutoPlay(bool enable)
        {
            mAutoPlay = enable;
            if (enable)
            {
                if (mAiTree == null)
                {
                    if (DebugConfig.Inst.TestGameTree) AIBTNode.mPrintLog = true;
                    Init_BehavioursTree();
                }
                mAiTree.ActivateBTTree();
                mAiTree.SetIsRunning(true);
            }
        }

        public void ApplyPropList(ListEx<EEleCfgId> prop_list)
        {
        }

        /// <summary>
        /// Runs one 50 ms logic tick. Server input for the tick is applied first so the tick works
        /// on the events it carries. The tick only advances while it stays within the server input
        /// tail, so the client can never run ahead of what the server has confirmed.
        /// </summary>
        private void OnUpdateMS_Running(long ElapseMS)
        {
            ApplyTickBucketInputSrv();

            if (!gameOver)
            {
                // A tick-bucket tail marker is sent on every fifth tick (ticks 4, 9, 14, …), and
                // only once per tick, because mLastSendTailTick guards against repeats when a tick
                // runs more than once.
                if (mLastSendTailTick < mCurTick)
                {
                    if (mCurTick > 0 && (mCurTick + 1) % 5 == 0)
                    {
                        mLastSendTailTick = mCurTick;
                        if (mEventSender != null && EGameBoardMode.Record == mWorkMode)
                            mEventSender.SendRecordEvent(new RecordEventTickBucketTail(GenerateRecordEventNum(), mCurTick, (short)boardIndex));
                    }
                }
            }

            int step = 1;
            // The first tick from -1 needs at least 10 ticks of server input before it starts, so
            // play opens with a buffer instead of stalling right after the first step.
            if (mCurTick == -1) step = 10;

            // If the tick is not advanced, nothing below runs: timers, units, works and spawning
            // all freeze until more server input arrives. After game over, ticks keep advancing
            // with no input.
            if (mCurTick + step > mTailTickOfSrvInput && !gameOver)
            {
                var t = DateTime.Now;
                if ((t - mLastPrintWaitTime).TotalSeconds > 1)
                {
                    mLastPrintWaitTime = t;
                    if (printEvent) LogHelper.InfoFormat("Wait for srv input : board {0}, cur tick {1}, input tail {2}.", boardIndex, mCurTick, mTailTickOfSrvInput);
                }
            }
            else
            {
                mCurTick++;
                if (printEvent && mWorkMode == EGameBoardMode.Record && LockHumanInput())
                    LogHelper.InfoFormat("Game board makeup tick : board {0}, t {1}, st {2}.", boardIndex, mCurTick, gameStatus);

                // The remaining time comes from the tick count alone, so every client gives the
                // same value for the same tick. 1440000 ms is 1440 s; tick 1200 gives 1440000 -
                // 60000 = 1380000 ms, that is 1380 s.
                long residual_ms = 1440000 - mCurTick * 50L;
                int residual_sec = (int)(residual_ms / 1000);
                if (residual_sec < 0) residual_sec = 0;

                if (mPPResidualMS > 0)
                {
                    mPPResidualMS -= ElapseMS;
                }

                // The view event fires only when the whole second changes, about once every 20
                // ticks, not on every tick.
                if (mResidulaSec != residual_sec)
                {
                    mResidulaSec = residual_sec;
                    if (IsCurBoard()) mCmpGameRoom.Obj.View.OnLogicEvent((int)EGameEvent.RefreshResidualSec, mResidulaSec);
                }

                // This order is part of the deterministic simulation: boom kills, then the boom
                // line, the state machine, units, works and spawning. Changing it changes outcomes
                // on the replaying side.
                Update_BoomEnemyList(ElapseMS);
                Update_BoomStage(ElapseMS);
                mBoardStateMgr.TickMachine(ElapseMS);
                UpdateUnitList(ElapseMS);
                UpdateScheduledWorkList(ElapseMS);
                HandleBoardWork(ElapseMS);
                UpdateAirLine(ElapseMS);

                int born_re = TryBornEnemy(ElapseMS);
                if (born_re != 0)
                {
                    if (DebugConfig.Inst.EnemyBornLog) LogHelper.InfoFormat("Born enemy failed . Code {0}. Born task x {1}.", born_re, mBornTask.Count);
                }
                UpdateBornTaskList(ElapseMS);

                TryReportConsumeIncome(false);
            }
        }

        public static VectorI2 ValidateDirOnX(VectorI2 dir)
        {
            if (dir.x < 0) dir.x = -1;
            else if (dir.x > 0) dir.x = 1;
            if (dir.y != 0) dir.y = 0;
            return dir;
        }

        public static VectorI2 ValidateDirOnY(VectorI2 dir)
        {
            if (dir.y < 0) dir.y = -1;
            else if (dir.y > 0) dir.y = 1;
            if (dir.x != 0) dir.x = 0;
            return dir;
        }

        /// <summary>
        /// Human input is locked in Record mode only while the current tick is inside the segment
        /// the server has marked as locked. Audit and every other mode are always locked.
        /// </summary>
        public bool LockHumanInput()
        {
            if (mWorkMode == EGameBoardMode.Record)
            {
                return mCurTick <= mLockInputSegTailTick;
            }
            else if (mWorkMode == EGameBoardMode.Audit)
            {
                return true;
            }
            return true;
        }

        public bool StatusAllowInput()
        {
            return EGameStatus.Running == gameStatus;
        }

        #region bet multiple
        public void SetBetMultipleList( List<long> mul_list )
        {
            mBetMultipleIndex = 0;
            mBetMultipleList.Clear();
            for (int i = 0; i < mul_list.Count; i++)
            {
                mBetMultipleList.Add(mul_list[i]);
            }
        }
        /// <summary>
        /// The multiple is set as given, even if it is not in the list. The index is the last list
        /// entry at or below it, which assumes the list is sorted ascending. Mission games refuse
        /// the change.
        /// </summary>
        public int ReqSetBetMultiple( long multiple )
        {
            if ( gameRule == EGameRule.Mission ) return 839092;

            mBetMultiple = multiple;
            mBetMultipleIndex = 0;
            for (int i = 0; i < mBetMultipleList.Count; i++)
            {
                if (multiple >= mBetMultipleList[i]) mBetMultipleIndex = i;
                else break;
            }

            if (mUnitOfPlayer != null)
            {
                var c = mLevelCfgData.PlayerPrefabList.Count;
                if (c > 0)
                {
                    // The facade is the bet index divided by the prefab count, clamped to the last
                    // prefab. For example, with 4 prefabs, index 5 gives facade 1.
                    var facade_index = mBetMultipleIndex / c;
                    if (facade_index >= mLevelCfgData.PlayerPrefabList.Count)
                    {
                        facade_index = mLevelCfgData.PlayerPrefabList.Count - 1;
                    }                    
                    mPlayerFacadeIndex = facade_index;                    
                    mUnitOfPlayer.SetFacadePrefab(facade_index);
                }
            }
            return 0;
        }
        /// <summary>
        /// A multiple fits when the gold covers FitMinFireSec seconds at 5 shots per second. For
        /// example, 100000 gold at ×100 gives 200 s.
        /// </summary>
        public bool IsFitBetMultiple( long mul )
        {
            var s = gold / (5.0 * mul);
            return s >= mFitMinFireSec;
        }
        #endregion bet multiple

        #region cfg effect        

        public dfloat GetBulletBoostDamage()
        {
            return mBulletBoostDamage;
        }

        public dfloat GetUnitHpMaxFloatScale()
        {
            return mUnitHpMaxFloatScale;
        }

        public int GetMiniUnitLevelToCutDownHp()
        {
            return mMiniUnitLevelToCutDownHp;
        }
        public int GetMiniUnitLevelToReqHitDown()
        {
            return mMiniUnitLevelToReqHitDown;
        }

        public double GetBorrowCouponIPRate()
        {
            return mBorrowCouponIPRate;
        }

        #endregion cfg effect

        #region skill effect

        #region request hit down

        /// <summary>
        /// Asks the server to confirm a kill. The request is limited to one per ReqHitDownSec and
        /// refused while the target has armor. The reward is computed locally and sent along; the
        /// unit's HP is not changed here.
        /// </summary>
        public int ReqHitDownUnitBySrv(CmpUnitBase target, EChangeHpCause cause)
        {
            var re = ReqHitDownUnitBySrvImp(target, cause);
            return re;        
        }

        int ReqHitDownUnitBySrvImp(CmpUnitBase target, EChangeHpCause cause)
        {
            if (cause == EChangeHpCause.BulletHit)
            {
                Obj.View.OnLogicEvent((int)EGameEvent.Event_UnitGetHit_By_CMLocal, target.hp, target.hpMax, cause);
            }

            var cur = DateTime.Now;
            // Refusals by rate limit or armor leave mLastReqHitDownTime unchanged, so they do not
            // restart the interval.
            if ((cur - mLastReqHitDownTime).TotalSeconds < mReqHitDownIntervalSec)
            {
                return (int)(ECode.ReqTooFrequent);
            }

            if (target.armor > 0) return (int)ECode.DifferentHash;


            mLastReqHitDownTime = cur;

            #region get drop result

            long gold_inc = 0;
            long coupon_inc = 0;
            {
                // A bomber's reward is the sum over every monster in the scene, and those
                // monsters' ids are stored for SetupReqBoomEnemyList. Any other unit pays bet
                // multiple times its own drop.
                if (target.unitCfgData.UnitL2Type == EUnitL2Type.Bomber)
                {
                    mReqBoomEnemyList.Clear();
                    GetUnitDropFundSum(mReqBoomEnemyList, out gold_inc, out coupon_inc);

                    if ( DebugConfig.Inst.BomberUnitLog ) LogHelper.Info(string.Format("Pre req hit down bomber : g {0}, c {1}.", gold_inc, coupon_inc));
                }
                else
                {
                    gold_inc = betMultiple * target.unitCfgData.DropGold;
                    coupon_inc = betMultiple * target.unitCfgData.DropCoupon;
                }
            }
            #endregion get drop result

            sReqHitDownBySrcCount++;

            #region send record event

            var rec = new RecordEventReqHitDownUnit(GenerateRecordEventNum(), curTick, (short)boardIndex, target.Obj.Id, betMultiple, target.unitCfgData.dataId, target.unitCfgData.Level, gold_inc, coupon_inc);
            eventSender.SendRecordEvent(rec);

            #endregion send record event


            return 0;
        }

        public void ResetReqBoomEnemyList()
        {
            if (DebugConfig.Inst.BomberUnitLog) LogHelper.Info(string.Format("Reset req boom enemy list. Count {0}.", mReqBoomEnemyList.Count));
            mReqBoomEnemyList.Clear();
        }

        public void SetupReqBoomEnemyList()
        {
            mBoomEnemyList.Clear();
            mBoomEnemyDropGold = 0;
            for (int i = 0; i < mReqBoomEnemyList.Count; i++)
            {
                var t = LogicSingleton<LogicCore>.Inst.ObjMgr.GetObj(mReqBoomEnemyList[i]);
                if (t != null)
                {
                    mBoomEnemyList.Add(t.Id);
                }
            }

            if (DebugConfig.Inst.BomberUnitLog) LogHelper.Info(string.Format("Pre exe boom enemy list. count {0}.", mBoomEnemyList.Count));
        }

        /// <summary>
        /// Kills at most 4 queued boom targets per tick, so a big bomber chain is spread over
        /// several ticks. Targets that are gone or inactive are dropped without reward.
        /// </summary>
        private void Update_BoomEnemyList(long elapse_ms)
        {
            for (int i = 0; i < 4; i++)
            {
                if (mBoomEnemyList.Count == 0) return;

                var obj_id = mBoomEnemyList[0];
                mBoomEnemyList.RemoveAt(0);
                var target_obj = LogicSingleton<LogicCore>.Inst.ObjMgr.GetObj(obj_id);
                if (target_obj != null)
                {
                    var target_cmp = target_obj.GetCmp<CmpUnitBase>(false);
                    if (target_cmp != null && target_obj.active)
                    {
                        var gold_drop = betMultiple * target_cmp.unitCfgData.DropGold;
                        var coupon_drop = betMultiple * target_cmp.unitCfgData.DropCoupon;
                        // One coupon is counted as 18 gold, the same weight GetUnitDropFundSum
                        // uses.
                        var ip_drop = gold_drop + (long)(18) * coupon_drop;

                        // enough_ip is always true here, so the log below never runs and the kill
                        // always counts as having enough income points.
                        var enough_ip = true;
                        if (!enough_ip)
                        {
                            LogHelper.Info(string.Format("Boom enemy : Not enough local i-p. target {0}, cfg '{1}', drop-i-p {2}.",
                                    target_cmp.Obj.Id, target_cmp.unitCfgData.dataId, ip_drop));
                        }

                        var last_hp = target_cmp.hp;
                        var re = target_cmp.ChangeHp(-target_cmp.hp, EChangeHpCause.BulletHit, enough_ip, 3);
                        if (re != 0)
                        {
                            LogHelper.Info(string.Format("Kill unit by srv failed B ! target {0}, cfg '{1}', lvl {2}, last_hp {3}. fail code {4}.",
                                target_cmp.Obj.Id,
                                target_cmp.unitCfgData.dataId, target_cmp.unitCfgData.Level,
                                last_hp,
                                re));
                        }
                        else
                        {

                            mBoomEnemyDropGold += gold_drop;
                        }
                    }
                }

                // The start-boom view event fires once, on the tick the queue empties, with the
                // total gold from the kills that succeeded.
                if (mBoomEnemyList.Count == 0)
                {
                    Obj.View.OnLogicEvent((int)EGameEvent.StartBoomAnim, mBoomEnemyDropGold);
                }
            }
        }

        /// <summary>
        /// Only sends a boom request and starts the cooldown; no bombs are taken yet. Bombs are
        /// removed, and the sweep starts, in ApplyBoomResult when the server answers.
        /// </summary>
        public int ReqBoom(int use_bomb_count)
        {
            if (mReqBoomCDMS > 0) return (int)ECode.NoCD;

            if (bomb < use_bomb_count)
            {
                return (int)ECode.NoEnoughBomb;
            }
            
            mReqBoomCDMS = (long)(LogicSingleton<GlobalCfg>.Inst.ReqBoomCDSec * dfloat.f1000);

            eventSender.SendRecordEvent(new RecordEventReqBoom(GenerateRecordEventNum(), curTick, (short)boardIndex, 0, use_bomb_count));

            mPropertyGetFromBoom[(int)EPropertyIndex.Gold] = 0;
            mPropertyGetFromBoom[(int)EPropertyIndex.Coupon] = 0;
            mPropertyGetFromBoom[(int)EPropertyIndex.AccPoint] = 0;
            mPropertyGetFromBoom[(int)EPropertyIndex.Bomb] = 0;

            Obj.View.OnLogicEvent((int)EGameEvent.Boom_WaitResult);
            
            return (int)ECode.Success;
        }

        /// <summary>
        /// Starts the boom line at the bottom of the map, heading for the top. Gold and coupon from
        /// the result are added directly to the balance and recorded for the view.
        /// </summary>
        public void ApplyBoomResult(RecordEventBoomResult in_re)
        {
            mBomb -= in_re.UseBombCount;

            mBoomStage = EBoomStage.GetResult;
            mBoomLineDesY = mCmpSceneBase.Map.MapTopRightCornerPos.y;            
            mBoomLineY = mCmpSceneBase.Map.mapBottomLeftPos.y;

            mPropertyGetFromBoom[(int)EPropertyIndex.Gold] = in_re.GetGold;
            mPropertyGetFromBoom[(int)EPropertyIndex.Coupon] = in_re.GetCoupon;
            mPropertyGetFromBoom[(int)EPropertyIndex.AccPoint] = 0;
            mPropertyGetFromBoom[(int)EPropertyIndex.Bomb] = 0;

            mGold += in_re.GetGold;
            mCoupon += in_re.GetCoupon;


            Obj.View.OnLogicEvent((int)EGameEvent.GetBoomResult, (long)in_re.UseBombCount);
        }

        IntMath.dfloat mBoomLineDesY;
        IntMath.dfloat mBoomLineY;
        private void BoomEnemyByBoomLine(dfloat y_small, dfloat y_big)
        {
            dfloat l = sceneBase.Map.mapBottomLeftPos.x;
            dfloat r = sceneBase.Map.MapTopRightCornerPos.x;

            mTempCollectList.Clear();
            dfloat expand = dfloat.f2;

            // The player's own unit is left out of the query. Only monster-camp units take damage
            // below.
            sceneBase.QueryObjSetByAABBRect(uint.MaxValue, 32u, l, y_small - expand, r, y_big, mTempCollectList, 
                unitOfPlayer.Obj.Id);

            for (int i = 0; i < mTempCollectList.Count; i++)
            {
                var o = mTempCollectList[i];
                if (o == null) continue;
                var c = o.GetCmp<CmpUnitBase>(false);
                if (c == null) continue;
                if (!c.Obj.active) continue;

                if (c.campInfo.mCampType == EUnitCampType.Monster)
                {
                    c.ChangeHp(-c.hp, EChangeHpCause.Bomb);
                }
            }
        }

        private void BoomDone()
        {           
            Obj.View.OnLogicEvent((int)EGameEvent.EndBoomAnim, mPropertyGetFromBoom);
            mBoomStage = EBoomStage.Null;
        }

        /// <summary>
        /// Each tick the line rises by BoomLineSpeed units per second (ElapseMS × 0.001). Monsters
        /// in the strip it crossed, including 2 units below it, are killed. The boom ends on the
        /// tick the line reaches the top, and that last strip is not swept.
        /// </summary>
        private void Update_BoomStage(long ElapseMS)
        {
            if (mReqBoomCDMS > 0) mReqBoomCDMS -= ElapseMS;

            if (EBoomStage.GetResult == mBoomStage)
            {
                dfloat boom_bottom = mBoomLineY;

                mBoomLineY += ElapseMS * LogicSingleton<GlobalCfg>.Inst.BoomLineSpeed * dfloat.f0_001;

                if (mBoomLineY >= mBoomLineDesY)
                {
                    BoomDone();
                }               
                else
                {
                    BoomEnemyByBoomLine(boom_bottom, mBoomLineY);                    
                }
            }
        }

        #endregion request hit down

        #endregion skill effect

        #endregion init and reset

        #region input deal

        /// <summary>
        /// Buffers one server tick bucket. Once a game result has been received, all later input is
        /// dropped. Buckets whose tail is not beyond the current tick are ignored whole. The
        /// game-result event is the last one stored, and anything after it in the same bucket is
        /// discarded.
        /// </summary>
        public void ReceiveTickBucketInput(TickBucketInput input)
        {
            if (mGotGameResult) return;

            var input_list = mSrvInputList;
            if (!LockHumanInput())
            {
                if (mWorkMode == EGameBoardMode.Record)
                {
                    if (input.InputType != TickBucketInputType.Srv)
                        LogHelper.ErrorFormat("Exp3939020 : Invalid input. viewer {0}, bd {1}, role {2}, tail tick {3}, type '{4}', re x {5}.", input.DesRoleIdStr, boardIndex, roleId, input.TailTick, input.InputType, input.EventList.Count);
                }
                else if (mWorkMode == EGameBoardMode.Audit)
                {
                    if (input.InputType != TickBucketInputType.Final)
                        LogHelper.ErrorFormat("Exp3939021 : Invalid input. viewer {0}, bd {1}, role {2}, tail tick {3}, type '{4}', re x {5}.", input.DesRoleIdStr, boardIndex, roleId, input.TailTick, input.InputType, input.EventList.Count);
                }
            }

            if (input.TailTick <= mCurTick) return;

            for (int i = 0; i < input.EventList.Count; i++)
            {
                var re = input.EventList[i];
                input_list.Add(re);

                if (re.GetEventType() == ERecordEventType.GameResult)
                {
                    if (DebugConfig.Inst.BoardLog) LogHelper.InfoFormat("Recv tb input : get game result ! viewer {0}, bd {1}, role {2}, re '{3}'.", input.DesRoleIdStr, boardIndex, roleId, re.ToString());
                    mGotGameResult = true;
                    break;
                }

                // Events are expected in non-decreasing tick order across buckets. An event out of
                // order is still stored and applied, and is only logged.
                if (input_list.Count >= 2)
                {
                    var pre_re = input_list[input_list.Count - 2];
                    if (re.Tick < pre_re.Tick)
                    {
                        LogHelper.ErrorFormat("Exp3833135 Record event passed ! re-tick {0}, board {1}, pre-re '{2}'. re '{3}'.", re.Tick, boardIndex, pre_re.ToString(), re.ToString());
                    }
                }
            }

            // The input lock tail only moves forward, so a late bucket cannot shorten a lock
            // window that is already open.
            if (input.LockClientInput && mLockInputSegTailTick < input.TailTick)
            {
                mLockInputSegTailTick = input.TailTick;
            }

            if (tailTickOfSrvInput < input.TailTick) SetTailTickOfSrvInput(input.TailTick);
        }

        /// <summary>
        /// Applies buffered events not yet used, in order, up to and including the current tick.
        /// Later events stay buffered until their tick arrives.
        /// </summary>
        private void ApplyTickBucketInputSrv()
        {
            var input_list = mSrvInputList;
            for (int i = mLastUsedInputIndex + 1; i < input_list.Count; i++)
            {
                var re = input_list[i];
                if (re.Tick > mCurTick) break;
                if (re.GetEventType() != ERecordEventType.None)
                {
                    if (printEvent) LogHelper.InfoFormat("Pre apply re : role {0}, board {1}, re-tick {2}, re-n {3}, time {4}, re '{5}'.", roleId, boardIndex, re.Tick, re.mNum, JALNEDOR.TimeUtil.GetCurrentTimeMS(), re);
                }
                re.ApplyRecordEvent(mCmpGameRoom);
                mLastUsedInputIndex = i;
            }
        }

        /// <summary>
        /// Jumps mCurTick forward to des_edge_tick. Recorded events before the edge are applied in
        /// order, but units, works and timers are not ticked for the skipped span. A target at or
        /// below the current tick does nothing.
        /// </summary>
        public void AlignToSrvTick(int des_edge_tick)
        {
            if (mCurTick >= des_edge_tick) return;

            int from_tick = mCurTick;
            var input_list = mSrvInputList;
            for (int i = mLastUsedInputIndex + 1; i < input_list.Count; i++)
            {
                var re = input_list[i];
                // Events older than the tick the jump starts from are skipped. mLastUsedInputIndex
                // does not move past them, so a later ApplyTickBucketInputSrv will still reach
                // them.
                if (re.Tick < from_tick) continue;
                if (re.Tick >= des_edge_tick) break;

                if (re.GetEventType() != ERecordEventType.None)
                {
                    if (printEvent) LogHelper.InfoFormat("Pre apply re : role {0}, board {1}, re-tick {2}, re-n {3}, time {4}, re '{5}'.", roleId, boardIndex, re.Tick, re.mNum, JALNEDOR.TimeUtil.GetCurrentTimeMS(), re);
                }
                re.ApplyRecordEvent(mCmpGameRoom);
                mLastUsedInputIndex = i;
            }

            mCurTick = des_edge_tick;
            // The server tail is set to the target, which can also move it backwards if it was
            // ahead.
            SetTailTickOfSrvInput(des_edge_tick);
            if (DebugConfig.Inst.BoardLog) LogHelper.InfoFormat("Board : {0}, Align to src-tick. From {1} to {2}. srv-tail {3}.", boardIndex, from_tick, curTick, mTailTickOfSrvInput);
        }

        #endregion input deal
        
     
        #region business model culct

        /// <summary>
        /// Mission games fire for free. Otherwise one shot costs PlayerBulletPrice × bet multiple,
        /// and the whole cost must be on hand.
        /// </summary>
        public int ReqFirePermission()
        {
            if (gameRule == EGameRule.Mission) return (int)ECode.Success;

            var need = LogicSingleton<GlobalCfg>.Inst.PlayerBulletPrice * betMultiple;            
            if (mGold < need ) return (int)ECode.NoEnoughGold;

            return (int)ECode.Success;
        }

        public void Handle_Fire(CmpUnitShoot unit)
        {
            var need = LogicSingleton<GlobalCfg>.Inst.PlayerBulletPrice * betMultiple;
            AddConsume(need, 0);

            Obj.View.OnLogicEvent((int)EGameEvent.AfterFire, unit.Obj);
      
            return;
        }

        /// <summary>
        /// Called repeatedly while the player cannot fire. The first call only notes the time.
        /// After WaitSecBeforeAutoReqEndBattle seconds it drops to the highest bet multiple the
        /// player can still afford, and if none is affordable it asks to end the game.
        /// </summary>
        public void Handle_NoEnoughGoldToFire()
        {
            var t = System.DateTime.Now;
            // mFoundNoEnoughGoldTime starts at MaxValue, so only the first call takes this branch.
            // Once set, it is never reset in this class.
            if ( mFoundNoEnoughGoldTime > t )
            {
                mFoundNoEnoughGoldTime = t;
                return;
            }

            if ((t - mFoundNoEnoughGoldTime).TotalSeconds < (float)LogicSingleton<GlobalCfg>.Inst.WaitSecBeforeAutoReqEndBattle)
            {
                return;
            }

            //fall back to low bet multiple.
            long lower_multiple = 0;
            for (int i = mBetMultipleList.Count - 1; i >= 0; i--)
            {                
                var cost_this = LogicSingleton<GlobalCfg>.Inst.PlayerBulletPrice * mBetMultipleList[i];
                if (mGold >= cost_this)
                {
                    lower_multiple = mBetMultipleList[i];
                    break;
                }
            }

            if (lower_multiple > 0)
            {
                ReqSetBetMultiple(lower_multiple);
                if ( DebugConfig.Inst.BoardLog ) LogHelper.InfoFormat("Change to lower multiple.");
                Obj.View.OnLogicEvent((int)EGameEvent.NoEnoughGold_ChangeMultiple);
            }
            else
            {
                if ( DebugConfig.Inst.BoardLog ) LogHelper.InfoFormat("No gold to fire. Req game-over.");

                Report_RecordEventGameOver("No enought gold");
            }
	    }
        
        /// <summary>
        /// Before a damaged monster above level 5 can die, income points are topped up for its
        /// drop, asking for the shortfall plus a margin of 500 gold or 50 coupon. For example, a
        /// drop of 2000 with 800 held asks for 1700.
        /// </summary>
        public void Handle_UnitGetHit(CmpUnitBase ub)
        {
            if (ub.unitCfgData.CampType == EUnitCampType.Monster
                && ub.unitCfgData.Level > 5
                && ub.hp > dfloat.zero)
            {
                if (ub.unitCfgData.DropGold > 0)
                {
                    var gold_drop = ub.unitCfgData.DropGold * betMultiple;
                    if (mGoldIP < gold_drop)
                    {
                        long need_gold = 500 + gold_drop - mGoldIP;
                        eventSender.ReqIncomePoint(need_gold, 0);
                    }
                }
                if (ub.unitCfgData.DropCoupon > 0)
                {
                    var cp_drop = ub.unitCfgData.DropCoupon * betMultiple;
                    if (mCouponIP < cp_drop)
                    {
                        long need_cp = 50 + cp_drop - mCouponIP;
                        eventSender.ReqIncomePoint(0, need_cp);
                    }
                }               
            }
        }
        

        public void TryReport_GameOver(CmpUnitBase ub, long gold_inc, long coupon_inc)
        {            
            if (ub.campInfo.mCampType == EUnitCampType.Player)
            {
                Report_RecordEventGameOver("Player unit die");
                
                return;
            }
            
        }

        /// <summary>
        /// In non-mission games this takes the cost off the balance at once. The spend goes into
        /// the pending report counters, which TryReportConsumeIncome empties.
        /// </summary>
        public void AddConsume(long gold_cnt, long coupon_cnt)
        {
            if (gameRule == EGameRule.Mission) return;

            mGold -= gold_cnt;
            mCoupon -= coupon_cnt;

            var c = CmpBlockPlayerData.GetPropertySumOnGold(gold_cnt, coupon_cnt, 0);

            mGoldIncTemp -= gold_cnt;
            mCouponIncTemp -= coupon_cnt;

            mConsume += c;
            mConsumeTemp += c;
        }

        /// <summary>
        /// A single income worth more than the report gate is reported at once in its own event and
        /// not added to the pending counters. Smaller amounts are batched. Mission games always
        /// report at once and never touch the balance.
        /// </summary>
        public long AddIncome(long gold_cnt, long coupon_cnt, string unit_cfg)
        {
            if (gameRule != EGameRule.Mission)
            {
                mGold += gold_cnt;
                mCoupon += coupon_cnt;

                if (DebugConfig.Inst.HitLog) LogHelper.InfoFormat("Board add income : role {0}, g + {1} = {2},  c+ {3} = {4}.", roleId, gold_cnt, mGold, coupon_cnt, mCoupon);
            }


            var c = CmpBlockPlayerData.GetPropertySumOnGold(gold_cnt, coupon_cnt, 0);

            if (c > mGateOfReportReportCI || gameRule == EGameRule.Mission )
            {
                var re = new RecordEventReportConsumeIncome(GenerateRecordEventNum(), curTick, (short)boardIndex, gold_cnt, coupon_cnt, 0, c, EChangePropertyCause.Battle, betMultiple, unit_cfg, (int)localIP);
                eventSender.SendRecordEvent(re);
            }
            else
            {
                mGoldIncTemp += gold_cnt;
                mCouponIncTemp += coupon_cnt;
                mIncome += c;
                mIncomeTemp += c;
            }

            if ( gold_cnt > 0 || coupon_cnt > 0)
            {
                TryReportConsumeIncome(true);
            }

            return c;
        }

        public void Apply_NotifyIncomePoint(long _GoldIncomePoint, long _CouponIncomePoint)
        {
            mGoldIP += _GoldIncomePoint;
            mCouponIP += _CouponIncomePoint;
        }

        private void RefreshGateOfReportCI()
        {
            mGateOfReportReportCI = CmpBlockPlayerData.GetGateOfReportConsumeIncome(gold, coupon, bomb);
        }

        /// <summary>
        /// Sends the pending consume and income as one event and clears the counters. This happens
        /// on every tick that has something pending, so the force flag does not change what is
        /// sent.
        /// </summary>
        private void TryReportConsumeIncome(bool force = false)
        {            
            if (mConsumeTemp == 0 && mIncomeTemp == 0)
            {
                return;
            }

            if (gameRule == EGameRule.Mission)
            {                
                force = true;
            }

            
            var re = new RecordEventReportConsumeIncome(GenerateRecordEventNum(), curTick, (short)boardIndex, mGoldIncTemp, mCouponIncTemp, mConsumeTemp, mIncomeTemp, EChangePropertyCause.Battle, betMultiple, "", (int)localIP);
            eventSender.SendRecordEvent(re);

            mGoldIncTemp = 0;
            mCouponIncTemp = 0;
            mConsumeTemp = 0;
            mIncomeTemp = 0;
        }

        #endregion business model culct


        #region refurbish code ext

        #region refurbish game process start end and child

        private string GetLogPrefix()
        {
            return "LogEx";
        }

        /// <summary>
        /// Without an earlier resume, a normal game starts paused (its bet pick resumes it), and a
        /// mission game and a reward race (no bet to pick) start running. Income points reset to 0
        /// after the align, so anything granted before play began is dropped.
        /// </summary>
        public int BeginGamePlay(int srv_tail_tick)
        {
            if (mReqResumeCount > 0) SetGameStatus(EGameStatus.Running);
            else
            {
                if ( gameRule == EGameRule.Mission || gameRule == EGameRule.RewardRace) SetGameStatus(EGameStatus.Running);
                else SetGameStatus(EGameStatus.Pausing);
            }

            if (printEvent) LogHelper.InfoFormatEx(ConsoleColor.White, GetLogPrefix(), "Board {0} : Begin Game Play, srv tail-tick {1}, lock input util {2}.   $$$   $$$   $$$   $$$   $$$   $$$   $$$   $$$   $$$", boardIndex, srv_tail_tick, mLockInputSegTailTick);

            AlignToSrvTick(srv_tail_tick);


            mGoldIP = 0;
            mCouponIP = 0;
            return (int)ECode.Success;
        }
              
        #endregion refurbish game process start end and child

    
        #region game maintain        

        /// <summary>
        /// Order matters: player data must hold the final balance before the last report is sent.
        /// </summary>
        public int EndGamePlay(RecordEventGameResult r)
        {
            ChangePlayerStar(1);            

            SetGameStatus(EGameStatus.Cover);
            
            SavePropertyToDV();

            TryReportConsumeIncome();

            if ( printEvent ) LogHelper.InfoFormat("Game Board : End game play. Get game result. board {0}, role {1}, cup change {2}.", boardIndex, roleId, mCupChange);
            return (int)ECode.Success;
        }

       

        #region skeleton
        
        public void AddWork( BoardWork w )
        {            
            mWorkList.Add( w );
            w.Init();
            SetLastAddWorkTick(curTick);
        }

        /// <summary>
        /// Finished works are removed after the update pass, so the list is never changed while it
        /// is being walked.
        /// </summary>
        public void HandleBoardWork( long elapse_ms )
        {
            mToDelWorkList.Clear();
            for (int i = 0; i < mWorkList.Count; i++)
            {
                var w = mWorkList[i];
                w.Update(elapse_ms);
                if (w.done) mToDelWorkList.Add(w);
            }

            for (int i = 0; i < mToDelWorkList.Count; i++)
            {
                var w = mToDelWorkList[i];
                w.Dispose();
                mWorkList.Remove(w);
                mDelWorkCount++;
            }
        }

        public int GetWorkCount()
        {
            return mWorkList.Count;
        }

        public bool IsAllWorkDone()
        {
            return mWorkList.Count == 0;
        }

        public bool IsSomeWorkDone(int fit_fun_mask)
        {
            int c = 0;
            for (int i = 0; i < mWorkList.Count; i++)
            {
                var w = mWorkList[i];
                if (((int)w.GetBoardWorkType() & fit_fun_mask) != 0)
                {
                    if ( !w.done) c++;
                }
            }
            return c == 0;
        }

        public void ClearAllBoomWorks()
        {
            int ti = 0;
            while (ti < mWorkList.Count)
            {
                var w = mWorkList[ti];
                if (w.GetBoardWorkType() == EBoardWorkType.Boom)
                {
                    w.Dispose();
                    mWorkList.RemoveAt(ti);
                }
                else
                {
                    ti++;
                }
            }            
        }
        #endregion skeleton

        #region scheduled works 

        /*!
        @brief Add work which start work after start_delay_ms.
        */
        public void AddScheduledWork( BoardWork w, int start_delay_ms = 0 )
        {
            w.setStartDelayMS(start_delay_ms);
            mScheduledWorkList.Add(w);
        }
        /*!
        @brief Move due scheduled works to work list, return the count loaded.
        */
        public int LoadScheduledWorkList( int max_load_count = 0 )
        {
            int c = 0;
            int ti = 0;
            while (ti < mScheduledWorkList.Count)
            {
                var w = mScheduledWorkList[ti];
                if (w.startDelayMS > 0)
                {
                    ti++;
                }
                else
                {
                    mScheduledWorkList.RemoveAt(ti);

                    if ( DebugConfig.Inst.BoardLog ) LogHelper.InfoFormat("Add scheduled work : {0}.", w.GetBoardWorkType());
                    AddWork(w);
                    c++;
                    if (max_load_count > 0 && c >= max_load_count)
                    {                        
                        break;
                    }
                }
            }
            return c;
        }

        #endregion scheduled work


        #region list object 

        //!Action and updaete of characters
        public void UpdateUnitList(long elapse_ms)
        {
            // The scene's object id order sets the update order. Dead units and bullets are
            // returned to their pool, but InvokeUpdate still runs for them on this pass.
            var lst = mCmpSceneBase.ObjIdOrderList;
            #region unit
            int k = 0;

            #region second order update
            while (k < lst.Count)
            {
                var oid = lst[k];
                var obj = CyroZa.LogicSingleton<LogicCore>.Inst.ObjMgr.GetObj(oid);
                if (obj == null) //must be hitted and exploded.
                {
                    k++;
                    continue;
                }
                if (!obj.active)
                {
                    k++;
                    continue;
                }

                var ub = obj.GetCmp<CmpUnitBase>(false);
                if (ub != null)
                {
                    if (ub.IsUnitDead())
                    {
                        mUnitPoolPoolGroup.Destroy(ub);
                    }
                }

                var bu = obj.GetCmp<CmpBullet>(false);
                if (bu != null)
                {
                    if (bu.reqDestroySelf)
                    {
                        mBulletPoolGroup.Destroy(bu);
                    }
                }

                obj.InvokeUpdate(elapse_ms);

                k++;
            }
            #endregion second order update

            #endregion unit

        }

        public void UpdateScheduledWorkList( long elapse_ms )
        {
            for (int i = 0; i < mScheduledWorkList.Count; i++)
            {
                var w = mScheduledWorkList[i];
                var val = w.startDelayMS;

                w.setStartDelayMS(val - elapse_ms);
            }
        }

        public int GetScheduledWorkCount()
        {
            return mScheduledWorkList.Count;
        }

        #endregion list object 

        public void Shop_GiveUp()
        {
            SetGiveUp(true);
            boardStateMgr.ChangeState("Idle", true);
        }

        public void Shop_AddOperationCountAndProp()
        {

        }

        /// <summary>
        /// True once no work has been added for longer than CheckGameOverCDMS, at 50 ms per tick.
        /// </summary>
        public bool ItIsTimeToExecuteGameOver()
        {
            if ((curTick - lastAddWorkTick) * 50 > LogicSingleton<DebugConfig>.Inst.CheckGameOverCDMS) return true;
            return false;
        }
        public EGameResultForPlayer CheckGameOver()
        {
            EGameRoomMode m = mCmpGameRoom.roomMode;
            if (EGameRoomMode.Mission == m)
            {
                return EGameResultForPlayer.Unknown;
            }
            
            if (mMyScore >= mCmpGameRoom.goalScore) return EGameResultForPlayer.Win;
            return EGameResultForPlayer.Unknown;
        }

        /// <summary>
        /// Game over is sent to the server only once per board. Pending consume and income are
        /// flushed first, so the server sees them before the game-over event.
        /// </summary>
        public void Report_RecordEventGameOver( string reason )
        {
            if ( DebugConfig.Inst.BoardLog ) LogHelper.InfoFormat("Report RE-GameOver : tick {0}, r {1}. reason '{2}'. $$$$$$$$$$$$$$$$$$$$$$$$ ", curTick, mMyResult, reason);

            if (!mReqEndBattle)
            {
                mReqEndBattle = true;

                TryReportConsumeIncome(true);

                if (mEventSender != null) mEventSender.SendRecordEvent(new RecordEventGameOver(GenerateRecordEventNum(), mCurTick, (short)boardIndex, roleId, mMyResult, reason));
            }
        }
        #endregion game maintain

        #region devlope

        public bool HasHoles()
        {
            return false;
        }

        #region modify grid lock

        public void ClearAllGridLocks()
        {
            mModifyLockDic.Clear();
            mDropLockDic.Clear();
        }

        public bool IsGridLocked(VectorI2 g, int print_reason = 0)
        {
            bool re = GetModifyGridLock(g);            
            return re;
        }

        public bool GetModifyGridLock(VectorI2 g)
        {
            if (mModifyLockDic.Contains(g)) return true;
            return false;
        }

        public int AddModifyLock(VectorI2 g)
        {
            if (mModifyLockDic.Contains(g))
            {
                return (int)ECode.DuplicateTileLock;
            }
            mModifyLockDic.Add(g);
            return (int)ECode.Success;
        }

        public void RemoveModifyLock(VectorI2 g)
        {            
            mModifyLockDic.Remove(g);
        }

        public int AddModifyGridLockByGraph(XXLGraph graph)
        {
            for (int i = 0; i < graph.gridList.Count; i++)
            {
                AddModifyLock(graph.gridList[i]);
            }
            return 0;
        }

        public void RemoveModifyGridLockByGraph(XXLGraph graph)
        {
            for (int i = 0; i < graph.gridList.Count; i++)
            {
                RemoveModifyLock(graph.gridList[i]);
            }
        }

        #endregion modify grid lock

        #region app supplement

        public void PrintStatus()
        {
            long gold_sum = 0, coupon_sum = 0;
            var n = GetUnitDropFundSum(null, out gold_sum, out coupon_sum);
            LogHelper.InfoFormat("Board {0} : In scene unit {1}. BornTask {2}. ", boardIndex, mCmpSceneBase.ObjIdOrderList.Count, mBornTask.Count);
            LogHelper.InfoFormat(string.Format("Drop fund : {0} + {1} * {2} = {3}", gold_sum, coupon_sum, 18L, n));
            LogHelper.InfoFormat(string.Format("Req boom x {0}, exe boom x {1}", mReqBoomEnemyList.Count, mBoomEnemyList.Count));

            foreach (var item in mCountDicByUnitL2Type)
            {
                var t = item.Key;
                var count = item.Value;

                var max_count = LogicSingleton<GlobalCfg>.Inst.GetMaxUnitCountByL2Type(t);
                LogHelper.InfoFormat("    l2t {0} , count  {1} / {2}", t, count, max_count);
            }
        }

        public int ReqTriggerEle( VectorI2 grid )
        {
            return 0;            
        }

        /// <summary>
        /// Moves LastPassedLevel one step at a time and stops before a level whose next cfg is
        /// missing. Going down past the start resets it to 0.
        /// </summary>
        public static void ChangeLastPassedLevel(int change)
        {
            if (change == 0) return;
            int t = Math.Abs(change);
            int n = t / change;

            for (int i = 0; i < t; i++)
            {
                var llevel = LogicSingleton<LogicCore>.Inst.Environment.PlayerPrefs_GetInt("LastPassedLevel", 0);
                var n_llevel = llevel + n;
                var cfg = LevelCfg.GetCfgData(n_llevel + 1);
                if (cfg != null)
                {
                    LogicSingleton<LogicCore>.Inst.Environment.PlayerPrefs_SetInt("LastPassedLevel", n_llevel);
                    continue;
                }
                else
                {
                    if (change < 0) LogicSingleton<LogicCore>.Inst.Environment.PlayerPrefs_SetInt("LastPassedLevel", 0);
                    return;
                }
            }
        }

        public static void ChangePlayerEnergy(int inc)
        {
            
        }
        public static void ChangePlayerStar(int inc)
        {
        }
        #endregion app supplement

        #region grid calculator

        public static bool IsValidTile(TileMap map, VectorI2 g)
        {
            ETile tt = (ETile)map.GetTile(g);
            return ETile.Tile == tt;
        }
        #endregion grid calculator

        #endregion devlope

        #region add-unit-for-test

        #region unit count on map

        private int GetFrontUnitCount(EUnitL2Type l2t)
        {
            int count = 0;
            if (mCountDicByUnitL2Type.TryGetValue(l2t, out count))
            {
                return count;
            }
            else return count;
        }

        private void AddFrontUnitCount(EUnitL2Type l2t)
        {
            int count = 0;
            if (mCountDicByUnitL2Type.TryGetValue(l2t, out count))
            {
                mCountDicByUnitL2Type[l2t] = count + 1;
            }
            else
            {
                mCountDicByUnitL2Type.Add(l2t, 1);
            }
        }

        private void RemoveFrontUnitCount(EUnitL2Type l2t)
        {
            int count = 0;
            if (mCountDicByUnitL2Type.TryGetValue(l2t, out count))
            {
                if (count - 1 < 0)
                {
                    LogHelper.ErrorFormat("Exp388948 Invalid count in CountDic ByUnitL2Type. l2t {0}, count {1}.", l2t, count);
                }
                mCountDicByUnitL2Type[l2t] = count - 1;
            }
            else
            {
                LogHelper.ErrorFormat("Exp388949 Get count failed ! l2t {0}.", l2t);
            }
        }

        #endregion unit count on map

        #region unit object pool

        /// <summary>
        /// Units are created hidden and far off-screen. Creating one after tick 0 means a pool ran
        /// dry, and that gets logged.
        /// </summary>
        private CmpUnitBase UnitPool_Create(ObjPoolEx<CmpUnitBase> pool, string str_id)
        {
            if (curTick > 0) LogHelper.InfoFormat("Create unit during battle !!! '{0}'.", str_id);

            var cfg = CfgMgr<UnitCfgData>.GetCfgData(str_id);
                       
            var obj = LogicSingleton<LogicCore>.Inst.ObjFactory.CreateObject("UnitAirBattle", str_id, cfg.Level);
            var cmp = obj.GetCmp<CmpUnitBase>(false);

            if (cmp != null)
            {
                cmp.InitUnit(this);
                if ( cfg.CampType == EUnitCampType.Player) cmp.SetPrefabList( mLevelCfgData.PlayerPrefabList);
            }

            // add obj from gameboard's sceneNode
            IntMath.DVector3 preposition = new IntMath.DVector3(MathConst.FARFARAWAY, (dfloat)0, (dfloat)0);
            mCmpSceneBase.AddObj(obj, preposition);

            // set pos
            var tsf = obj.GetCmp<CmpTransform>(false);
            tsf.SetPos(preposition, false);
            tsf.SetDir(IntMath.DVector3.up, true);

            //create view 
            LogicSingleton<LogicCore>.Inst.Environment.GetObjViewFactory().CreateObjView(obj);
            obj.SetActive(false);

            return cmp;
        }

        /// <summary>
        /// Each reuse counts toward the per-type on-map limit and the HP statistics.
        /// UnitPool_Reclaim takes the count back off.
        /// </summary>
        private void UnitPool_PreReuse(ObjPoolEx<CmpUnitBase> pool, string str_id, CmpUnitBase cmp)
        {
            cmp.ResetHp(true);
            cmp.Obj.SetActive(true);
            cmp.Obj.View.OnLogicEvent((int)EGameEvent.ElePreReuse);
            AddFrontUnitCount(cmp.unitCfgData.UnitL2Type);

            mUnitCreateCount++;
            mUnitHpSum += (long)cmp.hp;
            mUnitLevelSum += cmp.unitCfgData.Level;
        }
        
        private void UnitPool_Reclaim(ObjPoolEx<CmpUnitBase> pool, CmpUnitBase cmp)
        {
            RemoveFrontUnitCount(cmp.unitCfgData.UnitL2Type);

            cmp.Obj.SetActive(false);
            var tsf = cmp.Obj.GetCmp<CmpTransform>(false);
            tsf.SetPos(new IntMath.DVector3(MathConst.FARFARAWAY, (dfloat)0, (dfloat)0), true);
            cmp.Obj.View.OnLogicEvent((int)EGameEvent.ElePreReclaim);
        }
        
        private void UnitPool_FinalDestroy( ObjPoolEx<CmpUnitBase> pool, CmpUnitBase cmp)
        {
            LogicSingleton<LogicCore>.Inst.Environment.GetObjViewFactory().DestroyObjView(cmp.Obj);
            mCmpSceneBase.RemoveObj(cmp.Obj);
            LogicSingleton<LogicCore>.Inst.ObjFactory.DestroyObject(cmp.Obj, false);
        }
        #endregion unit object pool

        #region bullet object pool

        public string GetBulletPrefab(string cfg_id)
        {            
            try
            {
                string ret = "";
                mBulletCfgId2Prefab.TryGetValue(cfg_id, out ret);
                return ret;
            }
            catch (Exception)
            {
                return "";               
            }
        }

        private CmpBullet Bullet_Create(ObjPoolEx<CmpBullet> pool, string str_id)
        {
            if (curTick > 0) LogHelper.InfoFormat("Create bullet during battle !!! '{0}'.", str_id);

            var obj = LogicSingleton<LogicCore>.Inst.ObjFactory.CreateObject("Bullet", str_id, 0, 0);
            if (obj == null) return null;
            var cmp = obj.GetCmp<CmpBullet>(false);
            cmp.SetPrefabPath(GetBulletPrefab(str_id), str_id);
                        
            // add obj from gameboard's sceneNode
            IntMath.DVector3 preposition = new IntMath.DVector3(MathConst.FARFARAWAY, (dfloat)0, (dfloat)0);
            mCmpSceneBase.AddObj(obj, preposition);
            
            // set pos
            var tsf = obj.GetCmp<CmpTransform>(false);
            tsf.SetPos(preposition, false );
            tsf.SetDir(IntMath.DVector3.up, true);

            //create view 
            LogicSingleton<LogicCore>.Inst.Environment.GetObjViewFactory().CreateObjView(obj);

            return cmp;
        }

        private void Bullet_PreReuse(ObjPoolEx<CmpBullet> pool, string str_id, CmpBullet cmp)
        {
            cmp.Obj.SetActive(true);
            cmp.Obj.View.OnLogicEvent((int)EGameEvent.ElePreReuse);
            
        }

        private void Bullet_Reclaim(ObjPoolEx<CmpBullet> pool, CmpBullet cmp)
        {
            cmp.Obj.SetActive(false);
            var tsf = cmp.Obj.GetCmp<CmpTransform>(false);
            tsf.SetPos(new IntMath.DVector3(MathConst.FARFARAWAY, (dfloat)0, (dfloat)0), true);            
            cmp.Obj.View.OnLogicEvent((int)EGameEvent.ElePreReclaim);
        }

        private void Bullet_FinalDestroy(ObjPoolEx<CmpBullet> pool, CmpBullet cmp)
        {
            LogicSingleton<LogicCore>.Inst.Environment.GetObjViewFactory().DestroyObjView(cmp.Obj);
            mCmpSceneBase.RemoveObj(cmp.Obj);
            LogicSingleton<LogicCore>.Inst.ObjFactory.DestroyObject(cmp.Obj, false);
        }

        #endregion bullet object pool
        
        /// <summary>
        /// Sends a random monster from hit_dp toward the origin, or straight up when it is within
        /// 0.01 of the origin.
        /// </summary>
        public void TestSpawnFighter(IntMath.DVector3 hit_dp)
        {
            hit_dp.z = 0;
            var fly_from_dp = hit_dp;
            IntMath.DVector3 dir = IntMath.DVector3.zero - hit_dp;
            if (dir.magnitude < TinyDis)
            {
                dir = IntMath.DVector3.up;
            }
            dir.Normalize();
            IntMath.DVector3 dis = dir * 25;

            IntMath.DVector3 fly_to_dp = fly_from_dp + dis;

            var cfg_data = SelectRandomUnitCfgData(true);
            if (cfg_data == null) return;

            var the_fighter = mUnitPoolPoolGroup.Create(cfg_data.dataId);
            the_fighter.SetCampInfo(new CampInfo( 0, EUnitCampType.Monster, 0 ));
            var tsf = the_fighter.Obj.GetCmp<CmpTransform>(false);
            tsf.SetPos(fly_from_dp, true);
            tsf.SetDir(dir, true);
        }

        private static readonly dfloat TinyDis = dfloat.f0_01;
        /// <summary>
        /// Picks a monster cfg at random with mRandom, so spawning stays deterministic. Pools still
        /// holding at least half their store count are preferred. A pool whose type is at its
        /// on-map cap is skipped. Returns null when no pool is usable.
        /// </summary>
        public UnitCfgData SelectRandomUnitCfgData( bool print )
        {
            if (CyroZa.LogicSingleton<DebugConfig>.Inst.LimitEnemyBorn)
            {                
                var la_index = mRandom.Next() % mLimitEnemyList.Count;
                var la_cfg_id = mLimitEnemyList[la_index];
                return CfgMgr<UnitCfgData>.GetCfgData(la_cfg_id);
            }

            // The usable pool list is built once, on first use, and never rebuilt.
            if (mUsablePoolList.Count == 0)
            {
                for (int i = 0; i < mRoomUnitCfgMgr.list.Count; i++)
                {
                    var s = mRoomUnitCfgMgr.list[i];
                    var cfg_id = s.UnitID;
                    if (s.RoomLevel == roomLevel)
                    {
                        var t = mUnitPoolPoolGroup.GetPool(cfg_id);
                        if (t != null)
                        {
                            mUsablePoolList.Add(t);
                            if (CyroZa.LogicSingleton<DebugConfig>.Inst.RoomUnitCfg) LogHelper.InfoFormat("Add pool to sel-list : '{0}'.  pool size {1}.", cfg_id, mUsablePoolList.Count);
                        }
                        else LogHelper.ErrorFormat("Exp3390293 Get pool failed ! '{0}'.  pool size {1}.", cfg_id, mUsablePoolList.Count);
                    }
                }
            }

            mTempPoolList.Clear();
            mTempPoolListLowPri.Clear();
            for (int i = 0; i < mUsablePoolList.Count; i++)
            {
                var p = mUsablePoolList[i];
                var cfg = CfgMgr<UnitCfgData>.GetCfgData(p.poolKeyId);
                

                var sys_count = GetFrontUnitCount(cfg.UnitL2Type);
                var get_max = LogicSingleton<GlobalCfg>.Inst.GetMaxUnitCountByL2Type(cfg.UnitL2Type);
                if (sys_count < get_max)
                {
                    if (cfg.CampType != EUnitCampType.Monster) continue;

                    if (p.objCount >= cfg.StoreCount/2 )
                    {
                        mTempPoolList.Add(p);
                    }
                    mTempPoolListLowPri.Add(p);
                }
            }
            if (mTempPoolList.Count == 0 && mTempPoolListLowPri.Count == 0)
            {
                if ( print ) LogHelper.InfoFormat("There is no usable pool !");
                return null;
            }
            List<ObjPoolEx<CmpUnitBase>> sel_list = null;
            if (mTempPoolList.Count > 0) sel_list = mTempPoolList;
            else if (mTempPoolListLowPri.Count > 0) sel_list = mTempPoolListLowPri;
            else return null;

            var sel_index = mRandom.Next() % sel_list.Count;
            var sel_pool = sel_list[sel_index];
            return CfgMgr<UnitCfgData>.GetCfgData(sel_pool.poolKeyId);
        }

        #region test game over

        public void GetUnitCount(out int npc_cnt, out int bullet_out)
        {
            npc_cnt = bullet_out = 0;
            var lst = mCmpSceneBase.CollectObj("", EUnitType.All, -1);
            for (int i = 0; i < lst.Count; i++)
            {
                var ub = lst[i].GetCmp<CmpUnitBase>(false);
                if (ub != null)
                {
                    if (ub.campInfo.mCampType == EUnitCampType.Monster)
                    {
                        npc_cnt++;
                    }
                }
                var bu = lst[i].GetCmp<CmpBullet>(false);
                if (bu != null)
                {
                     bullet_out++;
                }
            }
        }


        /// <summary>
        /// return sum of i-points.
        /// </summary>
        /// <param name="enemy_list"></param>
        /// <returns></returns>
        public long GetUnitDropFundSum(List<ulong> enemy_list, out long gold, out long coupon)
        {
            gold = 0;
            coupon = 0;
            bool coupon_as_hit = clientGlobalCopy.VarGetBool("BomberUnit_HitCoupon", false);
            long r = 0;
            var lst = mCmpSceneBase.CollectObj("", EUnitType.All, -1);
            for (int i = 0; i < lst.Count; i++)
            {
                var ub = lst[i].GetCmp<CmpUnitBase>(false);
                if (ub == null) continue;

                if (ub.campInfo.mCampType != EUnitCampType.Monster) continue;

                var g = ub.unitCfgData.DropGold * betMultiple;
                var cp = ub.unitCfgData.DropCoupon * betMultiple;
                if ( cp > 0 && !coupon_as_hit)
                {
                    continue;
                }
                r += g + cp * 18L;

                gold += g;
                coupon += cp;
                if ( enemy_list != null) enemy_list.Add(ub.Obj.Id);
            }
            return r;
        }

        #endregion test game over

        #region born queue

        private void UpdateAirLine(long ElapseMS)
        {
            for (int i = 0; i < mAirLineGroup.Length; i++)
            {
                var air_line_list = mAirLineGroup[i];
                for (int j = 0; j < air_line_list.Count; j++)
                {
                    var line = air_line_list[j];

                    line.UseCDMS -= ElapseMS;
                    if (line.UseCDMS < 0) line.UseCDMS = 0;
                }
            }
        }

        int mUpdateCount = 0;

        dfloat FastSpeed = (dfloat)"1.1";
        dfloat NormalSpeed = (dfloat)"0.95";
        dfloat SlowSpeed = (dfloat)"0.9";

        HashSet<string> mLimitEnemyDic = new HashSet<string>();
        List<string> mLimitEnemyList = new List<string>();

        public const int XAutoMoveIntervalMS = 80;

        /// <summary>
        /// Always returns 22766, even when a queue was created, so the caller logs this as a
        /// failure on every tick.
        /// </summary>
        internal int TryBornEnemy(long elapse_ms)
        {
            mBornEnemyCDMS -= elapse_ms;
            if (mBornEnemyCDMS <= 0)
            {
                mBornEnemyCDMS = LogicSingleton<GlobalCfg>.Inst.BornEnemy_IntervalMS;

                CreateAirQueue();
            }
            return 22766;
        }

        private void CreateAirQueue()
        {
            var cfgData = SelectRandomUnitCfgData(true);
            if ( cfgData == null ) {

                LogHelper.InfoFormat( "[CreateAirQueue] failed !");
                return;
            }
            int num = 1;

            int bullet_count = 0;
            int unit_count = 0;
            GetUnitCount(out unit_count, out bullet_count);
            // With more than half the bullet store on screen, the next spawn attempt comes after
            // just 20 ms.
            if ( bullet_count > LogicSingleton<GlobalCfg>.Inst.BulletStoreCount / 2)
            {
                mBornEnemyCDMS = 20;
            }

            if (cfgData.AIMode == EAIMode.Move)
            {
                var pool = unitPoolPoolGroup.GetPool(cfgData.dataId);
                if (pool == null)
                {
                    LogHelper.Error("Get unit pool failed ! Cfg '" + cfgData.dataId + "'. ");
                    return;
                }
                if (!string.IsNullOrEmpty(cfgData.strCreateNumRange))
                {
                    string[] aryNum = cfgData.strCreateNumRange.Split(new char[] { ',' });
                    if (aryNum.Length == 2)
                    {
                        // The range comes from cfg as "min,max". Next's upper bound is exclusive,
                        // judging by the usual convention, and the count is capped by the units
                        // left in the pool.
                        num = mRandom.Next(int.Parse(aryNum[0]), int.Parse(aryNum[1]));
                    }
                }

                if (num > pool.objCount) num = pool.objCount;
            }
            else
            {
                num = 1;
            }
            var airArry = AirLine.RandomLineForUnit(sceneBase, cfgData.strLineArry);
            if (airArry == null || airArry.Count <= 0)
            {
                LogHelper.InfoFormat("Select random ailine failed !" );
                return;
            }
                       

            var act_unit = mCmpSceneBase.CollectObj("", EUnitType.Unit);
            // A wave that would push the scene past its unit cap is dropped whole, not trimmed.
            if (act_unit.Count + num * airArry.Count > LogicSingleton<GlobalCfg>.Inst.MaxUnitCountInScene)
            {
                return;
            }

            AirLine air = null;
            for (int i = 0; i < airArry.Count; i++)
            {
                air = airArry[i];
                air.UseCDMS = AirLineUseCDMS;

                // Units on one line are spaced in time by the spacing distance divided by speed,
                // with each later unit delayed by that much more.
                long beside = (long)(cfgData.nBothDistance / cfgData.MoveSpeed);
                for (int j = 0; j < num; j++)
                {
                    if ( DebugConfig.Inst.LimitEnemyBorn )
                    {
                        if (mHistoryBornCount >= DebugConfig.Inst.LimitEnemyBornHistoryCount)
                        {
                            LogHelper.InfoFormat("Limit born count by debug-config.");
                            break;
                        }
                    }

                    BornUnitTask task = new BornUnitTask() { Cfg = cfgData, Line = air, CDMS = j * beside };
                    mBornTask.Add(task);

                    if ( DebugConfig.Inst.EnemyBornLog)LogHelper.InfoFormat("Add born task : cfg '{0}', line {1}, cdms {2}.", task.Cfg, task.Line, task.CDMS);

                    mHistoryBornCount++;
                }
            }
        }


       DateTime mLastPrintPoolStateTime = DateTime.MinValue;

        /// <summary>
        /// Born tasks are frozen while a boom is running. A task that comes due while its pool is
        /// empty is dropped, not retried.
        /// </summary>
        private void UpdateBornTaskList(long elapse_ms)
        {
            if (EBoomStage.Null != mBoomStage) return;

            int ti = 0;
            while (ti < mBornTask.Count)
            {
                var task = mBornTask[ti];
                task.CDMS -= elapse_ms;
                if (task.CDMS <= 0)
                {                    
                    var pool = unitPoolPoolGroup.GetPool(task.Cfg.dataId);
                    if (DebugConfig.Inst.EnemyBornLog) LogHelper.InfoFormat("Execute born task : cfg '{0}', line {1}, cdms {2}.  #  #  #  #  #  #  #  #  #  #  #  #", task.Cfg, task.Line, task.CDMS);

                    if (pool.objCount > 0)
                    {                       
                        CmpUnitBase ub = mUnitPoolPoolGroup.Create(task.Cfg.dataId);
                        ub.SetCampInfo(new CampInfo(0, EUnitCampType.Monster, 0));                        
                        ub.ResetHp(true);
                        if (CyroZa.LogicSingleton<DebugConfig>.Inst.AppendUnitLog) ub.AppendUnitLog("After  born enemy. HpMaxBase {0}, HpMax {1}.", ub.hpMaxBase, ub.hpMax);

                        var tsf = ub.Obj.GetCmp<CmpTransform>(false);
                        var pos = task.Line.ptList[0];
                        var up = task.Line.ptList[1] - task.Line.ptList[0];
                        tsf.SetPos(pos, true);
                        tsf.SetDir(up, true);

                        var unit_move = ub.Obj.GetCmp<CmpUnitMove>(false);
                        unit_move.mNextPath.Clear();
                        if ( task.Cfg.AIMode == EAIMode.Move)
                            unit_move.mNextPath.AddRange( task.Line.ptList);

                        if (ub.unitCfgData.AIMode == EAIMode.StayForSec)
                            ub.SetTargetWorkingMS((long)(ub.unitCfgData.StaySec * dfloat.f1000));
                        else ub.SetTargetWorkingMS(999999 * 1000);
                    }
                    else
                    {
                        if (DebugConfig.Inst.EnemyBornLog) LogHelper.InfoFormat("Pool is empty !!!! cfg '{0}'. Need create new inst.", task.Cfg.dataId);
                    }

                    mBornTask.RemoveAt(ti);                    
                }
                else
                {
                    ti++;
                }
                if (mBornTask.Count == 0) break;
            }
        }

        #endregion born queue

        public void ReclaimUnit(CmpUnitBase unit)
        {
            unit.AppendUnitLog("Reclaim !");
            mUnitPoolPoolGroup.Destroy(unit);
        }

        DataVessel mPlayerData = new DataVessel(false);
        AIBehavioursTree mAiTree;

        RobotAIPlanMgr mAiPlanMgr;
        AIBTDatabase mAiDb;

        #endregion add-unit-for-test

        #endregion refurbish code ext
    }
}
