/*
 * Search modes; ArmyMoveToPoint takes HexTileSearchMode's value, 3.
 */
namespace ElnoNia
{
    public enum SearchMode
    {
        Null = 0,
        ArmyMoveToPoint = (int)HexTileSearchMode.ArmyMoveToPoint,
    }
}
