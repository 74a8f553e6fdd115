/*
 * FSM state registered under the id "CreateBombs". It locks user input on the board as soon as it
 * is entered, and its CheckTransform accepts every target state.
 */
using CyroZa;
using IntMath;

namespace ElnoNia
{
	public class BoardStateCreateBombs : FSMState
	{
        public const string StateId = "CreateBombs";

        CmpGameBoardAirBattle mGB;
        long mCreateCDMS = 0;
        bool mReqExit;
        long mBeginDelayMS;
        long mCreateCount;
        long mExitCDMS = 0;
        long mDropFromOutsideCDMS;
        int mCreateCountMax;
        
        public BoardStateCreateBombs(FSMMachine control, CmpGameBoardAirBattle gb)
            : base(BoardStateCreateBombs.StateId, control, null)
        {
            mGB = gb;
        }

        public override bool CheckTransform(string des_state)
        {
            return true;
        }

        public override void Enter()
        {
            // Exit does not unlock input, so input stays locked until another state unlocks it,
            // such as Idle through TryCheckGameOver.
            mGB.SetLockUserInput(true);
        }

        public override void Exit()
        {
            
        }

        public override void Tick(long elapse_ms)
        {
        }
    }
}
