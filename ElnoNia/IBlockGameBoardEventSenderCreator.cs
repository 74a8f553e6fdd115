/*
 * Factory building an event sender for a board mode and board.
 */
namespace ElnoNia
{
    public interface IBlockGameBoardEventSenderCreator
    {
        BlockGameBoardEventSender Create(EGameBoardMode board_mode, CmpGameBoardAirBattle cmp_board);
    }
}
