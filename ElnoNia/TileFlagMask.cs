/*
 * Bit flags describing a tile, plus combined masks for rules such as showing, building, working,
 * endpoints and spawning. No flag uses bits 5 or 6. not_to_show is forbid|beach = 1|128 = 129.
 * could_not_workable and could_not_endpoint hold the same bits,
 * forbid|has_building_collision|forbid_walk = 1|8|16 = 25.
 */
using CyroZa;

namespace ElnoNia
{
    public enum TileFlagMask
    {
        none = 0,
        forbid = 1,
        has_building = 1 << 1,
        // 有些 船坞 是陆地
        boat_land_mark = 1 << 2,
        // 有建筑占用碰撞块; 已占用碰撞块的 一般不能再创建碰撞块 （小兵小动物都可以碰撞;大兵遇到后另开道寻路 ）
        has_building_collision = 1 << 3,
        // 建筑建成后新产生的禁止单位通过的地块; 此时单位只要不碰撞到建筑都可以穿过去 所以"只"禁止通过;
        forbid_walk = 1 << 4,
        // 沙滩(木桩表示)
        beach = 1 << 7,
        // 无遮罩的禁区
        not_to_show = forbid | beach,
        // 不允许建筑[建筑之间的电网可以建筑]
        could_not_build = forbid | has_building | has_building_collision | beach,
        // 不可工作的禁区
        could_not_workable = forbid | has_building_collision | forbid_walk,
        // 不可出现终点的禁区
        could_not_endpoint = forbid | has_building_collision | forbid_walk,
        // 不可出生的禁区
        could_not_born = forbid | has_building | has_building_collision | forbid_walk,
    }
}
