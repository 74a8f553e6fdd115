/*
 * Idle board state that reads the run sub-status on each tick and steers the state machine from
 * it. A Shop sub-status sends the machine to the Shop state. A GameOver sub-status first runs
 * TryCheckGameOver, which asks the board for a result and locks or unlocks input. A non-win result
 * without give-up waits until the board reports that it is time and all work is done, then
 * switches the sub-status to Shop. A win moves to PlayWin, grants energy and enters CreateBombs;
 * with no result yet, the game-rule countdown ticks.
 */
using System.Collections.Generic;
using CyroZa;
using IntMath;
using VectorI2 = UnityEngine.Vector2Int;

namespace ElnoNia
{
	public class BoardStateIdle : FSMState
	{
        public const string StateId = "Idle";

        public const int ReactionTickBucket = 3;
        public const int TickBucket = 5;

        CmpGameBoardAirBattle mGB;
        long mRunTickCount = 0;
        long mCreateDropWorkCDMS = 0;

        List<List<DropInfo>> mDropGroupList = new 
            List<List<DropInfo>>();

        Dictionary<VectorI2, int> mXToOutsideDropCountDic = new 
            Dictionary<VectorI2, int>();

        HashSet<VectorI2> mDropDesSet = new 
            HashSet<VectorI2>();

        /// <summary>
        /// True once SetGotUserInput has been called since the last Enter, because Enter clears it.
        /// </summary>
        public bool gotUserInput { get { return mGotUserInput; } }
        
        long mElapsedMS_SinceLastDropGroup = 0;
        long mPromptCDMS;
        bool mGotUserInput;
        long mDropFromOutsideCDMS = 0;
        long mCheckDropCDMS;
        long mCheckReactionCDMS;
        long mTriggerBombForShowCDMS;

        public BoardStateIdle(FSMMachine control, CmpGameBoardAirBattle gb)
            : base(BoardStateIdle.StateId, control, null)
        {
            mGB = gb;
        }

        public override bool CheckTransform(string des_state)
        {
            return true;
        }
        
        public override void Enter()
		{
            // Per-visit state is cleared here so that input, the hit streak and the proposal from
            // an earlier visit do not carry over.
            mGotUserInput = false;
            mGB.ResetContinueHit();
            mGB.ClearPropose();

            //launch ready 
            mGB.Obj.View.OnLogicEvent((int)EGameEvent.BOARD_READY_STATE);
        }
        
        public override void Exit()
        {
            // Raises the same event as Enter, so view code receives BOARD_READY_STATE both on
            // entering and on leaving Idle.
            mGB.Obj.View.OnLogicEvent((int)EGameEvent.BOARD_READY_STATE);
        }

        public void SetGotUserInput() { mGotUserInput = true; }

		public override void Tick(long elapse_ms)
		{
		    ++mRunTickCount;
		
			//有极小可能CheckGameOver后,状态没有迁移到GameOver,然后OnMatchEnd强制迁移到Shop.暂定放在Idle中处理.
			if( EGameRunSubStatus.Shop == mGB.runSubStatus )
			{
				mGB.boardStateMgr.ChangeState(BoardStateShop.StateId);
			}
            else if (mGB.runSubStatus == EGameRunSubStatus.GameOver)
            {
                bool req_show_shop = false;
                TryCheckGameOver(ref req_show_shop);

                // Only a finished non-win result without give-up sets this flag. The switch also
                // waits until both board checks pass, and until then the rest of Tick still runs
                // on each tick.
                if (req_show_shop)
                {
                    if (mGB.ItIsTimeToExecuteGameOver() && mGB.IsAllWorkDone())
                    {
                        mGB.SetRunSubStatus(EGameRunSubStatus.Shop);
                        // Returning here leaves the actual state change to the next tick, whose
                        // Shop branch calls ChangeState.
                        return;
                    }
                }

                if (mGB.gameOver)
                {
                    if (mGB.myResult == EGameResultForPlayer.WIN)
                    {
                        //WIN
                        mGB.SetRunSubStatus(EGameRunSubStatus.PlayWin);
                        
                        CmpGameBoardAirBattle.ChangePlayerEnergy(1);

                        mGB.boardStateMgr.ChangeState(BoardStateCreateBombs.StateId);

                        mGB.Obj.View.OnLogicEvent((int)EGameEvent.BOARD_LEVEL_END_TICK, mGB.myResult);
                    }
                }
                else
                {
                    TickGameRule(elapse_ms);
                }

            }
        }

        private void TickGameRule(long elapse_ms)
        {
            // The countdown is lowered by the frame time on each call and is not clamped at zero.
            mDropFromOutsideCDMS -= elapse_ms;
        }
        

        public void TryCheckGameOver(ref bool req_show_shop)
        {
            EGameResultForPlayer result = EGameResultForPlayer.NULL;
            // A result is requested only while the board is not yet over, so a game that has
            // already ended is not checked again.
            if (!mGB.gameOver)
            {
                result = mGB.CheckGameOver();
                if(result != EGameResultForPlayer.NULL)
                {
                    if (mGB.giveUp || result == EGameResultForPlayer.WIN)
                    {
                        mGB.SetGameOverTick(mGB.curTick);

                        if (LogicSingleton<DebugConfig>.Inst.BoardLog)
                            LogHelper.InfoFormat("Board State Idle : Detected game over while {0}.   A   A   A   A   A   A   A   A", mGB.runSubStatus);
                    }
                    else
                    {
                        // Returning early skips the input lock update below, so the lock is left
                        // as it was.
                        req_show_shop= true;
                        return;
                    }
                }
            }
            
            // Input is locked once the game is over and unlocked otherwise, on every call that
            // reaches this point.
            if (mGB.gameOver)
            {
                mGB.SetLockUserInput(true);
            }
            else
            {
                mGB.SetLockUserInput(false);
            }
        }

		static int GetOutsideDropCount(VectorI2 g, Dictionary<VectorI2, int> outside_drop_count_dic)
		{
			int count = 0;
			// TryGetValue writes 0 when the grid is absent, so a grid that was never counted
			// returns 0.
			outside_drop_count_dic.TryGetValue(g, out count);
			return count;
        }

    }
}
