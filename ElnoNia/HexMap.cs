/*
 * Maps between integer tile coordinates and world positions for a hex layout whose rows lie on a
 * fixed grid spacing and whose odd rows sit half a cell to the right. Grid2World and World2Grid
 * both measure from mMapBottomLeftCornerPos in steps of that spacing, and World2Grid removes the
 * same odd-row shift that Grid2World adds.
 */
using IntMath;
using JALNEDOR;
using CyroZa;
using VectorI2 = UnityEngine.Vector2Int;


/// <summary>
/// 六边形地图，奇数行横向偏移半个格子
/// </summary>
namespace ElnoNia
{
    public class HexMap : TileMap
    {
        public HexMap(TileMapMgr mgr, uint scene_cfgid, dfloat tile_side_len, ModifyFlagOnChangeTile modify_callback) : 
            base(mgr, scene_cfgid, tile_side_len, modify_callback)
        {

        }

        public override IntMath.DVector2 CalBorderSize()
        {
            // The extra half cell in width leaves room for the shifted odd rows.
            return new IntMath.DVector2(mGridSize.x * ((dfloat)MapSize.x + dfloat.f0_5), mGridSize.y * ((dfloat)MapSize.y + dfloat.f0_25));
        }

        public override IntMath.DVector2 CalGridSize()
        {
            return new IntMath.DVector2(BoardDefine.HexTile_R_SpaceX * mTileSideLen, BoardDefine.HexTile_R_SpaceY * mTileSideLen);
        }

        public override IntMath.DVector3 CalBottomLeftCornerPos()
        {
            //地图的大小等于 地块大小*地块数量
            var tileWidth = BoardDefine.HexTile_R_W * mTileSideLen;
            var tileHeight = BoardDefine.HexTile_R_H * mTileSideLen;
            // Map center minus half of tile count times spacing on each axis; z keeps the center's
            // height.
            var a = mMapCenterPos.x - dfloat.f0_5 * (dfloat)mXTileCount * mGridSize.x;
            var b = mMapCenterPos.y - dfloat.f0_5 * (dfloat)mYTileCount * mGridSize.y;
            return new IntMath.DVector3(a, b, mMapCenterPos.z);
        }

        public override IntMath.DVector3 Grid2World(int x, int y, dfloat worldHeight)
        {
            IntMath.DVector3 worldpos = IntMath.DVector3.zero;
            // Gives the middle of the cell: with corner x 0 and spacing 2, tile x 1 lands at 3 on
            // even rows and at 4 on odd rows.
            if (y % 2 == 0)
            {
                worldpos.x = mMapBottomLeftCornerPos.x + (dfloat)(x)* mGridSize.x + dfloat.f0_5 * mGridSize.x;
            }
            else
            {
                worldpos.x = mMapBottomLeftCornerPos.x + dfloat.f0_5 * mGridSize.x + (dfloat)(x) * mGridSize.x + dfloat.f0_5 * mGridSize.x;
            }

            worldpos.y = mMapBottomLeftCornerPos.y + (dfloat)y * GridSize.y + dfloat.f0_5 * GridSize.y;

            worldpos.z = worldHeight;

            return worldpos;
        }

        /// <summary>
        /// 根据世界坐标得到逻辑格子坐标
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public override VectorI2 World2Grid(dfloat x, dfloat y)
        {
            dfloat dy = y - mMapBottomLeftCornerPos.y;
            // The int cast truncates toward zero, so a negative offset is first moved down one
            // cell: with a cell height of 2, dy -0.5 becomes -2.5 and gives row -1.
            if (dy < (dfloat)0) dy -= GridSize.y;
            int yIndex = (int)(dy / mGridSize.y);                       //向下取整
            dfloat dx = dfloat.zero;
            // In C#, -1 % 2 is -1, not 0, so negative odd rows also take the shifted origin.
            if (yIndex % 2 == 0)
            {
                dx = x - mMapBottomLeftCornerPos.x;
            }
            else
            {
                dx = x - (mMapBottomLeftCornerPos.x + dfloat.f0_5 * mGridSize.x);
            }
            if (dx < (dfloat)0) dx -= GridSize.x;
            int xIndex = (int)(dx / mGridSize.x);
            VectorI2 result = new VectorI2(xIndex, yIndex);

            return result;
        }

        public override void WorkAfterLoadMapData()
        {
        }

        dfloat const_f0_125 = (dfloat)"0.125";
    }
}
