/*
 * Run state of an arbiter, stored as short: running, paused, ended.
 */
using IntMath;

namespace ElnoNia
{
    public enum EArbiterStatus : short
    {
        Null,
        Run,
        Pause,
        Ended,
    }
}
