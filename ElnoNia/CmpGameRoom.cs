/*
 * Holds the boards of one match as a component on a logic object and passes setup, per-tick
 * updates, arbiter input and the final result to them. InitGameScene copies the room parameters
 * and fills mGBList with one slot per player, and only the local slot holds a live board. The
 * later methods walk that list and skip null slots. UpdateGameScene runs a short pre-game
 * countdown and advances each live board. ReceiveTickBucketInputFromArbiter forwards input to one
 * board and turns the first game-result event into HandleGameResult, which records the winner and
 * notifies the view and the environment.
 */
using CyroZa;
using System;
using System.Linq;

namespace ElnoNia
{
    public class CmpGameRoom : ObjCmp
    {
        public CmpGameRoom(LogicObj obj) : base(obj)
        {

        }

        /// <summary>
        /// Stays Invalid until InitGameScene sets it; boards are only built, and ExitGameScene only
        /// destroys them, when it is Normal.
        /// </summary>
        EGameType mGameType = EGameType.Invalid;

        private EGameType gameType { get { return mGameType; } }

        EGameRoomMode mRoomMode = EGameRoomMode.Invalid;

        /// <summary>
        /// A value of -1 means no local board; with a Normal game every slot then ends up null,
        /// because no index i equals it.
        /// </summary>
        int mLocalBoardIndex = -1;

        /// <summary>
        /// Multiplier for the time that boards receive in UpdateGameScene; InitGameScene resets it
        /// to one.
        /// </summary>
        IntMath.dfloat mTimeScale = IntMath.dfloat.one;

        /// <summary>
        /// Cleared and refilled from room_param on each InitGameScene, so goalScore always reads
        /// the latest room's "RoomGoalScore".
        /// </summary>
        DataVessel mRoomParam = new DataVessel();

        /// <summary>
        /// Slot i belongs to player i of the last InitGameScene, and slots filled without a board
        /// hold null.
        /// </summary>
        ListEx<CmpGameBoardAirBattle> mGBList = new ListEx<CmpGameBoardAirBattle>();

        int mRandomSeed = 0;
        
        /// <summary>
        /// Counts null slots too: two players give 2 even though only one board is live.
        /// </summary>
        public int playerSlotCount { get { return mGBList.Count; } }

        public int RandomSeed { get { return mRandomSeed; } }
        
        public ListEx<CmpGameBoardAirBattle> GBList { get { return mGBList; } }

        ulong mWinnerRoleId = 0;

        /// <summary>
        /// Set only by HandleGameResult, and -1 when no live board carries the winner's role id.
        /// </summary>
        int mWinnerIndex = -1;

        public ulong winnerRoleId { get { return mWinnerRoleId; } }
        public int winnerIndex { get { return mWinnerIndex; } }
        public EGameRoomMode roomMode { get { return mRoomMode; } }

        /// <summary>
        /// The stored long is cast to int, so values beyond the int range are truncated.
        /// </summary>
        public int goalScore { get { return (int)mRoomParam.VarGetLong("RoomGoalScore"); } }

        public override void OnAttach(ILogicObjFactory factory)
        {
            
        }

        public override void OnStart()
        {

        }

        /// <summary>
        /// Makes sure only the first game-result event is handled; InitGameScene resets it for the
        /// next match.
        /// </summary>
        bool mGetResult = false;

        public override void OnUpdateMS(long ElapseMS)
        {
           
        }

        public override void PreDestroy(string reason = "")
        {
        }
        
        public override void OnLogicEvent(int event_id, params object[] args)
        {
            EGameEvent eid = (EGameEvent)event_id;
            switch (eid)
            {

            }
        }

        public CmpGameBoardAirBattle GetLocalGameBoard()
        {
            return GetGameBoard(mLocalBoardIndex);
        }

        /// <summary>
        /// Returns the entry in the first slot whose index is not the local one, which is null for
        /// slots created without a board. For example, with local index 1 of 2 it returns
        /// mGBList[0], and with an empty list it returns null.
        /// </summary>
        public CmpGameBoardAirBattle GetOppositeGameBoard()
        {
            for (int i = 0; i < mGBList.Count; i++)
            {
                if (i == mLocalBoardIndex)
                    continue;
                return mGBList[i];
            }
            return null;
        }

        /// <summary>
        /// Covers only a two-board layout; any other index gives -1, which GetGameBoard turns into
        /// null.
        /// </summary>
        public static int GetOppositeBoardIndex(int my_index)
        {
            if (my_index == 0)
                return 1;
            else if (1 == my_index)
                return 0;
            return -1;
        }

        public CmpGameBoardAirBattle GetGameBoard(int board_index)
        {
            // A negative or too-large index returns null instead of throwing, and a slot in range
            // can still be null.
            if (board_index >= 0 && board_index < mGBList.Count)
            {
                return mGBList[board_index];
            }
            return null;
        }
        

        public CmpGameBoardAirBattle GetOppositeGameBoard(int my_index)
        {
            int oposite_board_index = GetOppositeBoardIndex(my_index);
            return GetGameBoard(oposite_board_index);
        }

        /// <summary>
        /// Destroys the owning object of each live board through the factory, then empties the list
        /// so playerSlotCount drops to zero.
        /// </summary>
        void ClearGameScene()
        {
            for (int i = 0; i < mGBList.Count; i++)
            {
                CmpGameBoardAirBattle bd = mGBList[i];
                if (bd != null)
                {
                    LogicSingleton<LogicCore>.Inst.ObjFactory.DestroyObject(bd.Obj);
                }
            }
            mGBList.Clear();
        }

        /// <summary>
        /// Order matters: settings and parameters are stored first, mGetResult is reset, and old
        /// boards are cleared before new slots are built. bd_mode_list is indexed by the local
        /// slot, so it needs more entries than local_bd_index.
        /// </summary>
        public void InitGameScene(TileMapMgr map_mgr, EGameType game_type, EGameRoomMode room_mode, int local_bd_index, ListEx<EGameBoardMode> bd_mode_list, IBlockGameBoardEventSenderCreator sender_creator,
            DataVessel room_param, ListEx<DataVessel> player_data_list,
             DataVessel room_rule, DataVessel room_unit_cfg, DataVessel client_global)
        {
            mGameType = game_type;
            mRoomMode = room_mode;
            mLocalBoardIndex = local_bd_index;
            mTimeScale = IntMath.dfloat.one;

            mRoomParam.Clear();
            mRoomParam.CopyFrom(room_param);

            LogHelper.InfoFormat("Init game scene : mode {0}, cur bdid {1}, time scale {2}. mode x {3}, pd x {4}. local time {5}. IIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIIII",
                mRoomMode, mLocalBoardIndex, mTimeScale, bd_mode_list.Count,
                player_data_list.Count, System.DateTime.Now);

            
            for (int i = 0; i < player_data_list.Count; i++)
            {
                string ppt_str = CmpBlockPlayerData.GetPropertyBrief(player_data_list[i]);
                
                LogHelper.InfoFormat("Player data : board {0}, role {1}, property '{2}'.",
                    i, player_data_list[i].TableFieldGetULong("role", 0, "Id"), ppt_str );
            }

            mGetResult = false;

            // Without this call the previous scene's boards would stay in mGBList and would not be
            // destroyed here.
            ClearGameScene();

            ILogicObjFactory fac = LogicSingleton<LogicCore>.Inst.ObjFactory;
            if (gameType == EGameType.Normal)
            {
                // Zero players only logs an error; the loop below then creates nothing and mGBList
                // stays empty.
                if (!(player_data_list.Count > 0))
                {
                    LogHelper.ErrorFormat("Exp4890652 Invalid player count {0}.", player_data_list.Count);
                }

                mGBList.Clear();
                for (int i = 0; i < player_data_list.Count; i++)
                {
                    // Every slot first gets a new object holding a copy of its player data, which
                    // is where the role id below is read from.
                    LogicObj bd_obj = fac.CreateObject("GameBoardAirBattle", "", 0, 0);
                    bd_obj.dv.CopyFrom(player_data_list[i]);

                    CmpGameBoardAirBattle bd = bd_obj.GetCmp<CmpGameBoardAirBattle>();

                    ulong role_id = bd_obj.dv.TableFieldGetULong("role", 0, "Id");

                    EGameBoardDir bd_dir = EGameBoardDir.Bottom;
                    
                    // The local board sits at Bottom and the others at Top. With no local index,
                    // slot 0 is Bottom. For example, local index 1 of 2 gives slot 1 Bottom and
                    // slot 0 Top.
                    if (local_bd_index < 0)
                    {
                        if (i == 0)
                            bd_dir = EGameBoardDir.Bottom;
                        else
                            bd_dir = EGameBoardDir.Top;
                    }
                    else
                    {
                        if (i == local_bd_index)
                            bd_dir = EGameBoardDir.Bottom;
                        else
                            bd_dir = EGameBoardDir.Top;
                    }
                    
                    // Only the local board gets an object that is initialised and stored. Other
                    // players' objects are destroyed again and not added to mGBList;
                    // their slot holds null, so indexes in mGBList still match player_data_list.
                    if (local_bd_index == i)
                    {
                        // The sender is built from this slot's board mode and board and is passed,
                        // with this room and index i, into the board setup.
                        BlockGameBoardEventSender bd_ev_sender = sender_creator.Create(bd_mode_list[i], bd);
                        int ret = bd.InitGameBoard(map_mgr, player_data_list[i], role_id, bd_mode_list[i], bd_ev_sender, this, i, bd_dir, room_param,
                            room_rule, room_unit_cfg, client_global);

                        // A failed setup is only logged, and the board is still added to the list.
                        if (ret != (int)ErrorCode.ECODE_SUCCESS)
                        {
                            LogHelper.ErrorFormat("Exp392011 Init board failed ! err {0}.", ret);
                        }

                        mGBList.Add(bd);
                    }
                    else
                    {
                        fac.DestroyObject(bd_obj);
                        mGBList.Add(null);
                    }
                }
            }
            else if (gameType == EGameType.TestSingle)
            {

            }
        }
        
        /// <summary>
        /// Live board objects are destroyed and their slots nulled, but the list keeps its length,
        /// unlike ClearGameScene. The room object's own view is destroyed last.
        /// </summary>
        public void ExitGameScene()
        {
            if (gameType == EGameType.Normal)
            {
                for (int i = 0; i < mGBList.Count; i++)
                {
                    if (mGBList[i] != null)
                    {
                        LogicSingleton<LogicCore>.Inst.ObjFactory.DestroyObject(mGBList[i].Obj);
                        mGBList[i] = null;
                    }
                }
            }
            else if (gameType == EGameType.TestSingle)
            {

            }

            
            LogicSingleton<LogicCore>.Inst.Environment.GetObjViewFactory().DestroyObjView(Obj);
        }

        public void UpdateGameScene(long elapse_ms)
        {
            // The countdown uses the unscaled time and the boards get the scaled time. With a
            // countdown of 500 ms and 20 ms frames, the callback fires on the 25th frame. After
            // that the countdown is no longer above zero, so the callback runs only once.
            long whole_ems = elapse_ms;

            // When the scale is one, the multiplication is skipped and boards get the raw elapse.
            if (mTimeScale != IntMath.dfloat.one)
                elapse_ms = (long)(elapse_ms * mTimeScale);
            if (mPreGameAnimCDMS > 0)
            {
                mPreGameAnimCDMS -= whole_ems;
                if (mPreGameAnimCDMS <= 0)
                {
                    if (mCallbackPreGameAnimEnded != null)
                        mCallbackPreGameAnimEnded();
                }
            }

            for (int i = 0; i < mGBList.Count; i++)
            {
                CmpGameBoardAirBattle board = mGBList[i];
                if (board != null)
                    board.Obj.InvokeUpdate(elapse_ms);
            }
        }

        public bool IsBattleOver()
        {
            // An empty list is not over. Null slots are ignored, so the result is true once every
            // live board reports gameOver. For example, [null, finished board] gives true.
            if (mGBList.Count == 0)
                return false;
            for (int i = 0; i < mGBList.Count; i++)
            {
                CmpGameBoardAirBattle board = mGBList[i];
                if (board != null)
                {
                    if (!board.gameOver)
                        return false;
                }
            }
            return true;
        }

        Action mCallbackPreGameAnimEnded = null;

        long mPreGameAnimCDMS = 0;

        /// <summary>
        /// Calling this again replaces the callback and restarts the 500 ms countdown; the same
        /// duration is sent to the view so that its animation matches.
        /// </summary>
        public void PlayPreGameAnim(Action handlerPreGameAnimEnded)
        {
            mPreGameAnimCDMS = 500L;
            mCallbackPreGameAnimEnded = handlerPreGameAnimEnded;
            Obj.View.OnLogicEvent((int)EGameEvent.PlayPreGameStartAnim, 500L);
        }


        public void BeginMakeUpInput(int srv_tail_tick)
        {
            LogHelper.InfoFormat("Begin make up input :");

            // Switches every live board to MakeUpInput status.
            for (int i = 0; i < mGBList.Count; i++)
            {
                CmpGameBoardAirBattle bd = mGBList[i];
                if (bd != null)
                    bd.SetGameStatus(EGameStatus.MakeUpInput);
            }
        }

        public void BeginGame(int srv_tail_tick)
        {
            LogHelper.InfoFormat("Begin Game :");
            // Passes the server tail tick to each live board to start play.
            for (int i = 0; i < mGBList.Count; i++)
            {
                CmpGameBoardAirBattle bd = mGBList[i];
                if (bd != null)
                    bd.BeginGamePlay(srv_tail_tick);
            }
        }
        
        public void HandleGameResult(EGameResult result, ulong winner_roleid, RecordEventGameResult re)
        {
            if (LogicSingleton<DebugConfig>.Inst.VitalLog)
                LogHelper.InfoFormat("Handle Game Result : {0} , winner roles '{1}', re '{2}'.   R   R   R   R   R   R   R   R   R   R   R   R",
                result, winner_roleid, re);

            mWinnerRoleId = winner_roleid;
            // The winner index comes from FindGameBoardByRoleId, and the view and then the
            // environment receive the same result, winner and event.
            mWinnerIndex = FindGameBoardByRoleId(winner_roleid);

            Obj.View.OnLogicEvent((int)EGameEvent.GetGameResult, result, mWinnerRoleId, mWinnerIndex, re);
            LogicSingleton<LogicCore>.Inst.Environment.OnLogicEvent((int)EGameEvent.GetGameResult, result, mWinnerRoleId, mWinnerIndex, re);
        }

        public int FindGameBoardByRoleId(ulong role_id)
        {
            // An empty list only logs an error, and the loop then finds nothing and returns -1.
            if (mGBList.Count == 0)
            {
                LogHelper.ErrorFormat("Exp3892909 Invalid count !");
                  
            }
            for (int i = 0; i <  mGBList.Count; i++)
            {
                CmpGameBoardAirBattle bd = mGBList[i];
                if (bd == null)
                    continue;
                // Role id 0 never matches, and the board's own boardIndex is returned rather than
                // the loop counter.
                if (bd.roleId == role_id && role_id != 0)
                {
                    return bd.boardIndex;
                }
            }
            return -1;
        }

        public void ReceiveTickBucketInputFromArbiter(TickBucketInput input)
        {
            int target_bd_idx = input.BoardIndex;
            CmpGameBoardAirBattle target_bd = GetGameBoard(target_bd_idx);
            
            // Input for a missing or null board is dropped entirely, including any game-result
            // events in it.
            if (target_bd == null)
                return;

            for (int i = 0; i < input.EventList.Count; i++)
            {
                RecordEvent re = input.EventList[i];
                if (re is RecordEventGameResult)
                {
                    RecordEventGameResult rer = re as RecordEventGameResult;
                    if (LogicSingleton<DebugConfig>.Inst.VitalLog)
                    LogHelper.InfoFormat("Receive tick bucket input from arbiter : {0} , roles '{1}', tail tick {2}, re '{3}'.   R   R   R   R   R   R   R   R",
                                    rer.GameResult, input.DesRoleIdStr, input.TailTick, re.ToString());
                }
            }
            

            // The board takes in the whole bucket before any result is handled below, so it has
            // applied these events when HandleGameResult notifies listeners.
            target_bd.ReceiveTickBucketInput(input);


            for (int i = 0; i < input.EventList.Count; i++)
            {
                RecordEvent re = input.EventList[i];
                if (re is RecordEventGameResult)
                {
                    RecordEventGameResult rer = re as RecordEventGameResult;

                    // Across all calls only the first result event is handled; later ones in the
                    // same or later buckets are ignored until InitGameScene resets the flag.
                    if (!mGetResult)
                    {
                        mGetResult = true;

                        HandleGameResult(rer.GameResult, rer.WinnerRoleId, rer);
                    }

                    
                }
            }
        }

        
        
    }


    /// <summary>
    /// Pairs a name with a count, set once through the constructor.
    /// </summary>
    public class PropertyItem
    {
        public string Name;
        public long Count;

        public PropertyItem(string _name, long _count)
        {
            Name = _name;
            Count = _count;
        }
    }

}
