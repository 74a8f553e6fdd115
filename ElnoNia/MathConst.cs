using IntMath;
using VectorI2 = UnityEngine.Vector2Int;

namespace ElnoNia
{
    public static class MathConst
    {
        // A coordinate outside every map: pooled objects are parked there.
        public static readonly dfloat FARFARAWAY = 10000;
        public static readonly UnityEngine.Vector3 FarAwayPosForPool = new UnityEngine.Vector3(10000f, 0f, 0f);
        public static readonly VectorI2 INVALID_GRID = new VectorI2(-1, -1);
    }

    // Bit flags kept in an int.
    public static class MathUtils
    {
        public static bool flag_test(int flags, int mask) { return (flags & mask) != 0; }
        public static void flag_add(ref int flags, int mask) { flags |= mask; }
        public static void flag_remove(ref int flags, int mask) { flags &= ~mask; }
    }
}
