/*
 * Board element arrangement entry points; both methods return 0 without reading or changing the
 * board.
 */
namespace ElnoNia
{
    /// <summary>
    ///	方块重新排列
    /// </summary>
    public class EleArrange
    {
        public int InitBoardEle(CmpGameBoardAirBattle board)
        {
            return 0;
        }

        public int RearrangeBoardEle(CmpGameBoardAirBattle board) {

            return 0;
        }
    }
}
