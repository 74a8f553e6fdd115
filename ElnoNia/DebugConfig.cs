/*
 * Holds one process-wide set of debug switches, logging toggles and tuning numbers, filled from an
 * XML text named DebugConfig that ReadDebugConfig fetches through the logic core's environment.
 * Most settings are private fields or private-set auto-properties behind read-only properties.
 * ReadDebugConfig overwrites each of them by an absolute XPath under /Config, using five static
 * readers for bool, int, float, string and dfloat values. Field initializers therefore apply only
 * until the first read; after it, a missing node yields the reader's default rather than the
 * initializer. The same XmlDocument then goes to DebugConfigForPing.Load, and a summary plus
 * warnings for two test-only switches are logged. A few Set methods flip single switches at run
 * time until the next read.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;
using JALNEDOR;
using IntMath;
using CyroZa;

namespace ElnoNia
{
    /// <summary>
    /// The constructor does nothing, so until ReadDebugConfig runs every setting holds its field
    /// initializer or its type default (false, 0, or null for the string auto-property).
    /// </summary>
    public class DebugConfig : LogicSingleton<DebugConfig>, IDisposable
    {
        public DebugConfig()
        {
        }
        /// <summary>
        /// Explicit interface implementation: it is reachable only through an IDisposable
        /// reference, and it only forwards to the base class's Dispose.
        /// </summary>
        void IDisposable.Dispose()
        {
            base.Dispose();
        }
        #region Debug开放变量

        /// <summary>
        /// Backing fields with the m prefix and auto-properties with private setters are assigned
        /// inside ReadDebugConfig, apart from the few Set methods below; their starting values hold
        /// only until the file is read.
        /// </summary>
        bool mLogHelperOnServer = false;
        /// <summary>
        /// Starts false; ReadDebugConfig_ReadBool later sets it true only when the node's Value
        /// attribute is the text true in any letter case.
        /// </summary>
        public bool LoginById { get; private set; }
        public bool AlwaysUseChannelSettingInFile { get; private set; }
        public bool PoiLog { get; private set; }
        public bool LogHelperOnServer { get { return mLogHelperOnServer; } }

        public bool SaveLog { get; private set; }
        bool mPrintPoi = false;

        public bool RankLog { get; private set; }

        public bool GMCLog { get; private set; }

        public bool FundLog { get; private set; }

        public bool TempWaterLog { get; private set; }
        public bool DramaLog { get; private set; }
        public bool ConsumeIncomeLog { get; private set; }
        public bool PrintPoi { get { return mPrintPoi; } }
        public bool SharedWaterToAll { get; private set; }
        public bool JamLogin { get; private set; }
        public bool JamChangePlayerProperty { get; private set; }
        public bool RechargeForRobot { get; private set; }
        /// <summary>
        /// One entry of the RechargeForRobotCent list, built from one "rate,cent" piece of the
        /// RechargeForRobotCent setting; the rate is parsed as double and the cent as long.
        /// </summary>
        public class RobotRechargeInfo
        {
            public double Rate = 0;
            public long Cent = 0;
        }
        /// <summary>
        /// Public list that each ReadDebugConfig call clears and refills. It is empty when the
        /// setting is missing or blank, and after a malformed piece it holds only the pairs parsed
        /// before that piece.
        /// </summary>
        public List<RobotRechargeInfo> RechargeForRobotCent = new List<RobotRechargeInfo>();
        /// <summary>
        /// Timeout in seconds used when LongTot is off. ReadDebugConfig reads it with a default of
        /// 25 when the node or attribute is missing or empty; before any read it is 0.
        /// </summary>
        public int NetTotSec { get; private set; }
        /// <summary>
        /// Selects the fixed 360-second timeout in GetNetConnectionTimeoutSec instead of NetTotSec.
        /// </summary>
        bool mLongTot = false;
        public bool LongTot { get { return mLongTot; } }
        /// <summary>
        /// Returns 360 when LongTot is set, otherwise NetTotSec. Example: with LongTot false and no
        /// NetTotSec node, the result is 25; with LongTot true, NetTotSec is ignored entirely.
        /// </summary>
        public int GetNetConnectionTimeoutSec()
        {
            if (LongTot)
                return 360;
            else
                return NetTotSec;
        }
        bool mJamDeliverGoods = false;
        public bool JamDeliverGoods { get { return mJamDeliverGoods; } }
        bool mDoNotSaveToDB = false;
        public bool DoNotSaveToDB { get { return mDoNotSaveToDB; } }
        bool mFrequentlySaveToDB = false;
        public bool FrequentlySaveToDB { get { return mFrequentlySaveToDB; } }
        bool mForbidGMCmd = false;
        public bool ForbidGMCmd { get { return mForbidGMCmd; } }
        public bool DebugKey { get; private set; }
        public bool DummyLogin { get; private set; }
        public bool ShowTestCommodity { get; private set; }
        public bool TestLogin { get; private set; }
        public bool OrderFormLog { get; private set; }
        public bool AllowSendLogToClient { get; private set; }
        public bool NoDrama { get; private set; }
        public bool EasyToHitDownUnit { get; private set; }
        public bool ShopLog { get; private set; }

        bool mStageLog = false;
        bool mEnterBattleLog = false;
        bool mTempLog = false;
        bool mOpenNetLog = false;
        bool mSLLog = false;
        bool mCatLog = false;
        bool mLogClientMessage = false;
        bool mLogToFileOnClient = false;
        /// <summary>
        /// Starts true, but ReadDebugConfig sets it false unless the file says true, because
        /// ReadDebugConfig_ReadBool's default is false.
        /// </summary>
        bool mLogToConsoleOnClient = true;
        bool mCloseLog = false;
        /// <summary>
        /// Stored as an int; NoNetwork is true for any nonzero value. It starts at 1, so NoNetwork
        /// is true before the file is read. It becomes 0, and NoNetwork false, when the node is
        /// missing, because ReadDebugConfig_ReadInt defaults to 0.
        /// </summary>
        int mNoNetwork = 1;
        bool mAnimLog = false;

        public bool OpenNetLog { get { return mOpenNetLog; } }
        public bool LogClientMessage { get { return mLogClientMessage; } }
        public bool LogToFileOnClient { get { return mLogToFileOnClient; } }
        public bool LogToConsoleOnClient { get { return mLogToConsoleOnClient; } }
        public bool CloseLog { get { return mCloseLog; } }
        /// <summary>
        /// Reads mLogAdministrationKeyNum, which is declared further down beside the shop settings
        /// and filled from the LogAdministrationKeyNum node.
        /// </summary>
        public bool LogToAdministrationKeyNum { get { return mLogAdministrationKeyNum; } }
        public bool NoNetwork { get { return mNoNetwork != 0; } }
        public bool FSMLog { get; private set; }
        public bool AnimLog { get { return mAnimLog; } }

        bool mInputLog = false;
        public bool InputLog { get { return mInputLog; } }
        bool mBoardLog = false;
        public bool BoardLog { get { return mBoardLog; } }

        public bool ArbiterLog { get; private set; }  //输赢统计逻辑

        public bool GoldPoolLog { get; private set; }
        public bool SharedPoolLog { get; private set; }
        public bool PrivatePoolLog { get; private set; }
        public bool PrivatePoolMoreLog { get; private set; }
        public bool VipLog { get; private set; }
        public bool RouletteLog { get; private set; }
        public bool HitRateLog { get; private set; }
        public bool RoomUnitCfg { get; private set; }

        public bool MoveSlowly { get; private set; }
        public bool GiftWaterLog { get; private set; }
        public bool BetWithCompanyLog { get; private set; }
        public bool TaxLog { get; private set; }

        public bool OnlinePropertyLog { get; private set; }

        public bool HitDownLog { get; private set; }

        public bool BomberUnitLog { get; private set; }

        public bool NumberShipLog { get; private set; }

        public bool LuckyUFOLog { get; private set; }

        public bool UnitHpLog { get; private set; }

        public bool DiffcultyControlLog { get; private set; }

        public bool IncomePointLog { get; private set; }

        public bool BenRangeLog { get; private set; }

        bool mBoomLog = false;
        public bool BoomLog { get { return mBoomLog; } }
        bool mHitLog = false;
        public bool HitLog { get { return mHitLog; } }
        bool mPropertyLog = false;
        public bool PropertyLog { get { return mPropertyLog; } }

        private bool mSoundLog = false;
        public bool SoundLog { get { return mSoundLog; } }

        /// <summary>
        /// A public field as well as the backing store, so other code can write it directly;
        /// RefreshEleGizmo reads the same field.
        /// </summary>
        public bool mRefreshEleGizmo = false;
        public bool RefreshEleGizmo { get { return mRefreshEleGizmo; } }

        /// <summary>
        /// The float settings start with their initializers, but ReadDebugConfig_ReadFloat is
        /// called with its default of 0. A missing or unparsable DoubleClickMaxOffsetPixel node
        /// therefore turns the initial 40 into 0 after a read.
        /// </summary>
        float mDoubleClickMaxOffsetPixel = 40;
        public float DoubleClickMaxOffsetPixel
        {
            get { return mDoubleClickMaxOffsetPixel; }
        }

        float mDoubleClickMaxIntervalMS = 500;
        public float DoubleClickMaxIntervalMS { get { return mDoubleClickMaxIntervalMS; } }

        float mDragMiniDisPixel = 100;
        public float DragMiniDisPixel { get { return mDragMiniDisPixel; } }
        /// <summary>
        /// Reads mDragMaxDeviationAngle, declared just below with an initial value of 30.
        /// </summary>
        public float DragMaxDeviationAngle { get { return mDragMaxDeviationAngle; } }

        /// <summary>
        /// The dfloat initializers are built from text by an explicit conversion, as with "1.0"
        /// here; ReadDebugConfig_ReadDF passes the attribute text through the same conversion.
        /// </summary>
        dfloat mMoveSpeedScale = (dfloat)"1.0";
        float mDragMaxDeviationAngle = 30;

        public dfloat MoveSpeedScale
        {
            get { return mMoveSpeedScale; }
        }

        /// <summary>
        /// G is kept twice, as the dfloat mG and the float mGFloat. ReadDebugConfig reads only mG
        /// and derives mGFloat from it; before the read both hold matching 9.8 initializers.
        /// </summary>
        dfloat mG = (dfloat)"9.8";
        public dfloat G { get { return mG; } }
        float mGFloat = 9.8f;
        public float GFloat
        {
            get { return mGFloat; }
        }


        /// <summary>
        /// Integer settings like this one are read by ReadDebugConfig_ReadInt with a default of 0,
        /// so the initial 300 survives only until the first read, and a missing node then leaves 0.
        /// </summary>
        int mSwitchEleMS = 300;
        public int SwitchEleMS
        {
            get { return mSwitchEleMS; }
        }


        int mEliminateEleMS = 100;
        public int EliminateEleMS { get { return mEliminateEleMS; } }


        int mDropRowIntervalMS = 100;
        public int DropRowIntervalMS
        {
            get { return mDropRowIntervalMS; }
        }


        /// <summary>
        /// Read as attribute text and converted straight to dfloat, with no float step in between.
        /// </summary>
        dfloat mDropDistanceInCol = (dfloat)"1.4";
        public dfloat DropDistanceInCol { get { return mDropDistanceInCol; } }


        /// <summary>
        /// Unlike its dfloat neighbours, this is a plain float, read through
        /// ReadDebugConfig_ReadFloat with the invariant culture and a default of 0.
        /// </summary>
        float mDropAlmostLandH = 0.08f;
        public float DropAlmostLandH { get { return mDropAlmostLandH; } }


        dfloat mDropMiniSpaceForStartDrop = (dfloat)"0.05";
        public dfloat DropMiniSpaceForStartDrop { get { return mDropMiniSpaceForStartDrop; } }


        /// <summary>
        /// Declared as dfloat, but ReadDebugConfig reads it through the integer reader and casts
        /// the int, instead of converting text as the other dfloat settings do.
        /// </summary>
        dfloat mDropFromOutsideStartSpeed = (dfloat)"1.0";
        public dfloat DropFromOutsideStartSpeed { get { return mDropFromOutsideStartSpeed; } }


        int mDropFromOutsideIntervalMS = 200;
        public int DropFromOutsideIntervalMS { get { return mDropFromOutsideIntervalMS; } }


        int mDropTransferMomentum = 1;
        public int DropTransferMomentum { get { return mDropTransferMomentum; } }


        int mProposeDelayMS = 3000;
        public int ProposeDelayMS { get { return mProposeDelayMS; } }


        int mCheckReactionMS = 250;
        public int CheckReactionMS
        {
            get { return mCheckReactionMS; }
        }


        float mProposeDis = 0.35f;
        public float ProposeDis
        {
            get { return mProposeDis; }
        }

        int mContinueHitToGorgeous = 2;
        public int ContinueHitToGorgeous
        {
            get { return mContinueHitToGorgeous; }
        }


        int mEnergyIncSec = 300;
        public int EnergyIncSec
        {
            get { return mEnergyIncSec; }
        }

        int mEnergyMax = 20;
        public int EnergyMax
        {
            get { return mEnergyMax; }
        }

        /// <summary>
        /// Starts from a named dfloat constant; ReadDebugConfig replaces it with the converted text
        /// of the Eliminate_Energy node, as it does for every dfloat setting that follows.
        /// </summary>
        dfloat mEliminate_Energy = dfloat.f5;
        public dfloat Eliminate_Energy
        {
            get { return mEliminate_Energy; }
        }

        dfloat mBoom_LibrateStartSpeed_S = dfloat.f3;
        public dfloat Boom_LibrateStartSpeed_S
        {
            get { return mBoom_LibrateStartSpeed_S; }
        }

        dfloat mBoom_WaveSpeed = (dfloat)"9";
        public dfloat Boom_WaveSpeed
        {
            get { return mBoom_WaveSpeed; }
        }

        dfloat mBoom_LoseEnergyScaleByDis = (dfloat)"0.05";
        public dfloat Boom_LoseEnergyScaleByDis
        {
            get { return mBoom_LoseEnergyScaleByDis; }
        }


        dfloat mLibrateMass = dfloat.f1;
        public dfloat LibrateMass
        {
            get { return mLibrateMass; }
        }

        dfloat mLibrateMaxAmplitude = dfloat.f1_5;
        public dfloat LibrateMaxAmplitude
        {
            get { return mLibrateMaxAmplitude; }
        }

        dfloat mLibratePullForce_S = dfloat.f2;
        public dfloat LibratePullForce_S
        {
            get { return mLibratePullForce_S; }
        }

        dfloat mLibratePullForce_Value = dfloat.f1;
        public dfloat LibratePullForce_Value
        {
            get { return mLibratePullForce_Value; }
        }

        dfloat mLibrateResistance_S = dfloat.f0_5;
        public dfloat LibrateResistance_S
        {
            get { return mLibrateResistance_S; }
        }

        dfloat mLibrateResistance_MiniValue = dfloat.f0_2;
        public dfloat LibrateResistance_MiniValue
        {
            get { return mLibrateResistance_MiniValue; }
        }

        dfloat mLibrateLostSpeed_S = dfloat.f0_6;
        public dfloat LibrateLostSpeed_S
        {
            get { return mLibrateLostSpeed_S; }
        }

        dfloat mLibrateLostSpeed_Value = dfloat.f0_1;
        public dfloat LibrateLostSpeed_Value
        {
            get { return mLibrateLostSpeed_Value; }
        }

        dfloat mLibrate_MiniSpeedToStop = dfloat.f0_1;
        public dfloat Librate_MiniSpeedToStop
        {
            get { return mLibrate_MiniSpeedToStop; }
        }

        dfloat mLibrateAlmostToCenterDis = dfloat.f0_4;
        public dfloat LibrateAlmostToCenterDis
        {
            get { return mLibrateAlmostToCenterDis; }
        }

        /// <summary>
        /// Starting amounts like this one are plain ints, replaced by ReadDebugConfig_ReadInt with
        /// a default of 0 when the node is absent.
        /// </summary>
        int mEnergyDefault = 9;
        public int EnergyDefault
        {
            get { return mEnergyDefault; }
        }

        int mGoldDefault = 10;
        public int GoldDefault
        {
            get { return mGoldDefault; }
        }

        int mStarDefault = 5;
        public int StarDefault
        {
            get { return mStarDefault; }
        }

        /// <summary>
        /// Stored as the EEleCfgId enum. ReadDebugConfig reads an int and casts it, so the file
        /// holds the numeric enum value, and a missing node gives the enum value 0.
        /// </summary>
        EEleCfgId mCollectTargetEle = EEleCfgId.Red;
        public EEleCfgId CollectTargetEle
        {
            get { return mCollectTargetEle; }
        }

        int mCollectTargetEleSum = 15;
        public int CollectTargetEleSum
        {
            get { return mCollectTargetEleSum; }
        }

        /// <summary>
        /// The initial 30 applies only before the first read; afterwards an absent
        /// MaxOperationCount node gives 0.
        /// </summary>
        int mMaxOperationCount = 30;
        public int MaxOperationCount
        {
            get { return mMaxOperationCount; }
        }

        int mCheckGameOverCDMS = 1500;
        public int CheckGameOverCDMS
        {
            get { return mCheckGameOverCDMS; }
        }

        /// <summary>
        /// This property is declared before its field mTestBomb; both change only inside
        /// ReadDebugConfig.
        /// </summary>
        public bool TestBomb { get { return mTestBomb; } }
        bool mTestBomb = false;

        /// <summary>
        /// 引爆延迟之后，炸弹爆炸
        /// </summary>
        int mBombBombDelayMS = 250;
        public int BombBombDelayMS
        {
            get { return mBombBombDelayMS; }
        }

        /// <summary>
        /// 引爆之后自动爆炸的次数
        /// </summary>
        int mBombAutoTriggerMaxCount = 3;
        public int BombAutoTriggerMaxCount
        {
            get { return mBombAutoTriggerMaxCount; }
        }

        /// <summary>
        /// 引爆之后自动爆炸的次数的间隔时间
        /// </summary>
        int mBombAutoTriggerIntervalMS = 400;
        public int BombAutoTriggerIntervalMS
        {
            get { return mBombAutoTriggerIntervalMS; }
        }

        int mWaitForYouDidItMS = 2500;
        public int WaitForYouDidItMS
        {
            get { return mWaitForYouDidItMS; }
        }

        int mReactionExecuteBoomMS = 4000;
        public int ReactionExecuteBoomMS
        {
            get { return mReactionExecuteBoomMS; }
        }

        /// <summary>
        /// 同种元素引爆的间隔时间
        /// </summary>
        int mOpCntToBombIntervalMS = 200;
        public int OpCntToBombIntervalMS
        {
            get { return mOpCntToBombIntervalMS; }
        }
        /// <summary>
        /// 引爆之后的慢动作时间
        /// </summary>
        int mOpCntToBombExitMS = 500;
        public int OpCntToBombExitMS
        {
            get { return mOpCntToBombExitMS; }
        }
        /// <summary>
        /// 同种元素引爆的总数上限
        /// </summary>
        int mOpCntToBombMaxCount = 13;
        public int OpCntToBombMaxCount
        {
            get { return mOpCntToBombMaxCount; }
        }

        /// <summary>
        /// 爆炸播放完毕之后，暂留时间
        /// </summary>
        int mBombShowIntervalMS = 600;
        public int BombShowIntervalMS
        {
            get { return mBombShowIntervalMS; }
        }

        /// <summary>
        /// 落下之后，暂留时间
        /// </summary>
        int mMinHoldPlaceMSBeforeElimination = 550;
        public int MinHoldPlaceMSBeforeElimination
        {
            get { return mMinHoldPlaceMSBeforeElimination; }
        }

        /// <summary>
        /// Initialized by converting a numeric literal, but ReadDebugConfig still replaces it
        /// through ReadDebugConfig_ReadDF from the node's text.
        /// </summary>
        dfloat mShopEnergyPriceByStar = (dfloat)1;
        public dfloat ShopEnergyPriceByStar { get { return mShopEnergyPriceByStar; } }

        int mShopOperationCount = 5;
        public int ShopOperationCount { get { return mShopOperationCount; } }

        dfloat mShopOperationPriceByGold = (dfloat)500;
        public dfloat ShopOperationPriceByGold { get { return mShopOperationPriceByGold; } }

        /// <summary>
        /// Another enum setting read as an int and cast, like CollectTargetEle, so the file must
        /// give the numeric EEleCfgId value.
        /// </summary>
        EEleCfgId mShopProp = EEleCfgId.BombBig;
        public EEleCfgId ShopProp { get { return mShopProp; } }

        /// <summary>
        /// Backing field for the LogToAdministrationKeyNum property declared near the top of the
        /// class.
        /// </summary>
        bool mLogAdministrationKeyNum = false;

        bool mNoGameOver = false;
        public bool NoGameOver { get { return mNoGameOver; } }


        bool mMoreSpecialModel = false;
        public bool MoreSpecialModel { get { return mMoreSpecialModel; } }

        bool mTestFinalInput = false;
        public bool TestFinalInput { get { return mTestFinalInput; } }

        bool mAITreeLog = false;
        public bool AITreeLog { get { return mAITreeLog; } }

        bool mTestGameTree = false;
        public bool TestGameTree { get { return mTestGameTree; } }

        bool mTestGameBoard = false;
        public bool TestGameBoard { get { return mTestGameBoard; } }

        /// <summary>
        /// Read from the Int attribute of /Config/PrintGameBoardMask rather than the Value
        /// attribute used by every other node, and included in the summary log at the end of
        /// ReadDebugConfig.
        /// </summary>
        int mPrintGameBoardMask = 0;
        public int PrintGameBoardMask { get { return mPrintGameBoardMask; } }

        bool mDebugFatalError = false;
        public bool DebugFatalError { get { return mDebugFatalError; } }

        bool mSaveTestBattle = false;
        public bool SaveTestBattle { get { return mSaveTestBattle; } }

        bool mIgnoreConnectLost = false;
        public bool IgnoreConnectLost { get { return mIgnoreConnectLost; } }

        bool mAsyncTask = false;
        public bool AsyncTask { get { return mAsyncTask; } }

        bool mSceneLoad = false;
        public bool SceneLoad { get { return mSceneLoad; } }

        bool mObjectStatistic = false;
        public bool ObjectStatistic { get { return mObjectStatistic; } }

        public bool PayLog { get; private set; }
        public bool RewardRaceLog { get; private set; }
        public bool DownImageLog { get; private set; }
        public bool LoginLog { get; private set; }
        public bool VitalLog { get; private set; }
        public bool DayChangeLog { get; private set; }
        public bool StageLog { get { return mStageLog; } }
        public bool GameRoomLog { get; private set; }
        public bool EnterBattleLog { get { return mEnterBattleLog; } }
        public bool TempLog { get { return mTempLog; } }
        /// <summary>
        /// Run-time override of TempLog; the next ReadDebugConfig call overwrites it with the
        /// file's TempLog value.
        /// </summary>
        public void SetDebugTempLog(bool v)
        {
            mTempLog = v;
        }
        public bool SLLog { get { return mSLLog; } }
        public bool CatLog { get { return mCatLog; } }
        /// <summary>
        /// Always false, with no field or XML node behind it, so no config file can change it.
        /// </summary>
        public bool DoNotOptimizeEmbellishSave
        {
            get { return false; }
        }

        bool mEventLog = false;
        public bool EventLog { get { return mEventLog; } }

        bool mAIEventLog = false;
        public bool AIEventLog { get { return mAIEventLog; } }

        bool mNavigatorLog = false;
        public bool NavigatorLog { get { return mNavigatorLog; } }

        bool mReactionLog = false;
        public bool ReactionLog { get { return mReactionLog; } }

        bool mObjective = false;
        public bool Objective { get { return mObjective; } }

        bool mItem = false;
        public bool Item { get { return mItem; } }

        bool mDower = false;
        public bool Dower { get { return mDower; } }

        bool mExtraDower = false;
        public bool ExtraDower { get { return mExtraDower; } }

        bool mMail = false;
        public bool Mail { get { return mMail; } }

        bool mPVP = false;
        public bool PVP { get { return mPVP; } }

        bool mBattleRecord = false;
        public bool BattleRecord { get { return mBattleRecord; } }

        bool mArena = false;
        public bool Arena { get { return mArena; } }

        bool mDummyArenaData = false;
        public bool DummyArenaData { get { return mDummyArenaData; } }

        bool mLandBattle = false;
        public bool LandBattle { get { return mLandBattle; } }

        bool mDefendArmy = false;
        public bool DefendArmy { get { return mDefendArmy; } }

        bool mDragSkill = false;
        public bool DragSkill { get { return mDragSkill; } }

        bool mGSIgnoreVerifyBattleTimeout = false;
        public bool GSIgnoreVerifyBattleTimeout { get { return mGSIgnoreVerifyBattleTimeout; } }


        bool mCenterIgnoreVerifyBattle = false;
        public bool CenterIgnoreVerifyBattle { get { return mCenterIgnoreVerifyBattle; } }

        bool mSeaBattle = false;
        public bool SeaBattle { get { return mSeaBattle; } }

        bool mNpcNoMotion = false;
        public bool NpcNoMotion { get { return mNpcNoMotion; } }

        bool mAppendUnitLog = false;
        public bool AppendUnitLog { get { return mAppendUnitLog; } }

        bool mPrintUnitLog = false;
        public bool PrintUnitLog { get { return mPrintUnitLog; } }

        bool mLibrateLog = false;
        public bool LibrateLog { get { return mLibrateLog; } }

        bool mSkillHitAll = false;
        public bool SkillHitAll { get { return mSkillHitAll; } }

        bool mSkill = false;
        public bool Skill { get { return mSkill; } }

        bool mBuff = false;
        public bool Buff { get { return mBuff; } }

        bool mSkillQueue = false;
        public bool SkillQueue { get { return mSkillQueue; } }

        bool mBattleField = false;
        public bool BattleField { get { return mBattleField; } }

        bool mNoEffectInBattle = false;
        public bool NoEffectInBattle { get { return mNoEffectInBattle; } }


        /// <summary>
        /// Run-time override of NoEffectInBattle; like SetDebugTempLog, it lasts only until the
        /// next ReadDebugConfig call resets it from the file.
        /// </summary>
        public void SetDebugNoEffectInBattle(bool v)
        {
            mNoEffectInBattle = v;
        }
        bool mDisableArmyAttack = false;
         
        public bool DisableArmyAttack { get { return mDisableArmyAttack; } }

        bool mDisableBuildingAttack = false;
        public bool DisableBuildingAttack { get { return mDisableBuildingAttack; } }
        public bool EnemyMoveToEdge { get; private set; }

        public bool EnemyBornLog { get; private set; }
        public bool LimitEnemyBorn { get; private set; }
        /// <summary>
        /// LimitEnemyCount and LimitEnemyBornHistoryCount are read as independent ints with a
        /// default of 0, whether or not LimitEnemyBorn is on.
        /// </summary>
        public int LimitEnemyCount { get; private set; }
        public int LimitEnemyBornHistoryCount { get; private set; }
        /// <summary>
        /// Kept as raw text, with no splitting in this class. It is null before the first read and
        /// an empty string afterwards when the node or its attribute is missing.
        /// </summary>
        public string LimitEnemyCfgIdList { get; private set; }
        public bool LockDifficulty { get; private set; }
        public bool DebugPPSuck { get; private set; }
        /// <summary>
        /// AutoSelectLevelMini and AutoSelectLevelMax are read independently, each defaulting to 0
        /// when absent.
        /// </summary>
        public int AutoSelectLevelMini { get; private set; }
        public int AutoSelectLevelMax { get; private set; }
        public bool NoUnitAI { get; private set; }
        public bool RobotLog { get; private set; }
        bool mIgnoreBattleShipRite = false;
        public bool IgnoreBattleShipRite { get { return mIgnoreBattleShipRite; } }
        bool mIgnoreDrama = false;
        public bool IgnoreDrama { get { return mIgnoreDrama; } }
        /// <summary>
        /// Run-time override of IgnoreDrama, reset from the file by the next ReadDebugConfig call.
        /// </summary>
        public void SetDebugIgnoreDrama(bool v)
        {
            mIgnoreDrama = v;
        }
        bool mDisableBots = false;
        public bool DisableBots { get { return mDisableBots; } }
        bool mIgnoreGmPermission = false;
        public bool IgnoreGmPermission { get { return mIgnoreGmPermission; } }
        bool mEditLevelInGame = false;
        public bool EditLevelInGame { get { return mEditLevelInGame; } }
        bool mIgnoreNetworkCheck = false;
        public bool IgnoreNetworkCheck { get { return mIgnoreNetworkCheck; } }
        bool mAllowSkipDrama = false;
        public bool AllowSkipDrama { get { return mAllowSkipDrama; } }
        bool mMission = false;
        public bool Mission { get { return mMission; } }
        /// <summary>
        /// A public mutable field rather than a property, so code outside ReadDebugConfig can
        /// assign it; ReadDebugConfig sets it from the CalBulletMoveInLogicLayer node.
        /// </summary>
        public bool CalBulletMoveInLogicLayer = false;

        #endregion

        #region Debug开放方法

        /// <summary>
        /// Missing, empty or unparsable text returns default_value. float.Parse uses the invariant
        /// culture, so the decimal separator expected is a dot on every machine.
        /// </summary>
        public static float ReadDebugConfig_ReadFloat(XmlDocument doc, string node_path, string att_name = AttName_Value,float default_value = 0)
        {
            // Goes through ReadDebugConfig_ReadString, which returns an empty string both for a
            // missing node and for an element without the attribute; IsNullOrEmpty sends both
            // cases to default_value.
            string str_value = ReadDebugConfig_ReadString(doc, node_path, att_name);
            if (string.IsNullOrEmpty(str_value))
            {
                return default_value;
            }
            try
            { 
                float value = float.Parse(str_value, CultureInfo.InvariantCulture);
                return value;
            }
            catch (Exception)
            {
                return default_value;
            }
        }

        /// <summary>
        /// Passes default_value on to ReadDebugConfig_ReadString and converts whatever text comes
        /// back to dfloat. An element without the attribute and a missing node with the empty
        /// default both reach the dfloat conversion as empty text, not as a skipped read.
        /// </summary>
        public static dfloat ReadDebugConfig_ReadDF(XmlDocument doc, string node_path, string att_name = AttName_Value, string default_value = "")
        {
            return (dfloat)ReadDebugConfig_ReadString(doc, node_path, att_name, default_value);
        }
        /// <summary>
        /// Takes the first node matching the XPath and returns default_value only when there is no
        /// such node or the node is not an element. An element without the attribute yields
        /// GetAttribute's empty string instead. Example: &lt;G/&gt; with att_name Value returns "",
        /// while a missing /Config/G returns default_value.
        /// </summary>
        public static string ReadDebugConfig_ReadString(XmlDocument doc, string node_path, string att_name = AttName_Value, string default_value = "")
        {
            XmlNode node = doc.SelectSingleNode(node_path);
            if (node == null)
                return default_value;
            XmlElement elem = node as XmlElement;
            if (elem == null)
                return default_value;
            string value_txt = elem.GetAttribute(att_name);
            return value_txt;
        }

        /// <summary>
        /// Uses the same lookup as ReadDebugConfig_ReadString, but empty text also falls back to
        /// default_value before StringHelper.IntParse converts it. Example: with a default of 25,
        /// both &lt;NetTotSec Value=""/&gt; and a missing node return 25.
        /// </summary>
        public static int ReadDebugConfig_ReadInt(XmlDocument doc, string node_path, string att_name = AttName_Value,int default_value = 0)
        {
            XmlNode node = doc.SelectSingleNode(node_path);
            if(node == null)
                return default_value;
            XmlElement elem = node as XmlElement;
            if (elem == null)
                return default_value;
            string value_txt = elem.GetAttribute(att_name);
            if (string.IsNullOrEmpty(value_txt))
                return default_value;
            return StringHelper.IntParse(value_txt);
        }

        /// <summary>
        /// Uses the same element lookup, then lets ParseBool decide. An element without the
        /// attribute gives empty text, which ParseBool turns into default_value.
        /// </summary>
        public static bool ReadDebugConfig_ReadBool(XmlDocument doc, string node_path, string att_name = AttName_Value, bool default_value = false)
        {
            XmlNode node = doc.SelectSingleNode(node_path);
            if (node == null)
                return default_value;
            XmlElement elem = node as XmlElement;
            if (elem == null)
                return default_value;
            string value_txt = elem.GetAttribute(att_name);
            bool value = ParseBool(value_txt, default_value);
            return value;
        }

        /// <summary>
        /// Returns default_value for null or empty text, and true only for "true" in any letter
        /// case; every other text, including "1" or "yes", gives false. Example: "TRUE" gives true,
        /// "no" gives false, and "" gives default_value.
        /// </summary>
        public static bool ParseBool(string s, bool default_value)
        {
            try
            {
                if (s == null)
                    return default_value;

                if ("" == s)
                    return default_value;

                string lower = s.ToLower();
                if ("true" == lower)
                    return true;

                return false;
            }
            catch (Exception)
            {
                // Any exception in the checks above yields false, not default_value.
                return false;
            }
        }
        /// <summary>
        /// Loads the DebugConfig text for path, parses it as XML and assigns every setting in one
        /// pass, overwriting values set by the Set methods. If fetching or parsing the text throws,
        /// or any single read throws, the rest of the block is skipped. Settings assigned before
        /// the failure keep their new values, the others keep what they held, and only an
        /// info-level message is logged.
        /// </summary>
        public void ReadDebugConfig(string path)
        {
            LogHelper.InfoFormat("Read debug config start. Path '{0}'.", path);

            // Created outside the try, so DebugConfigForPing.Load below gets the same object
            // whether or not the main block succeeded.
            XmlDocument doc = new XmlDocument();
            try
            {
                // GetTextData receives the file name DebugConfig and the caller's path; if it or
                // LoadXml throws, no assignment below runs.
                string str = LogicSingleton<LogicCore>.Inst.Environment.GetTextData(DebugConfigFileName, path);
                doc.LoadXml(str);

                // Each read uses an absolute XPath of the form /Config/Name, so settings must sit
                // directly under a root element named Config.
                LoginById = ReadDebugConfig_ReadBool(doc, "/Config/LoginById");
                mLogHelperOnServer = ReadDebugConfig_ReadBool(doc, "/Config/LogHelperOnServer");
                mPrintPoi = ReadDebugConfig_ReadBool(doc, "/Config/PrintPoi");
                AlwaysUseChannelSettingInFile = ReadDebugConfig_ReadBool(doc, "/Config/AlwaysUseChannelSettingInFile");
                PoiLog = ReadDebugConfig_ReadBool(doc, "/Config/PoiLog");
                SaveLog = ReadDebugConfig_ReadBool(doc, "/Config/SaveLog");
                RankLog = ReadDebugConfig_ReadBool(doc, "/Config/RankLog");
                GMCLog = ReadDebugConfig_ReadBool(doc, "/Config/GMCLog");
                FundLog = ReadDebugConfig_ReadBool(doc, "/Config/FundLog");
                TempWaterLog = ReadDebugConfig_ReadBool(doc, "/Config/TempWaterLog");
                DramaLog = ReadDebugConfig_ReadBool(doc, "/Config/DramaLog");
                ConsumeIncomeLog = ReadDebugConfig_ReadBool(doc, "/Config/ConsumeIncomeLog");
                SharedWaterToAll = ReadDebugConfig_ReadBool(doc, "/Config/SharedWaterToAll");
                JamLogin = ReadDebugConfig_ReadBool(doc, "/Config/JamLogin");
                JamChangePlayerProperty = ReadDebugConfig_ReadBool(doc, "/Config/JamChangePlayerProperty");
                RechargeForRobot = ReadDebugConfig_ReadBool(doc, "/Config/RechargeForRobot");
                // Inner try, so a malformed recharge setting loses only the robot recharge list
                // while the settings after it still load.
                try
                {
                    // Cleared first so that a second ReadDebugConfig call replaces the list
                    // instead of appending to it.
                    RechargeForRobotCent.Clear();
                    // The format is semicolon-separated pieces, each "rate,cent". Example:
                    // "0.5,100;2,300;" gives two entries, (Rate 0.5, Cent 100) and (Rate 2, Cent
                    // 300); the empty piece after the last semicolon is skipped.
                    string value_txt = ReadDebugConfig_ReadString(doc, "/Config/RechargeForRobotCent");
                    string[] spt1 = value_txt.Split(';');
                    for(int i = 0; i<spt1.Length; ++i)
                    {
                        string val = spt1[i];
                        // Skips empty pieces from leading, trailing or doubled semicolons; an
                        // absent setting splits into a single empty piece and so gives an empty
                        // list.
                        if (val.Length > 0)
                        {
                            // A piece without a comma makes spt2[1] throw, and non-numeric text
                            // makes a parse throw. Either ends the loop through the catch and
                            // keeps the entries already added; text after a second comma is
                            // ignored.
                            string[] spt2 = val.Split(',');
                            double rate = double.Parse(spt2[0]);
                            long cent = long.Parse(spt2[1]);
                            RobotRechargeInfo robRecInfo = new RobotRechargeInfo() {
                                Rate = rate,
                                Cent = cent,
                            };
                            RechargeForRobotCent.Add(robRecInfo);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Logs the exception at error level and goes on to the following settings.
                    LogHelper.ErrorFormat("Exp4389025 '{0}'.", ex.ToString());
                }
                mJamDeliverGoods = ReadDebugConfig_ReadBool(doc, "/Config/JamDeliverGoods");
                mDoNotSaveToDB = ReadDebugConfig_ReadBool(doc, "/Config/DoNotSaveToDB");
                mFrequentlySaveToDB = ReadDebugConfig_ReadBool(doc, "/Config/FrequentlySaveToDB");
                mForbidGMCmd = ReadDebugConfig_ReadBool(doc, "/Config/ForbidGMCmd");
                OrderFormLog = ReadDebugConfig_ReadBool(doc, "/Config/OrderFormLog");
                AllowSendLogToClient = ReadDebugConfig_ReadBool(doc, "/Config/AllowSendLogToClient");
                NoDrama = ReadDebugConfig_ReadBool(doc, "/Config/NoDrama");
                EasyToHitDownUnit = ReadDebugConfig_ReadBool(doc, "/Config/EasyToHitDownUnit");
                ShopLog = ReadDebugConfig_ReadBool(doc, "/Config/ShopLog");
                mLongTot = ReadDebugConfig_ReadBool(doc, "/Config/LongTot");
                // The only read here with an explicit non-zero default: an absent or empty
                // NetTotSec gives 25.
                NetTotSec = ReadDebugConfig_ReadInt(doc, "/Config/NetTotSec", AttName_Value, 25);
                DebugKey = ReadDebugConfig_ReadBool(doc, "/Config/DebugKey");
                DummyLogin = ReadDebugConfig_ReadBool(doc, "/Config/DummyLogin");
                ShowTestCommodity = ReadDebugConfig_ReadBool(doc, "/Config/ShowTestCommodity");

                PayLog = ReadDebugConfig_ReadBool(doc, "/Config/PayLog");
                RewardRaceLog = ReadDebugConfig_ReadBool(doc, "/Config/RewardRaceLog");
                DownImageLog = ReadDebugConfig_ReadBool(doc, "/Config/DownImageLog");
                LoginLog = ReadDebugConfig_ReadBool(doc, "/Config/LoginLog");
                VitalLog = ReadDebugConfig_ReadBool(doc, "/Config/VitalLog");
                DayChangeLog = ReadDebugConfig_ReadBool(doc, "/Config/DayChangeLog");
                mStageLog = ReadDebugConfig_ReadBool(doc, "/Config/StageLog");
                GameRoomLog = ReadDebugConfig_ReadBool(doc, "/Config/GameRoomLog");
                mEnterBattleLog = ReadDebugConfig_ReadBool(doc, "/Config/EnterBattleLog");
                // Overwrites any value set earlier by SetDebugTempLog.
                mTempLog = ReadDebugConfig_ReadBool(doc, "/Config/TempLog");
                mOpenNetLog = ReadDebugConfig_ReadBool(doc, "/Config/OpenNetLog");
                mLogClientMessage = ReadDebugConfig_ReadBool(doc, "/Config/LogClientMessage");
                mLogToFileOnClient = ReadDebugConfig_ReadBool(doc, "/Config/LogToFileOnClient");
                // Because ReadDebugConfig_ReadBool defaults to false, a file without this node
                // switches console logging off, even though the field started as true.
                mLogToConsoleOnClient = ReadDebugConfig_ReadBool(doc, "/Config/LogToConsoleOnClient");
                mCloseLog = ReadDebugConfig_ReadBool(doc, "/Config/CloseLog");
                // Read as an int: 0 turns NoNetwork off, any other number turns it on, and a
                // missing node gives 0.
                mNoNetwork = ReadDebugConfig_ReadInt(doc, "/Config/NoNetwork");
                FSMLog = ReadDebugConfig_ReadBool(doc, "/Config/FSMLog");
                mAnimLog = ReadDebugConfig_ReadBool(doc, "/Config/AnimLog");
                mInputLog = ReadDebugConfig_ReadBool(doc, "/Config/InputLog");
                mBoardLog = ReadDebugConfig_ReadBool(doc, "/Config/BoardLog");
                ArbiterLog = ReadDebugConfig_ReadBool(doc, "/Config/ArbiterLog");
                GoldPoolLog = ReadDebugConfig_ReadBool(doc, "/Config/GoldPoolLog");
                SharedPoolLog = ReadDebugConfig_ReadBool(doc, "/Config/SharedPoolLog");
                PrivatePoolLog = ReadDebugConfig_ReadBool(doc, "/Config/PrivatePoolLog");
                PrivatePoolMoreLog = ReadDebugConfig_ReadBool(doc, "/Config/PrivatePoolMoreLog");
                VipLog = ReadDebugConfig_ReadBool(doc, "/Config/VipLog");
                RouletteLog = ReadDebugConfig_ReadBool(doc, "/Config/RouletteLog");
                HitRateLog = ReadDebugConfig_ReadBool(doc, "/Config/HitRateLog");
                RoomUnitCfg = ReadDebugConfig_ReadBool(doc, "/Config/RoomUnitCfg");
                MoveSlowly = ReadDebugConfig_ReadBool(doc, "/Config/MoveSlowly");
                GiftWaterLog = ReadDebugConfig_ReadBool(doc, "/Config/GiftWaterLog");
                BetWithCompanyLog = ReadDebugConfig_ReadBool(doc, "/Config/BetWithCompanyLog");
                TaxLog = ReadDebugConfig_ReadBool(doc, "/Config/TaxLog");
                OnlinePropertyLog = ReadDebugConfig_ReadBool(doc, "/Config/OnlinePropertyLog");
                HitDownLog = ReadDebugConfig_ReadBool(doc, "/Config/HitDownLog");
                BomberUnitLog = ReadDebugConfig_ReadBool(doc, "/Config/BomberUnitLog");
                NumberShipLog = ReadDebugConfig_ReadBool(doc, "/Config/NumberShipLog");
                LuckyUFOLog = ReadDebugConfig_ReadBool(doc, "/Config/LuckyUFOLog");
                UnitHpLog = ReadDebugConfig_ReadBool(doc, "/Config/UnitHpLog");
                DiffcultyControlLog = ReadDebugConfig_ReadBool(doc, "/Config/DiffcultyControlLog");
                IncomePointLog = ReadDebugConfig_ReadBool(doc, "/Config/IncomePointLog");
                BenRangeLog = ReadDebugConfig_ReadBool(doc, "/Config/BenRangeLog");
                mBoomLog = ReadDebugConfig_ReadBool(doc, "/Config/BoomLog");
                mHitLog = ReadDebugConfig_ReadBool(doc, "/Config/HitLog");
                mPropertyLog = ReadDebugConfig_ReadBool(doc, "/Config/PropertyLog");
                mSoundLog = ReadDebugConfig_ReadBool(doc, "/Config/SoundLog");
                mRefreshEleGizmo = ReadDebugConfig_ReadBool(doc, "/Config/RefreshEleGizmo");
                TestLogin = ReadDebugConfig_ReadBool(doc, "/Config/TestLogin");
                mLogAdministrationKeyNum = ReadDebugConfig_ReadBool(doc, "/Config/LogAdministrationKeyNum");

                // The float reader's default of 0 applies here, so without this node the initial
                // 40 becomes 0.
                mDoubleClickMaxOffsetPixel = ReadDebugConfig_ReadFloat(doc, "/Config/DoubleClickMaxOffsetPixel");

                mDoubleClickMaxIntervalMS = ReadDebugConfig_ReadFloat(doc, "/Config/DoubleClickMaxIntervalMS");

                mDragMiniDisPixel = ReadDebugConfig_ReadFloat(doc, "/Config/DragMiniDisPixel");
                mDragMaxDeviationAngle = ReadDebugConfig_ReadFloat(doc, "/Config/DragMaxDeviationAngle");

                // Each ReadDebugConfig_ReadDF call converts its node's attribute text to dfloat;
                // an absent node or attribute hands the conversion an empty string.
                mMoveSpeedScale = ReadDebugConfig_ReadDF(doc, "/Config/MoveSpeedScale");

                mG = ReadDebugConfig_ReadDF(doc, "/Config/G");
                // Derived from mG instead of being read again, so the float and dfloat copies of G
                // agree from this point on.
                mGFloat = (float)mG;

                mSwitchEleMS = ReadDebugConfig_ReadInt(doc, "/Config/SwitchEleMS");

                mEliminateEleMS = ReadDebugConfig_ReadInt(doc, "/Config/EliminateEleMS");

                mDropRowIntervalMS = ReadDebugConfig_ReadInt(doc, "/Config/DropRowIntervalMS");

                mDropDistanceInCol = ReadDebugConfig_ReadDF(doc, "/Config/DropDistanceInCol");

                mDropAlmostLandH = ReadDebugConfig_ReadFloat(doc, "/Config/DropAlmostLandH");

                mDropMiniSpaceForStartDrop = ReadDebugConfig_ReadDF(doc, "/Config/DropMiniSpaceForStartDrop");

                // Goes through the integer reader and then casts the int to dfloat, unlike the
                // other dfloat settings, which convert text directly.
                mDropFromOutsideStartSpeed = (dfloat)ReadDebugConfig_ReadInt(doc, "/Config/DropFromOutsideStartSpeed");

                mDropFromOutsideIntervalMS = ReadDebugConfig_ReadInt(doc, "/Config/DropFromOutsideIntervalMS");

                mDropTransferMomentum = ReadDebugConfig_ReadInt(doc, "/Config/DropTransferMomentum");

                mProposeDelayMS = ReadDebugConfig_ReadInt(doc, "/Config/ProposeDelayMS");

                mCheckReactionMS = ReadDebugConfig_ReadInt(doc, "/Config/CheckReactionMS");

                mProposeDis = ReadDebugConfig_ReadFloat(doc, "/Config/ProposeDis");

                mContinueHitToGorgeous = ReadDebugConfig_ReadInt(doc, "/Config/ContinueHitToGorgeous");

                mEnergyIncSec = ReadDebugConfig_ReadInt(doc, "/Config/EnergyIncSec");

                mEnergyMax = ReadDebugConfig_ReadInt(doc, "/Config/EnergyMax");

                mEliminate_Energy = ReadDebugConfig_ReadDF(doc, "/Config/Eliminate_Energy");

                mBoom_LibrateStartSpeed_S = ReadDebugConfig_ReadDF(doc, "/Config/Boom_LibrateStartSpeed_S");

                mBoom_WaveSpeed = ReadDebugConfig_ReadDF(doc, "/Config/Boom_WaveSpeed");

                mBoom_LoseEnergyScaleByDis = ReadDebugConfig_ReadDF(doc, "/Config/Boom_LoseEnergyScaleByDis");

                mLibrateMass = ReadDebugConfig_ReadDF(doc, "/Config/LibrateMass");

                mLibrateMaxAmplitude = ReadDebugConfig_ReadDF(doc, "/Config/LibrateMaxAmplitude");

                mLibratePullForce_S = ReadDebugConfig_ReadDF(doc, "/Config/LibratePullForce_S");

                mLibratePullForce_Value = ReadDebugConfig_ReadDF(doc, "/Config/LibratePullForce_Value");

                mLibrateResistance_S = ReadDebugConfig_ReadDF(doc, "/Config/LibrateResistance_S");

                mLibrateResistance_MiniValue = ReadDebugConfig_ReadDF(doc, "/Config/LibrateResistance_MiniValue");

                mLibrateLostSpeed_S = ReadDebugConfig_ReadDF(doc, "/Config/LibrateLostSpeed_S");

                mLibrateLostSpeed_Value = ReadDebugConfig_ReadDF(doc, "/Config/LibrateLostSpeed_Value");

                mLibrate_MiniSpeedToStop = ReadDebugConfig_ReadDF(doc, "/Config/Librate_MiniSpeedToStop");

                mLibrateAlmostToCenterDis = ReadDebugConfig_ReadDF(doc, "/Config/LibrateAlmostToCenterDis");

                mEnergyDefault = ReadDebugConfig_ReadInt(doc, "/Config/EnergyDefault");

                mGoldDefault = ReadDebugConfig_ReadInt(doc, "/Config/GoldDefault");

                mStarDefault = ReadDebugConfig_ReadInt(doc, "/Config/StarDefault");

                // The file gives the numeric EEleCfgId value; an absent node gives the enum value
                // 0.
                mCollectTargetEle = (EEleCfgId)ReadDebugConfig_ReadInt(doc, "/Config/CollectTargetEle");

                mCollectTargetEleSum = ReadDebugConfig_ReadInt(doc, "/Config/CollectTargetEleSum");

                mMaxOperationCount = ReadDebugConfig_ReadInt(doc, "/Config/MaxOperationCount");

                mCheckGameOverCDMS = ReadDebugConfig_ReadInt(doc, "/Config/CheckGameOverCDMS");

                mTestBomb = ReadDebugConfig_ReadBool(doc, "/Config/TestBomb");

                mBombBombDelayMS = ReadDebugConfig_ReadInt(doc, "/Config/BombBombDelayMS");

                mBombAutoTriggerMaxCount = ReadDebugConfig_ReadInt(doc, "/Config/BombAutoTriggerMaxCount");

                mBombAutoTriggerIntervalMS = ReadDebugConfig_ReadInt(doc, "/Config/BombAutoTriggerIntervalMS");

                mWaitForYouDidItMS = ReadDebugConfig_ReadInt(doc, "/Config/WaitForYouDidItMS");

                mReactionExecuteBoomMS = ReadDebugConfig_ReadInt(doc, "/Config/ReactionExecuteBoomMS");

                mOpCntToBombIntervalMS = ReadDebugConfig_ReadInt(doc, "/Config/OpCntToBombIntervalMS");

                mOpCntToBombExitMS = ReadDebugConfig_ReadInt(doc, "/Config/OpCntToBombExitMS");

                mOpCntToBombMaxCount = ReadDebugConfig_ReadInt(doc, "/Config/OpCntToBombMaxCount");

                mBombShowIntervalMS = ReadDebugConfig_ReadInt(doc, "/Config/BombShowIntervalMS");

                mMinHoldPlaceMSBeforeElimination = ReadDebugConfig_ReadInt(doc, "/Config/MinHoldPlaceMSBeforeElimination");

                mShopEnergyPriceByStar = ReadDebugConfig_ReadDF(doc, "/Config/ShopEnergyPriceByStar");

                mShopOperationCount = ReadDebugConfig_ReadInt(doc, "/Config/ShopOperationCount");

                mShopOperationPriceByGold = ReadDebugConfig_ReadDF(doc, "/Config/ShopOperationPriceByGold");

                // Same int-to-enum path as CollectTargetEle, so an absent ShopProp node replaces
                // the BombBig initializer with the enum value 0.
                mShopProp = (EEleCfgId)ReadDebugConfig_ReadInt(doc, "/Config/ShopProp");

                mNoGameOver = ReadDebugConfig_ReadBool(doc, "/Config/NoGameOver");

                mMoreSpecialModel = ReadDebugConfig_ReadBool(doc, "/Config/MoreSpecialModel");

                mTestFinalInput = ReadDebugConfig_ReadBool(doc, "/Config/TestFinalInput");

                mAITreeLog = ReadDebugConfig_ReadBool(doc, "/Config/AITreeLog");

                mTestGameTree = ReadDebugConfig_ReadBool(doc, "/Config/TestGameTree");

                mTestGameBoard = ReadDebugConfig_ReadBool(doc, "/Config/TestGameBoard");

                // The only read that names the Int attribute instead of the default Value
                // attribute.
                mPrintGameBoardMask = ReadDebugConfig_ReadInt(doc, "/Config/PrintGameBoardMask", "Int");

                mDebugFatalError = ReadDebugConfig_ReadBool(doc, "/Config/DebugFatalError");

                mSaveTestBattle = ReadDebugConfig_ReadBool(doc, "/Config/SaveTestBattle");

                mIgnoreConnectLost = ReadDebugConfig_ReadBool(doc, "/Config/IgnoreConnectLost");

                mAsyncTask = ReadDebugConfig_ReadBool(doc, "/Config/AsyncTask");

                mSceneLoad = ReadDebugConfig_ReadBool(doc, "/Config/SceneLoad");

                mObjectStatistic = ReadDebugConfig_ReadBool(doc, "/Config/ObjectStatistic");
                mSLLog = ReadDebugConfig_ReadBool(doc, "/Config/SLLog");
                mCatLog = ReadDebugConfig_ReadBool(doc, "/Config/CatLog");

                mEventLog = ReadDebugConfig_ReadBool(doc, "/Config/EventLog");

                mAIEventLog = ReadDebugConfig_ReadBool(doc, "/Config/AIEventLog");

                mNavigatorLog = ReadDebugConfig_ReadBool(doc, "/Config/NavigatorLog");

                mReactionLog = ReadDebugConfig_ReadBool(doc, "/Config/ReactionLog");

                mObjective = ReadDebugConfig_ReadBool(doc, "/Config/Objective");

                mItem = ReadDebugConfig_ReadBool(doc, "/Config/Item");

                mDower = ReadDebugConfig_ReadBool(doc, "/Config/Dower");

                mExtraDower = ReadDebugConfig_ReadBool(doc, "/Config/ExtraDower");

                mMail = ReadDebugConfig_ReadBool(doc, "/Config/Mail");

                mPVP = ReadDebugConfig_ReadBool(doc, "/Config/PVP");

                mBattleRecord = ReadDebugConfig_ReadBool(doc, "/Config/BattleRecord");

                mArena = ReadDebugConfig_ReadBool(doc, "/Config/Arena");

                mDummyArenaData = ReadDebugConfig_ReadBool(doc, "/Config/DummyArenaData");

                mLandBattle = ReadDebugConfig_ReadBool(doc, "/Config/LandBattle");

                mDefendArmy = ReadDebugConfig_ReadBool(doc, "/Config/DefendArmy");

                mDragSkill = ReadDebugConfig_ReadBool(doc, "/Config/DragSkill");

                mGSIgnoreVerifyBattleTimeout = ReadDebugConfig_ReadBool(doc, "/Config/GSIgnoreVerifyBattleTimeout");
                mCenterIgnoreVerifyBattle = ReadDebugConfig_ReadBool(doc, "/Config/CenterIgnoreVerifyBattle");

                mNpcNoMotion = ReadDebugConfig_ReadBool(doc, "/Config/NpcNoMotion");

                mAppendUnitLog = ReadDebugConfig_ReadBool(doc, "/Config/AppendUnitLog");

                mPrintUnitLog = ReadDebugConfig_ReadBool(doc, "/Config/PrintUnitLog");

                mLibrateLog = ReadDebugConfig_ReadBool(doc, "/Config/LibrateLog");

                mSkillHitAll = ReadDebugConfig_ReadBool(doc, "/Config/SkillHitAll");

                mSkill = ReadDebugConfig_ReadBool(doc, "/Config/Skill");

                mBuff = ReadDebugConfig_ReadBool(doc, "/Config/Buff");

                mSkillQueue = ReadDebugConfig_ReadBool(doc, "/Config/SkillQueue");

                mBattleField = ReadDebugConfig_ReadBool(doc, "/Config/BattleField");

                // Overwrites any earlier SetDebugNoEffectInBattle call.
                mNoEffectInBattle = ReadDebugConfig_ReadBool(doc, "/Config/NoEffectInBattle");

                mDisableArmyAttack = ReadDebugConfig_ReadBool(doc, "/Config/DisableArmyAttack");

                mDisableBuildingAttack = ReadDebugConfig_ReadBool(doc, "/Config/DisableBuildingAttack");

                // Assigns the public field directly; any value other code wrote before this read
                // is replaced.
                CalBulletMoveInLogicLayer = ReadDebugConfig_ReadBool(doc, "/Config/CalBulletMoveInLogicLayer");

                EnemyMoveToEdge = ReadDebugConfig_ReadBool(doc, "/Config/EnemyMoveToEdge");

                EnemyBornLog = ReadDebugConfig_ReadBool(doc, "/Config/EnemyBornLog");

                LimitEnemyBorn = ReadDebugConfig_ReadBool(doc, "/Config/LimitEnemyBorn");

                // Both limits default to 0 when absent, whatever LimitEnemyBorn is set to.
                LimitEnemyCount = ReadDebugConfig_ReadInt(doc, "/Config/LimitEnemyCount");

                LimitEnemyBornHistoryCount = ReadDebugConfig_ReadInt(doc, "/Config/LimitEnemyBornHistoryCount");

                // Stored as raw text; an absent node or attribute gives an empty string here,
                // whereas before the first read the property is null.
                LimitEnemyCfgIdList = ReadDebugConfig_ReadString(doc, "/Config/LimitEnemyCfgIdList");

                LockDifficulty = ReadDebugConfig_ReadBool(doc, "/Config/LockDifficulty");

                DebugPPSuck = ReadDebugConfig_ReadBool(doc, "/Config/DebugPPSuck");

                AutoSelectLevelMini = ReadDebugConfig_ReadInt(doc, "/Config/AutoSelectLevelMini");

                AutoSelectLevelMax = ReadDebugConfig_ReadInt(doc, "/Config/AutoSelectLevelMax");

                NoUnitAI = ReadDebugConfig_ReadBool(doc, "/Config/NoUnitAI");

                RobotLog = ReadDebugConfig_ReadBool(doc, "/Config/RobotLog");

                mIgnoreBattleShipRite = ReadDebugConfig_ReadBool(doc, "/Config/IgnoreBattleShipRite");

                // Overwrites any earlier SetDebugIgnoreDrama call.
                mIgnoreDrama = ReadDebugConfig_ReadBool(doc, "/Config/IgnoreDrama");

                mDisableBots = ReadDebugConfig_ReadBool(doc, "/Config/DisableBots");

                mIgnoreGmPermission = ReadDebugConfig_ReadBool(doc, "/Config/IgnoreGmPermission");

                mEditLevelInGame = ReadDebugConfig_ReadBool(doc, "/Config/EditLevelInGame");

                mIgnoreNetworkCheck = ReadDebugConfig_ReadBool(doc, "/Config/IgnoreNetworkCheck");

                mAllowSkipDrama = ReadDebugConfig_ReadBool(doc, "/Config/AllowSkipDrama");

                mMission = ReadDebugConfig_ReadBool(doc, "/Config/Mission");
            }
            catch (Exception ex)
            {
                // Logged at info level through the Singleton LogHelper instance with only the
                // exception message; settings keep whatever they held when the exception was
                // raised.
                JALNEDOR.Singleton<LogHelper>.Inst.Log.InfoFormat("Exp7320515 Load debug config failed ! Msg :{0}", ex.Message);
            }

            try
            {
                // Runs even when the main block failed and gets the same doc, which then may hold
                // no loaded content. Its own failure is caught separately, so it cannot prevent
                // the summary and warnings below.
                DebugConfigForPing.Load(doc);
            }
            catch (Exception ex)
            {
                JALNEDOR.Singleton<LogHelper>.Inst.Log.InfoFormat("Exp7320517 Load debug config failed ! Msg :{0}", ex.Message);
            }

            // The summary is logged after both load steps, so it shows the values in effect even
            // when loading failed partway.
            LogHelper.InfoFormat("Read debug config finish. Temp log {0}, vital log {1}. Stage log {2}. print bd mask {3}. No drama {4}. DDDDDDDDDDDDDDDDDDDDD",
                TempLog,
                VitalLog,
                StageLog,
                PrintGameBoardMask,
                NoDrama);

            // NoDrama and EasyToHitDownUnit are reported at error level so that these test-only
            // switches stand out in the logs.
            if (NoDrama)
            {
                LogHelper.ErrorFormat("Debug Config : No Drama !! Test only  !  !  !  !  !  !  !  !  !  !  !  !  !  !  !  !  !  !  !  !  !  !  !  !  !  !  !  !");
            }

            if (EasyToHitDownUnit)
            {
                LogHelper.ErrorFormat("Debug Config : Easy To HitDown Unit !! Test only  !  !  !  !  !  !  !  !  !  !  !  !  !  !  !  !  !  !  !  !  !  !  !  !  !  !  !  !");
            }
        }



        #endregion
        /// <summary>
        /// Name of the attribute that all five static readers use when no att_name is passed; only
        /// PrintGameBoardMask names a different one.
        /// </summary>
        public const string AttName_Value = "Value";
        /// <summary>
        /// The file name passed to GetTextData together with the caller's path.
        /// </summary>
        const string DebugConfigFileName = "DebugConfig";
    }
}
