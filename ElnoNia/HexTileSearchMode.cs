/*
 * Hex-tile search modes with explicit values; SearchMode reuses ArmyMoveToPoint's.
 */
namespace ElnoNia
{
    public enum HexTileSearchMode
    {
        Null = 0,
        ArmyMoveToPoint = 3,
        MoveToEdge = 7,
    }
}
