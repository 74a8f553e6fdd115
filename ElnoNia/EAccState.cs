/*
 * Acceleration phase of a move: none, speeding up, slowing, stopped.
 */
using IntMath;

namespace ElnoNia
{
    public enum EAccState
    {
        Null,
        SpeedUp,
        SpeedDown,
        Stopped,
    }
}
