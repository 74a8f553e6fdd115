/*
 * Stages of an explosion: requested, result obtained, then done, after Null.
 */
using IntMath;

namespace ElnoNia
{
    public enum EBoomStage : int
    {
        Null,
        Req,
        GetResult,
        Done,
    }
}
