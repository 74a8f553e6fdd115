namespace ElnoNia
{
    using System.Collections;
    using System.Collections.Generic;

    using JALNEDOR;
    using IntMath;
    using CyroZa;

    /// <summary>
    /// Event carrying a received model's number, config id and x position; applying it changes
    /// nothing on the room or its boards.
    /// </summary>
    public class RecordEventReceiveModel : RecordEvent
    {
        public int ModelNum;
        public int ModelCfgId = 0;
        public int X = 0;
        public RecordEventReceiveModel(uint num, int tick, short bd_index, int model_num, int model_cfg, int pos_x)
            : base(num, tick, bd_index)
        {
            ModelNum = model_num;
            ModelCfgId = model_cfg;
            X = pos_x;
        }
        public override string ToString()
        {
            string rt = base.ToString();
            rt += string.Format(" Receive model, num {0}, cfg '{1}', x {2}", ModelNum, ModelCfgId, X);
            return rt;
        }
        public override global::ElnoNia.ERecordEventType GetEventType()
        {
            return ERecordEventType.ReceiveModel;
        }
        public override void ApplyRecordEvent(CmpGameRoom gs)
        {
        }
    }

    /// <summary>
    /// Chat event that refers to an emote and a text line by index rather than carrying the text
    /// itself.
    /// </summary>
    public class RecordEventSendChat : RecordEvent
    {
        /// <summary>
        /// -1 is the default for both indices when no value is given.
        /// </summary>
        public short BrowIndex = -1;
        public short TextIndex = -1;
        public RecordEventSendChat(uint num, int tick, short bd_index, short brow_index, short text_index)
            : base(num, tick, bd_index)
        {
            BrowIndex = brow_index;
            TextIndex = text_index;
        }
        public override string ToString()
        {
            string rt = base.ToString();
            rt += string.Format(" Brow index {0}, text index {1}.", BrowIndex, TextIndex);
            return rt;
        }
        public override global::ElnoNia.ERecordEventType GetEventType()
        {
            return ERecordEventType.SendChat;
        }
        public override void ApplyRecordEvent(CmpGameRoom gs)
        {
            // The view receives board index, emote index and text index in that order as an object
            // array, so the order must match what the listener unpacks.
            gs.Obj.View.OnLogicEvent((int)EGameEvent.NotifySendChat, new object[] { mBoardIndex, BrowIndex, TextIndex });
        }
    }

    /// <summary>
    /// Records that a board is waiting on an offline player; applying it has no effect.
    /// </summary>
    public class RecordEventWaitForOfflinePlayer : RecordEvent
    {
        ulong DesRoleId;
        string DesRoleNick;
        public RecordEventWaitForOfflinePlayer(uint num, int tick, short bd_index, ulong des_role_id, string des_nick)
            : base(num, tick, bd_index)
        {
            DesRoleId = des_role_id;
            DesRoleNick = des_nick;
        }
        public override string ToString()
        {
            string rt = base.ToString();
            rt += string.Format(" Wait for offline player '{0}', nick '{1}'.", DesRoleId, DesRoleNick);
            return rt;
        }
        public override global::ElnoNia.ERecordEventType GetEventType()
        {
            return ERecordEventType.WaitForOfflinePlayer;
        }
        public override void ApplyRecordEvent(CmpGameRoom gs)
        {
        }
    }

    /// <summary>
    /// Changes a board's difficulty and goal while the game is running.
    /// </summary>
    public class RecordEventChangeGameControlParam : RecordEvent
    {
        /// <summary>
        /// A percentage, so 100 means full difficulty; it is divided by 100 before use.
        /// </summary>
        public int DifficultyPercent = 100; // 0 - 100.
        public long ChangeToGoal = 0;
        public RecordEventChangeGameControlParam(uint num, int tick, short bd_index, int difficulty_percent, long change_to_goal)
            : base(num, tick, bd_index)
        {
            DifficultyPercent = difficulty_percent;
            ChangeToGoal = change_to_goal;
        }
        public override string ToString()
        {
            string rt = base.ToString();
            rt += string.Format(" Change game control param : difficult-percent '{0}'. change to goal {1}.", DifficultyPercent, ChangeToGoal);
            return rt;
        }
        public override global::ElnoNia.ERecordEventType GetEventType()
        {
            return ERecordEventType.ChangeGameControlParam;
        }
        public override void ApplyRecordEvent(CmpGameRoom gs)
        {
            var board = gs.GetGameBoard(mBoardIndex);
            // Bonanza boards keep their difficulty, so the event is ignored for them.
            if (board.gameRule == EGameRule.Bonanza) return;

            // do not change difficulty anymore.
            if (LogicSingleton<DebugConfig>.Inst.LockDifficulty) return;

            // Converts to a fraction with dfloat, for example 75 becomes 0.75, so the result stays
            // the same on every machine that replays it.
            gs.GetGameBoard(mBoardIndex).SetDifficulty((dfloat)DifficultyPercent / dfloat.f100, ChangeToGoal);
        }
    }

    /// <summary>
    /// Per-player game-over record; applying it only writes a log line and leaves the board
    /// untouched.
    /// </summary>
    public class RecordEventGameOver : RecordEvent
    {
        public ulong RoleId = 0;
        public EGameResultForPlayer Result = EGameResultForPlayer.eGrp_Win;
        public string TheReason = "";
        
        public RecordEventGameOver(uint num, int tick, short bd_index, ulong role_id, EGameResultForPlayer result, string reason)
            : base(num, tick, bd_index)
        {
            RoleId = role_id;
            Result = result;
            TheReason = reason;
        }

        public override string ToString()
        {
            string rt = base.ToString();
            rt += string.Format(" board id {0}, role {1}. result {2}. reason {3}.", 
                mBoardIndex, RoleId, Result, TheReason);
            return rt;
        }
        public override global::ElnoNia.ERecordEventType GetEventType()
        {
            return ERecordEventType.GameOver;
        }
        public override void ApplyRecordEvent(CmpGameRoom gs)
        {
            Singleton<LogHelper>.Inst.Log.InfoFormat("Apply record event : game over, board index {0}, role {1}. result {2}.",
                mBoardIndex, RoleId, Result);
        }
    }

    /// <summary>
    /// Request to hit down a unit; applying it has no effect.
    /// </summary>
    public class RecordEventReqHitDownUnit : RecordEvent
    {
        public ulong TargetObjId;
        public long Multiple;
        public string UnitCfg;
        public int UnitLevel;
        public int GoldReqSum;
        public int CouponReqSum;
        public RecordEventReqHitDownUnit(uint num, int tick, short bd_index, ulong target_oid,
            long multiple, string unit_cfg, int unit_lvl, long gold_req, long c_req)
            : base(num, tick, bd_index)
        {
            TargetObjId = target_oid;
            Multiple = multiple;
            UnitCfg = unit_cfg;
            UnitLevel = unit_lvl;
            // The gold and coupon sums arrive as long but are kept as int, so values beyond int
            // range are truncated.
            GoldReqSum = (int)gold_req;
            CouponReqSum = (int)c_req;
        }
        public override string ToString()
        {
            string rt = base.ToString();
            rt += string.Format(" mul {0}, unit-lvl {1}. g-req {2}, c-req {3}, unit-cfg '{4}'.",
                Multiple, UnitLevel, GoldReqSum, CouponReqSum, UnitCfg);
            return rt;
        }
        public override ERecordEventType GetEventType()
        {
            return ERecordEventType.ReqHitDownUnitMsg;
        }
        public override void ApplyRecordEvent(CmpGameRoom gs)
        {
        }
    }

    /// <summary>
    /// Request to use bombs, matched to its result by AffairId; applying it changes nothing.
    /// </summary>
    public class RecordEventReqBoom : RecordEvent
    {
        public long AffairId;
        public int UseBombCount;
        public RecordEventReqBoom(uint num, int tick, short bd_index, long afid, int use_bomb_count) : base(num, tick, bd_index)
        {
            AffairId = afid;
            UseBombCount = use_bomb_count;
        }
        public override string ToString()
        {
            string rt = base.ToString();
            rt += string.Format(" afid {0}, bomb cnt {1}.", AffairId, UseBombCount);
            return rt;
        }
        public override ERecordEventType GetEventType()
        {
            return ERecordEventType.ReqBoom;
        }
        public override void ApplyRecordEvent(CmpGameRoom gs)
        {
        }
    }

    /// <summary>
    /// Outcome of a bomb request; this is the event that actually changes the board.
    /// </summary>
    public class RecordEventBoomResult : RecordEvent
    {
        public long AffairId;
        public int UseBombCount;
        public long GetGold;
        public long GetCoupon;
        public RecordEventBoomResult(uint num, int tick, short bd_index, long afid, int use_bomb_count, long get_gold, long get_coupon) : base(num, tick, bd_index)
        {
            AffairId = afid;
            UseBombCount = use_bomb_count;
            GetGold = get_gold;
            GetCoupon = get_coupon;
        }
        public override string ToString()
        {
            string rt = base.ToString();
            rt += string.Format(" afid {0}, use bomb {1}, get : g {2}, c {3},", AffairId, UseBombCount, GetGold, GetCoupon);
            return rt;
        }
        public override ERecordEventType GetEventType()
        {
            return ERecordEventType.BoomResult;
        }
        public override void ApplyRecordEvent(CmpGameRoom gs)
        {
            gs.GetGameBoard(mBoardIndex).ApplyBoomResult(this);
        }
    }

    /// <summary>
    /// Final result for one board; applying it ends play on that board.
    /// </summary>
    public class RecordEventGameResult : RecordEvent
    {
        public EGameResult GameResult;
        public int WinnerIndex = -1;
        public ulong WinnerRoleId = 0;
        public long GetGold = 0;
        public long GetCoupon = 0;
        public long GetAccPoint = 0;
        public RecordEventGameResult(uint num, int tick, short bd_index, EGameResult result,
            int winner_index, ulong winner_role_id, long get_gold, long get_coupon, long get_acc_point) : base(num, tick, bd_index)
        {
            GameResult = result;
            WinnerIndex = winner_index;
            WinnerRoleId = winner_role_id;
            GetGold = get_gold;
            GetCoupon = get_coupon;
            GetAccPoint = get_acc_point;
        }
        public override string ToString()
        {
            string rt = base.ToString();
            rt += string.Format(" result {0}, winner {1}. Get acc-p {2}.", GameResult, WinnerRoleId, GetAccPoint);
            return rt;
        }
        public override ERecordEventType GetEventType()
        {
            return ERecordEventType.GameResult;
        }
        public override void ApplyRecordEvent(CmpGameRoom gs)
        {
            Singleton<LogHelper>.Inst.Log.InfoFormat("Apply record event - Game Result : game result {0}, role {1}.", GameResult, WinnerRoleId);

            var gb = gs.GetGameBoard(mBoardIndex);
            // The cast to object makes this a plain reference null check, bypassing any ==
            // overload on the board type; a missing board means the event is only logged.
            if ((object)gb != null)
            {
                // The game-over tick is set before EndGamePlay, so end-of-game handling can
                // already read the tick this event was recorded at.
                gb.SetGameOverTick(mTick);

                gb.EndGamePlay(this);

            }
        }
    }

    /// <summary>
    /// Send record event to the arbiter who controls the game sever. 
    /// </summary>
    public abstract class ArbiterEventSender
    {
        /// <summary>
        /// Sends one tick's batch of events for a role and board to the arbiter.
        /// </summary>
        public abstract void SendSrvRecordEvent(ulong role_id, int tail_tick, short board_index, ListEx<RecordEvent> el);
        /// <summary>
        /// Sends a batch to spectators; lock_input tells them whether client input is locked.
        /// </summary>
        public abstract void SendRecordEventToViewers(ICollection<ulong> viewer_list, int tail_tick, short board_index, ListEx<RecordEvent> el, bool lock_input);
        public abstract void Update();
        public abstract void GetCupChange(out int WinCup, out int DrawCup, out int LoseCup);
        public abstract void OnSetGameOverTick(ulong role_id, int tick, short board_index);
    }

    public abstract class ArbiterEventHandler
    {
        public abstract void OnArbiterUpdate(long elapse_ms);
        public abstract void OnReceiveClientInput(RecordEvent re);
        public abstract void OnScoreChanged(ulong role_id);

        public abstract void OnGenerateGameResultForOneTrack(RecordEventGameResult re);
        public abstract void AfterGenerateGameResult();
    }

    // twin of the fuller BlockGameBoardEventSender in BlockGameBoardEventSender.cs, which is the one built
#if TWIN_IN_BLOCKGAMEBOARDEVENTSENDER_CS
    public abstract class BlockGameBoardEventSender
    {
        public abstract void ReqIncomePoint(long gold, long coupon);
        public abstract void SendRecordEvent(RecordEvent re);
        public abstract void Update(long ElapseMSInput);
    }
#endif
}
