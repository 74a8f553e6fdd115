/*
 * Shop state: entering it locks user input, and on each tick it returns to Idle once the board
 * reports give-up.
 */
using CyroZa;
using IntMath;

namespace ElnoNia
{
    public class BoardStateShop : FSMState
    {
        public const string StateId = "Shop";

        CmpGameBoardAirBattle mGB;
        
        public BoardStateShop(FSMMachine control, CmpGameBoardAirBattle gb)
            : base(BoardStateShop.StateId, control, null)
        {
            mGB = gb;
        }
        
        public override bool CheckTransform(string des_state)
        {
            return true;
        }

        public override void Enter()
        {
            mGB.SetLockUserInput(true);
            
        }

        public override void Exit()
        {
            // Setting the sub-status to GameOver on leave keeps Idle's Tick from seeing Shop and
            // sending the machine straight back here.
            mGB.SetRunSubStatus(EGameRunSubStatus.GameOver);
        }

        public override void Tick(long elapse_ms)
        {
            if (mGB.giveUp)
                mGB.boardStateMgr.ChangeState(BoardStateIdle.StateId);
        }
    }

}
