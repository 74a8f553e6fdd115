/// <summary>
/// Five color tiers, numbered from COLOR_BULUE at 0 up to COLOR_GOLD at 4.
/// </summary>
internal enum COLOR_LEVEL
{
    COLOR_BULUE,
    COLOR_PURPLE,
    COLOR_ORANGE,
    COLOR_RED,
    COLOR_GOLD,
}
