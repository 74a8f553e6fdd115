/*
 * Behaviour-tree precondition that passes while the board's LockHumanInput() returns false; its
 * context must be a CmpGameBoardAirBattle.
 */
namespace ElnoNia
{
    public class Precondition_InMakeUpStatus : AIBTPrecondition
    {
        private CmpGameBoardAirBattle mBoard;

        public Precondition_InMakeUpStatus(object context)
            : base(context)
        {
            mBoard = context as CmpGameBoardAirBattle;
        }

        public override bool Check()
        {
            return mBoard.LockHumanInput() == false;
        }
    }
}
