/*
 * Defines how a board sends income requests, per-tick updates and record events. The local sender
 * pushes record events to the arbiter's receiver while human input is not locked. The dummy sender
 * ignores every call.
 */
using System;

namespace ElnoNia
{
    public abstract class BlockGameBoardEventSender
    {
        public abstract void ReqIncomePoint( long gold,long coupon );
        public abstract void Update(Int64 ElapseMSInput);

        public abstract void SendRecordEvent(RecordEvent re);
    }

    public class BlockGameBoardEventSenderLocal : BlockGameBoardEventSender
    {
        public BlockGameBoardEventSenderLocal( AirBattleArbiter local_arbiter, CmpGameRoom game_scene, CmpGameBoardAirBattle cmp_board )
        {
            mArbiter = local_arbiter;
            mCmpBlockGameScene = game_scene;
            mCmpBoard = cmp_board;
        }

        #region imp
        public override void ReqIncomePoint(long gold, long coupon)
        {
            
        }

        /// <summary>
        /// The event is dropped whenever the board reports that human input is locked.
        /// </summary>
        public override void SendRecordEvent(RecordEvent re)
        {
            if( !mCmpBoard.LockHumanInput() )
                mArbiter.eventReceiver.Push(re);
        }

        public override void Update(Int64 ElapseMSInput)
        {
            
        }
        #endregion

        AirBattleArbiter mArbiter;
        CmpGameRoom mCmpBlockGameScene;
        CmpGameBoardAirBattle mCmpBoard;
    }


    public class BlockGameBoardEventSenderDummy : BlockGameBoardEventSender
    {
        #region imp
        public override void ReqIncomePoint(long gold, long coupon)
        {

        }

        public override void SendRecordEvent(RecordEvent re)
        {

        }

        public override void Update(Int64 ElapseMSInput)
        {

        }
        #endregion 
    }
}
