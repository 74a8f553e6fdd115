/*
 * Outcome of a game-tree expand step: failed or ok, Null default.
 */
using IntMath;

namespace ElnoNia
{
    public enum EGameTreeExpandWorkResult : int
    {
        Null,
        Failed,
        Ok,
    }
}
