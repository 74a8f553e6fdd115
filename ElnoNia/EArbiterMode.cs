/*
 * Mode an arbiter runs in, stored as short: battle or view-only.
 */
using IntMath;

namespace ElnoNia
{
    public enum EArbiterMode : short
    {
        Null,
        Battle,
        JustView,
    }
}
