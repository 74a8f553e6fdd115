/*
 * Runs the battle stage of the client state machine. Callers fill the public room fields before
 * the machine enters this state: scene mode, slot count, per-player DataVessels and the prop list.
 * Enter turns these into one board mode per slot and hands everything to the shared
 * clientGameRoom. When the pre-game animation finishes, the callback asks ClientLogicCore to start
 * the scene. Tick drives the room each frame and switches to Lobby once an exit is requested and
 * the local board has its result. Exit snapshots gold, coupon and bomb into
 * ClientLogicCore.mLastPropertyOnExitBattle, which the lobby later compares.
 */
using JALNEDOR;
using JALNEDOR.Base;
using JALNEDOR.Unity;
using GarteVik;
using ElnoNia;
using CyroZa;
using System;
using System.Diagnostics;
using Object = System.Object;

namespace PWClientLogic {
	public class LogicStageBattle : FSMState {
		public const string StateId = "Battle";

		/// <summary>
		/// Set once the change to Lobby has been requested, so later ticks do nothing; Enter clears
		/// it for the next battle.
		/// </summary>
		bool mWaitForExit;

		//Game
		public AirBattleArbiter localArbiter { 
			get {
				return LogicSingleton<ClientLogicCore>.Inst.localArbiter;
			}
		}
		public int playerSlotCount { get { return mPlayerSlotCount; } }
		/// <summary>
		/// Discards any earlier player data and refills the list with count empty vessels; a count
		/// of zero or less leaves the list empty.
		/// </summary>
		public void SetPlayerSlotCount(int count)
		{
			mPlayerSlotCount = count;
			mPlayerParamList.Clear();
			for (int i = 0; i < mPlayerSlotCount; i++)
			{
				mPlayerParamList.Add(new DataVessel(false, null, false));
			}
		}
		int mPlayerSlotCount = 0;

		public EGameRoomMode mSceneMode = EGameRoomMode.Null;
		public DataVessel mParamForRoom = new DataVessel(false, null, false);
		public ListEx<DataVessel> mPlayerParamList = new ListEx<DataVessel>();
		public ListEx<EEleCfgId> mPropListForBattle = new ListEx<EEleCfgId>();
		/// <summary>
		/// Index into mPlayerParamList of the current role's board, recomputed by Enter.
		/// </summary>
		public int mCurBoardIndex = -1;
		public ListEx<EGameBoardMode> mBoardModeList = new ListEx<EGameBoardMode>();
		/// <summary>
		/// Tick only checks that this is non-empty and then always changes to Lobby.
		/// </summary>
		public string ReqExitStageName = "";
		public string mDesStageAfterBattle = "";

		int mTickCount = 0;

		public LogicStageBattle(FSMMachine control)
			: base(StateId, control, null)
		{ 
		}

		/// <summary>
		/// Scans the list for the first vessel whose "role" table has row 0 "Id" equal to role_id,
		/// and returns its index. If nothing matches, or the list is empty, it returns
		/// default_value. Example: with ids 9520 and 777, role 777 gives 1, and role 5 also gives 1
		/// through the default.
		/// </summary>
		public static int FindGameBoardByRoleId(ListEx<DataVessel> player_list, UInt64 role_id, int default_value = 1)
		{
			for (int i = 0; i < player_list.Count; ++i)
			{
				DataVessel d = player_list[i];
				if (d.TableFieldGetULong("role", 0, "Id") == role_id)
					return i;
			}
			return default_value;
		}

		/// <summary>
		/// The steps run in this order: reset the room, build the board modes, initialise the
		/// scene, start the pre-game animation, and apply props to the local board. The local board
		/// exists only after InitGameSceneImp. Because no default is passed, a role missing from a
		/// one-slot list gets index 1, so no board becomes Motivate.
		/// </summary>
		public override void Enter()
		{
			ReqExitStageName = "";
			mWaitForExit = false;
			LogicSingleton<ClientLogicCore>.Inst.clientGameRoom.ResetGameRoom();


			mBoardModeList.Clear();
			// role
			UInt64 cur_role_id = LogicSingleton<ClientLogicCore>.Inst.curRoleId;
			mCurBoardIndex = FindGameBoardByRoleId(mPlayerParamList, cur_role_id);
			LogHelper.InfoFormat("Stage Game Enter : cur role id {0}, cur board {1}. scene mode {2}. $$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$$",
				cur_role_id, mCurBoardIndex, mSceneMode);


			//block game scene
			IBlockGameBoardEventSenderCreator event_delivery = null;
			// An unknown mode only logs here, yet InitGameSceneImp is still called with a null
			// sender creator and an empty mode list.
			switch (mSceneMode)
			{
				case EGameRoomMode.PVELocal:
				case EGameRoomMode.SingleOnline:
				{
					event_delivery = LogicSingleton<BlockGameBoardEventSenderCreator>.Inst;
					// Exactly one board is Motivate, the one at the current index; a negative index
					// makes every board Viewer.
					for (int i = 0; i < mPlayerSlotCount; ++i)
					{
						if (mCurBoardIndex >= 0 && i == mCurBoardIndex)
						{// role
							mBoardModeList.Add(EGameBoardMode.Motivate);
						}
						else
						{//npc
							mBoardModeList.Add(EGameBoardMode.Viewer);
						}
					}
					break;
				}
				case EGameRoomMode.AllViewer:
				{
					// AllViewer battles use the dummy sender creator and never mark a board as Motivate.
					event_delivery = LogicSingleton<BlockGameBoardEventSenderCreatorDummy>.Inst;
					for (int i = 0; i < mPlayerSlotCount; ++i)
					{
						mBoardModeList.Add(EGameBoardMode.Viewer);
					}
					break;
				}
				default:
				{
					LogHelper.ErrorFormat("Exp3829093 Invalid scene mode {0}.", mSceneMode);
					break;
				}
			}

			// In the handled modes, the mode list holds exactly one entry per slot, in slot order.
			LogicSingleton<ClientLogicCore>.Inst.clientGameRoom.InitGameSceneImp(mSceneMode, mCurBoardIndex, mBoardModeList, event_delivery, mParamForRoom, mPlayerParamList);

			//pregame
			LogicSingleton<ClientLogicCore>.Inst.clientGameRoom.gameRoom.PlayPreGameAnim(CallbackOnPreGameStartAnim);

			CmpGameBoardAirBattle local_game_board = LogicSingleton<ClientLogicCore>.Inst.clientGameRoom.gameRoom.GetLocalGameBoard();
			//Debug._____________________________________________________________________________________________________
			local_game_board.ApplyPropList(mPropListForBattle);
		}

		/// <summary>
		/// Clearing the prop list means the next battle applies no props unless a caller refills
		/// it. The board values are read before ExitGameImp tears the room down. Slot 2 of the
		/// snapshot array is not written here.
		/// </summary>
		public override void Exit()
		{
			mPropListForBattle.Clear();

			//Debug _____________________________________________________
			CmpGameBoardAirBattle local_game_board = LogicSingleton<ClientLogicCore>.Inst.clientGameRoom.gameRoom.GetLocalGameBoard();
			CmpBlockPlayerData cmp_player_data = LogicSingleton<ClientLogicCore>.Inst.cmpPlayerData;
			long[] last_prop_check = LogicSingleton<ClientLogicCore>.Inst.mLastPropertyOnExitBattle;
			last_prop_check[0] = local_game_board.gold;
			last_prop_check[1] = local_game_board.coupon;
			last_prop_check[3] = local_game_board.bomb;

			LogicSingleton<ClientLogicCore>.Inst.clientGameRoom.ExitGameImp();

			//Debug for battle
			CmpGameBoardAirBattle.ChangePlayerEnergy(-1);
		}

		/// <summary>
		/// While an exit is requested but the result has not arrived, the game keeps updating.
		/// mTickCount counts only ticks that reached the update.
		/// </summary>
		public override void Tick(long elapse_ms)
		{
			if (mWaitForExit)
				return;
			if (ReqExitStageName.Length > 0)
			{
				CmpGameBoardAirBattle local_game_board = LogicSingleton<ClientLogicCore>.Inst.clientGameRoom.gameRoom.GetLocalGameBoard();
				if (local_game_board.gotGameResult)
				{
					LogicSingleton<ClientLogicCore>.Inst.StageMgr.ChangeState(ClientStageName.Lobby, true);
					mWaitForExit = true;
					return;
				}
			}
			mTickCount++;
			// The local arbiter is stepped only when DebugConfig reports no network.
			if (LogicSingleton<DebugConfig>.Inst.NoNetwork) localArbiter.UpdateArbiter(elapse_ms);
			LogicSingleton<ClientLogicCore>.Inst.clientGameRoom.OnUpdateGame(elapse_ms);
		}

		/// <summary>
		/// Any mode other than the three listed never asks for the game scene to start.
		/// </summary>
		void CallbackOnPreGameStartAnim()
		{
			switch (mSceneMode)
			{
				case EGameRoomMode.PVELocal:
				case EGameRoomMode.SingleOnline:
				case EGameRoomMode.AllViewer:
				{
					LogicSingleton<ClientLogicCore>.Inst.ReqStartGameScene();
					break;
				}
				default:
				{
					break;
				}
			}
		}
		/// <summary>
		/// Reads the LastPassedLevel preference (default 0) and returns the config for the next
		/// level; a stored 4 returns level 5's config.
		/// </summary>
		public static LevelCfgData GetCurLevelCfg() {
			int last_passed_lv = LogicSingleton<ClientLogicCore>.Inst.Environment.PlayerPrefs_GetInt("LastPassedLevel", 0);
			int next_lv_num = last_passed_lv + 1;
			LevelCfgData cfg_data = LevelCfg.GetCfgData(next_lv_num);
			return cfg_data;
		}
		/// <summary>
		/// last_passed_lv is fixed at 0, so this checks the level 1 config rather than the stored
		/// preference. If that config is missing, it logs, writes LastPassedLevel = 1 and retries
		/// level 1. If it is still missing, it returns before any room field is touched. With
		/// init_level false the check is skipped.
		/// </summary>
		public void SetRoomParam_Local(EGameRoomMode gs_mode, bool init_level = true)
		{
			int last_passed_lv = 0;
			int next_lv_num = last_passed_lv + 1;
			if (init_level)
			{
				LevelCfgData cfg_data = LevelCfg.GetCfgData(next_lv_num);
				if (cfg_data == null)
				{
					LogHelper.ErrorFormat("Exp390003 Get level config failed ! Level num {0}. Correct it.", next_lv_num);
					last_passed_lv = 1;
					LogicSingleton<ClientLogicCore>.Inst.Environment.PlayerPrefs_SetInt("LastPassedLevel", 1);
					next_lv_num = last_passed_lv;
					cfg_data = LevelCfg.GetCfgData(next_lv_num);
				}

				if (cfg_data == null)
				{
					LogHelper.ErrorFormat("Exp390005 Get level config failed !");
					return;
				}
			}

			SetPlayerSlotCount(1);

			//Rrole
			mSceneMode = gs_mode;
			// SetPlayerSlotCount(1) has already added a blank vessel; clearing here ensures the
			// list ends with exactly the one vessel created below.
			mPlayerParamList.Clear();
			//role data
			CreateDummyPlayerData(mPlayerParamList, LogicSingleton<ClientLogicCore>.Inst.curRoleId);
		}
		/// <summary>
		/// Appends one vessel (the loop runs once, with i = 0) and does not clear data_list first.
		/// A non-zero specify_role_id_0 becomes the Id with AutoPlay false; zero gives Id 9520 with
		/// AutoPlay true. The token becomes "TestAT0", the nick "Nick0", and Sex, Level and Medal
		/// are set to 0.
		/// </summary>
		public static void CreateDummyPlayerData(ListEx<DataVessel> data_list, UInt64 specify_role_id_0 = 0)
		{
			for (int i = 0; i < 1; i++)
			{
				DataVessel role_d = new DataVessel(false, null, false);
				// Declares the role table's columns as name:type pairs, including the Id column
				// that FindGameBoardByRoleId reads from row 0.
				role_d.TableAdd("role", "Id:ull,AccountToken:s,Flags:ull,State:i,GMLevel:i,SrcPlatform:s,SrcAdvert:s,Nick:s,PoolGroup:i,Signature:s,Sex:i,Deleted:i,DeleteTime:s,CreateTime:s,LastLoginTime:s,LastPlayDurationSec:ll,TotalOnlineSec:ll,TotalPlaySec:ll,DeviceFingerMark:s,Level:i,Medal:i,Gold:ll,Coupon:ll,AccPoint:ll,Bomb:ll,RoundCount:ll,WinCount:ll,LoseCount:ll,DrawCount:ll,QuitCount:ll,MatchSignUp:ll,MatchJoin:ll,CustomData:s,Portrait:s,Exp:ll,PrivatePoolWater:ll,PrivatePoolState:i,PrivatePoolGoal:ll,PrivatePoolLastGoal:ll,SharedPoolLastDrinkTime:s,LuckyPoolLastDrinkTime:s,ExpendSum:ll,IncomeSum:ll,Consume1:ll,Income1:ll,Consume2:ll,Income2:ll,Consume3:ll,Income3:ll,PlayMinuteSum:ll,RechargeSum:ll,WithdrawCoupon:ll,GoldSend:ll,GoldRecv:ll,CouponSend:ll,CouponRecv:ll,BombSend:ll,BombRecv:ll,CouponIncomeSum:ll,CouponExpendSum:ll,Drama:s,WinBuff:i,WinBuffStartTime:s,WinBuffEndTime:s,DramaProtectEndTime:s,CreateIP:s,LastLoginIP:s,LoginCount:ll,RechargeCentInDay:ll,RCInDayRefreshTime:s,RouletteInDay:i,RoulettePersist:i,CreateBattleCount:i,TakenVipGiftLvl:i,BenBottom:ll,BenTop:ll,LastDay:s,LastDayConsume:ll,LastDayIncome:ll");
				role_d.TableRowInsertEmpty("role", 0);

				UInt64 role_id = (UInt64)(9520 + i);
				if (i == 0 && specify_role_id_0 != 0)
				{
					role_id = specify_role_id_0;
					role_d.VarSetBool("AutoPlay", false);
				}
				else
				{
					role_d.VarSetBool("AutoPlay", true);

				}

				role_d.TableFieldSetULong("role", 0, "Id", role_id);
				role_d.TableFieldSetStr("role", 0, "AccountToken", "TestAT" + i);

				role_d.TableFieldSetInt("role", 0, "Medal", 0);

				role_d.TableFieldSetInt("role", 0, "Sex", (i % 2));
				role_d.TableFieldSetInt("role", 0, "Level", 0);

				role_d.TableFieldSetStr("role", 0, "Nick", "Nick" + i);

				data_list.Add(role_d);
			}
		}

		public static void StartPVE() {
			LogicSingleton<ClientLogicCore>.Inst.OnNotifyInitGameSceneMessageDummy();
		}

		/// <summary>
		/// Each read fetches the local board afresh, so these properties only work while gameRoom
		/// has a local board.
		/// </summary>
		public Int64 gold
		{
			get
			{
				CmpGameBoardAirBattle local_game_board = LogicSingleton<ClientLogicCore>.Inst.clientGameRoom.gameRoom.GetLocalGameBoard();
				return local_game_board.gold;
			}
		}
		public Int64 coupon
		{
			get
			{
				CmpGameBoardAirBattle local_game_board = LogicSingleton<ClientLogicCore>.Inst.clientGameRoom.gameRoom.GetLocalGameBoard();
				return local_game_board.coupon;
			}
		}
		public Int64 accPoint
		{
			get
			{
				CmpGameBoardAirBattle local_game_board = LogicSingleton<ClientLogicCore>.Inst.clientGameRoom.gameRoom.GetLocalGameBoard();
				return local_game_board.accPoint;
			}
		}

	}
}
