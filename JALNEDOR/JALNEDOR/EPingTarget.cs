/*
 * Selects which server a ping targets: the gate or the GS.
 */
using JALNEDOR.Base;

namespace JALNEDOR
{
    public enum EPingTarget
    {
        Null = 0,
        Gate = 1,
        GS = 2,
    }

}
