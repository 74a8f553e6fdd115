/*
 * Tile enums. EWangEdge is a byte flag set for ground and path edges. ETile is a tile kind, and
 * ETileOrientation is square or hex.
 */
using System;

using IntMath;
using CyroZa;

namespace ElnoNia
{
    [Flags]
    public enum EWangEdge : byte
    {
        Ground = 1 << 0,
        Path = 1 << 1,
    }

    public enum ETile : ushort
    {
        Null,
        Block,
        Tile,
    }

    public enum ETileOrientation
    {
        Null,
        Square,
        Hex,
    }
}
