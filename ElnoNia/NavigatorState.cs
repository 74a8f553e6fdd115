/*
 * Navigator progress: idle, busy, finished, interrupted or failed states.
 */
using IntMath;
using CyroZa;

namespace ElnoNia
{
    public enum NavigatorState
    {
        Idle,
        Busy,
        Finish,
        Break, // 重新路径搜索;
        Fail, // 没有设计的 ErrorCode,
    }
}
