/*
 * Holds one player's per-board state in an air battle: the owning arbiter, board index, role id
 * and the DataVessel whose Gold, Coupon, Bomb and AccPoint properties are read and changed through
 * CmpBlockPlayerData. It keeps running consume and income totals, plus a game-over tick with its
 * result. It also keeps two tick-ordered event lists, server events and final events.
 * MakeUpFinalInput pads the final list with tick-bucket tail events up to the last sent server
 * tick, and GetMergedHistoryEventList joins both lists into one history. Viewers attached to the
 * track are recorded as ViewerData entries keyed by role id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CyroZa;
using IntMath;

namespace ElnoNia
{
    public class GameBoardTrackData
    {
        /// <summary>
        /// Counters start at zero. The game-over tick starts at -1, meaning not over, and every
        /// last-sent tick and index starts at -1, meaning nothing sent.
        /// </summary>
        public GameBoardTrackData(AirBattleArbiter arbiter, int board_index, string at, ulong role_id, DataVessel avatar_data)
        {
            mArbiter = arbiter;
            mBoardIndex = board_index;
            mAT = at;
            mRoleId = role_id;
            mAvatarData = avatar_data;

            mConsume = 0;
            mIncome = 0;
            mGameOverTick = -1;
            mRunning = true;
            mWaitTimeMSCache = 0;
            mWaitTimeMS = 0;

            mLastSendSrvEventTick = -1;
            mLastSendFinalEventTick = -1;
            
            mLastSendSrvEI = -1;
            mLastSendFinalEI = -1;
        }

        #region 杂项查询接口

        /// <summary>
        /// Score is income × IncomeToAccPointRatio, truncated to a whole number; income 1234 with
        /// ratio 0.5 gives 617. Nothing is stored.
        /// </summary>
        public long GetCurScore()
        {
            long score = (long)((dfloat)mIncome * LogicSingleton<GlobalCfg>.Inst.IncomeToAccPointRatio);
            return score;
        }
        
        /// <summary>
        /// Uses the same formula as GetCurScore and writes the result to the avatar's AccPoint
        /// property, replacing its previous value.
        /// </summary>
        public void GenerateAccPoint()
        {
            long score = (long)((dfloat)mIncome * LogicSingleton<GlobalCfg>.Inst.IncomeToAccPointRatio);
            CmpBlockPlayerData.SetProperty(mAvatarData, "AccPoint", score);
        }

        private AirBattleArbiter mArbiter;

        public AirBattleArbiter arbiter
        {
            get { return mArbiter; }
        }

        private int mBoardIndex;

        private string mAT;

        private ulong mRoleId;
        
        private DataVessel mAvatarData;

        public DataVessel avatarData
        {
            get
            {
                return mAvatarData;
            }
        }

        public long GetGold()
        {
            return CmpBlockPlayerData.GetProperty(mAvatarData, "Gold");
        }

        public void ChangeGold(long inc)
        {
            CmpBlockPlayerData.ChangeProperty(mAvatarData, "Gold", inc);
        }

        public long GetCoupon()
        {
            return CmpBlockPlayerData.GetProperty(mAvatarData, "Coupon");
        }

        public void ChangeCoupon(long inc)
        {
            CmpBlockPlayerData.ChangeProperty(mAvatarData, "Coupon", inc);
        }

        public long GetAccPoint()
        {
            return CmpBlockPlayerData.GetProperty(mAvatarData, "AccPoint");
        }

        public long GetBomb()
        {
            return CmpBlockPlayerData.GetProperty(mAvatarData, "Bomb");
        }

        public void ChangeBomb(long inc)
        {
            CmpBlockPlayerData.ChangeProperty(mAvatarData, "Bomb", inc);
        }

        /// <summary>
        /// These totals live only in this object, separate from the avatar properties;
        /// ChangeConsume and ChangeIncomeOfTrack add signed deltas to them.
        /// </summary>
        private long mConsume;
        
        public long consume
        {
            get { return mConsume; }
        }

        public void ChangeConsume(long inc)
        {
            mConsume += inc;
        }

        private long mIncome;

        public long income
        {
            get { return mIncome; }
        }

        public void ChangeIncomeOfTrack(long inc)
        {
            mIncome += inc;
        }

        /// <summary>
        /// -1 means the game is still on; any value of zero or more marks it over at that tick.
        /// </summary>
        private int mGameOverTick = -1;
        private EGameResultForPlayer mResult = EGameResultForPlayer.UnDefine;

        public bool isGameOver
        {
            get { return mGameOverTick >= 0; }
        }

        public int gameOverTick
        {
            get
            {
                return mGameOverTick;
            }
        }

        public EGameResultForPlayer result
        {
            get
            {
                return mResult;
            }
        }

        /// <summary>
        /// Always overwrites the tick and result. Only a call made while the stored tick is still
        /// negative reports to eventSender of the passed arbiter (not mArbiter), so later calls
        /// change the values silently. A negative v makes isGameOver false again.
        /// </summary>
        public void SetGameOverTick(AirBattleArbiter arbiter, int v, EGameResultForPlayer result, string reason)
        {
            if (LogicSingleton<DebugConfig>.Inst.ArbiterLog)
                LogHelper.InfoFormat("GB Track Data : set game over tick {0}. reason '{1}', my result {2}. OOOOOOOOOOOOOOOOOO", v, reason, result);

            int old = mGameOverTick;
            mGameOverTick = v;
            mResult = result;

            if (old < 0)
            {
                arbiter.eventSender.OnSetGameOverTick(RoleId, v, (short)boardIndex);
            }
        }

        #endregion // 杂项查询接口

        #region SE 信息

        /// <summary>
        /// Tick and list index last sent for each event list. MakeUpFinalInput copies the server
        /// tick into the final pair.
        /// </summary>
        public int mLastSendSrvEventTick = -1;
        public int mLastSendFinalEventTick = -1;

        public int mLastSendSrvEI = -1;
        public int mLastSendFinalEI = -1;

        private ListEx<RecordEvent> mSrvEventList = new ListEx<RecordEvent>();
        
        private ListEx<RecordEvent> mFinalEventList = new ListEx<RecordEvent>();

        public string AT
        {
            get { return mAT; }
        }

        public ulong RoleId
        {
            get { return mRoleId; }
        }

        public int boardIndex
        {
            get { return mBoardIndex; }
        }

        /// <summary>
        /// Returns the latest final event of any type, or null when the list is empty.
        /// </summary>
        public RecordEvent GetLastFinalInput()
        {
            if (mFinalEventList.Count == 0)
                return null;

            return mFinalEventList[mFinalEventList.Count - 1];
        }

        public ListEx<RecordEvent> srvEventList
        {
            get { return mSrvEventList; }
        }

        public ListEx<RecordEvent> finalEventList
        {
            get { return mFinalEventList; }
        }

        /// <summary>
        /// A tick earlier than the previous event's is logged as an error and appended anyway, so
        /// the list can end up out of order.
        /// </summary>
        public void AddSrvEvent(RecordEvent re, bool debug=false)
        {
            if (mSrvEventList.Count > 0)
            {
                RecordEvent prev = mSrvEventList[mSrvEventList.Count - 1];

                if (prev.Tick > re.Tick)
                {
                    LogHelper.ErrorFormat("Exp9987731 Invalid re tick order. Pre '{0}, cur '{1}'.", prev, re);
                }
            }

            mSrvEventList.Add(re);
            if (debug)
                LogHelper.InfoFormat("Add srv event : '{0}', cur cnt {1}.", re.ToString(), mSrvEventList.Count);
        }

        /// <summary>
        /// Applies the same order check as AddSrvEvent, on the final list.
        /// </summary>
        public void AddFinalEvent(RecordEvent re, bool debug=false)
        {
            if (mFinalEventList.Count > 0)
            {
                RecordEvent prev = mFinalEventList[mFinalEventList.Count - 1];

                if (prev.Tick > re.Tick)
                {
                    LogHelper.ErrorFormat("Exp9987732 Invalid re tick order. Pre '{0}, cur '{1}'.", prev, re);
                }
            }

            mFinalEventList.Add(re);
        }

        public Dictionary<ulong, ViewerData> ViewerDic
        {
            get { return mViewerDic; }
        }

        private Dictionary<ulong, ViewerData> mViewerDic = new Dictionary<ulong, ViewerData>();

        /// <summary>
        /// Returns 0 after adding a new ViewerData, or 24500 with no change when the role id is
        /// already present.
        /// </summary>
        public int AddViewer(ulong viewer_role_id)
        {
            if (!mViewerDic.ContainsKey(viewer_role_id))
            {
                mViewerDic.Add(viewer_role_id, new ViewerData(viewer_role_id));
                return 0;
            }
            else
            {
                return 24500;
            }
        }

        /// <summary>
        /// Appends tick-bucket tail events to the final list for ticks after the last INPUT event,
        /// up to mLastSendSrvEventTick. Buckets are five ticks long and end where tick + 1 is a
        /// multiple of 5, that is at 4, 9 and 14. With a last input at tick 6 and a last sent
        /// server tick of 19, tails are added at 9, 14 and 19.
        /// </summary>
        public void MakeUpFinalInput()
        {
            int last_input = -1;
            for (int i = mFinalEventList.Count - 1; i >= 0; i--)
            {
                RecordEvent final_event = mFinalEventList[i];

                if ((ERecordEventType)final_event.GetEventType() == ERecordEventType.INPUT)
                {
                    last_input = final_event.Tick;
                    break;
                }
            }

            // A last sent tick that is not a bucket end is logged, and processing continues.
            if ((mLastSendSrvEventTick + 1) % 5 != 0)
            {
                LogHelper.ErrorFormat("Exp3839202 Invalid last-send-srv-event-index ! Last send srv tick {0}. board {1}, role {2}. "
                    , mLastSendSrvEventTick, boardIndex, RoleId);
            }

            // With no INPUT event, last_input stays -1 and the scan starts at tick 0.
            int start = last_input + 1;

            for (int i = start; i <= mLastSendSrvEventTick; i++)
            {
                if (i > 0 && (i + 1) % 5 == 0)
                {
                    if(LogicSingleton<DebugConfig>.Inst.EnterBattleLog)
                        LogHelper.InfoFormat("Make up re-tbi-taik : tick {0}, board {1}. role {2}, tick {3}", 
                            i, (short)boardIndex, RoleId, i);

                    RecordEventTickBucketTail re_tbi_taik = new RecordEventTickBucketTail(0, i, (short)boardIndex);
                    mFinalEventList.Add(re_tbi_taik);
                }
            }

            // Afterwards the final list counts as sent up to the server tick, and mLastSendFinalEI
            // points at its last element, or -1 if the list is still empty.
            mLastSendFinalEventTick = mLastSendSrvEventTick;
            mLastSendFinalEI = mFinalEventList.Count - 1;
        }

        /// <summary>
        /// Clears res_list, copies every final event, then appends only server events whose tick is
        /// later than the highest final tick. Final events up to tick 9 plus server events at 8, 10
        /// and 11 give the final events followed by 10 and 11. With no final events, every server
        /// event with tick 0 or more is added.
        /// </summary>
        public void GetMergedHistoryEventList(List<RecordEvent> res_list )
        {
            res_list.Clear();
            int max_last_frame_tick = -1;

            for (int i = 0;i<mFinalEventList.Count;i++)
            {
                RecordEvent re = mFinalEventList[i];
                res_list.Add(re);

                if (max_last_frame_tick < re.Tick)
                    max_last_frame_tick = re.Tick;
            }

            for (int i = 0; i < mSrvEventList.Count; i++)
            {
                RecordEvent re = mSrvEventList[i];
                if (re.Tick > max_last_frame_tick)
                {
                    res_list.Add(re);
                }
            }
        }
        #endregion // SE 信息

        #region 杂项

        /// <summary>
        /// Starts at -1 and records the most recent difficulty passed to SetDifficulty.
        /// </summary>
        private dfloat mLastDif = -dfloat.one;
        
        public void SetDifficulty(dfloat difficulty, long change_to_goal)
        {
            if (mLastDif != difficulty)
            {
                mLastDif = difficulty;
            }

            // Difficulty is sent as a truncated whole percentage, so 0.756 becomes 75. The event
            // is stamped with the arbiter's current tick and goes through AddSrvEvent, so the
            // tick-order check applies.
            int dif100 = (int)(difficulty * dfloat.f100);
            RecordEventChangeGameControlParam re = new RecordEventChangeGameControlParam(0, mArbiter.curTick, (short)boardIndex, dif100, change_to_goal);
            AddSrvEvent(re);
        }

        /// <summary>
        /// Public wait-time fields; the constructor sets both to 0 and mRunning to true.
        /// </summary>
        public long mWaitTimeMSCache;

        public long mWaitTimeMS;

        public bool mRunning;

        #endregion // 杂项
    }

    /// <summary>
    /// Keeps the role id of one viewer added through AddViewer.
    /// </summary>
    public class ViewerData
    {
        public ulong RoleId = 0;

        public ViewerData(ulong role_id)
        {
            RoleId = role_id;
        }
    }
}
