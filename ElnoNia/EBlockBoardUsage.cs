/*
 * What a block board serves as, stored as short: board or model.
 */
using IntMath;

namespace ElnoNia
{
    public enum EBlockBoardUsage : short
    {
        Null,
        GameBoard,
        Model,
    }
}
