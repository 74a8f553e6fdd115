using IntMath;
using VectorI2 = UnityEngine.Vector2Int;

namespace ElnoNia
{
    public static class TileNavigator
    {
        // Moves are tested with a disc smaller than the unit's hit radius, so units slide past corners.
        public static readonly dfloat MOVE_TEST_SCALE = dfloat.f0_5;

        /// <summary>
        /// Walks the straight segment from -> to in steps of at most half a grid. At the first
        /// point that stands on a cell where no unit may walk (or, with test_radius, whose disc of
        /// the given radius reaches one) it returns false with block_pos set to the last free point.
        /// Cells outside the map count as blocked.
        /// </summary>
        public static bool DirectWalkTest(TileMap map, DVector2 from, DVector2 to, ref DVector2 block_pos, dfloat radius, bool test_radius)
        {
            int n = (int)(DVector2.Distance(from, to) / (map.tileSideLen * dfloat.f0_5)) + 1;
            DVector2 last = from;
            for (int i = 0; i <= n; i++)
            {
                DVector2 p = from + (to - from) * ((dfloat)i / n);
                if (IsBlocked(map, p.x, p.y) || (test_radius && (IsBlocked(map, p.x - radius, p.y) || IsBlocked(map, p.x + radius, p.y)
                    || IsBlocked(map, p.x, p.y - radius) || IsBlocked(map, p.x, p.y + radius))))
                {
                    block_pos = last;
                    return false;
                }
                last = p;
            }
            return true;
        }

        static bool IsBlocked(TileMap map, dfloat x, dfloat y)
        {
            VectorI2 g = map.World2Grid(x, y);
            return map.HasFlag(g.x, g.y, TileFlagMask.could_not_workable);
        }
    }
}
