/*
 * Holds the client's game-logic state as a singleton and drives it: Init wires logging, the shared
 * LogicCore, configs, stages, reflection-based message registration and the network Client, after
 * which UpdateClientLogic must run every frame to pace the affair manager, the stage machine,
 * object deletion and queued dummy requests. Requests go to the gate through the Client, and
 * replies come back to the callbacks registered in InitNetwork, which mostly reload DataVessel
 * caches held here and raise LogicRunEvent notifications through the run environment. Login runs
 * as TryLogin, ReqLogin, TryEnterGame and SendReqClientReady against the login stage. With
 * DebugConfig.NoNetwork set, those steps enqueue EDummyReq values whose synthesized acks feed the
 * same stage handlers, and battles run under the local arbiter instead of the server.
 */
using System;
using System.Collections.Generic;

using JALNEDOR;
using JALNEDOR.Base;
using JALNEDOR.Unity;
using IntMath;
using CyroZa;
using GarteVik;
using ElnoNia;

namespace PWClientLogic
{
	// ======================================== 
    public class ClientLogicCore : LogicSingleton<ClientLogicCore>, IPlatformClient
    {
		const bool RunSingleGame = true;

		// -------------------- 
		private string mCurGameName = "";
		public string CurGameName { get { return mCurGameName; } }
		public void SetCurGameName(string v) { mCurGameName = v; }

		// -------------------- 
		private Dictionary<string, DelegateViewStageCallback> mPreEnterViewStageCallback = new Dictionary<string,DelegateViewStageCallback>();
		private Dictionary<string, DelegateViewStageCallback> mPostEnterViewStageCallback = new Dictionary<string,DelegateViewStageCallback>();
		public delegate void DelegateViewStageCallback(string stage_name);

		// -------------------- 
		private ILogger mLog = new DummyLogger();
		/// <summary>
		/// Assigned in Init; OnLogicEvent notifications, device id and config text reads that go
		/// through Environment need Init to have run first.
		/// </summary>
		private ILogicRunEnvironment mEnvironment;
		/// <summary>
		/// Created in Init before LogicCore.Init, which receives it as the shared object manager;
		/// Exit resets it and Reset does not.
		/// </summary>
		private ClientObjMgr mObjMgr;
		/// <summary>
		/// Created in InitNetwork and set back to null by Exit; request methods that use client or
		/// mClient need it to be non-null.
		/// </summary>
		private Client mClient;
		public DataVessel clientTextFromSrv { get { return mClientTextFromSrv; } }
		public VersionConfig versionConfig { get { return mVersionConfig; } }

		// -------------------- 
		private LogicObj mPlayerObj = null;

		/// <summary>
		/// When true, OnNotifyInitGameSceneMessageImp marks the local player's board parameters
		/// with AutoPlay so that player plays without input.
		/// </summary>
		private bool mIsRobot = false;
		public bool isRobot { get { return mIsRobot; } }
		public void SetIsRobot(bool v) { mIsRobot = v; }

		public LogicObj playerObj { get { return mPlayerObj; } }
		/// <summary>
		/// Yields null until InitPlayerData has created the player object, and also when that
		/// object has no CmpBlockPlayerData, so callers check for null before use.
		/// </summary>
		public CmpBlockPlayerData cmpPlayerData {
			get {
				if (null == mPlayerObj) {
					return null;
				}
				return mPlayerObj.GetCmp<CmpBlockPlayerData>();
			} 
		}

		public ClientGameRoomHolder clientGameRoom { get { return mClientGameRoom; } }

		/// <summary>
		/// Created in Init with the "Map/" folder and CmpSceneBase's tile-change flag hook; stays
		/// null before Init.
		/// </summary>
		private TileMapMgr mTileMapMgr;
		public TileMapMgr tileMapMgr { get { return mTileMapMgr; } }

		/// <summary>
		/// The account, password and channel fields are written together by TryLogin once its
		/// checks pass, and ReqLogin and TryEnterGame read them back.
		/// </summary>
		private string mAccount = "";
		public string account { get { return mAccount; } }

		private string mPw = "";
		public string pw { get { return mPw; } }

		private string mChannelName = "";
		public string channelName { get { return mChannelName; } }

		private string mChannelST = "";
		public string channelST { get { return mChannelST; } }

		// -------------------- 
		long mLastWorkNum = 0;
		/// <summary>
		/// Increments before returning, so the first call yields 1 and lastWorkNum then equals the
		/// number just issued; ReqQuickMatch stamps the search stage with a fresh one each time.
		/// </summary>
		public long MakeWorkNum() { mLastWorkNum++; return mLastWorkNum; } 
		public long lastWorkNum { get { return mLastWorkNum; } }

		// -------------------- 
		long mBackupLastLoginTimeUtc = 0;
		public void SetBackupLastLoginTimeUtc(long v) { mBackupLastLoginTimeUtc = v; }
		public long GetBackupLastLoginTimeUtc() { return mBackupLastLoginTimeUtc; } 

		// -------------------- 
		public Client client { get { return mClient; } }

		// -------------------- 
		const long ClientHBIntervalMS = 1000;

		// -------------------- 
		public Client GetClient() { return mClient; } 
		public ClientObjMgr GetClientObjMgr() { return mObjMgr; } 

		// -------------------- 
		public ILogger Log { get { return mLog; } }
		public ILogicRunEnvironment Environment { get { return mEnvironment; } }
		public ILogicObjFactory Factory { get { return mFactory; } }
		public ILogicObjMgr ObjMgr { get { return mObjMgr; } }

		// -------------------- 
		public ushort mGSNodeIdWhileLogin = 0;

		/// <summary>
		/// Issues affair ids for exchange and order-form requests, resolves ClientAfid values in
		/// OnAckReturnGameSceneMessage, and is ticked by UpdateClientLogic on its own interval;
		/// Reset clears it.
		/// </summary>
		private CFMultiStepAffairMgr mAffairMgr = new CFMultiStepAffairMgr("Client");
		private LogicObjectFactory mFactory = new LogicObjectFactory();
		/// <summary>
		/// The stage state machine; this class switches among the named stages "Start", "Login",
		/// "SearchOppo" and "Battle", and GetFSM exposes it.
		/// </summary>
		private ClientStageMgr mStageMgr = new ClientStageMgr(0.05f);
		private ClientGameRoomHolder mClientGameRoom = new ClientGameRoomHolder();
		/// <summary>
		/// Paces the battle only on the NoNetwork path, where ReqStartGameScene initialises and
		/// starts it and ReqEndBattle ends the local player's battle through it.
		/// </summary>
		private AirBattleArbiter mLocalArbiter = new AirBattleArbiter();
		public AirBattleArbiter localArbiter { get { return mLocalArbiter; } }

		/// <summary>
		/// TryLogin sets this to 1 on entry and to 3 once the throttle, account and start-stage
		/// checks have passed.
		/// </summary>
		public int LoginPercent = 0;

		public ClientStageMgr StageMgr { get { return mStageMgr; } }

        private bool mIsLoadingSceneView = false;
        public bool IsLoadingSceneView { get { return mIsLoadingSceneView; } }
        public void SetIsLoadingSceneView(bool v) { mIsLoadingSceneView = v; }

		public VersionConfig mVersionConfig = new VersionConfig();

		/// <summary>
		/// Set true by OnNotifyPreShutdownMessage; nothing in this class sets it back to false.
		/// </summary>
		public bool mForbidAllClientOp = false;
      
        public CFMultiStepAffairMgr affairMgr { get { return mAffairMgr; } }

		/// <summary>
		/// Falls back to 0 when there is no player object or no player-data component; compared
		/// against role ids in scene init, income-point acks and local end of battle.
		/// </summary>
		public ulong curRoleId {
			get {
				if (null == mPlayerObj) return 0;
				CmpBlockPlayerData cmp = mPlayerObj.GetCmp<CmpBlockPlayerData>();
				if (null == cmp) return 0;
				return cmp.roleId;
			}
		}

		/// <summary>
		/// Falls back to an empty string, like curPortrait below, when the player object or its
		/// player-data component is missing.
		/// </summary>
		public string curNick {
			get {
				if (null == mPlayerObj) return "";
				CmpBlockPlayerData cmp = mPlayerObj.GetCmp<CmpBlockPlayerData>();
				if (null == cmp) return "";
				return cmp.nick;
			}
		}

		public string curPortrait {
			get {
				if (null == mPlayerObj) return "";
				CmpBlockPlayerData cmp = mPlayerObj.GetCmp<CmpBlockPlayerData>();
				if (null == cmp) return "";
				return cmp.portrait;
			}
		}

		/// <summary>
		/// Each cache is filled in place with LoadFromBinary by its message handler, so a reference
		/// taken from the matching getter stays the same object across server updates.
		/// </summary>
		private DataVessel mClientGlobal = new DataVessel();
		private DataVessel mRoomRule = new DataVessel();
		private DataVessel mBetMultipleSuggest = new DataVessel();
		private DataVessel mClientTextFromSrv = new DataVessel();
		private DataVessel mVipCfg = new DataVessel();
		private DataVessel mFixedPortraitList = new DataVessel();
		private DataVessel mExchangeShopCfg = new DataVessel();
		private DataVessel mExchangeShopTitle = new DataVessel();
		private DataVessel mSignInDailyCfg = new DataVessel();
		private DataVessel mSettingOfChannel = new DataVessel();
		private DataVessel mRoomUnitCfg = new DataVessel();
		private DataVessel mRoulette = new DataVessel();

		public DataVessel clientGlobal { get { return mClientGlobal; } }
		public DataVessel roomRule { get { return mRoomRule; } }
		public DataVessel betMultipleSuggest { get { return mBetMultipleSuggest; } }
		public DataVessel vipCfg { get { return mVipCfg; } }
		public DataVessel fixedPortraitList { get { return mFixedPortraitList; } }
		public DataVessel exchangeShopCfg { get { return mExchangeShopCfg; } }
		public DataVessel exchangeShopTitle { get { return mExchangeShopTitle; } }
		public DataVessel signInDailyCfg { get { return mSignInDailyCfg; } }
		public DataVessel channelSetting { get { return mSettingOfChannel; } }
		public DataVessel roomUnitCfg { get { return mRoomUnitCfg; } }
		public DataVessel roulette { get { return mRoulette; } }

		// -------------------- 
		public Dictionary<ulong, DataVessel> mMatchDataDic = new Dictionary<ulong, DataVessel>();

		// -------------------- 
		Queue<EDummyReq> mDummyReqList = new Queue<EDummyReq>();

		// -------------------- 
		public long[] mLastPropertyOnExitBattle = new long[5];

		// -------------------- 
		private string mMyLoginAddress = "";
		/// <summary>
		/// The affair manager ticks at most once per this many milliseconds; with 16 ms frames,
		/// Update runs on the first frame, is skipped on the next (20-16 leaves 4), and runs again
		/// on the third.
		/// </summary>
		long mAffairMgrTickIntervalMS = 20;
		/// <summary>
		/// Countdown to the next affair manager tick; starting at 0 makes the first
		/// UpdateClientLogic call tick at once.
		/// </summary>
		long mAffairMgrTickCDMS = 0;
		long mClientHBCDMS = 0;

		// -------------------- 
		DateTime mLastTryLoginTime = DateTime.MinValue;
		/// <summary>
		/// Gate key and gate address list are written only by SetGateInfo.
		/// </summary>
		ulong mGateKey = 0;
		ListEx<string> mGateAddressList = new ListEx<string>();

		/// <summary>
		/// Shared scratch buffer reused for every incoming tick bucket, so
		/// OnNotifyTickBucketInputMessage resets it before each write.
		/// </summary>
		DynamicBuffer mTempWriteBuffer = new DynamicBuffer(1024, 16384);

		// --------------------
		private long mCurExchangeAffairId = 0;
		/// <summary>
		/// Reused for every exchange request: cleared, refilled with the shipping fields and
		/// serialized into the outgoing message.
		/// </summary>
		private DataVessel mOrderInfoDV = new DataVessel();

		// -------------------- 
		DateTime mLastReqGetClientCfgTime = DateTime.MinValue;

		// -------------------- 
		DataVessel mStartPlayersData = new DataVessel(); 

		/// <summary>
		/// One rank vessel per key field such as "Gold", created on the first ack for that key and
		/// reloaded in place afterwards.
		/// </summary>
		Dictionary<string, DataVessel> mRankDataDic = new Dictionary<string,DataVessel>();

		/// <summary>
		/// The order-form request window, affair id and send time are recorded by ReqGetOrderForm
		/// when a request is sent.
		/// </summary>
		DateTime mLastReqOrderFormBeginTime = DateTime.MinValue;
		DateTime mLastReqOrderFormEndTime = DateTime.MinValue;
		long mLastReqOrderFormAffairId = 0;
		DateTime mLastReqOrderFormReqTime = DateTime.MinValue;

		/// <summary>
		/// Reward-race room state, reloaded from create, join and room-state messages;
		/// ReqQuitRewardRace and ReqStartRewardRace read RRRoomNum from it.
		/// </summary>
		DataVessel mRewardRaceRoomState = new DataVessel();
		public CyroZa.DataVessel rewardRaceRoomState { get { return mRewardRaceRoomState; } }

		/// <summary>
		/// Latest announcement data, cleared and reloaded by each announce notification.
		/// </summary>
		DataVessel mAnnounceDV = new DataVessel();
		public CyroZa.DataVessel announceDV { get { return mAnnounceDV; } } 

		// ==================== 
		// api for client logic core 
        public FSMMachine GetFSM()
        {
            // The stage manager is the FSM handed out to callers.
            return mStageMgr;
        }
       
        /// <summary>
        /// Clears pending affairs, destroys the player object through LogicCore's factory and
        /// disconnects, but keeps mClient so the same client can reconnect.
        /// </summary>
        public void Reset()
        {
			mAffairMgr.Clear();

			if (null != mPlayerObj) {
				CyroZa.LogicSingleton<LogicCore>.Inst.ObjFactory.DestroyObject(mPlayerObj);
				mPlayerObj = null;
			}

			if (null != mClient) mClient.DisconnectWithServer();
        }

		/// <summary>
		/// Order matters: loggers first, then LogicCore with the new object manager, debug config,
		/// tile maps, configs, stages, reflection registration and finally the network; always
		/// returns 0.
		/// </summary>
		public int Init(ILogger log, ILogicRunEnvironment env, bool debug_log = false)
		{
			// Loggers are installed before anything else so every later step in Init can log.
			JALNEDOR.Singleton<LogHelper>.Inst.SetLogger(log);
			JALNEDOR.Base.Context.SetExLogger(log);

			mLog = log;
			mEnvironment = env;

			mObjMgr = new ClientObjMgr(mLog);
			CyroZa.LogicSingleton<ElnoNia.LogicCore>.Inst.Init(mEnvironment, mFactory, mObjMgr, ResourceConfig.Path_Config);

			// Only the connection timeout is taken from DebugConfig here; the flags below are
			// fixed except the network log switch.
			int net_conn_tot_sec = LogicSingleton<DebugConfig>.Inst.GetNetConnectionTimeoutSec();

			JALNEDOR.Base.BaseDebugConfig bdc = new JALNEDOR.Base.BaseDebugConfig();
			bdc.OpenLoignLog = true;
			bdc.OpenDBLog = false;
			bdc.OpenNetLog = LogicSingleton<ElnoNia.DebugConfig>.Inst.OpenNetLog;
			bdc.OpenHBLog = false;
			bdc.DevMode = false;
			bdc.LogClientMessage = false;
			bdc.NetConnectionTimeoutSec = net_conn_tot_sec;
			JALNEDOR.Base.Context.SetDebugConfig(bdc);

			// ----------------------------------------
			GarteVik.DllInit.Init();

			// Built after LogicCore.Init so the environment it receives is already initialised.
			mTileMapMgr = new TileMapMgr(mEnvironment, "Map/", CmpSceneBase.ModifyFlagOnChangeTileImp);

			// Unit, Level, version and global configs load before the stage machine is
			// initialised.
			ReadConfig();

			mStageMgr.Init();

			CyroZa.LogicSingleton<LogicCore>.Inst.Environment.PlayerPrefs_GetInt("Energy", LogicSingleton<DebugConfig>.Inst.EnergyDefault);
			CyroZa.LogicSingleton<LogicCore>.Inst.Environment.PlayerPrefs_GetInt("Star", LogicSingleton<DebugConfig>.Inst.StarDefault);
			CyroZa.LogicSingleton<LogicCore>.Inst.Environment.PlayerPrefs_GetInt("LastPassedLevel", 0);
			CyroZa.LogicSingleton<LogicCore>.Inst.Environment.PlayerPrefs_GetString("LastIncEnergyTime", "");
			CyroZa.LogicSingleton<LogicCore>.Inst.Environment.PlayerPrefs_GetString("SimpleBagItemData", "");
			CyroZa.LogicSingleton<LogicCore>.Inst.Environment.PlayerPrefs_GetInt("CatchCatGuideCount", 0);

			// ---------------------------------------- RTTI (!! AND ABOVE SHARED LOGIC !!)
			InitByRTTI_AboveSharedLogic();

			LogHelper.InfoFormat("After set base debug config 2: net conn tot sec {0}. dc-inst {1}.", JALNEDOR.Base.Context.DebugConfig.NetConnectionTimeoutSec, JALNEDOR.Base.Context.DebugConfig.GetHashCode());

			// A failure inside InitNetwork is logged and swallowed so ClientInitDone is still
			// raised and Init still returns 0.
			try {
				InitNetwork();
			} catch (Exception e) {
				LogHelper.Error("Exp4990231 " + e.ToString());
			}

			// Raised once, after all setup above, to tell the host that client logic is usable.
			Environment.OnLogicEvent(LogicRunEvent.ClientInitDone);

			return 0;
		}

		// --------------------------------
		// !! AND ABOVE SHARED LOGIC !!
		void InitByRTTI_AboveSharedLogic()
		{
			// Scans every assembly loaded in the current domain, registers each concrete
			// CustomMessage subclass as a message factory and each concrete EleFun subclass under
			// its assembly's short name; Init runs this before InitNetwork.
			int regcnt = 0;
			AppDomain currentDomain = AppDomain.CurrentDomain;
			System.Reflection.Assembly[] all_assems = currentDomain.GetAssemblies();
			foreach (System.Reflection.Assembly t in all_assems)
			{
				// FullName looks like "Name, Version=..., ...", so the first comma segment is the
				// short assembly name used as the EleFun group.
				string[] seg_name_list = t.FullName.Split(',');
				if (0 == seg_name_list.Length)
				{
					continue;
				}
				string assem_name = seg_name_list[0];

				Type[] assem_types;
				// When some types fail to load, the exception still carries the types that did
				// load, with null entries for the failures, so the scan continues with those.
				try {
					assem_types = t.GetTypes();
				} catch (System.Reflection.ReflectionTypeLoadException e) {
					LogHelper.ErrorFormat("Exp810052 exp " + e.ToString());
					assem_types = e.Types;
				}
				foreach (Type t2 in assem_types)
				{
					// Null entries left by a partial type load are skipped.
					if (null == t2) continue;
					try
					{
						// ----------------------------------------
						if (!t2.IsAbstract && t2.IsSubclassOf(typeof(CustomMessage)))
						{
							// regcnt counts only message factories, not EleFun registrations.
							FxMessageExtends.RegMessageFactory(t2);
							++regcnt;
						}

						// ---------------------------------------- reg ele function
						if (!t2.IsAbstract && t2.IsSubclassOf(typeof(EleFun)))
						{
							// Registered under the assembly short name, so the same EleFun type
							// name in two assemblies lands in different groups.
							JALNEDOR.Singleton<EleFunMgr>.Instance.RegEleFun(assem_name, t2);
						}

					} catch (Exception e) {
						// A failure on one type is logged and the scan moves on to the next type.
						LogHelper.ErrorFormat("Exp810051 exp " + e.ToString());
					}
				}
			}
			LogHelper.InfoFormat("Reg message factory : x {0}.", regcnt);
		} // void InitByRTTI() 

		public string myLoginAddress { get { return mMyLoginAddress; } }
		/// <summary>
		/// Logged on every change because it decides which login server ReqLogin2 contacts.
		/// </summary>
		public void SetMyLoginAddress(string v)
		{
			LogHelper.InfoFormat("Set my login address : '{0}'.", v);
			mMyLoginAddress = v;
		}

		void InitNetwork()
		{
			// Both the login and gate legs use KCP with their own keys; the client is created
			// before the address check so mClient is non-null after Init even without login
			// addresses.
			mClient = new Client(NetworkProtocol.KCP, JALNEDOR.Unity.Network.LEnKey, NetworkProtocol.KCP, JALNEDOR.Unity.Network.GateEnKey, this.Handle_Connected, this.Handle_ConnectFailed, this.Handle_Disconnected, false);
			if (LogicSingleton<DebugConfig>.Inst.OpenNetLog) {
				mClient.gateFront.network.DebugMe = true;
			}

			ListEx<string> lgn_add_list = CyroZa.LogicSingleton<AppConfig>.Inst.loginAddressList;
			// With no configured login address nothing below runs: no login address, no InitClient
			// and no message callbacks.
			if (0 == lgn_add_list.Count) return;
			// Only the first configured login address is used.
			SetMyLoginAddress(lgn_add_list[0].ToString());

			// Account, password and sub-channel start empty here; the real credentials are passed
			// later by ReqLogin through ReqLogin2.
			string ac = "";
			string pw = "";
			string sub_channel = "";

			string device_name = Environment.GetDeviceId();
			string device_type = "";
			string device_os_name = "";

			// * for quick run single game, force no network. 
			if (CyroZa.LogicSingleton<DebugConfig>.Inst.NoNetwork)
			{
				// NoNetwork disables the client and skips callback registration; login and battle
				// then go through the dummy request and local arbiter paths.
				mClient.SetEnable(false);
			}
			else
			{
				LogHelper.InfoFormat("Pre Init client network : lgn add '{0}', '{1}', '{2}', '{3}'.", mMyLoginAddress, ac, pw, sub_channel);
				if (CyroZa.LogicSingleton<DebugConfig>.Inst.OpenNetLog) mClient.DebugMe = true;
				// Callbacks are registered after InitClient; each message type below reaches this
				// class only through its entry here.
				mClient.InitClient(ac, pw, sub_channel, device_name, device_type, device_os_name);
				mClient.AddCustomMessageCallBack<NotifyPreShutdownMessage>(OnNotifyPreShutdownMessage);
				mClient.AddCustomMessageCallBack<NotifyPlayerStatisticMessage>(OnNotifyPlayerStatisticMessage);
				mClient.AddCustomMessageCallBack<AckSettingOfChannelMessage>(OnAckSettingOfChannelMessage);

				mClient.AddCustomMessageCallBack<AckQuickMatchMessage>(OnAckQuickMatchMessage);
				mClient.AddCustomMessageCallBack<AckCreateBattleMessage>(OnAckCreateBattleMessage);
				mClient.AddCustomMessageCallBack<AckReturnGameSceneMessage>(OnAckReturnGameSceneMessage);
				mClient.AddCustomMessageCallBack<NotifyInitGameSceneMessage>(OnNotifyInitGameSceneMessage);
				mClient.AddCustomMessageCallBack<NotifyMakeUpInputMessage>(OnNotifyMakeUpInputMessage);
				mClient.AddCustomMessageCallBack<AckStartGameSceneMessage>(OnAckStartGameSceneMessage);
				mClient.AddCustomMessageCallBack<NotifyTickBucketInputMessage>(OnNotifyTickBucketInputMessage);
				mClient.AddCustomMessageCallBack<AckGMCmdMessage>(OnAckGMCmdMessage);
				mClient.AddCustomMessageCallBack<AckMatchDataMessage>(OnAckMatchDataMessage);
				mClient.AddCustomMessageCallBack<NotifySyncPropertyMessage>(OnNotifySyncPropertyMessage);
				mClient.AddCustomMessageCallBack<NotifyClientGlobalMessage>(OnNotifyClientGlobalMessage);
				mClient.AddCustomMessageCallBack<NotifyCfgFromServerMessage>(OnNotifyCfgFromServerMessage);
				mClient.AddCustomMessageCallBack<NotifyExchangeShopCfgMessage>(OnNotifyExchangeShopCfgMessage);
				mClient.AddCustomMessageCallBack<NotifySignInDailyCfgMessage>(OnNotifySignInDailyCfgMessage);
				mClient.AddCustomMessageCallBack<AckRouletteMessage>(OnAckRouletteMessage);
				mClient.AddCustomMessageCallBack<AckSignInDailyMessage>(OnAckSignInDailyMessage);
				mClient.AddCustomMessageCallBack<AckRescueGoldMessage>(OnAckRescueGoldMessage);
				mClient.AddCustomMessageCallBack<AckExchangeMessage>(OnAckExchangeMessage);
				mClient.AddCustomMessageCallBack<NotifySyncOrderFormMessage>(OnNotifySyncOrderFormMessage);
				mClient.AddCustomMessageCallBack<AckGetOrderFormMessage>(OnAckGetOrderFormMessage);
				mClient.AddCustomMessageCallBack<AckStarPlayerListMessage>(OnAckStarPlayerListMessage);
				mClient.AddCustomMessageCallBack<AckGetRankDataMessage>(OnAckGetRankDataMessage);
				mClient.AddCustomMessageCallBack<NotifyPropertyStatisticMessage>(OnNotifyPropertyStatisticMessage);
				mClient.AddCustomMessageCallBack<AckCreatePayOrderMessage>(OnAckCreatePayOrderMessage);
				mClient.AddCustomMessageCallBack<NotifyResultOfPayMessage>(OnNotifyResultOfPayMessage);
				mClient.AddCustomMessageCallBack<AckSetBaseDebugConfigMessage>(OnAckSetBaseDebugConfigMessage);

				mClient.AddCustomMessageCallBack<AckCreateRewardRaceMessage>(OnAckCreateRewardRaceMessage);
				mClient.AddCustomMessageCallBack<AckJoinRewardRaceMessage>(OnAckJoinRewardRaceMessage);
				mClient.AddCustomMessageCallBack<AckRewardRaceRegOpMessage>(OnAckRewardRaceRegOpMessage);
				mClient.AddCustomMessageCallBack< NotifyRewardRaceRoomeStateMessage>(OnNotifyRewardRaceRoomeStateMessage);

				mClient.AddCustomMessageCallBack<NotifyGameNotifyMessage>(OnNotifyGameNotifyMessage);
				mClient.AddCustomMessageCallBack<NotifyAnnounceMessage>(OnNotifyAnnounceMessage);

				mClient.AddCustomMessageCallBack<AckGetItemInMailMessage>(OnAckGetItemInMail);
				mClient.AddCustomMessageCallBack<AckGetIncomePointMessage>(OnAckGetIncomePointMessage);
				mClient.AddCustomMessageCallBack<AckSetPortraitMessage>(OnAckSetPortraitMessage);
				mClient.AddCustomMessageCallBack<AckSetSignatureMessage>(OnAckSetSignatureMessage);
				mClient.AddCustomMessageCallBack<AckSetNickMessage>(OnAckSetNickMessage);
				mClient.AddCustomMessageCallBack<NotifyChangePlayerPropertyResultMessage>(OnNotifyChangePlayerPropertyResultMessage);
				mClient.AddCustomMessageCallBack<NotifyPrivatePoolStateMessage>(OnNotifyPrivatePoolStateMessage);
				mClient.AddCustomMessageCallBack<NotifyPPSChangeMessage>(OnNotifyPPSChangeMessage);
				mClient.AddCustomMessageCallBack<NotifyLogToClientMessage>(OnNotifyLogToClientMessage);

				mClient.AddCustomMessageCallBack<AckHitDownUnitMessage>(OnAckHitDownUnitMessage);
				// notify_hit_down_unit 

				mClient.AddCustomMessageCallBack<NotifyHitDownUnitMessage>(OnNotifyHitDownUnitMessage);
			}
		} // void InitNetwork() 

		/// <summary>
		/// Only logs; the stages drive what happens after a connection.
		/// </summary>
		public void Handle_Connected(JALNEDOR.Unity.Network net, JALNEDOR.ISession ss) {
			LogHelper.InfoFormat("Handle connected : ss '{0}'.", ss.ToString());
		} // Handle_Connected() 

		public void Handle_ConnectFailed(JALNEDOR.Unity.Network net, string des_address, int err, string err_msg) {
			LogHelper.InfoFormat("Handle connect failed : cur stage '{0}'. des address '{1}'. err {2}, err-msg '{3}'.", 
					StageMgr.GetCurrentStateID(), des_address, err, err_msg);
		} // Handle_ConnectFailed() 

		public void Handle_Disconnected(JALNEDOR.Unity.Network net, JALNEDOR.ISession ss) {
			// Dropping the login-server connection is expected once login has finished, so it is
			// logged and ignored; any other disconnect raises the HUD notice.
			if (ss.RemoteAddress == mClient.loginAddress) {
				LogHelper.InfoFormat("Handle disconnected A : cur stage '{0}'. ss '{1}'. It is login server.", StageMgr.GetCurrentStateID(), ss.ToString());
				return;
			}
			LogHelper.InfoFormat("Handle disconnected B : cur stage '{0}'. ss '{1}'.", StageMgr.GetCurrentStateID(), ss.ToString());

			// Asks the host to show the "Notify"/"Disconnected" HUD, with "Start" passed as the
			// last argument.
			Environment.OnLogicEvent(LogicRunEvent.ShowHud, "Notify", "Disconnected", "Start");
		}

		public void JumpToStageStart() {
			// Passes true as ChangeState's second argument, unlike LogoutAndToStageStart, which
			// passes false.
			StageMgr.ChangeState("Start", true);
		}

		/// <summary>
		/// Leaves the stage machine and resets objects; the client is disconnected and disposed
		/// only when close_net is true, but the reference is dropped either way.
		/// </summary>
		public int Exit(string reason = "", bool close_net = true)
		{
			JALNEDOR.Singleton<LogHelper>.Inst.Log.InfoFormat("Client Logic Core : Exit. Reason '{0}'. Class inst {1}. Close net {2}.", reason, this.GetHashCode(), close_net);

			mStageMgr.Exit();
			mObjMgr.Reset();

			if (null != mClient) {
				// With close_net false, the connection is left as it is while this class stops
				// referencing the client.
				if (close_net) {
					mClient.DisconnectWithServer();
					mClient.Dispose();
				}
				mClient = null;
			}

			return 0;
		}

		public void ReadConfig()
		{
			// All reads share one try block, so an exception in an early step skips every later
			// config; nonzero table read codes are only logged.
			string path = "";
			try {
				// The text returned by GetTextData is handed to each loader, with table rows read
				// under the /Root/Data path.
				string vc_text = CyroZa.LogicSingleton<LogicCore>.Inst.Environment.GetTextData("VersionConfig", ResourceConfig.Path_Config);
				versionConfig.LoadFromFile(vc_text);

				string gcfg_text = CyroZa.LogicSingleton<LogicCore>.Inst.Environment.GetTextData("GlobalCfg", ResourceConfig.Path_Config);
				CyroZa.LogicSingleton<GlobalCfg>.Inst.LoadFromFile(gcfg_text);

				// ---------------------------------------- load lo cfg 

				path = mEnvironment.GetTextData("Unit", ResourceConfig.Path_Config);
				int err1 = CfgMgr<UnitCfgData>.ReadCfgFile(path, "/Root/Data");
				if (0 != err1) LogHelper.ErrorFormat("Exp8900310 Read config failed ! ");

				path = mEnvironment.GetTextData("Level", ResourceConfig.Path_Config);
				int err3 = CfgMgr<LevelCfgData>.ReadCfgFile(path, "/Root/Data");
				if (0 != err3) LogHelper.ErrorFormat("Exp8900312 Read config failed ! ");
			} catch (Exception e) {
				LogHelper.Error(e.ToString());
			}
		} // void ReadConfig() 

		// ----------------------------------------

		public int ChangeCurGame(string game_name)
		{
			return 110;
		}

		public void UpdateClientLogic(float dt_sec)
		{
			// Frame seconds become whole milliseconds, truncated; 0.016 s gives 16 ms.
			long delta_ms = (long)(dt_sec * 1000);

			mClientHBCDMS -= delta_ms;
			if (mClientHBCDMS <= 0) {
				mClientHBCDMS = ClientHBIntervalMS;
			}

			// ---------------------------------------- update affair mgr
			mAffairMgrTickCDMS -= delta_ms;
			// Countdown to the next affair tick; see mAffairMgrTickIntervalMS for a worked frame
			// sequence.
			if (mAffairMgrTickCDMS <= 0) {
				mAffairMgrTickCDMS = mAffairMgrTickIntervalMS;
				mAffairMgr.Update();
			}

			// The stage machine is updated on every call with the unrounded frame seconds.
			mStageMgr.UpdateMachine(dt_sec);

			// ---------------------------------------- update obj 
			mObjMgr.ProcessDelQueue(delta_ms);

			// ---------------------------------------- handle dummy req
			HandleDummyReq();
		}

		/// <summary>
		/// Thin pass-through to the stage manager; delay goes through unchanged.
		/// </summary>
		public void ChangeStage(string name, bool delay = false)
		{
			mStageMgr.ChangeState(name, delay);
		}

		public string GetCurrentStateID()
		{
			return mStageMgr.GetCurrentStateID();
		}

		/// <summary>
		/// Copies the log and dev-mode flags into a request to the gate along with the
		/// print-network-status switch; the ack only logs its result code.
		/// </summary>
		public void ReqSetBaseDebugConfig(JALNEDOR.Base.BaseDebugConfig config, bool print_network_status) {
			ReqSetBaseDebugConfigMessage msg = new ReqSetBaseDebugConfigMessage();
			msg.OpenLoignLog = config.OpenLoignLog;
			msg.OpenDBLog = config.OpenDBLog;
			msg.OpenNetLog = config.OpenNetLog;
			msg.OpenHBLog = config.OpenHBLog;
			msg.DevMode = config.DevMode;
			msg.LogClientMessage = config.LogClientMessage;
			msg.PrintNetWorkStatus = print_network_status;
			client.SendCustomMsgToGate(msg);
		}

		public void OnAckSetBaseDebugConfigMessage(Client c, AckSetBaseDebugConfigMessage msg) {
			LogHelper.InfoFormat("On ack set-base-debug-config : result {0}.", msg.ResultCode);
		}

		// ==================== 
		// normal api for client logic core

		public void SendDummyReq(EDummyReq req) {
			// Queued requests are answered one per UpdateClientLogic call by HandleDummyReq.
			mDummyReqList.Enqueue(req);
		}

		/// <summary>
		/// Builds a successful ack for the next queued request and hands it to the same login-stage
		/// handler the network path uses, so NoNetwork login walks the same stage code.
		/// </summary>
		public void HandleDummyReq() {
			if (0 == mDummyReqList.Count) return;
			
			// * retrieve current stage. 
			LogicStageLogin sta = (LogicStageLogin)mStageMgr.mLogicStageLogin;
			// Returning before Dequeue keeps the request queued until the login stage exists.
			if (null == sta) {
				LogHelper.ErrorFormat("Exp3489035 Get stage login failed !");
				return;
			}

			// Only one request is handled per call, so three queued requests take three frames.
			EDummyReq req = mDummyReqList.Dequeue();
			switch(req) {
			case EDummyReq.ReqLogin:
				{
					// A fake success login ack with a fixed gate key and one gate address, fed to
					// the login stage's ack handler.
					AckLogin2Message ack = new AckLogin2Message();
					ack.Err = 0;
					ack.Message = "";
					ack.GateKey = 666666;
					ack.GateAddressList = "127.0.0.1:6666";
					sta.MyHandAckLogin2(ack);
				}
				break;
			case EDummyReq.ReqEnterGame:
				{
					// Builds one dummy player record for slot 0 and sends it serialized as the
					// avatar data, as a real enter-game ack would carry.
					ListEx<DataVessel> pdl = new ListEx<DataVessel>();
					LogicStageBattle.CreateDummyPlayerData(pdl, 0);
					DataVessel info = pdl[0];

					AckEnterGameMessage ack = new AckEnterGameMessage();
					ack.Err = 0;
					ack.Message = "";
					ack.GSNodeId = 0;
					ack.AvatarDatta = DirtyData.SaveDataVesselToBytes(info, false);
					sta.MyHandleAckEnterGame(ack);
				}
				break;
			case EDummyReq.ReqClientReady:
				{
					// Success with no payload; the login stage's client-ready handler takes it
					// from here.
					AckClientReadyMessage ack = new AckClientReadyMessage();
					ack.Err = 0;
					ack.Message = "";
					sta.MyHandleAckClientReady(ack);
				}
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// Asks the gate for the settings of the configured app channel; the reply fills
		/// channelSetting.
		/// </summary>
		public void ReqSettingOfChannel() {
			if (null == client) {
				LogHelper.ErrorFormat("Exp3890923 Client is null!");
				return;
			}

			ReqSettingOfChannelMessage req = new ReqSettingOfChannelMessage();
			req.Channel = LogicSingleton<AppConfig>.Inst.channel;
			client.SendCustomMsgToGate(req);
		}

		/// <summary>
		/// Blocks client operations, optionally stops auto-fire and records game over on the local
		/// board, then always forwards the notice to the host.
		/// </summary>
		public void OnNotifyPreShutdownMessage(Client client, NotifyPreShutdownMessage inmsg) {
			LogHelper.InfoFormat("On notify pre shutdown : Req stop fire {0}, end battle {1}. Text '{2}'.", 
					inmsg.ReqStopFire, inmsg.ReqEndBattle, inmsg.Text);
			mForbidAllClientOp = true;

			CmpGameBoardAirBattle ab = GetLocalGameBoard() as CmpGameBoardAirBattle;
			if (null != ab) {
				if (inmsg.ReqStopFire) {
					// Runs only when ReqStopFire is true, so v2 is always false here and auto-fire
					// is switched off.
					bool v2 = !inmsg.ReqStopFire;
					ab.SetAutoFire(v2);
				}
				if (inmsg.ReqEndBattle) {
					ab.Report_RecordEventGameOver("PreShutdown");
				}
			}

			// ---------------------------------------- 
			CyroZa.LogicSingleton<LogicCore>.Inst.Environment.OnLogicEvent(LogicRunEvent.PreShutdown, inmsg);
		} // OnNotifyPreShutdownMessage() 

		public void OnNotifyPlayerStatisticMessage(Client client, NotifyPlayerStatisticMessage inmsg) {
			CyroZa.LogicSingleton<LogicCore>.Inst.Environment.OnLogicEvent(LogicRunEvent.NotifyPlayerStatistic, inmsg); 
		}

		/// <summary>
		/// On a nonzero error the previous channel settings are kept; only success reloads them.
		/// </summary>
		public void OnAckSettingOfChannelMessage(Client client, AckSettingOfChannelMessage ack) {
			if (LogicSingleton<DebugConfig>.Inst.VitalLog) LogHelper.InfoFormat("On ack setting of channel : err {0}.", ack.Error); 

			if (0 != ack.Error) {
				LogHelper.Error(string.Format("On ack setting of channel message : err {0}.", ack.Error));
				return;
			}

			mSettingOfChannel.LoadFromBinary(ack.CfgDVData);
			if (LogicSingleton<DebugConfig>.Inst.VitalLog) LogHelper.InfoFormat("On ack setting of channel : {0}.", mSettingOfChannel.ToString()); 
		} // OnAckSettingOfChannelMessage() 

		/// <summary>
		/// Login is allowed only once the start stage's step manager has reached E_Done.
		/// </summary>
		public bool IsReadyForLogin() {
			LogicStageStart stageStart = (LogicStageStart)mStageMgr.GetState("Start");
			if (StartStepMgr.EState.E_Done != stageStart.startStepMgr.state) return false;

			return true;
		}

		/// <summary>
		/// Returns 0 after switching to the Login stage, 1999 if called within 3 seconds of the
		/// last accepted try, 2000 for an empty account and 2001 while start steps are still
		/// running.
		/// </summary>
		public int TryLogin(string account, string pw, string channel_name, string channel_st)
		{
			CyroZa.LogicSingleton<ClientLogicCore>.Inst.LoginPercent = 1;

			// The first call passes because mLastTryLoginTime starts at DateTime.MinValue;
			// rejected calls do not move the timestamp, so only accepted tries start the 3-second
			// window.
			if ((DateTime.Now-mLastTryLoginTime).TotalSeconds < 3) {
				return 1999;
			}

			if (string.IsNullOrEmpty(account)) return 2000;

			LogicStageStart stageStart = (LogicStageStart)mStageMgr.GetState("Start");
			if (StartStepMgr.EState.E_Done != stageStart.startStepMgr.state) {
				return 2001;
			}

			CyroZa.LogicSingleton<ClientLogicCore>.Inst.LoginPercent = 3;

			// Credentials are stored only after every check passes, so a rejected try leaves the
			// previous values in place.
			mLastTryLoginTime = DateTime.Now;
			mAccount = account;
			mPw = pw;
			mChannelName = channel_name;
			mChannelST = channel_st;
			if (LogicSingleton<DebugConfig>.Inst.VitalLog) LogHelper.InfoFormat("Try login : '{0}', '{1}', '{2}'.  OOOOOOOOOOOOOOOOOOOOOOOOO", 
					mAccount, mChannelName, mChannelST);

			// The login stage takes over from here and calls ReqLogin with the stored values.
			CyroZa.LogicSingleton<ClientLogicCore>.Inst.StageMgr.ChangeState("Login", true);
			return 0;
        }

		/// <summary>
		/// Passes false as ChangeState's second argument, unlike JumpToStageStart.
		/// </summary>
		public void LogoutAndToStageStart() {
			mStageMgr.ChangeState("Start", false);
		} // LogoutAndToStageStart() 

		/// <summary>
		/// Sends the stored credentials and the version config's main version to the chosen login
		/// server; the ack goes straight to the login stage's handler.
		/// </summary>
		public void ReqLogin()
		{
			LogicStageLogin sta = mStageMgr.mLogicStageLogin;
			if (null == sta) {
				LogHelper.ErrorFormat("Exp388003 Stage login is null ! ");
				return;
			}

			if (null == client) {
				LogHelper.ErrorFormat("Exp388005 Client is null ! ");
				return;
			}

			// In NoNetwork mode the same handler is reached later through the dummy queue.
			if (LogicSingleton<DebugConfig>.Inst.NoNetwork) SendDummyReq(EDummyReq.ReqLogin);
			else {
				int m1 = versionConfig.MainVersion;
				if (LogicSingleton<DebugConfig>.Inst.VitalLog) LogHelper.InfoFormat("Pre req login : account '{0}'. channel '{1}', channel st '{2}'. main ver {3}.", account, mChannelName, mChannelST, m1);
				client.ReqLogin2(mMyLoginAddress, account, pw, mChannelName, mChannelST, m1, sta.MyHandAckLogin2);
			}
		} // ReqLogin() 

		/// <summary>
		/// The gate address is set on the gate front before the enter-game request so that request
		/// goes to the same gate.
		/// </summary>
		public void TryEnterGame(string gate_address) {
			if (LogicSingleton<DebugConfig>.Inst.VitalLog) LogHelper.InfoFormat("Try enter game : add '{0}'.", gate_address);

			LogicStageLogin sta = (LogicStageLogin)mStageMgr.mLogicStageLogin;
			if (null == sta) {
				LogHelper.ErrorFormat("Exp8940281 Cur stage is not login !");
				return;
			}

			if (LogicSingleton<DebugConfig>.Inst.NoNetwork) SendDummyReq(EDummyReq.ReqEnterGame);
			else {
				client.gateFront.SetGateAdress(gate_address);
				int err = client.ReqEnterGame(gate_address, mAccount, mChannelName, mChannelST, sta.MyHandleAckEnterGame);
				if (0 != err) LogHelper.ErrorFormat("Exp320003 Req enter game failed ! add '{0}'. ", gate_address);
			}
		} // TryEnterGame() 

		/// <summary>
		/// Requests the channel settings first, then signals client-ready; the ack lands in the
		/// login stage's handler.
		/// </summary>
		public void SendReqClientReady() {
			if (LogicSingleton<DebugConfig>.Inst.VitalLog) LogHelper.InfoFormat("Send req client ready.");

			LogicStageLogin sta = (LogicStageLogin)mStageMgr.mLogicStageLogin;
			if (null == sta) {
				return;
			}

			// ---------------------------------------- req setting of channel
			ReqSettingOfChannel();

			if (LogicSingleton<DebugConfig>.Inst.NoNetwork) SendDummyReq(EDummyReq.ReqClientReady);
			else client.ReqClientReady(sta.MyHandleAckClientReady);
		}

		// ---------------------------------------- 
		public ulong gateKey { get { return mGateKey; } }
		public ListEx<string> gateAddressList { get { return mGateAddressList; } }

		/// <summary>
		/// Replaces the address list with the comma-separated entries; "a,b" gives two entries and
		/// an empty string gives one empty entry.
		/// </summary>
		public void SetGateInfo(ulong gate_key, string gate_address_list) {
			mGateKey = gate_key;

			mGateAddressList.Clear();
			string[] seg_list2 = gate_address_list.Split(',');
			for (int i = 0; i < seg_list2.Length; ++i) {
				mGateAddressList.Add(seg_list2[i]);
			}
		}

		/// <summary>
		/// Creates the "BlockPlayer" object and loads the avatar bytes into its player-data
		/// component; cmpPlayerData, curRoleId and related getters depend on this having run.
		/// </summary>
		public void InitPlayerData(byte[] avatar_data) {
			// -------------------- 
			mPlayerObj = mFactory.CreateObject("BlockPlayer", "", 0);
			if (null == mPlayerObj) {
				LogHelper.ErrorFormat("Create player obj failed !");
			}

			// The null checks above and here log only; execution continues to the next step.
			var avatar_cmp = mPlayerObj.GetCmp<CmpBlockPlayerData>();
			if (null == avatar_cmp) {
				LogHelper.ErrorFormat("Get cmp-block-player-data failed !");
			}

			// -------------------- load data
			avatar_cmp.LoadAvatarData(avatar_data);

			if (LogicSingleton<DebugConfig>.Inst.VitalLog) LogHelper.InfoFormat("After load avatar data. '{0}'.", avatar_cmp.roleData.ToString());
			if (LogicSingleton<DebugConfig>.Inst.VitalLog) LogHelper.Info("Property brief : " + CmpBlockPlayerData.GetPropertyBrief(avatar_cmp.roleData));
		} // InitPlayerData() 

		/// <summary>
		/// Needs the player object and its player-data component to exist.
		/// </summary>
		public void PrintPlayerDataBrief() {
			CmpBlockPlayerData cmp = mPlayerObj.GetCmp<CmpBlockPlayerData>();
			LogHelper.Info(cmp.GetPlayerDataBrief());
		} // PrintPlayerDataBrief() 

		public LogicStageBattle GetLogicStageBattle() { return mStageMgr.GetState("Battle") as LogicStageBattle; }

		/// <summary>
		/// Any exception while reaching the room's local board yields null, as does a board that is
		/// not CmpGameBoardAirBattle.
		/// </summary>
		public CmpGameBoardAirBattle GetLocalGameBoard() {
			try {
				var ab = ClientLogicCore.Inst.clientGameRoom.gameRoom.GetLocalGameBoard() as CmpGameBoardAirBattle;
				return ab;
			} catch (Exception) {
				return null;
			}
		} // GetLocalGameBoard() 

		/// <summary>
		/// Leaves the search stage for whatever stage it recorded in mQuitDesStage.
		/// </summary>
		public void ReqCancelQuickMatch() {
			LogicStageSearchOppo stageSS = (LogicStageSearchOppo)mStageMgr.GetState("SearchOppo");
			mStageMgr.ChangeState(stageSS.mQuitDesStage);
		}

		/// <summary>
		/// Stamps the search stage with a new work number before entering it; always returns 0.
		/// </summary>
		public int ReqQuickMatch() {
			LogicStageSearchOppo stageSS = (LogicStageSearchOppo)mStageMgr.GetState("SearchOppo");
			stageSS.mWorkNum = MakeWorkNum();
			mStageMgr.ChangeState("SearchOppo");
			return 0;
		}

		/// <summary>
		/// Only forwards the error code to the host.
		/// </summary>
		private void OnAckQuickMatchMessage(Client client, ElnoNia.AckQuickMatchMessage ack) {
			mEnvironment.OnLogicEvent(LogicRunEvent.AckQuickMatch, ack.Err); 
		}

		private void OnAckReturnGameSceneMessage(Client client, AckReturnGameSceneMessage msg)
		{
			// Routes the reply by the affair id it carries; unknown ids are logged and dropped.
			JALNEDOR.CFMultiStepAffair affair = affairMgr.Get(msg.ClientAfid);
			if (null != affair) {
				affair.HandleMessageFromNode(client, msg);
			} else {
				LogHelper.ErrorFormat("Exp39302931 Get affair failed. af id {0}.", msg.ClientAfid);
			}
		}

		private void OnNotifyInitGameSceneMessage(Client client, NotifyInitGameSceneMessage msg)
		{
			OnNotifyInitGameSceneMessageImp(msg);
		}

		/// <summary>
		/// Loads room parameters and each board's player data into the battle stage, then sets room
		/// id and status, enters Battle and raises AckDialStart; a player-data load error aborts
		/// before any of that.
		/// </summary>
		public void OnNotifyInitGameSceneMessageImp(NotifyInitGameSceneMessage msg) {
			LogicStageBattle stageBattle = (LogicStageBattle)mStageMgr.GetState("Battle");

			DirtyData.LoadDataVesselFromBytes(msg.StartBean.mRoomParam, stageBattle.mParamForRoom);
			// Player slot count comes from the room's RoomMaxPlayerCount, defaulting to 0.
			stageBattle.SetPlayerSlotCount(stageBattle.mParamForRoom.VarGetInt("RoomMaxPlayerCount", 0));
			stageBattle.mSceneMode = msg.StartBean.GameSceneMode;

			LogHelper.InfoFormat("Notify Init Game Scene : affair {0}, room {1}. player slot x {2}, room param '{3}'.", msg.ClientAfid, msg.RoomId,
					stageBattle.playerSlotCount, stageBattle.mParamForRoom);

			// Boards are matched by index: bean i fills mPlayerParamList[i] and is checked against
			// RoleList[i].
			for (int board_index = 0; board_index < msg.StartBean.mBeanList.Count; ++board_index) {
				var player_param = stageBattle.mPlayerParamList[board_index];
				int load_err = DirtyData.LoadDataVesselFromBytes(msg.StartBean.mBeanList[board_index].AvatarData, player_param);
				// Returning here leaves the stage, room id and status untouched and raises no
				// event.
				if (0 != load_err) {
					LogHelper.ErrorFormat("Exp3908822 load player data failed. board {0}. err {1}.", board_index, load_err);
					return;
				}

				// * checking. 
				ulong player_role_id = player_param.TableFieldGetULong("role", 0, "Id");
				string account_token = player_param.TableFieldGetStr("role", 0, "AccountToken");
                int row_cnt = player_param.TableGetRowCount("role");
                string brief = CmpBlockPlayerData.GetPropertyBrief(player_param);
				if (LogicSingleton<DebugConfig>.Inst.VitalLog) LogHelper.InfoFormat("Player data : board {0}, role {1}, at '{2}'. tbl row x {3}. property '{4}'.", 
						board_index, player_role_id, account_token, row_cnt, brief);

				// A mismatching role id is logged only; the loaded data is still used.
				if (player_role_id != msg.RoleList[board_index]) {
					LogHelper.ErrorFormat("Exp99087223 Role id error ! board {0},role {1}, at '{2}'.  Right role id {3}. EEEEEEEEEEEEEEEEEEEEEEEEEEEEEE", board_index, player_role_id, account_token, msg.RoleList[board_index]);
				}

				// * if it is local player of a robot, let it play automatically. 
				if (player_role_id == ClientLogicCore.Inst.curRoleId && ClientLogicCore.Inst.isRobot) {
					player_param.VarSetBool("AutoPlay", true);
				}
			} // for board_index 

			// * switch to battle stage. 
			mClientGameRoom.SetRoomId(msg.RoomId);
			// The room waits for client-ready until the start-game ack moves it to InBattle.
			mClientGameRoom.SetStatus(EGameRoomStatus.WaitForClientReady);
			mStageMgr.ChangeState("Battle");

			mEnvironment.OnLogicEvent(LogicRunEvent.AckDialStart, msg.Err);
		}

		/// <summary>
		/// Local counterpart of the scene-init message: the battle stage gets local PVE room
		/// parameters, Battle is entered and AckDialStart is raised with 0.
		/// </summary>
		public void OnNotifyInitGameSceneMessageDummy() {
			LogicStageBattle stageBattle = (LogicStageBattle)CyroZa.LogicSingleton<ClientLogicCore>.Inst.StageMgr.GetState("Battle");
			if (null != stageBattle) {
				stageBattle.SetRoomParam_Local(EGameRoomMode.PVELocal);
			}

			CyroZa.LogicSingleton<ClientLogicCore>.Inst.StageMgr.ChangeState("Battle");
			mEnvironment.OnLogicEvent(LogicRunEvent.AckDialStart, 0);
		}

		/// <summary>
		/// BeginGame receives -1 here in place of a server tail tick, then the room is marked
		/// InBattle and AckGameGo is raised with 0.
		/// </summary>
		public void OnNotifyStartGameSceneMessageDummy() {
			mClientGameRoom.gameRoom.BeginGame(-1);
			mClientGameRoom.SetStatus(EGameRoomStatus.InBattle);
			mEnvironment.OnLogicEvent(LogicRunEvent.AckGameGo, 0);
		}

		public void ReqStartGameScene()
		{
			// With no network the local arbiter paces the battle stage's room and players.
			if (LogicSingleton<DebugConfig>.Inst.NoNetwork) {
				// The arbiter is given the room, a local event sender, the battle stage's room
				// parameters and player parameter list, then started before the dummy start
				// notice.
				LogicStageBattle stageBattle = (LogicStageBattle)StageMgr.GetState("Battle");
				mLocalArbiter.InitArbiter(mClientGameRoom, EArbiterMode.Battle, new BlockArbiterEventSenderLocal(mClientGameRoom.gameRoom), null, stageBattle.mParamForRoom, stageBattle.mPlayerParamList);
				mLocalArbiter.StartArbiter();
				OnNotifyStartGameSceneMessageDummy();
				return;
			}
			// With a network the server replies with AckStartGameSceneMessage, handled in
			// OnAckStartGameSceneMessage.
			ReqStartGameSceneMessage req = new ReqStartGameSceneMessage();
			if (LogicSingleton<DebugConfig>.Inst.BoardLog) LogHelper.InfoFormat("Pre send : req start game scene. at '{0}', role id {1}.", account, curRoleId);
			mClient.SendCustomMsgToGate(req);
		}

		/// <summary>
		/// Asks the game room to begin making up input from the given tail tick.
		/// </summary>
		private void OnNotifyMakeUpInputMessage(Client client, NotifyMakeUpInputMessage notify) {
			if (LogicSingleton<DebugConfig>.Inst.BoardLog) LogHelper.InfoFormat("On notify make up input -----------------------------------------");
			mClientGameRoom.gameRoom.BeginMakeUpInput(notify.TailTick);
		}

		/// <summary>
		/// Starts the game at the server's tail tick, marks the room InBattle and raises AckGameGo
		/// with the ack's error code.
		/// </summary>
		private void OnAckStartGameSceneMessage(Client client, AckStartGameSceneMessage msg)
		{
			if (null == mClientGameRoom.gameRoom) {
				LogHelper.ErrorFormat("Client game room is null !");
				return ;
			}

			if (LogicSingleton<DebugConfig>.Inst.BoardLog) LogHelper.InfoFormat("On ack start game scene, srv tail tick {0} -----------------------------------------", msg.SrcTailTick);
			mClientGameRoom.gameRoom.BeginGame(msg.SrcTailTick);
			mClientGameRoom.SetStatus(EGameRoomStatus.InBattle);
			mEnvironment.OnLogicEvent(LogicRunEvent.AckGameGo, msg.Err);
		} // OnAckStartGameSceneMessage() 

		private void OnNotifyTickBucketInputMessage(Client client, NotifyTickBucketInputMessage msg)
		{
            if (null == mClientGameRoom.gameRoom) {
                return ;
            }

            // Resetting first keeps bytes from the previous bucket out of this one, since the
            // buffer is shared by every call.
            mTempWriteBuffer.reset();
			mTempWriteBuffer.write(msg.TickBucketInputData);

			TickBucketInput tbi = new TickBucketInput();
			tbi.read(mTempWriteBuffer);
            mClientGameRoom.gameRoom.ReceiveTickBucketInputFromArbiter(tbi);
		}

		/// <summary>
		/// Splits the command on spaces and sends it to des, the gateway unless another group is
		/// given; exceptions while sending are caught and logged.
		/// </summary>
		public void SendGMCmd(string cmd, Group des = Group.Gateway) {
			LogHelper.InfoFormat("Send gm cmd : '{0}' to {1}.", cmd, des);

			string[] seg_list = cmd.Split(' ');
			if (seg_list.Length < 1) return;

			try{
				SendGMCmdToGateImp(seg_list, des);
			} catch (Exception) {
				CyroZa.LogHelper.InfoFormat("Execute cmd failed !");
			}
		} // SendGMCmd() 

		/// <summary>
		/// Rejoins the segments with spaces, sends empty AT and role 0, and routes by DesType.
		/// </summary>
		public void SendGMCmdToGateImp(string[] segs, Group des) {
			ReqGMCmdMessage req = new ReqGMCmdMessage();
			req.Cmd = StringUtil.MergeStringList(segs, " ");
			req.AT = "";
			req.RoleId = 0;
			req.DesType = des;
			ClientLogicCore.Inst.client.SendCustomMsgToGate(req);
		} // SendGMCmdToGateImp() 

		private void OnAckGMCmdMessage(Client client, AckGMCmdMessage msg)
		{
			LogHelper.InfoFormat("On ack gm cmd : '{0}', at '{1}', role id {2}, result {3}, '{4}'.", msg.Cmd, msg.AT, msg.RoleId, msg.Result, msg.ResultMsg);
		}

		/// <summary>
		/// Sends role and match tree id as 0 in every request; the reply replaces the whole match
		/// data dictionary.
		/// </summary>
		public void ReqGetMatchData(ulong match_tree_id = 0) {
			if (LogicSingleton<DebugConfig>.Inst.VitalLog) LogHelper.InfoFormat("Req get match data. RRRRRRRRRRRRRRRRRRRRRRRRRRRRR");

			ReqMatchDataMessage req = new ReqMatchDataMessage();
			req.RoleId = 0;
			req.MatchTreeId = 0;

			client.SendCustomMsgToGate(req);
		}

		/// <summary>
		/// Clears each vessel before dropping the entries.
		/// </summary>
		private void MatchDataClear() {
			foreach (var kv in mMatchDataDic) {
				DataVessel dv = kv.Value;
				dv.Clear();
			}
			mMatchDataDic.Clear();
		}

		/// <summary>
		/// Replaces all match trees with the received set, keyed by match_tree MatchTreeId, then
		/// raises NotifyMatchData.
		/// </summary>
		private void OnAckMatchDataMessage(Client client, AckMatchDataMessage ack)
		{
			if (LogicSingleton<DebugConfig>.Inst.VitalLog) LogHelper.InfoFormat("Ack match data : tree count {0}. MMMMMMMMMMMMMMMMMMMMMMM", ack.DataList.Count);
			
			// * clear. 
			MatchDataClear();

			for (int i = 0; i < ack.DataList.Count; ++i) {
				byte[] data = ack.DataList[i];
				DataVessel dv = new DataVessel();
				dv.LoadFromBinary(data);
				ulong match_tree_id = dv.TableFieldGetULong("match_tree", 0, "MatchTreeId");
				// Id 0 is skipped and for duplicate ids the first vessel wins; [id 5, id 0, id 5]
				// keeps one entry under 5.
				if (match_tree_id > 0 && !mMatchDataDic.ContainsKey(match_tree_id)) {
					mMatchDataDic.Add(match_tree_id, dv);
				}
			} // for i 

			Environment.OnLogicEvent(LogicRunEvent.NotifyMatchData);
		}

		// ---------------------------------------- 

		private void OnNotifySyncPropertyMessage(Client client, NotifySyncPropertyMessage inmsg) {
			// Reloads the player's avatar data and raises SyncPropResult; with no player data it
			// returns before raising anything.
			if (LogicSingleton<DebugConfig>.Inst.VitalLog) LogHelper.InfoFormat("On notify property : cause {0}.  PPPPPPPPPPPPPPPPPPPPPPPPPPPPPPPPPPPPPPPPP", inmsg.Cause);

			try
			{
				CmpBlockPlayerData cmp = cmpPlayerData;
				if (null == cmp) return;

				cmp.LoadAvatarData(inmsg.AvatarData);
				// Cause 2 also logs the custom data after the reload.
				if (inmsg.Cause == 2) {
					LogHelper.InfoFormat("After sync data : {0}.", cmp.customData.ToString());
				}

				CyroZa.LogicSingleton<LogicCore>.Inst.Environment.OnLogicEvent(LogicRunEvent.SyncPropResult);
			}
			catch (Exception e)
			{
				LogHelper.ErrorFormat("Exp39392001 exp " + e.ToString());
			}
		} // OnNotifySyncPropertyMessage() 

		// ---------------------------------------- 
		
		private void OnNotifyClientGlobalMessage(Client client, NotifyClientGlobalMessage inmsg) {
			// All six caches are reloaded before the event, so NotifyClientGlobal handlers see the
			// new data.
			mClientGlobal.LoadFromBinary(inmsg.ClientGlobalDV);
			mRoomRule.LoadFromBinary(inmsg.RoomRuleDV);
			mBetMultipleSuggest.LoadFromBinary(inmsg.BetMultipleSuggestDV);
			mClientTextFromSrv.LoadFromBinary(inmsg.ClientTextDV);
			mVipCfg.LoadFromBinary(inmsg.VipCfgBin);
			mFixedPortraitList.LoadFromBinary(inmsg.FixedPortraitListBin);

			// Raised before the GlobalCfg overrides below, so handlers still read the previous
			// values of those three settings.
			Environment.OnLogicEvent(LogicRunEvent.NotifyClientGlobal);

			LogHelper.InfoFormat("Client Global : open offline shop '{0}'.  $  $  $  $  $  $  $  $  $  $  $  $  $  $  $  $  $  $  $  $  $  $  $  $  $  $  $  $", mClientGlobal.VarGetBool("OpenOfflineShop", false));
			if (LogicSingleton<DebugConfig>.Inst.VitalLog) LogHelper.InfoFormat("On notify client global : '{0}'.", mClientGlobal.ToString());
			if (LogicSingleton<DebugConfig>.Inst.VitalLog) LogHelper.InfoFormat("On notify room rule : '{0}'.", mRoomRule.ToString());
			if (LogicSingleton<DebugConfig>.Inst.VitalLog) LogHelper.InfoFormat("On notify bet multiple : '{0}'.", mBetMultipleSuggest.ToString());

			if (LogicSingleton<DebugConfig>.Inst.VitalLog) LogHelper.InfoFormat("VIP CFG : {0}.", mVipCfg.ToString());

			if (LogicSingleton<DebugConfig>.Inst.VitalLog) LogHelper.Info("Portrait list : " + mFixedPortraitList.ToString());

			// ---------------------------------------- overwrite some cfg value 
			if (mClientGlobal.VarFind("UnitCutDownHpChance")) CyroZa.LogicSingleton<GlobalCfg>.Inst.UnitCutDownHpChance = mClientGlobal.VarGetFloat("UnitCutDownHpChance", dfloat.zero);
			// Each GlobalCfg value is overwritten only when the server sent that variable; an
			// absent one keeps its local value.
			if (mClientGlobal.VarFind("UnitOneShootDownChance")) CyroZa.LogicSingleton<GlobalCfg>.Inst.UnitOneShootDownChance = mClientGlobal.VarGetFloat("UnitOneShootDownChance", dfloat.zero);
			if (mClientGlobal.VarFind("UnitTurnUpHpRatio")) CyroZa.LogicSingleton<GlobalCfg>.Inst.UnitTurnUpHpRatio = mClientGlobal.VarGetFloat("UnitTurnUpHpRatio", dfloat.zero);
			if (LogicSingleton<DebugConfig>.Inst.VitalLog) LogHelper.InfoFormat("After overwrite some var in global cfg : '{0}', '{1}', '{2}', '{3}'.",
					CyroZa.LogicSingleton<GlobalCfg>.Inst.UnitCutDownHpChance,
					"",
					CyroZa.LogicSingleton<GlobalCfg>.Inst.UnitOneShootDownChance,
					CyroZa.LogicSingleton<GlobalCfg>.Inst.UnitTurnUpHpRatio
					);
		}

		/// <summary>
		/// Only "RoomUnitCfg" and "Roulette" are handled; any other table name is ignored apart
		/// from the log.
		/// </summary>
		private void OnNotifyCfgFromServerMessage(Client client, NotifyCfgFromServerMessage inmsg) {
			if (LogicSingleton<DebugConfig>.Inst.VitalLog) LogHelper.InfoFormat("Get cfg from server : '{0}'.", inmsg.CfgTblName);

			// Clearing first leaves exactly the sent table, with nothing kept from the previous
			// load.
			if (inmsg.CfgTblName == "RoomUnitCfg") {
				mRoomUnitCfg.Clear();
				mRoomUnitCfg.LoadFromBinary(inmsg.CfgBin);
				if (LogicSingleton<DebugConfig>.Inst.VitalLog) LogHelper.Info("Load room unit cfg : " + mRoomUnitCfg.ToString());
			} else if (inmsg.CfgTblName == "Roulette") {
				mRoulette.Clear();
				mRoulette.LoadFromBinary(inmsg.CfgBin);
				if (LogicSingleton<DebugConfig>.Inst.VitalLog) LogHelper.Info("Load roulette cfg : " + mRoulette.ToString());
			}
		} // OnNotifyCfgFromServerMessage() 

		/// <summary>
		/// Reloads the shop config and title data; the title data is always logged, the config only
		/// with VitalLog.
		/// </summary>
		private void OnNotifyExchangeShopCfgMessage(Client client, NotifyExchangeShopCfgMessage inmsg) {
			mExchangeShopCfg.LoadFromBinary(inmsg.CfgDVData);
			mExchangeShopTitle.LoadFromBinary(inmsg.TitleDVData);
			LogHelper.Info("Shop title data :   T   T   T   T   T   T   T   T   T   T   T   T   T   T\n" + mExchangeShopTitle.ToString());
			if (LogicSingleton<DebugConfig>.Inst.VitalLog) LogHelper.InfoFormat("On Notify ExchangeShop Cfg : '{0}'.", mExchangeShopCfg.ToString());
		}

		private void OnNotifySignInDailyCfgMessage(Client client, NotifySignInDailyCfgMessage inmsg) {
			mSignInDailyCfg.LoadFromBinary(inmsg.CfgDVData);
			if (LogicSingleton<DebugConfig>.Inst.VitalLog) LogHelper.InfoFormat("On Notify SignIn Daily Cfg : '{0}'.", mSignInDailyCfg.ToString());
		}

		/// <summary>
		/// The reply is forwarded to the host as NotifyRoulette.
		/// </summary>
		public void ReqRoulette() {
			ReqRouletteMessage outmsg = new ReqRouletteMessage();
			client.SendCustomMsgToGate(outmsg);
		} // ReqRoulette() 

		/// <summary>
		/// Passes the whole ack, including hit index and items, on to the host.
		/// </summary>
		private void OnAckRouletteMessage(Client client, AckRouletteMessage inmsg) {
			if (LogicSingleton<DebugConfig>.Inst.RouletteLog) LogHelper.InfoFormat("On ack roulette : err {0}, tk '{1}', index {2}, items '{3}'.", inmsg.Error, inmsg.ErrTextKey, inmsg.HitIndex, inmsg.GetItem);
			Environment.OnLogicEvent(LogicRunEvent.NotifyRoulette, inmsg);
		} // OnAckRouletteMessage() 

		/// <summary>
		/// Role id is sent as 0; the ack is forwarded unchanged as NotifySetPortrait, as are the
		/// signature and nick acks below.
		/// </summary>
		public void ReqSetPortrait(string portrait) {
			ReqSetPortraitMessage msg = new ReqSetPortraitMessage();
			msg.RoleId = 0;
			msg.Portrait = portrait;
			client.SendCustomMsgToGate(msg);
		} // ReqSetPortrait() 

		private void OnAckSetPortraitMessage(Client c, AckSetPortraitMessage ack) {
			Environment.OnLogicEvent(LogicRunEvent.NotifySetPortrait, ack); 
		}

		public void ReqSetSignature(string signature) {
			ReqSetSignatureMessage msg = new ReqSetSignatureMessage();
			msg.RoleId = 0;
			msg.Signature = signature;
			client.SendCustomMsgToGate(msg);
		} // ReqSetSignature() 

		private void OnAckSetSignatureMessage(Client c, AckSetSignatureMessage ack) {
			Environment.OnLogicEvent(LogicRunEvent.NotifySetSignature, ack); 
		}

		public void ReqSetNick(string nick) {
			ReqSetNickMessage msg = new ReqSetNickMessage();
			msg.RoleId = 0;
			msg.NickName = nick;
			client.SendCustomMsgToGate(msg);
		}

		private void OnAckSetNickMessage(Client c, AckSetNickMessage ack) {
			Environment.OnLogicEvent(LogicRunEvent.NotifySetNick, ack); 
		}

		/// <summary>
		/// Assumes RoomRule rows are sorted by rising FitGold: returns the level of the last row
		/// whose FitGold the player's gold reaches, or 1 if none or the table is empty.
		/// </summary>
		public int GetRecommendedLevel() {
			long local_gold = GetGold();
			int chosen_level = 1;
			int tot_rr = mRoomRule.TableGetRowCount("RoomRule");
			for (int i = 0; i < tot_rr; ++i) {
				int room_level = mRoomRule.TableFieldGetInt("RoomRule", i, "RoomLevel");
				long fit_gold = mRoomRule.TableFieldGetLong("RoomRule", i, "FitGold");
				// Example: rows (1, 0), (2, 1000), (3, 5000) with 3000 gold pick level 2, then
				// stop at row 3.
				if (local_gold >= fit_gold) {
					chosen_level = room_level;
				} else {
					break;
				}
			} // for i 
			return chosen_level;
		} // GetRecommendedLevel() 
		
		/// <summary>
		/// Builds single-player settings for the level and sends them through ReqCreateBattle.
		/// </summary>
		public void ReqCreateBattle_Single(int level) {
			CyroZa.LogHelper.InfoFormat("Pre req create battle single : ");
			DataVessel cfg = ClientBattleRoomRule.MakeBattleSettingsForSinglePlayer(level);
			ReqCreateBattle(cfg);
		} // ReqCreateBattle_Single() 

		/// <summary>
		/// Without a network the settings are copied into the battle stage and PVE starts locally;
		/// otherwise they are serialized and sent to the gate with work number 0.
		/// </summary>
		public void ReqCreateBattle(DataVessel battle_settings) {
			if (LogicSingleton<DebugConfig>.Inst.NoNetwork) {
				LogicStageBattle stageBattle = (LogicStageBattle)StageMgr.GetState("Battle");
				stageBattle.mParamForRoom.Clear();
				stageBattle.mParamForRoom.CopyFrom(battle_settings);
				LogicStageBattle.StartPVE();
			} else {
				ReqCreateBattleMessage req = new ReqCreateBattleMessage();
				req.WorkNum = 0;
				req.BattleSettingsData = battle_settings.SaveToBinary();
				mClient.SendCustomMsgToGate(req);
			}
		} // ReqCreateBattle() 

		/// <summary>
		/// Forwards error code and prompt key to the host as AckStartDial.
		/// </summary>
		private void OnAckCreateBattleMessage(Client client, AckCreateBattleMessage ack)
		{
			if (LogicSingleton<DebugConfig>.Inst.VitalLog) LogHelper.InfoFormat("On ack create battel : err {0}.", ack.Err);
			mEnvironment.OnLogicEvent(LogicRunEvent.AckStartDial, ack.Err, ack.PromptKey);
		}

		/// <summary>
		/// Locally, the arbiter ends the current role's battle and AckEndBattle is raised at once
		/// with 0; with a network, game over is recorded on the local board.
		/// </summary>
		public void ReqEndBattle(string reason) {
			if (LogicSingleton<DebugConfig>.Inst.NoNetwork) {
				if (LogicSingleton<DebugConfig>.Inst.VitalLog) LogHelper.InfoFormat("Req End Battle A : {0}", reason);
				localArbiter.EndBattleForOnePlayer(curRoleId);
				mEnvironment.OnLogicEvent(LogicRunEvent.AckEndBattle, 0, "");
			}
			else {
				if (LogicSingleton<DebugConfig>.Inst.VitalLog) LogHelper.InfoFormat("Req End Battle B : {0}", reason);
				var board = GetLocalGameBoard();
				if (null != board) board.Report_RecordEventGameOver(reason);
			}
		}

		// ----------------------------------------

		public void PrintPlayProperty()
		{
		}

		/// <summary>
		/// Gold, coupon, acc point and bomb all read through GetProperty, so they follow its battle
		/// and non-battle rule.
		/// </summary>
		public long GetGold()
		{
			return GetProperty("Gold");
		}

		public long GetCoupon() {
			return GetProperty("Coupon");
		}

		public long GetAccpoint() {
			return GetProperty("AccPoint");
		}

		public long GetBomb() {
			return GetProperty("Bomb");
		}

		// in battle, read from board property. 
		public long GetProperty(string fn) {
			// Outside the Battle stage values come from the player data; inside it they come from
			// the local game board, and either source being missing gives 0.
			if ("Battle" != StageMgr.GetCurrentStateID()) {
				if (null == cmpPlayerData) return 0;
				return cmpPlayerData.GetProperty(fn);
			}

			var ab = GetLocalGameBoard();
			if (null == ab) return 0;

			return ab.GetProperty(fn);
		} // GetProperty() 

		/// <summary>
		/// The reply arrives as NotifySyncPropertyMessage, which reloads the avatar data.
		/// </summary>
		public void ReqSyncProperty() {
			ReqSyncPropertyMessage msg = new ReqSyncPropertyMessage();
			client.SendCustomMsgToGate(msg);
		}

		public void ReqSignInDaily() {
			ReqSignInDailyMessage req = new ReqSignInDailyMessage();
			client.SendCustomMsgToGate(req);
		}

		/// <summary>
		/// Forwards error, error text key and the bonus array to the host as NotifySignIn.
		/// </summary>
		public void OnAckSignInDailyMessage(Client client, AckSignInDailyMessage ack) {
			LogHelper.InfoFormat("On ack sign in daily : err {0}, err-tk '{1}'. get bonus '{2}'.", ack.Error, ack.ErrTextKey, CmpBlockPlayerData.Property_ArrayToString(ack.Bonus));
			CyroZa.LogicSingleton<LogicCore>.Inst.Environment.OnLogicEvent(LogicRunEvent.NotifySignIn, ack.Error, ack.ErrTextKey, ack.Bonus); 
		}

		/// <summary>
		/// Needs loaded player data; taken_count is ContinuousSignInCount, and avaliable_count is 0
		/// if LastContinuousSignInTime falls on today's local date, else 1.
		/// </summary>
		public void GetSignInDailyProgress(out int taken_count, out int avaliable_count) {
			CmpBlockPlayerData cmp = ClientLogicCore.Inst.cmpPlayerData;

			taken_count = cmp.customData.VarGetInt("ContinuousSignInCount", 0);

			DateTime dt_local = DateTime.Now;
			DateTime dt_cur_srv = JALNEDOR.TimeUtil.DBStringToDateTime(cmp.customData.VarGetStr("LastContinuousSignInTime"));

			// Only the calendar dates are compared, so a sign-in late yesterday still leaves one
			// available today.
			if (dt_local.Date == dt_cur_srv.Date) {
				avaliable_count = 0;
			} else {
				avaliable_count = 1;
			}
		} // GetSignInDailyProgress() 

		public void ReqRescueGold() {
			LogHelper.InfoFormat("Req Rescue Gold.");
			ReqRescueGoldMessage req = new ReqRescueGoldMessage();
			client.SendCustomMsgToGate(req);
		}

		/// <summary>
		/// Forwards error, gold gained and the current and maximum request counts, the last two
		/// cast to int.
		/// </summary>
		public void OnAckRescueGoldMessage(Client client, AckRescueGoldMessage ack) {
			LogHelper.InfoFormat("On ack rescure gold message : err {0}, errmsg '{1}', got gold {2}.", ack.Error, ack.ErrTextKey, ack.GotGold);
			Environment.OnLogicEvent(LogicRunEvent.NotifyRescueGold, ack.Error, ack.GotGold, (int)ack.CurReqCount, (int)ack.MaxReqCount); 
		}

		// ---------------------------------------- 

		public void ReqExchange(string target_goods_id, string user_name, string phone_num, string zip_code, string address, string user_notes) {
			// Only one exchange can be in flight: a new request is ignored until
			// OnAckExchangeMessage sets the affair id back to 0.
			if (0 != mCurExchangeAffairId) {
				return;
			}

			mOrderInfoDV.Clear();
			mOrderInfoDV.VarSetStr("UserName", user_name);
			mOrderInfoDV.VarSetStr("PhoneNum", phone_num);
			mOrderInfoDV.VarSetStr("ZipCode", zip_code);
			mOrderInfoDV.VarSetStr("Address", address);
			mOrderInfoDV.VarSetStr("UserNotes", user_notes);

			// * make affair. 
			mCurExchangeAffairId = mAffairMgr.GenerateAffairId();

			ReqExchangeMessage req = new ReqExchangeMessage();
			req.RoleId = 0;
			req.AffairId = mCurExchangeAffairId;
			req.TargetGoodsId = target_goods_id;
			// The shipping fields travel as a serialized DataVessel with the request.
			req.OrderInfo = mOrderInfoDV.SaveToBinary();
			client.SendCustomMsgToGate(req);
		}

		/// <summary>
		/// Reports the result to the host first, then frees the exchange slot so ReqExchange
		/// accepts a new request.
		/// </summary>
		private void OnAckExchangeMessage(Client client, AckExchangeMessage ack) {
			LogHelper.InfoFormat("On ack exchange : goods '{0}', err {1}, err-tk '{2}'. delivered {3}, order num {4}.", ack.GoodsName, ack.Error, ack.ErrTextKey, ack.HasDelivered, ack.OrderNum);

			// * notify result to stage. 
			CyroZa.LogicSingleton<LogicCore>.Inst.Environment.OnLogicEvent(LogicRunEvent.NotifyExchange, ack.Error, ack.ErrTextKey, ack);

			// * clear affair. 
			mCurExchangeAffairId = 0;
		} // OnAckExchangeMessage() 

		/// <summary>
		/// Replaces the player's order form table; ignored when there is no player data.
		/// </summary>
		private void OnNotifySyncOrderFormMessage(Client client, NotifySyncOrderFormMessage notify)
		{
			// * retrieve local cmp - player info. 
			CmpBlockPlayerData cmp = cmpPlayerData;
			if (null == cmp) return;

			cmp.orderFormData.LoadFromBinary(notify.TableData);
			LogHelper.InfoFormat("On notify sync p exchange: {0}", cmp.orderFormData.ToString());
			
		} // OnNotifySyncOrderFormMessage() 

		/// <summary>
		/// Throttled: a call within 5 seconds of the last sent request is dropped, and only sent
		/// requests move the timestamp.
		/// </summary>
		public void Send_ReqGetClientCfgMessage() {
			DateTime dt_local_now = DateTime.Now;
			if ((dt_local_now - mLastReqGetClientCfgTime).TotalSeconds < 5) {
				return ;
			}

			// --------------------
			mLastReqGetClientCfgTime = dt_local_now;

			ReqGetClientCfgMessage msg = new ReqGetClientCfgMessage();
			client.SendCustomMsgToGate(msg);
		} // Send_ReqGetClientCfgMessage() 

		public void ReqStarPlayerList() {
			ReqStarPlayerListMessage msg = new ReqStarPlayerListMessage();
			client.SendCustomMsgToGate(msg);
		} // ReqStarPlayerList() 

		/// <summary>
		/// Reloads the star players vessel in place and passes it to the host.
		/// </summary>
		private void OnAckStarPlayerListMessage(Client client, AckStarPlayerListMessage ack) {
			mStartPlayersData.LoadFromBinary(ack.StarPlayers_DVData);
			Environment.OnLogicEvent(LogicRunEvent.T_RankDataForStarPlayers, mStartPlayersData);
		} // OnAckStarPlayerListMessage() 

		public void ReqGetRankData_Gold() { ReqGetRankData("Gold"); } 
		public void ReqGetRankData_Coupon() { ReqGetRankData("Coupon"); } 
		public void ReqGetRankData_Bomb() { ReqGetRankData("Bomb"); } 

		/// <summary>
		/// Role and affair id are sent as 0; the reply is stored under the same key field.
		/// </summary>
		private void ReqGetRankData(string key_fn) {
			LogHelper.InfoFormat("Req get rank data : key fn '{0}'.", key_fn);

			ReqGetRankDataMessage req = new ReqGetRankDataMessage();
			req.RoleId = 0;
			req.ClientAfid = 0;
			req.KeyFn = key_fn;
			client.SendCustomMsgToGate(req);
		}

		private void OnAckGetRankDataMessage(Client client, AckGetRankDataMessage ack) {
			// An empty key cannot address a cache entry, so the ack is dropped.
			if (string.IsNullOrEmpty(ack.KeyFn)) {
				LogHelper.Error("Exp3939209 Invalid key fn " + ack.KeyFn + ".");
				return;
			}

			DataVessel rank_data = null;
			// The first ack for a key adds a vessel and later acks reuse it, so references handed
			// out earlier see the new data.
			if (!mRankDataDic.TryGetValue(ack.KeyFn, out rank_data)) {
				rank_data = new DataVessel();
				mRankDataDic.Add(ack.KeyFn, rank_data);
			}

			if (!mRankDataDic.TryGetValue(ack.KeyFn, out rank_data)) {
				LogHelper.Error("Exp3939219 Create dv failed ! " + ack.KeyFn + ".");
				return;
			}

			rank_data.LoadFromBinary(ack.ResDVData);
			Environment.OnLogicEvent(LogicRunEvent.NotifyRankData, ack.KeyFn, rank_data);
		} // OnAckGetRankDataMessage() 

		/// <summary>
		/// Logs each statistic line from the server; nothing else is done with them.
		/// </summary>
		private void OnNotifyPropertyStatisticMessage(Client client, NotifyPropertyStatisticMessage notify) {
			LogHelper.InfoFormat("On notify property statistic : text count {0}.  []  []  []  []  []  []  []  []  []  []  []  []  []  []  []  []  []  []  []  []  []  []  []  []  []  []  []  []  []  []  []  []  []  []", notify.TextList.Count);
			for (int i = 0; i < notify.TextList.Count; ++i) {
				LogHelper.Info(notify.TextList[i]);
			}
		} // OnNotifyPropertyStatisticMessage() 

		public void ReqGetOrderForm(string begin_time, string end_time) {
			DateTime dt_local_now = DateTime.Now;

			// The time strings are parsed first, so text that fails to parse is caught below and
			// nothing is sent.
			try{
				mLastReqOrderFormBeginTime = TimeUtil.DBStringToDateTime(begin_time);
				mLastReqOrderFormEndTime = TimeUtil.DBStringToDateTime(end_time);
				// The new affair id doubles as the request's work number.
				mLastReqOrderFormAffairId = mAffairMgr.GenerateAffairId();
				mLastReqOrderFormReqTime = dt_local_now;

				ReqGetOrderFormMessage req = new ReqGetOrderFormMessage();
				req.WorkNum = mLastReqOrderFormAffairId;
				req.BeginTime = begin_time;
				req.EndTime = end_time;
				client.SendCustomMsgToGate(req);
			} catch (Exception e) {
				LogHelper.ErrorFormat("Exp389002 " + e.ToString());
			}
		} // ReqGetOrderForm() 

		/// <summary>
		/// Replaces the player's order form table with the reply, as the sync notification does;
		/// ignored without player data.
		/// </summary>
		public void OnAckGetOrderFormMessage(Client client, AckGetOrderFormMessage ack) {
			CmpBlockPlayerData cmp = cmpPlayerData;
			if (null == cmp) return;

			cmp.orderFormData.LoadFromBinary(ack.TableData);
			LogHelper.InfoFormat("On ack get-order-form : afid {0}, role {1}, datta '{2}'.", ack.WorkNum, ack.RoleId, cmp.orderFormData.ToString());
		} // OnAckGetOrderFormMessage() 

		// ---------------------------------------- pay order 
		public void ReqCreatePayOrder(string commidity_id, string Channel = "") {
			LogHelper.InfoFormat("Req create pay order : '{0}'.  ||  ||  ||  ||  ||  ||  ||  ||  ||  ||  ||  ||  ||  ||  ||  ||", commidity_id);

			// Commodity and channel go to the gate; the ack and the later pay result are forwarded
			// to the host unchanged.
			ReqCreatePayOrderMessage req = new ReqCreatePayOrderMessage();
			req.CommodityId = commidity_id;
			req.Channel = Channel;
			client.SendCustomMsgToGate(req);
		} // ReqCreatePayOrder() 

		private void OnAckCreatePayOrderMessage(Client client, AckCreatePayOrderMessage ack) {
			Environment.OnLogicEvent(LogicRunEvent.CreatePayOrder, ack); 
		} // OnAckCreatePayOrderMessage() 

		private void OnNotifyResultOfPayMessage(Client client, NotifyResultOfPayMessage notify) {
			Environment.OnLogicEvent(LogicRunEvent.NotifyResultOfPay, notify); 
		} // OnNotifyResultOfPayMessage() 

		/// <summary>
		/// Sends the race settings with work number 0; the ack reloads rewardRaceRoomState.
		/// </summary>
		public void ReqCreateRewardRace(string reward_type, int player_count, long max_race_sec, long bet_multiple, long target_score, List<string> reward_list) {
			LogHelper.InfoFormat("Req create reward race.");
			ReqCreateRewardRaceMessage req = new ReqCreateRewardRaceMessage();
			req.WorkNum = 0;
			req.RewardType = reward_type;
			req.PlayerCount = player_count;
			// Seconds become milliseconds through the 1000 ms constant; 120 seconds gives 120000.
			req.MaxRaceMS = max_race_sec * ClientHBIntervalMS;
			req.BetMultiple = bet_multiple;
			req.TargetScore = target_score;
			req.RewardList.AddRange(reward_list);
			client.SendCustomMsgToGate(req);
		} // ReqCreateRewardRace() 

		private void OnAckCreateRewardRaceMessage(Client client, AckCreateRewardRaceMessage ack) {
			LogHelper.InfoFormat("Ack create reward race. err '{0}'.", ack.Err);
			// Cleared first, so an ack with no room status leaves the state empty and RRRoomNum
			// reads as 0.
			mRewardRaceRoomState.Clear();
			if (null != ack.RRRoomStatus) {
				mRewardRaceRoomState.LoadFromBinary(ack.RRRoomStatus);
			}

			Environment.OnLogicEvent(LogicRunEvent.AckCreateRewardRace, ack);
		} // OnAckCreateRewardRaceMessage() 

		/// <summary>
		/// Joins the numbered reward-race room; the ack reloads the room state the same way the
		/// create ack does.
		/// </summary>
		public void ReqJoinReqCreateRewardRace(int rrroom_num) {
			LogHelper.InfoFormat("Req join rr ! {0}.  J  J  J  J  J  J  J  J  J  J  J  J  J  J  J  J  J  J  J  J  J  J  J  J  J", rrroom_num);

			ReqJoinRewardRaceMessage req = new ReqJoinRewardRaceMessage();
			req.WorkNum = 0;
			req.RoomNum = rrroom_num;
			client.SendCustomMsgToGate(req);
		} // ReqJoinReqCreateRewardRace() 

		private void OnAckJoinRewardRaceMessage(Client client, AckJoinRewardRaceMessage ack) {
			LogHelper.InfoFormat("AckJoinRewardRace - Message : err {0}. J-- J-- J-- J-- J-- J-- J-- J-- J-- J-- J-- ", ack.Err);

			mRewardRaceRoomState.Clear();
			if (null != ack.RRRoomStatus) {
				mRewardRaceRoomState.LoadFromBinary(ack.RRRoomStatus);
			}

			Environment.OnLogicEvent(LogicRunEvent.AckJoinRewardRace, ack);
		} // OnAckJoinRewardRaceMessage() 

		public void ReqQuitRewardRace() {
			ReqRewardRaceRegOpMessage req = new ReqRewardRaceRegOpMessage();
			// A room number of 0 means no current room, so nothing is sent.
			int rrroom_num = ClientLogicCore.Inst.rewardRaceRoomState.VarGetInt("RRRoomNum", 0);
			LogHelper.InfoFormat("Req quit rr, rr room num {0}.", rrroom_num);
			if (0 == rrroom_num) {
				return ;
			}
			req.RoomNum = rrroom_num;
			req.Op = ERewardRaceRegOp.Quit;
			client.SendCustomMsgToGate(req);
		} // ReqQuitRewardRace() 

		/// <summary>
		/// Same room-number guard as quitting; sends the StartBattle op for the current room.
		/// </summary>
		public void ReqStartRewardRace() {
			ReqRewardRaceRegOpMessage req = new ReqRewardRaceRegOpMessage();
			int rrroom_num = CyroZa.LogicSingleton<ClientLogicCore>.Inst.rewardRaceRoomState.VarGetInt("RRRoomNum", 0);
			LogHelper.InfoFormat("Req start rr , rr room num {0}.", rrroom_num);
			if (0 == rrroom_num) {
				return ;
			}
			req.RoomNum = rrroom_num;
			req.Op = ERewardRaceRegOp.StartBattle;
			client.SendCustomMsgToGate(req);
		} // ReqStartRewardRace() 

		/// <summary>
		/// Forwards room, op and error to the host unchanged.
		/// </summary>
		private void OnAckRewardRaceRegOpMessage(Client client, AckRewardRaceRegOpMessage ack) {
			LogHelper.InfoFormat("On ack AckRewardRaceRegOp : room {0}, op {1}, err {2}.", ack.RoomNum, ack.Op, ack.Err);
			Environment.OnLogicEvent(LogicRunEvent.AckRewardRaceRegOp, ack);
		} // OnAckRewardRaceRegOpMessage() 

		private void OnNotifyRewardRaceRoomeStateMessage(Client client, NotifyRewardRaceRoomeStateMessage notify) {
			mRewardRaceRoomState.Clear();
			// A room in E_DestroyForLerge leaves the state cleared, so later quit and start calls
			// find RRRoomNum 0 and send nothing.
			if (EGameRoomStatus.E_DestroyForLerge != notify.State) {
				if (null != notify.RRRoomStatus) {
					mRewardRaceRoomState.LoadFromBinary(notify.RRRoomStatus);
				}
			}

			Environment.OnLogicEvent(LogicRunEvent.NotifyRewardRaceRoomeState, notify);
		} // OnNotifyRewardRaceRoomeStateMessage() 

		/// <summary>
		/// Forwarded to the host unchanged.
		/// </summary>
		private void OnNotifyGameNotifyMessage(Client c, NotifyGameNotifyMessage notify) {
			Environment.OnLogicEvent(LogicRunEvent.NotifyGameNotify, notify);
		} // OnNotifyGameNotifyMessage() 

		/// <summary>
		/// Cleared before loading, so nothing from the previous announcement remains.
		/// </summary>
		private void OnNotifyAnnounceMessage(Client c, NotifyAnnounceMessage notify) {
			mAnnounceDV.Clear();
			mAnnounceDV.LoadFromBinary(notify.AnnounceDV);
			Environment.OnLogicEvent(LogicRunEvent.K_AnnounceMessage, notify);
		} // OnNotifyAnnounceMessage() 

		/// <summary>
		/// Requests the item attached to an order with role id 0; the ack goes to the host as
		/// AckGetItemInMail.
		/// </summary>
		public void ReqGetItemInMail(ulong order_id) {
			LogHelper.InfoFormat("Req get item in mail : order {0}.", order_id);
			ReqGetItemInMailMessage req = new ReqGetItemInMailMessage();
			req.OrderId = order_id;
			req.RoleId = 0;
			client.SendCustomMsgToGate(req);
		} // ReqGetItemInMail() 

		public void OnAckGetItemInMail(Client c, AckGetItemInMailMessage ack) {
			Environment.OnLogicEvent(LogicRunEvent.AckGetItemInMail, ack);
		} // OnAckGetItemInMail 

		/// <summary>
		/// Applies server income points to the local board, but only when the ack is for the
		/// current role.
		/// </summary>
		private void OnAckGetIncomePointMessage(Client c, AckGetIncomePointMessage ack) {
			if (curRoleId != ack.RoleId) {
				LogHelper.Error(string.Format("On ack get income point : invalid role id. Local role {0}, ack role {1}. gold-ip {2}, c-ip {3}.", curRoleId, ack.RoleId, ack.GoldIP, ack.CouponIP));
				return;
			}

			// Negative values are logged but still applied below.
			if (ack.GoldIP < 0 || ack.CouponIP < 0) {
				LogHelper.ErrorFormat("Exp39392023 Invalid get i-p {0}, {1}.", ack.GoldIP, ack.CouponIP);
			}
			// When both gold and coupon points are 0 the board is left untouched.
			if (0 != ack.GoldIP || 0 != ack.CouponIP) {
				if (LogicSingleton<DebugConfig>.Inst.IncomePointLog) LogHelper.InfoFormat("On ack get income point : pp '{0}', w {1}, goal {2}. Get : g-ip {3}, c-ip {4}.   //   //   //   //   //   //   //   //   //   //   //   //   //   //", ack.PPS, ack.PPW, ack.PPG, ack.GoldIP, ack.CouponIP);
				CmpGameBoardAirBattle da = GetLocalGameBoard();
				if (null != da) da.ChangeIncomePoint(EChangeIncomePointCause.AddByServer, ack.GoldIP, ack.CouponIP);
			}
		} // OnAckGetIncomePointMessage() 

		/// <summary>
		/// Pushes the private pool's start water, water and goal to the local board when one
		/// exists.
		/// </summary>
		private void OnNotifyPrivatePoolStateMessage(Client c, NotifyPrivatePoolStateMessage ntfy) {
			CmpGameBoardAirBattle ab = GetLocalGameBoard();
			if (null != ab) ab.SetPPInfo(ntfy.StartWater, ntfy.Water, ntfy.Goal);
		} // OnNotifyPrivatePoolStateMessage() 

		/// <summary>
		/// The state value is cast to EGoldPoolState and passed with the residual milliseconds to
		/// the local board.
		/// </summary>
		private void OnNotifyPPSChangeMessage(Client c, NotifyPPSChangeMessage ntfy) {
			EGoldPoolState state = (EGoldPoolState)ntfy.StateValue;
			if (LogicSingleton<DebugConfig>.Inst.PrivatePoolLog) LogHelper.InfoFormat("On notify PPS change : State {0}, Residual MS {1}.  O  O  O  O  O  O  O  O  O  O  O  O  O  O  O  O  O  O  O", state, ntfy.ResidualMS);

			CmpGameBoardAirBattle ab = GetLocalGameBoard();
			if (null != ab) ab.OnNotifyPPSChangeMessage((EGoldPoolState)ntfy.StateValue, ntfy.ResidualMS);
		} // OnNotifyPPSChangeMessage() 

		/// <summary>
		/// Server-sent log lines are only written to the local log.
		/// </summary>
		private void OnNotifyLogToClientMessage(Client c, NotifyLogToClientMessage ntfy) {
			LogHelper.InfoFormat("Srv Log : {0}", ntfy.Log);
		} // OnNotifyLogToClientMessage() 

		private void OnAckHitDownUnitMessage(Client c, AckHitDownUnitMessage ack) {
			// An unknown unit config is logged and the ack is dropped.
			UnitCfgData cfg = CfgMgr<UnitCfgData>.GetCfgData(ack.UnitCfg);
			if (null == cfg) {
				LogHelper.Error("On ack hit down unit : Get cfg failed, '" + ack.UnitCfg + "'.");
				return;
			}

			// A Bomber ack resets the board's pending boom request list that
			// OnNotifyHitDownUnitMessage set up.
			if (EUnitL2Type.Bomber == cfg.UnitL2Type) {
				CmpGameBoardAirBattle ab = GetLocalGameBoard();
				if (null != ab) ab.ResetReqBoomEnemyList();
			}
		} // OnAckHitDownUnitMessage() 

		/// <summary>
		/// Kills the named unit on the local board at the server's word by removing all its hp, and
		/// for a Bomber sets up the board's boom request list.
		/// </summary>
		private void OnNotifyHitDownUnitMessage(Client c, NotifyHitDownUnitMessage ntfy) {
			if (LogicSingleton<DebugConfig>.Inst.HitDownLog) LogHelper.InfoFormat("Notify hit down unit : obj {0}. unit '{1}', g+{2}, c+{3}. info '{4}'. ==$$==$$==$$==$$==$$==$$==$$==$$==$$==", 
					ntfy.TargetObjId, ntfy.UnitCfg, ntfy.DropGold, ntfy.DropCoupon, ntfy.Text);

			// Without a board, unit config, object or unit component the notice is dropped; only
			// the config miss goes unlogged.
			CmpGameBoardAirBattle ab = GetLocalGameBoard();
			if (null == ab) {
				LogHelper.ErrorFormat("Exp3809900 Get board failed !");
				return ;
			}

			UnitCfgData cfg = CfgMgr<UnitCfgData>.GetCfgData(ntfy.UnitCfg);
			if (null == cfg) return ;

			// ----------------------------------------
			LogicObj lo = ObjMgr.GetObj(ntfy.TargetObjId);
			if (null == lo) {
				LogHelper.ErrorFormat("Exp3809901 Get lo failed ! {0}.", ntfy.TargetObjId);
				return;
			}

			CmpUnitBase cmp = lo.GetCmp<CmpUnitBase>();
			if (null == cmp) {
				LogHelper.ErrorFormat("Exp3809904 Get unit base failed !");
				return ;
			}

			// The hp before the kill is kept for the failure log below.
			dfloat final_hp = cmp.hp;

			{
				// Changing hp by minus the current hp brings it to 0, with cause OutOfScreen and
				// the final flag set.
				int nav_err = cmp.ChangeHp(-cmp.hp, EChangeHpCause.OutOfScreen, true);
				if (0 != nav_err) {
					LogHelper.Info(string.Format("Kill unit by srv failed ! ub {0}, cfg '{1}', lvl {2}, last_hp {3}. fail code {4}.", 
							cmp.Obj.Id, cmp.unitCfgData.dataId, cmp.unitCfgData.Level, final_hp, nav_err));
				}
				// A downed Bomber unit sets up the request list of enemies to blow up; the
				// matching ack in OnAckHitDownUnitMessage resets that list.
				if (EUnitL2Type.Bomber == cfg.UnitL2Type) {
					ab.SetupReqBoomEnemyList();
				}
			}
		} // OnNotifyHitDownUnitMessage() 

		/// <summary>
		/// On a failure code the increments are logged, and in battle they are reversed on the
		/// local board; success does nothing.
		/// </summary>
		private void OnNotifyChangePlayerPropertyResultMessage(Client c, NotifyChangePlayerPropertyResultMessage ntfy) {
			if (0 != ntfy.FailCode) {
				LogHelper.ErrorFormat("On notify change player property result. A Fail code {0}, cause {1}, g+{2}, c+{3}, a+{4}, b+{5},  cons {6}, incom {7}, mul {8}, unit-cfg '{9}'.",
						ntfy.FailCode, ntfy.Cause, ntfy.GoldInc, ntfy.CouponInc, ntfy.AccPointInc, ntfy.BombInc, ntfy.Consume, ntfy.Income, ntfy.Multiple, ntfy.UnitCfgId);

				// Reversal happens only in the Battle stage, where the board holds the live
				// values.
				if ("Battle" == StageMgr.GetCurrentStateID()) {
					CmpGameBoardAirBattle ab = GetLocalGameBoard();
					if (null != ab) {
						// Each increment is applied negated, so a failed GoldInc of 50 takes 50
						// gold back off the board.
						ab.ChangeGold(-ntfy.GoldInc);
						ab.ChangeCoupon(-ntfy.CouponInc);
						ab.ChangeAccPoint(-ntfy.AccPointInc);
						ab.ChangeBomb(-ntfy.BombInc);

						LogHelper.InfoFormat("On notify change player property result. B Fail code {0}, cause {1}, g+{2}, c+{3}, a+{4}, b+{5},  cons {6}, incom {7}, mul {8}, unit-cfg '{9}'.",
								ntfy.FailCode, ntfy.Cause, ntfy.GoldInc, ntfy.CouponInc, ntfy.AccPointInc, ntfy.BombInc, ntfy.Consume, ntfy.Income, ntfy.Multiple, ntfy.UnitCfgId);
					}
				}
			}
		} // OnNotifyChangePlayerPropertyResultMessage() 

		/// <summary>
		/// Clears the output tip key and list first, then checks the commodity against role data,
		/// custom data, the exchange shop config and the VIP config; needs loaded player data.
		/// </summary>
		public EForbidExchangeReason AllowBuyCheckMix(string comm_id, out string tip_key, List<string> tip_var_list, bool print = false) {
			tip_key = "";
			tip_var_list.Clear();

			CmpBlockPlayerData cmp = cmpPlayerData;
			EForbidExchangeReason ret = CmpBlockPlayerData.AllowBuyCheckMixImp(cmp.roleData, cmp.customData, mExchangeShopCfg, mVipCfg, comm_id, out tip_key, tip_var_list, print);
			return ret;
		} // AllowBuyCheckMix() 

		/// <summary>
		/// Level comes from the role data measured against the VIP config cache; needs loaded
		/// player data.
		/// </summary>
		public int Vip_GetLevel() {
			CmpBlockPlayerData cmp = cmpPlayerData;
			return CmpBlockPlayerData.Vip_GetLevelImp(cmp.roleData, mVipCfg);
		}

		/// <summary>
		/// Reads the minimum for the given VIP level from the VIP config cache alone.
		/// </summary>
		public long Vip_GetYuanMini(int vip_level) {
			return CmpBlockPlayerData.Vip_GetMiniYuanImp(mVipCfg, vip_level);
		}
	} // class ClientLogicCore 
} 
