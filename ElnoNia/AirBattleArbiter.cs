/*
 * Runs the server-side referee for one multi-board air-battle room on a fixed 50 ms tick.
 * InitArbiter builds one GameBoardTrackData per player slot from the room and player parameters,
 * and StartArbiter switches it to running. After that the host calls UpdateArbiter repeatedly.
 * Each call drains queued client events into the tracks, advances at most one tick, and every five
 * ticks sends each player the server events accumulated on their board. Each tick also checks for
 * a goal score, a timeout or a game over, then writes a game-result event for every board and
 * marks the arbiter Ended so the room-reset countdown can run.
 */
namespace ElnoNia
{
    using IntMath;
    using CyroZa;
    using System;
    using System.Collections.Generic;

    public class AirBattleArbiter
    {
        public static int WinnerCupChange = 0x1a;
        public static int LoserCupChange = -21;
        public const long ResetRoomMS = 3000L;
        public const long NoClientInputCDMSMax = 40000L;
        private long mResetRoomCDMS = 0L;
        private long mStartGameCDMS = 0L;
        /// <summary>
        /// Counts down from NoClientInputCDMSMax and is refilled by every accepted client event;
        /// when it reaches zero the remaining battle time is cut to zero, which the end judgement
        /// treats as a timeout.
        /// </summary>
        private long mNoClientInputCDMS;
        private ArbiterEventSender mEventSender;
        private ArbiterEventHandler mEventHandler;
        /// <summary>
        /// Set from the room parameter RoomMaxPlayerCount; after a successful InitArbiter it equals
        /// the number of tracks, so loops bounded by it can index mTrackList directly.
        /// </summary>
        private int mPlayerSlotCount = 0;
        private IGameRoom mRoom = null;
        private EArbiterMode mArbierMode = EArbiterMode.Null;
        private EArbiterStatus mStatus = EArbiterStatus.Null;
        /// <summary>
        /// Starts at -1, meaning no tick has run yet; each run step covers 50 ms, so elapsed battle
        /// time is mCurTick * 50 ms.
        /// </summary>
        private int mCurTick = -1;
        /// <summary>
        /// Starts at -1 so the first number generated by GenerateEventNum uses sequence 0.
        /// </summary>
        private int mLastEventSN = -1;
        private dfloat mTimeScale = dfloat.one;
        private DataVessel mRoomParam = new DataVessel(false, null, false);
        private ulong mBattleRecordId = 0L;
        private EGameRule mGameRule = EGameRule.BLK;
        private ListEx<GameBoardTrackData> mTrackList = new ListEx<GameBoardTrackData>();
        private RecordEventReceiver mEventReceiver = new RecordEventReceiver();
        private long mRoomGoalScore = 0L;
        private long mMaxDurationMS = 0L;
        private static DynamicBuffer mTempWriteBuffer = new DynamicBuffer(0x400, 0x4000);
        /// <summary>
        /// The seed is the current clock ticks modulo 1000, so it always falls between 0 and 999.
        /// </summary>
        private RandomNumber mRand = new RandomNumber(((int) (DateTime.Now.Ticks % ((long) 0x3e8L))));
        /// <summary>
        /// Holds real elapsed milliseconds not yet consumed by a 50 ms run step; the leftover
        /// carries over between UpdateArbiter calls.
        /// </summary>
        private long mCacheMS;
        private EGameResult mResult = EGameResult.None;
        /// <summary>
        /// -1 when there is no single winner, either because the battle is still undecided or
        /// because it ended in a draw.
        /// </summary>
        private int mWinnerBoardIndex = -1;
        private ulong mWinnerRoleId = 0L;
        public string mArbiterFatalErrorMsg = "";
        private ListEx<RecordEvent> mTempEventList = new ListEx<RecordEvent>();
        private ListEx<ulong> mTempViewerList = new ListEx<ulong>();
        private ListEx<RecordEvent> mTempMergeEventList = new ListEx<RecordEvent>();
        private ListEx<RecordEvent> mTempEventListForResult = new ListEx<RecordEvent>();
        private ListEx<TrackSortDataByScore> mTrackSortDataList = new ListEx<TrackSortDataByScore>();
        /// <summary>
        /// Caps how many queued client events one UpdateArbiter call processes; any others stay in
        /// the receiver for later calls.
        /// </summary>
        private const int MAX_HANDLE_COUNT_EACH_TIME = 20;

        public AirBattleArbiter()
        {
        }

        /// <summary>
        /// Sends the event list to every role in the room's role list, stamped with the arbiter's
        /// current tick; nothing is sent when there is no event sender.
        /// </summary>
        public void BroadcastRecordEvent(int tail_tick, short board_index, ListEx<RecordEvent> el)
        {
            List<ulong> roleList = this.mRoom.GetRoleList();
            for (int i = 0; i < roleList.Count; i++)
            {
                ulong role_id = roleList[i];
                if (this.mEventSender != null)
                {
                    this.mEventSender.SendSrvRecordEvent(role_id, this.mCurTick, board_index, el);
                }
            }
        }

        /// <summary>
        /// Sets the allowed duration to the time already elapsed, so GetResidualMS returns 0 and
        /// the next end judgement takes the timeout path. For example, at tick 800 the maximum
        /// becomes 40000 ms.
        /// </summary>
        public void CutResidualMS()
        {
            this.mMaxDurationMS = this.mCurTick * 0x32L;
        }

        /// <summary>
        /// Marks every track owned by the role as over at the current tick with the other side
        /// winning; the battle itself ends on a later run step, when TryJudgeBattleEnd sees the
        /// game-over tick.
        /// </summary>
        public void EndBattleForOnePlayer(ulong role_id)
        {
            for (int i = 0; i < this.mTrackList.Count; i++)
            {
                GameBoardTrackData track = this.mTrackList[i];
                if (track.RoleId == role_id)
                {
                    if (LogicSingleton<DebugConfig>.Inst.ArbiterLog)
                    {
                        LogHelper.InfoFormat("Set Game Over Tick : board {0}, arbiter tick {1}.", new object[] { i, this.curTick });
                    }
                    track.SetGameOverTick(this, this.curTick, EGameResultForPlayer.OtherWin, "EndBattleFor-OnePlayer");
                }
            }
        }

        private static void CopyOutEventList(ListEx<RecordEvent> src, int des_board_index, ListEx<RecordEvent> des)
        {
            des.Clear();
            for (int i = 0; i < src.Count; i++)
            {
                RecordEvent e = src[i];
                mTempWriteBuffer.reset();
                RecordEvent.SaveToBuf(mTempWriteBuffer, e);
                RecordEvent e2 = RecordEvent.LoadFromBuf(mTempWriteBuffer);
                e2.mBoardIndex = (short) des_board_index;
                des.Add(e2);
            }
        }

        /// <summary>
        /// Returns null for an out-of-range index instead of throwing, so callers must check for
        /// null.
        /// </summary>
        public GameBoardTrackData GetGameBoardTrackData(int board_index)
        {
            if ((board_index >= 0) && (board_index < this.mTrackList.Count))
            {
                return this.mTrackList[board_index];
            }
            return null;
        }

        /// <summary>
        /// Linear search that returns the first track with a matching role id, or null when the
        /// role has no board.
        /// </summary>
        public GameBoardTrackData GetGameBoardTrackData(ulong role_id)
        {
            for (int i = 0; i < this.mTrackList.Count; i++)
            {
                GameBoardTrackData t = this.mTrackList[i];
                if (t.RoleId == role_id)
                {
                    return t;
                }
            }
            return null;
        }

        public int GetGameBoardTrackCount()
        {
            return this.mTrackList.Count;
        }

        /// <summary>
        /// Goes to zero or below once elapsed ticks reach the duration limit. For example, with a
        /// limit of 180000 ms, tick 3000 gives 180000 - 150000 = 30000 ms left.
        /// </summary>
        public long GetResidualMS()
        {
            long residual = this.mMaxDurationMS - (this.mCurTick * 0x32L);
            return residual;
        }

        /// <summary>
        /// The first role in the room's list is taken as the owner; an empty room yields 0.
        /// </summary>
        public ulong GetRoomOwnerId()
        {
            List<ulong> roleList = this.mRoom.GetRoleList();
            if (roleList.Count > 0)
            {
                return roleList[0];
            }
            return 0L;
        }

        public string GetStatistic()
        {
            return string.Format("Abt mode {0}, stat {1}, cur tick {2}. Track x {3}. Event rc '{4}'.", new object[] { this.mArbierMode, this.mStatus, this.mCurTick, this.mTrackList.Count, this.mEventReceiver.GetStatistic() });
        }

        /// <summary>
        /// Must be called before StartArbiter. It resets everything first, so a failed call leaves
        /// the arbiter reset, with no room and no tracks.
        /// </summary>
        public int InitArbiter(IGameRoom room, EArbiterMode mode, ArbiterEventSender sender, ArbiterEventHandler event_handler, DataVessel room_param, ListEx<DataVessel> player_param_list)
        {
            this.ResetArbiter();
            this.mPlayerSlotCount = room_param.VarGetInt("RoomMaxPlayerCount", 0);
            // Each slot needs exactly one player parameter set; on a mismatch it returns error
            // 0x8a5 before any room state is stored.
            if (player_param_list.Count != this.mPlayerSlotCount)
            {
                LogHelper.ErrorFormat("Exp3898003 invalid player count. {0} / {1}.", new object[] { player_param_list.Count, this.mPlayerSlotCount });
                return 0x8a5;
            }
            this.mRoom = room;
            this.mArbierMode = mode;
            this.mStatus = EArbiterStatus.Null;
            this.mResetRoomCDMS = ResetRoomMS;
            this.mCurTick = -1;
            this.mTimeScale = dfloat.one;
            // Start delay: run steps are held back until 500 ms of updates have passed after
            // StartArbiter.
            this.mStartGameCDMS = 500L;
            this.mNoClientInputCDMS = NoClientInputCDMSMax;
            this.mEventSender = sender;
            this.mEventHandler = event_handler;
            this.mRoomParam.CopyFrom(room_param);
            this.mBattleRecordId = this.mRoomParam.VarGetULong("BattleRecordId", 0L);
            this.mGameRule = (EGameRule) this.mRoomParam.VarGetInt("GameRule", 0);
            // Both the goal score and the duration limit default to 999999000 when the room
            // parameters omit them, which in practice leaves no goal or time limit.
            this.mRoomGoalScore = this.mRoomParam.VarGetLong("RoomGoalScore", 999999000L);
            this.mMaxDurationMS = this.mRoomParam.VarGetLong("RoomMaxDurationMS", 999999000L);
            this.mTrackList.Clear();
            // Board index equals slot index. Each track reads its account token and role id from
            // row 0 of the player's "role" table.
            for (int i = 0; i < this.mPlayerSlotCount; i++)
            {
                DataVessel vessel = player_param_list[i];
                string account_token = vessel.TableFieldGetStr("role", 0, "AccountToken");
                ulong role_id = vessel.TableFieldGetULong("role", 0, "Id");
                this.mTrackList.Add(new GameBoardTrackData(this, i, account_token, role_id, vessel));
            }
            return 0;
        }

        /// <summary>
        /// True as soon as any board has reached game over; TryJudgeBattleEnd uses this to decide
        /// whether the battle is finished.
        /// </summary>
        public bool IsSomeoneGameOver()
        {
            for (int i = 0; i < this.mPlayerSlotCount; i++)
            {
                GameBoardTrackData track = this.GetGameBoardTrackData(i);
                if (track.isGameOver)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns 0x167 when the requesting role owns no board, otherwise 0 after asking its track
        /// to make up the final input.
        /// </summary>
        public int MakeUpFinalInput(ulong req_player)
        {
            GameBoardTrackData track = this.GetGameBoardTrackData(req_player);
            if (track == null)
            {
                return 0x167;
            }
            track.MakeUpFinalInput();
            return 0;
        }

        private bool NeedWaitForSomeOne(long elapse_ms)
        {
            bool wait = false;
            for (int i = 0; i < this.mTrackList.Count; i++)
            {
                GameBoardTrackData track = this.mTrackList[i];
                int latest_input_tick = -1;
                RecordEvent e = track.GetLastFinalInput();
                if (e != null)
                {
                    latest_input_tick = e.Tick;
                }
                if ((this.mCurTick - latest_input_tick) > 20L)
                {
                    if (track.mWaitTimeMSCache <= 0L)
                    {
                        if (LogicSingleton<DebugConfig>.Inst.EnterBattleLog)
                        {
                            LogHelper.InfoFormat("Start wait for player '{0}', {1}, board {2}.    ////    ////    ////    ////", new object[] { track.AT, track.RoleId, i });
                        }
                    }
                    track.mWaitTimeMSCache += elapse_ms;
                    wait = true;
                    if (((track.mWaitTimeMSCache + track.mWaitTimeMS) > 90000L) && !track.isGameOver)
                    {
                        string err_str = string.Format("Player offline too long, lose. '{0}', {1}, board {2}.    !!!!    !!!!    !!!!    !!!!", track.AT, track.RoleId, i);
                        if (LogicSingleton<DebugConfig>.Inst.DebugFatalError)
                        {
                            this.mArbiterFatalErrorMsg = err_str;
                        }
                        else
                        {
                            if (LogicSingleton<DebugConfig>.Inst.EnterBattleLog)
                            {
                                LogHelper.Info(err_str);
                            }
                            track.SetGameOverTick(this, this.mCurTick, EGameResultForPlayer.OtherWin, "OtherLostConn");
                        }
                    }
                }
                else if (track.mWaitTimeMSCache > 0L)
                {
                    if (LogicSingleton<DebugConfig>.Inst.EnterBattleLog)
                    {
                        LogHelper.InfoFormat("Stop wait for player '{0}', {1}, board {2}.    /  /    /  /    /  /    /  /", new object[] { track.AT, track.RoleId, i });
                    }
                    track.mWaitTimeMS += track.mWaitTimeMSCache;
                    track.mWaitTimeMSCache = 0L;
                }
            }
            return wait;
        }

        /// <summary>
        /// Handles one queued client event. The event is dropped with an error log when there is no
        /// event sender or its board index has no track.
        /// </summary>
        private void ReceiveClientInput(RecordEvent re)
        {
            if (this.mEventSender == null)
            {
                LogHelper.ErrorFormat("Exp3880970 Event sender is null !", new object[0]);
            }
            else
            {
                int bi = re.mBoardIndex;
                GameBoardTrackData my_track = this.GetGameBoardTrackData(bi);
                if (my_track == null)
                {
                    LogHelper.ErrorFormat("Exp3880971 Get track data failed. board {0}.", new object[] { re.mBoardIndex });
                }
                else
                {
                    // A client-reported game over sets the board's game-over tick to the event's
                    // own tick and uses the result the client carried, not the arbiter's current
                    // tick.
                    if (ERecordEventType.normal_game_over == re.GetEventType())
                    {
                        RecordEventGameOver e = re as RecordEventGameOver;
                        my_track.SetGameOverTick(this, re.mTick, e.Result, "GameOverFromClient");
                    }
                    else if (ERecordEventType.report_consume_income == re.GetEventType())
                    {
                        this.Handle_ReportConsumeIncome(my_track, re as RecordEventReportConsumeIncome);
                    }
                    else if (ERecordEventType.req_buy_item_asyn == re.GetEventType())
                    {
                        this.Handle_ReqBoom(my_track, re as RecordEventReqBoom);
                    }
                    // Every accepted event, of any type, is appended to the board's final event
                    // list. The no-input countdown is then refilled, so any client activity
                    // postpones the timeout cut.
                    my_track.AddFinalEvent(re, false);
                    this.mNoClientInputCDMS = NoClientInputCDMSMax;
                }
            }
        }

        private void Handle_ReportConsumeIncome(GameBoardTrackData my_track, RecordEventReportConsumeIncome re)
        {
        }

        private void Handle_ReqBoom(GameBoardTrackData my_track, RecordEventReqBoom re)
        {
        }

        private int GetTotalElapseMS()
        {
            int total_ms = this.mCurTick * 50;
            return total_ms;
        }

        private int GetPeriodIndex()
        {
            if (this.mCurTick < 0)
            {
                return 0;
            }
            int total_ms = this.GetTotalElapseMS();
            int period_index = total_ms / 480000;
            return period_index;
        }

        /// <summary>
        /// Returns the arbiter to an idle state without a room. mResetRoomCDMS goes to 0 here, so
        /// needResetRoom reads true until InitArbiter sets it back to ResetRoomMS. The result and
        /// winner fields are not cleared here; StartArbiter clears them.
        /// </summary>
        public void ResetArbiter()
        {
            this.mPlayerSlotCount = 0;
            this.mRoom = null;
            this.mArbierMode = EArbiterMode.Null;
            this.mStatus = EArbiterStatus.Null;
            this.mResetRoomCDMS = 0L;
            this.mCurTick = -1;
            this.mLastEventSN = -1;
            this.mTimeScale = dfloat.one;
            this.mStartGameCDMS = 500L;
            this.mNoClientInputCDMS = NoClientInputCDMSMax;
            this.mEventSender = null;
            this.mEventHandler = null;
            this.mRoomParam.Clear(false);
            this.mTrackList.Clear();
            this.mEventReceiver.Reset();
        }

        /// <summary>
        /// Each call advances the server sequence number by one, so successive events get distinct
        /// numbers tagged as coming from the online server.
        /// </summary>
        public uint GenerateEventNum()
        {
            this.mLastEventSN++;
            return (uint)CmpGameBoardAirBattle.MakeRecordEventNum(ERecordEventNumSrc.SrvOnline, 0, this.mLastEventSN);
        }

        /// <summary>
        /// For each board, collects final events from just after the last forwarded position up to
        /// and including the next tick_bucket_tail, then sends that batch to the board's viewers.
        /// At most one bucket per board goes out per call. If no tail has arrived yet, nothing is
        /// sent and the position is unchanged, so the same events are collected again next call.
        /// </summary>
        private void SendFinalEventToViewers()
        {
            for (int bi = 0; bi < this.mTrackList.Count; bi++)
            {
                GameBoardTrackData track = this.mTrackList[bi];
                this.mTempEventList.Clear();
                for (int i = track.mLastSendFinalEI + 1; i < track.finalEventList.Count; i++)
                {
                    RecordEvent e = track.finalEventList[i];
                    if (this.mTempEventList.Count > 0)
                    {
                        RecordEvent last_e = this.mTempEventList[this.mTempEventList.Count - 1];
                        // Final events are expected in non-decreasing tick order. An out-of-order
                        // event is only logged and is still forwarded.
                        if (last_e.Tick > e.Tick)
                        {
                            LogHelper.ErrorFormat("Exp3399209 Invalid final re tick. board {0}, role {1}, last '{2}', cur '{3}'.", new object[] { bi, track.RoleId, last_e.ToString(), e.ToString() });
                        }
                    }
                    this.mTempEventList.Add(e);
                    if (e.GetEventType() == ERecordEventType.tick_bucket_tail)
                    {
                        // The forwarded position is saved only when a tail is found, so a bucket
                        // is never sent half-finished.
                        track.mLastSendFinalEI = i;
                        this.mEventSender.SendRecordEventToViewers(track.ViewerDic.Keys, e.Tick, (short) bi, this.mTempEventList, false);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Replays the final-event history of every board to one requesting role, one batch per
        /// tick_bucket_tail, with the history flag set. Boards that have never forwarded a bucket
        /// are skipped.
        /// </summary>
        public int SendHistoryFinalInput(ulong req_player)
        {
            this.mTempViewerList.Clear();
            this.mTempViewerList.Add(req_player);
            for (int bi = 0; bi < this.mTrackList.Count; bi++)
            {
                GameBoardTrackData track = this.mTrackList[bi];
                // mLastSendFinalEI always points at a tail once set by SendFinalEventToViewers;
                // any other event type there aborts the whole replay with error 49203321.
                if (track.mLastSendFinalEI >= 0)
                {
                    RecordEvent last_tail = track.finalEventList[track.mLastSendFinalEI];
                    if (last_tail.GetEventType() != ERecordEventType.tick_bucket_tail)
                    {
                        LogHelper.ErrorFormat("Exp49203321 Invalid final re tick. board {0}, role {1}, last '{2}', cur '{3}'.", new object[] { bi, track.RoleId, last_tail.ToString(), last_tail.ToString() });
                        return 49203321;
                    }
                    this.mTempMergeEventList.Clear();
                    track.GetMergedHistoryEventList(this.mTempMergeEventList);
                    this.mTempEventList.Clear();
                    for (int i = 0; i < this.mTempMergeEventList.Count; i++)
                    {
                        RecordEvent e = this.mTempMergeEventList[i];
                        if (this.mTempEventList.Count > 0)
                        {
                            RecordEvent last_e = this.mTempEventList[this.mTempEventList.Count - 1];
                            if (last_e.Tick > e.Tick)
                            {
                                LogHelper.ErrorFormat("Exp3399209 Invalid final re tick. board {0}, role {1}, last '{2}', cur '{3}'.", new object[] { bi, track.RoleId, last_e.ToString(), e.ToString() });
                            }
                        }
                        this.mTempEventList.Add(e);
                        if (e.GetEventType() == ERecordEventType.tick_bucket_tail)
                        {
                            this.mEventSender.SendRecordEventToViewers(this.mTempViewerList, e.Tick, (short) bi, this.mTempEventList, true);
                            // The buffer is cleared after each tail so the next batch starts
                            // fresh. Events after the last tail are not sent by this call.
                            this.mTempEventList.Clear();
                        }
                    }
                }
            }
            return 0;
        }

        public int SendHistoryFinalInput_JustTail(ulong req_player)
        {
            return 0;
        }

        /// <summary>
        /// Moves the arbiter into the running state and clears the leftover milliseconds and any
        /// earlier result, so a new battle starts with no winner.
        /// </summary>
        public void StartArbiter()
        {
            this.mStatus = EArbiterStatus.Run;
            this.mCacheMS = 0L;
            this.mResult = EGameResult.None;
            this.mWinnerBoardIndex = -1;
            this.mWinnerRoleId = 0L;
        }

        /// <summary>
        /// Main update, called by the host with real elapsed time. It applies the time scale,
        /// processes up to 20 queued client events, updates the sender, and advances at most one 50
        /// ms tick. It then forwards completed final-event buckets to viewers.
        /// </summary>
        public void UpdateArbiter(long elapse_ms)
        {
            // The scale applies to everything below, including countdowns. For example, a scale of
            // 2 turns a 30 ms update into 60 ms.
            if (this.mTimeScale != dfloat.one)
            {
                elapse_ms = (long) (((dfloat) elapse_ms) * this.mTimeScale);
            }
            if (this.mEventHandler != null)
            {
                this.mEventHandler.OnArbiterUpdate(elapse_ms);
            }
            for (int i = 0; i < MAX_HANDLE_COUNT_EACH_TIME; i++)
            {
                RecordEvent e = this.mEventReceiver.Pop();
                if (e == null)
                {
                    break;
                }
                // Client input is applied to the tracks before the run step, so events received in
                // this call can affect this call's end judgement.
                this.ReceiveClientInput(e);
                if (this.mEventHandler != null)
                {
                    this.mEventHandler.OnReceiveClientInput(e);
                }
            }
            if (this.mEventSender != null)
            {
                this.mEventSender.Update();
            }
            else
            {
                LogHelper.ErrorFormat("Exp8900315 Event sender is null !", new object[0]);
            }
            if (EArbiterStatus.Run == this.mStatus)
            {
                // Only one 50 ms step runs per call, even when more time has built up. For
                // example, with 30 ms calls the cache goes 30, 60 (step, leaving 10), 40, 70
                // (step, leaving 20), and so on.
                this.mCacheMS += elapse_ms;
                this.mStartGameCDMS -= elapse_ms;
                // The start delay must expire and at least one full tick of time must be cached
                // before any step runs.
                if ((this.mStartGameCDMS <= 0L) && (this.mCacheMS >= 50L))
                {
                    this.mCacheMS -= 50L;
                    this.UpdateArbiter_Run(50L);
                }
            }
            else if (EArbiterStatus.Ended == this.mStatus)
            {
                // After the battle ends, the reset countdown runs from 3000 ms down to zero or
                // below, at which point needResetRoom becomes true.
                if (this.mResetRoomCDMS > 0L)
                {
                    this.mResetRoomCDMS -= elapse_ms;
                }
            }
            // Viewer forwarding runs in every state, so buckets completed before or after the
            // battle still reach viewers.
            this.SendFinalEventToViewers();
        }

        /// <summary>
        /// Advances the battle by exactly one tick. The order is: no-input timeout check, end
        /// judgement, the five-tick bucket flush, then the tick increment.
        /// </summary>
        private void UpdateArbiter_Run(long elapse_ms)
        {
            if (EArbiterStatus.Run != this.mStatus)
            {
                return;
            }
            this.mNoClientInputCDMS -= elapse_ms;
            if (this.mNoClientInputCDMS <= 0L)
            {
                this.CutResidualMS();
            }
            // The first step only moves the tick from -1 to 0. End judgement starts from tick 0.
            if (this.mCurTick >= 0)
            {
                this.TryJudgeBattleEnd();
            }
            // Buckets close on ticks 4, 9, 14 and so on, so each bucket covers five ticks, or 250
            // ms.
            if ((this.mCurTick >= 0) && (((this.mCurTick + 1) % 5) == 0))
            {
                for (int bi = 0; bi < this.mTrackList.Count; bi++)
                {
                    GameBoardTrackData track = this.mTrackList[bi];
                    // Boards that are over, or stopped after the result, get no more tails or
                    // server events.
                    if (track.mRunning && !track.isGameOver)
                    {
                        // The tail is added before collecting, so it is included in the batch and
                        // ends it.
                        track.AddSrvEvent(new RecordEventTickBucketTail(0, this.mCurTick, (short) bi), false);
                        this.mTempEventList.Clear();
                        for (int i = track.mLastSendSrvEI + 1; i < track.srvEventList.Count; i++)
                        {
                            RecordEvent e = track.srvEventList[i];
                            // Server events scheduled for later ticks stay queued until the bucket
                            // that contains their tick.
                            if (e.Tick > this.mCurTick)
                            {
                                break;
                            }
                            // Events whose tick is not after the previous flush tick are only
                            // logged. Events with negative ticks are exempt from this check.
                            if ((e.Tick >= 0) && (e.Tick <= track.mLastSendSrvEventTick))
                            {
                                LogHelper.ErrorFormat("Exp8909234 Invalid e tick. Board {0}, Last send srv e-tick {1}, cur arbiter tick {2}, re '{3}'.", new object[] { bi, track.mLastSendSrvEventTick, this.mCurTick, e.ToString() });
                            }
                            this.mTempEventList.Add(e);
                            track.mLastSendSrvEI = i;
                        }
                        // Remembering the flush tick lets the next flush detect events that arrive
                        // too late for their bucket.
                        track.mLastSendSrvEventTick = this.mCurTick;
                        this.mEventSender.SendSrvRecordEvent(track.RoleId, this.mCurTick, (short) bi, this.mTempEventList);
                    }
                }
            }
            // The increment comes last, so everything generated during this step carries the
            // pre-increment tick.
            this.mCurTick++;
        }

        /// <summary>
        /// Decides whether the battle is over and, if so, stores the result and sends a game-result
        /// event to every board. Once a result is set, later calls return immediately.
        /// </summary>
        private void TryJudgeBattleEnd()
        {
            if (this.mResult != EGameResult.None)
            {
                return;
            }
            // Residual time is read before any board is marked over. Whether it is positive
            // selects which winner rules apply below.
            long residual_ms = this.GetResidualMS();
            this.mTrackSortDataList.Clear();
            // Only the lowest-index board that reaches the goal score is marked as a self win; the
            // loop stops at the first one.
            for (int i = 0; i < this.mPlayerSlotCount; i++)
            {
                GameBoardTrackData track = this.GetGameBoardTrackData(i);
                if (!track.isGameOver && (track.GetCurScore() >= this.mRoomGoalScore))
                {
                    track.SetGameOverTick(this, this.mCurTick, EGameResultForPlayer.SelfWin, "AchieveGoalScore");
                    break;
                }
            }
            bool battle_end = this.IsSomeoneGameOver();
            if (!battle_end)
            {
                // Boards are sorted by descending current score, highest first.
                this.mTrackSortDataList.Clear();
                for (int i = 0; i < this.mPlayerSlotCount; i++)
                {
                    this.mTrackSortDataList.Add(new TrackSortDataByScore(i, this.GetGameBoardTrackData(i)));
                }
                this.mTrackSortDataList.Sort(new Comparison<TrackSortDataByScore>(TrackSortDataByScore.CompareReverse));
                // On timeout the current top scorer is declared the winner. If scores are equal,
                // the board that sorts first is chosen.
                if (residual_ms <= 0L)
                {
                    if (this.mTrackSortDataList.Count > 0)
                    {
                        GameBoardTrackData first = this.mTrackSortDataList[0].Track;
                        first.SetGameOverTick(this, this.mCurTick, EGameResultForPlayer.SelfWin, "RaceTimeOut");
                        if (LogicSingleton<DebugConfig>.Inst.EnterBattleLog)
                        {
                            LogHelper.InfoFormat("Game ended. First one bd {0}, role {1}, at '{2}'.", new object[] { first.boardIndex, first.RoleId, first.AT });
                        }
                    }
                    battle_end = true;
                }
                else
                {
                    GameBoardTrackData first = this.mTrackSortDataList[0].Track;
                    long first_score = first.GetCurScore();
                    if (first_score >= this.mRoomGoalScore)
                    {
                        first.SetGameOverTick(this, this.mCurTick, EGameResultForPlayer.SelfWin, "AchieveGoalScore");
                        if (LogicSingleton<DebugConfig>.Inst.EnterBattleLog)
                        {
                            LogHelper.InfoFormat("Game ended. Achieve goal score. First one bd {0}, role {1}, at '{2}'. score {3}.", new object[] { first.boardIndex, first.RoleId, first.AT, first_score });
                        }
                        battle_end = true;
                    }
                }
            }
            if (!battle_end)
            {
                return;
            }
            // The sorted list is still empty if the battle ended through an existing game over, so
            // it is built here for the result ordering.
            if (this.mTrackSortDataList.Count == 0)
            {
                for (int i = 0; i < this.mPlayerSlotCount; i++)
                {
                    this.mTrackSortDataList.Add(new TrackSortDataByScore(i, this.GetGameBoardTrackData(i)));
                }
                this.mTrackSortDataList.Sort(new Comparison<TrackSortDataByScore>(TrackSortDataByScore.CompareReverse));
            }
            int winner_count = 0;
            int winner_board_index = -1;
            ulong winner_role_id = 0L;
            // With time left, winner_count counts boards that have a game-over tick. For example,
            // if one board lost its connection and only it is over, the count is 1.
            if (residual_ms > 0L)
            {
                int last_over_tick = -1;
                string over_ticks = "";
                for (int i = 0; i < this.mPlayerSlotCount; i++)
                {
                    GameBoardTrackData track = this.GetGameBoardTrackData(i);
                    if (track == null)
                    {
                        LogHelper.ErrorFormat("Exp3893023 get track data failed ! board index {0}.", new object[] { i });
                        return;
                    }
                    if (track.gameOverTick >= 0)
                    {
                        winner_count++;
                        over_ticks += track.gameOverTick.ToString();
                        over_ticks += ",";
                        if (track.gameOverTick > last_over_tick)
                        {
                            last_over_tick = track.gameOverTick;
                        }
                    }
                }
                // The battle was judged over but no board has a game-over tick; it logs and
                // returns without setting a result, so judgement is retried on the next tick.
                if (last_over_tick < 0)
                {
                    LogHelper.ErrorFormat("Exp3893025 game over ticks '{0}',", new object[] { over_ticks });
                    return;
                }
                // The winner is the last board with a self-win result. If there is none, the
                // fallback below takes the last board whose result is not an other-win.
                for (int i = 0; i < this.mPlayerSlotCount; i++)
                {
                    GameBoardTrackData track = this.GetGameBoardTrackData(i);
                    if (track.result == EGameResultForPlayer.SelfWin)
                    {
                        winner_board_index = i;
                        winner_role_id = track.RoleId;
                    }
                }
                if (winner_board_index < 0)
                {
                    for (int i = 0; i < this.mPlayerSlotCount; i++)
                    {
                        GameBoardTrackData track = this.GetGameBoardTrackData(i);
                        if (track.result != EGameResultForPlayer.OtherWin)
                        {
                            winner_board_index = i;
                            winner_role_id = track.RoleId;
                        }
                    }
                }
            }
            else
            {
                // At timeout, winner_count counts self-win boards, and the last one found becomes
                // the winner.
                for (int i = 0; i < this.mPlayerSlotCount; i++)
                {
                    GameBoardTrackData track = this.GetGameBoardTrackData(i);
                    if (track.result == EGameResultForPlayer.SelfWin)
                    {
                        winner_board_index = i;
                        winner_role_id = track.RoleId;
                        winner_count++;
                    }
                }
            }
            // No winner means no result yet; the arbiter keeps running and judges again next tick.
            if (winner_count == 0)
            {
                return;
            }
            // One counted board gives a win for the stored board and role. Two give a draw with no
            // winner recorded.
            if (winner_count == 1)
            {
                this.mResult = EGameResult.Win;
                this.mWinnerBoardIndex = winner_board_index;
                this.mWinnerRoleId = winner_role_id;
            }
            else if (winner_count == 2)
            {
                this.mResult = EGameResult.Draw;
                this.mWinnerBoardIndex = -1;
                this.mWinnerRoleId = 0L;
            }
            // Only a decided result moves the status to Ended, which stops further run steps and
            // starts the reset countdown.
            if (this.mResult != EGameResult.None)
            {
                this.mStatus = EArbiterStatus.Ended;
            }
            if (LogicSingleton<DebugConfig>.Inst.EnterBattleLog)
            {
                LogHelper.InfoFormat("Block Arbiter : battle end ! '{0}', winner bdi {1}. role id {2}. EEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEE", new object[] { this.mResult, this.mWinnerBoardIndex, this.mWinnerRoleId });
            }
            this.mTrackSortDataList.Sort(new Comparison<TrackSortDataByScore>(TrackSortDataByScore.CompareReverse));
            // Each board gets its accumulated points computed, then a result event carrying the
            // shared result, the winner, and that board's gold, coupon and points. The event goes
            // into the board's server events, the board stops running, and the event is sent
            // straight to the board's owner rather than waiting for a bucket flush.
            for (int bi = 0; bi < this.mTrackList.Count; bi++)
            {
                GameBoardTrackData track = this.mTrackList[bi];
                track.GenerateAccPoint();
                int cup_a = 0;
                int cup_b = 0;
                int cup_c = 0;
                this.mEventSender.GetCupChange(out cup_a, out cup_b, out cup_c);
                RecordEventGameResult result_event = new RecordEventGameResult(0, this.mCurTick, (short) bi, this.mResult, this.mWinnerBoardIndex, this.mWinnerRoleId, track.GetGold(), track.GetCoupon(), track.GetAccPoint());
                track.AddSrvEvent(result_event, false);
                track.mRunning = false;
                this.mTempEventListForResult.Clear();
                this.mTempEventListForResult.Add(result_event);
                if (this.mEventHandler != null)
                {
                    this.mEventHandler.OnGenerateGameResultForOneTrack(result_event);
                }
                if (this.mEventSender != null)
                {
                    this.mEventSender.SendSrvRecordEvent(track.RoleId, this.mCurTick, (short) bi, this.mTempEventListForResult);
                }
            }
            // Runs once, after every board has its result event.
            if (this.mEventHandler != null)
            {
                this.mEventHandler.AfterGenerateGameResult();
            }
        }

        /// <summary>
        /// True once the post-battle countdown has run out, and also right after ResetArbiter,
        /// which sets the countdown to 0.
        /// </summary>
        public bool needResetRoom
        {
            get
            {
                return (this.mResetRoomCDMS <= 0L);
            }
        }

        public ArbiterEventSender eventSender
        {
            get
            {
                return this.mEventSender;
            }
        }

        public ArbiterEventHandler eventHandler
        {
            get
            {
                return this.mEventHandler;
            }
        }

        public RecordEventReceiver eventReceiver
        {
            get
            {
                return this.mEventReceiver;
            }
        }

        public ulong battleRecordId
        {
            get
            {
                return this.mBattleRecordId;
            }
        }

        public EGameRule gameRule
        {
            get
            {
                return this.mGameRule;
            }
        }

        public long roomGoalScore
        {
            get
            {
                return this.mRoomGoalScore;
            }
        }

        public long maxDurationMS
        {
            get
            {
                return this.mMaxDurationMS;
            }
        }

        public RandomNumber rand
        {
            get
            {
                return this.mRand;
            }
        }

        public int curTick
        {
            get
            {
                return this.mCurTick;
            }
        }

        public ulong winnerRoleId
        {
            get
            {
                return this.mWinnerRoleId;
            }
        }

        public EGameResult result
        {
            get
            {
                return this.mResult;
            }
        }

        /// <summary>
        /// After the battle ends, holds every board ordered by descending score. It is cleared and
        /// rebuilt during judgement, so its contents are only meaningful once a result exists.
        /// </summary>
        public ListEx<TrackSortDataByScore> trackSortDataList
        {
            get
            {
                return this.mTrackSortDataList;
            }
        }

        /// <summary>
        /// Pairs a board index with its track so boards can be ranked by score.
        /// </summary>
        public class TrackSortDataByScore
        {
            public int Index;
            public GameBoardTrackData Track;

            /// <summary>
            /// Orders by descending current score, since a higher score in b gives a positive value
            /// and sorts b first. For example, scores 300 and 500 compare as 500 - 300 = 200,
            /// putting the 500 board ahead.
            /// </summary>
            public static int CompareReverse(AirBattleArbiter.TrackSortDataByScore a, AirBattleArbiter.TrackSortDataByScore b)
            {
                return (int) (b.Track.GetCurScore() - a.Track.GetCurScore());
            }

            public TrackSortDataByScore(int _index, GameBoardTrackData _track)
            {
                this.Index = _index;
                this.Track = _track;
            }
        }
    }
}
