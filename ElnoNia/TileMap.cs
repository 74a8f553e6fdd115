/*
 * Holds one tile map read from TMX XML text: a row-major array of tile ids, a parallel array of
 * integer flags, the tileset references and the map objects. LoadTMX reads the size, the tilesets,
 * the single tile layer (flipped so row 0 is the bottom) and, on request, the "Obj" object group.
 * Every tile write goes through SetTile, which calls the constructor's callback so the caller can
 * set flags per cell. SetMapCenterPos fixes the world-space corners that Grid2World and World2Grid
 * depend on, so it runs once size and grid size are known and again whenever the width changes.
 * The flag methods set, add or remove bit masks on single cells or rectangles of cells, for
 * example a building's footprint, and treat cells outside the map as a caller-chosen default.
 */
using IntMath;
using ElnoNia;
using CyroZa;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using VectorI2 = UnityEngine.Vector2Int;

namespace ElnoNia
{
    /// <summary>
    /// TMX地图数据，包括Tile和ObjectGroup。包含地图的
    /// 地图x，z轴是三维x，z ； y轴是 三维的-z轴。
    /// </summary>
    public class TileMap
    {
        /// <summary>
        /// Called from SetTile after every tile write, including each cell of a loaded layer and of
        /// an expanded map, with the grid coordinates and the new tile id. It is the only place
        /// where flags can follow tile contents during a load.
        /// </summary>
        public delegate void ModifyFlagOnChangeTile(TileMap map, int xi, int yi, ushort tile);

        public const string TileSetName_Scene = "Scene";
        public const string TileSetName_Obj = "Obj";

        public const string LayerName_Ground = "Ground";
        public const string ObjectGroupName_Obj = "Obj";

        public enum LayerType
        {
            Ground = 0,
        }

        /// <summary>
        /// Default tile side length in world units; it is used until the constructor replaces it.
        /// </summary>
        public readonly static dfloat PrefabTileSideLen = dfloat.f1;
        /// <summary>
        /// Sentinel for "no grid cell"; (-1, -1) fails every in-map test below.
        /// </summary>
        public readonly static VectorI2 INVALID_GRID = new VectorI2(-1, -1);
        /// <summary>
        /// 节点在tileMap编辑界面显示的绝对像素长宽，地块绝对像素长宽，
        /// </summary>
        protected int mTilePixelWidth;
        protected int mTilePixelHeight;

        /// <summary>
        /// Invoked without a null check in SetTile, so a map that loads or expands tiles needs a
        /// non-null callback.
        /// </summary>
        protected ModifyFlagOnChangeTile mModifyFlagOnChangeTile;
        protected TileMapMgr mMgr = null;
        protected uint mSceneCfgId = 0;
        /// <summary>
        /// World side length of one cell; CalGridSize, CalBorderSize and CalBottomLeftCornerPos all
        /// derive from it.
        /// </summary>
        protected dfloat mTileSideLen = PrefabTileSideLen;
        /// <summary>
        /// World size of one cell, filled by CalGridSize during LoadTMX; until then it is (0, 0),
        /// and World2Grid divides by it.
        /// </summary>
        protected DVector2 mGridSize = new DVector2(0, 0);
        //Map tmx root path : TileMapMgr.RootPath +Path.DirectorySeparatorChar+.PackageName
        protected string mMapPath = "";
        //Map name : 
        protected string mMapName = "";

        /// <summary>
        /// Rectangle from the bottom-left to the top-right world corner, rebuilt by every
        /// SetMapCenterPos call.
        /// </summary>
        protected CyroZa.DRect mValidRect;
        /// <summary>
        /// One list of local edge sample points per side of a cell, built in the constructor and
        /// handed out by GetWangEdgePointsOffset.
        /// </summary>
        protected List<DVector2>[] mWangeEdgePointList = new List<DVector2>[4];

        public int TilePixelWidth { get { return mTilePixelWidth; } }
        public int TilePixelHeight { get { return mTilePixelHeight; } }
        public const string Orientation_orthogonal = "orthogonal";
        public const string Orientation_hexagonal = "hexagonal";

        /// <summary>
        /// Shared by all maps; GetVarType fills it on its first call.
        /// </summary>
        public static Dictionary<string, VarType> mStrTypeDic = new Dictionary<string, VarType>();

        //Map tiles size.
        protected int mXTileCount = 0;
        protected int mYTileCount = 0;
        protected List<TileSetRef> mTileSetRefList = new List<TileSetRef>();
        //地表的tileset
        protected TileSetRef mSceneTSR = null;
        protected TileSetRef mObjTSR = null;
        ETileOrientation mTileOrientation = ETileOrientation.Null;
        /// <summary>
        /// Tile ids, indexed zi * mXTileCount + xi; 0 marks an empty cell and ids are global, so
        /// they are matched against each TileSetRef's FirstGid range.
        /// </summary>
        ushort[] mTiles = new ushort[0];
        /// <summary>
        /// Flag bits per cell, same indexing and length as mTiles; every reallocation zeroes them.
        /// </summary>
        int[] mFlags = new int[0];

        /// <summary>
        /// 世界坐标系的地图离中心。
        /// </summary>
        protected DVector3 mMapCenterPos = DVector3.zero;
        protected DVector3 mMapBottomLeftCornerPos = DVector3.zero;
        protected DVector3 mMapTopRightCornerPos = DVector3.zero;

        /// <summary>
        /// Map obj data.
        /// </summary>
        protected List<MapObject> mMapObjDataList = new List<MapObject>();

        public ETileOrientation mapTileType { get { return mTileOrientation; } }
        public dfloat tileSideLen { get { return mTileSideLen; } }
        public VectorI2 sizeByGrid { get { return new VectorI2(mXTileCount, mYTileCount); } }
        public VectorI2 MapSize { get { return new VectorI2(mXTileCount, mYTileCount); } }
        public DVector2 GridSize { get { return mGridSize; } }

        public uint scene_cfgid { get { return mSceneCfgId; } }
        /// <summary>
        /// 世界坐标系的地图离中心。
        /// </summary>
        public DVector3 mapCenterPos { get { return mMapCenterPos; } }
        /// <summary>
        /// Center of cell (0, 0), half a grid in from MapBottomLeftCornerPos, at the map center's
        /// height.
        /// </summary>
        public DVector3 mapBottomLeftPos { get { return this.Grid2World(0, 0, this.mMapCenterPos.z); } }
        public List<MapObject> MapObjDataList { get { return mMapObjDataList; } }

        public string MapName { get { return mMapName; } }
        public int XTileCount { get { return mXTileCount; } }
        /// <summary>
        /// Returns the map's y tile count; map y corresponds to the 3D z axis.
        /// </summary>
        public int ZTileCount { get { return mYTileCount; } }
        public TileSetRef sceneTSR { get { return mSceneTSR; } }
        public TileSetRef objTSR { get { return mObjTSR; } }

        public DVector3 MapBottomLeftCornerPos { get { return mMapBottomLeftCornerPos; } }
        public DVector3 MapTopRightCornerPos { get { return mMapTopRightCornerPos; } }

        public DVector2 MapRectSize
        {
            get
            {
                // Width and height of the map in world units, taken from the two corners; after a
                // load this is the tile count times GridSize on each axis.
                return new DVector2((this.mMapTopRightCornerPos - this.mMapBottomLeftCornerPos).x, (this.mMapTopRightCornerPos - this.mMapBottomLeftCornerPos).y);
            }
        }

        /// <summary>
        /// 地址有效的矩形：底部坐下角世界坐标，右上角世界坐标
        /// </summary>
        public DRect ValidRect { get { return mValidRect; } }

        /// <summary>
        /// Stores the manager, scene id, side length and tile callback, and precomputes the edge
        /// sample points; the map holds no tiles until LoadTMX runs.
        /// </summary>
        public TileMap(TileMapMgr Mgr, uint scene_cfgid, dfloat tile_side_len, ModifyFlagOnChangeTile modify_callback)
        {
            this.mMgr = Mgr;
            this.mSceneCfgId = scene_cfgid;
            mModifyFlagOnChangeTile = modify_callback;
            this.mTileSideLen = tile_side_len;

            // Five samples per side, spaced one fifth of the side apart.
            var widthDeep = mTileSideLen / 5;//获取宽高深度
            for (int i = 0; i < 4; i++)//循环4边
            {
                // For each side direction, basis is a corner of that side and tangent runs along
                // it, so the samples walk from that corner. Example with side 1 and a direction
                // where f.y is 1: basis (-0.5, 0.5), tangent (1, 0), points at x -0.5, -0.3, -0.1,
                // 0.1, 0.3, all at y 0.5.
                var f = TileSet.WangEdgeDir[i];
                DVector2 basis = DVector2.zero;//基础偏移量，指边中点的偏移
                DVector2 tangent = DVector2.zero;//切线偏移，指边偏移

                if (f.y != 0)
                {
                    basis = new DVector2(mTileSideLen * dfloat.f0_5 * dfloat.negativeOne, mTileSideLen * dfloat.f0_5 * f.y);
                    tangent = new DVector2(1, 0);
                }
                else if (f.x != 0)
                {
                    basis = new DVector2(mTileSideLen * dfloat.f0_5 * f.x, mTileSideLen * dfloat.f0_5 * dfloat.negativeOne);
                    tangent = new DVector2(0, 1);
                }

                mWangeEdgePointList[i] = new List<DVector2>();
                for (int j = 0; j < 5; j++)
                {
                    var p = basis + tangent * (j * widthDeep);//指一边的点偏移量
                    mWangeEdgePointList[i].Add(p);
                }
            }
        }

        /// <summary>
        /// Widens the map to 2 * oldWidth + 1 columns: the old columns stay on the left, column
        /// oldWidth is set to tile 0, and the old columns repeat on the right in the same order.
        /// Example with old width 3: new width 7, columns 0-2 take old 0-2, column 3 is empty,
        /// columns 4-6 take old 0-2 again. Height is unchanged, flags are reset to zero before
        /// SetTile's callback runs, the map is recentred at the origin, and each object gets a copy
        /// shifted into the right half. Always returns 0.
        /// </summary>
        public int ExpandAndMirrorVertical()
        {
            ushort[] oldTiles = this.mTiles;
            int[] oldFlags = this.mFlags;

            VectorI2 old_size = this.sizeByGrid;

            var oldObjDatas = this.mMapObjDataList;

            this.mXTileCount = 2 * old_size.x + 1;

            // Both arrays are replaced, so flags set before the call are lost.
            mTiles = new ushort[this.mXTileCount * this.mYTileCount];
            mFlags = new int[this.mXTileCount * this.mYTileCount];

            var middle_old_x = old_size.x;

            for (int xi = 0; xi < mXTileCount; xi++)
            {
                for (int zi = 0; zi < mYTileCount; zi++)
                {
                    //   x < midx,  old_x = x
                    //   x > midx,  old_x = x-(oldx+1)
                    //   x == midx, empty tile

                    int old_x = -1;
                    int old_zj = zi;
                    if (xi == middle_old_x)
                    {
                    }
                    else if (xi < middle_old_x)
                    {
                        old_x = xi;
                    }
                    else if (xi > middle_old_x)
                    {
                        // Right-half column: subtracting oldWidth + 1 skips the empty middle
                        // column, so xi 4 maps to old 0 when the old width is 3.
                        old_x = xi - (middle_old_x + 1);
                    }

                    try
                    {
                        if (old_x < 0)
                        {
                            this.SetTile(xi, zi, 0);
                        }
                        else
                        {
                            // Index into the old array uses the old width as stride, since
                            // oldTiles is still laid out with it.
                            int oldIndex = old_zj * old_size.x + old_x;
                            var tile = oldTiles[oldIndex];
                            SetTile(xi, zi, tile);
                        }
                    }
                    catch (Exception exp)
                    {
                        // A failed cell is logged and skipped, so the loop continues with the
                        // remaining cells.
                        LogHelper.Error(exp.ToString());
                        LogHelper.ErrorFormat("Exp3829004 old {0} - {1}, map size {2}; cur xy {3} - {4}, map size {5}.",
                            old_x, old_zj, old_size, xi, zi, this.sizeByGrid);
                    }
                }
            }

            // Corners must be recomputed because the width changed; this also resets the center to
            // the origin.
            this.SetMapCenterPos(DVector3.zero);

            //Copy oldObjDataList
            var clonedObjDatas = new List<MapObject>();
            // Iterating a copy keeps the clones added to mMapObjDataList from being visited by
            // this loop.
            clonedObjDatas.AddRange(mMapObjDataList);
            //expand map data.
            for (int i = 0; i < clonedObjDatas.Count; i++)
            {
                var mo = clonedObjDatas[i];
                var cloneMo = mo.Clone();
                // Shifts the clone by oldWidth + 1 columns, the same offset as its copied tiles.
                // Example: an object at column 1 on a width-3 map gets a clone at column 5.
                cloneMo.TileXi = middle_old_x + 1 + mo.TileXi;
                cloneMo.IsMirrored = true;
                mMapObjDataList.Add(cloneMo);
            }

            return 0;
        }

        /// <summary>
        /// Row-major index of a cell, or -1 for any coordinate outside the map. Example on a
        /// 10-wide map: (3, 2) gives 2 * 10 + 3 = 23.
        /// </summary>
        public int GetTileIndex(int xi, int zi)
        {
            if (!(xi >= 0 && zi >= 0 && xi < mXTileCount) || !(zi < mYTileCount))
                return -1;

            int index = zi * mXTileCount + xi;
            return index;
        }

        /// <summary>
        /// Returns 0 (empty) for cells outside the map, so off-map reads need no separate check.
        /// </summary>
        public ushort GetTile(VectorI2 g)
        {
            int index = this.GetTileIndex(g.x, g.y);
            if (index < 0 || index >= mTiles.Length)
                return 0;

            return this.mTiles[index];
        }

        public ushort GetTile(int xi, int zi)
        {
            int index = this.GetTileIndex(xi, zi);
            if (index < 0 || index >= mTiles.Length)
                return 0;

            return this.mTiles[index];
        }

        /// <summary>
        /// xi, zi与tileset 的差值.
        /// </summary>
        /// <param name="xi"></param>
        /// <param name="zi"></param>
        /// <returns></returns>
        public int GetTileIndexInTileSet(int xi, int zi)
        {
            int index = this.GetTileIndex(xi, zi);
            if (index < 0 || index >= mTiles.Length)
                return -1;

            var tv = this.mTiles[index];
            for(int i = 0; i< mTileSetRefList.Count;i++)
            {
                var tsRef = this.mTileSetRefList[i];
                if (tv < tsRef.FirstGid || tv > tsRef.MaxGid)
                    continue;

                return tv - tsRef.FirstGid;
            }

            return 0;
        }

        /// <summary>
        /// Looks the cell's tile up in the scene tileset only; it returns null when the map has no
        /// tileset named "Scene".
        /// </summary>
        public TileStaticData GetTileStaticData(int xi, int yi)
        {
            var tsr = this.sceneTSR;
            if (tsr == null)
                return null;

            var tv = this.GetTile(xi, yi);
            // Tile ids are global, so the scene tileset's FirstGid is subtracted to get its local
            // id.
            var tileId = (ushort)(tv - tsr.FirstGid);
            var data = tsr.TS.GetTileStaticData(tileId);
            return data;
        }

        /// <summary>
        /// Linear search by tileset name; returns the first match, or null when none matches.
        /// </summary>
        public TileSetRef GetTileSetRef(string Name)
        {
            for (int i = 0; i < this.mTileSetRefList.Count; i++)
            {
                if (Name == mTileSetRefList[i].TS.Name)
                    return mTileSetRefList[i];
            }

            return null;
        }

        /// <summary>
        /// Inverse of GetTileIndex for in-range indices. Example on a 10-wide map: index 23 gives
        /// xi 3, zi 2.
        /// </summary>
        public void GetTileXZByIndex(int tile_index, out int xi, out int zi)
        {
            xi = tile_index % mXTileCount;
            zi = tile_index / mXTileCount;
        }

        /// <summary>
        /// 设置地图中心位置。并设置折合的四个角。
        /// </summary>
        /// <param name="pos"></param>
        public void SetMapCenterPos(DVector3 pos)
        {
            // Order matters: the top-right corner and the valid rectangle are built from the
            // bottom-left corner computed just before.
            mMapCenterPos = pos;
            mMapBottomLeftCornerPos = CalBottomLeftCornerPos();
            mMapTopRightCornerPos = new DVector3(
                mMapBottomLeftCornerPos.x + MapSize.x * GridSize.x,
                mMapBottomLeftCornerPos.y + MapSize.y * GridSize.y,
                mMapCenterPos.z);

            mValidRect = new DRect(mMapBottomLeftCornerPos, mMapTopRightCornerPos);
        }

        /// <summary>
        /// Same row-major layout as GetTileIndex, but without any range check.
        /// </summary>
        public static int GetGridIndex(int grid_x, int grid_y, int map_size_x)
        {
            return grid_x + grid_y * map_size_x;
        }

        public int GetGridIndex(int grid_x, int grid_y)
        {
            return GetGridIndex(grid_x, grid_y, this.XTileCount);
        }

        #region Parse & Load

        /// <summary>
        /// Parse tmx root element,  check its type only.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="tmx_name"></param>
        /// <returns></returns>
        public static ETileOrientation ParseTileOrientation(ILogicRunEnvironment env, string path, string tmx_name)
        {
            // Reads just the root's orientation attribute and skips tiles, tilesets and objects;
            // empty text gives Null.
            string xml_text  = env.GetTextData( tmx_name, path);
            if (xml_text.Length == 0)
                return ETileOrientation.Null;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml_text);

            XmlElement map_ele = (XmlElement)doc.SelectSingleNode("/map");
            string orientation = map_ele.GetAttribute("orientation");
            return ParseOrientation(orientation);
        }

        /// <summary>
        /// 加载tmx文件。
        /// </summary>
        /// <param name="env"></param>
        /// <param name="path"></param>
        /// <param name="tmx_name"></param>
        /// <param name="LoadObject"></param>
        /// <returns></returns>
        public int LoadTMX(ILogicRunEnvironment env, string path, string tmx_name, bool LoadObject = false)
        {
            mMapPath = path;

            string xml_text = env.GetTextData(tmx_name, path);
            if (xml_text.Length == 0)
                return (int)EResultCode.Exp390021_Xml_data_is_empty;

            LogHelper.InfoFormat("Load tmx start. Xml data len {0}. -----------------------------", xml_text.Length);

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml_text);

            //root element
            XmlElement map_ele = (XmlElement)doc.SelectSingleNode("/map");
            // TMX width and height are in tiles, and tilewidth/tileheight in pixels; the pixel
            // sizes are used only to turn object pixel positions into cells.
            mXTileCount = int.Parse(map_ele.GetAttribute("width"));
            mYTileCount = int.Parse(map_ele.GetAttribute("height"));
            mTilePixelWidth = int.Parse(map_ele.GetAttribute("tilewidth"));
            mTilePixelHeight = int.Parse(map_ele.GetAttribute("tileheight"));
            // Fresh zeroed arrays sized from the new tile counts; any previous tiles and flags are
            // dropped.
            mTiles = new ushort[this.mXTileCount * this.mYTileCount];
            mFlags = new int[this.mXTileCount * this.mYTileCount];

            var orientation = map_ele.GetAttribute("orientation");
            mTileOrientation = ParseOrientation(orientation);

            //Load tilesets.
            try
            {
                mTileSetRefList.Clear();
                XmlNodeList elemList = doc.SelectNodes("/map/tileset");
                for (int i = 0; i < elemList.Count; i++)
                {
                    XmlElement item = (XmlElement)elemList[i];
                    int gid = int.Parse(item.GetAttribute("firstgid"));
                    string source = item.GetAttribute("source");
                    // Tilesets come from the manager by their TMX source attribute; the one named
                    // "Scene" becomes sceneTSR and the one named "Obj" becomes objTSR.
                    var ts = mMgr.GetTileSet(source);
                    var tsr = new TileSetRef(gid, ts);

                    mTileSetRefList.Add(tsr);
                    if (ts.Name == TileSetName_Scene)
                        mSceneTSR = tsr;
                    else if (ts.Name == TileSetName_Obj)
                        mObjTSR = tsr;
                }

                // Sorting by FirstGid gives GetTileIndexInTileSet its sets in ascending id order.
                mTileSetRefList.Sort((a, b) =>
                {
                    return a.FirstGid - b.FirstGid;
                });
            }
            catch (Exception exp)
            {
                LogHelper.ErrorFormat("Exp10158 Parse tsx fail! Tmx:{0},  err:{1}", tmx_name, exp.Message);
                return (int)EResultCode.Exp10158_Parse_tsx_fail;
            }

            // Grid size must exist before SetMapCenterPos, whose top-right corner is built from
            // GridSize.
            mGridSize = CalGridSize();
            this.SetMapCenterPos(DVector3.zero);
            this.WorkAfterLoadMapData();

            try
            {
                XmlNodeList elemList = doc.SelectNodes("/map/layer");
                //Layer.
                var nor_node_count = 0;
                // Only one tile layer is allowed; a second throws, and the catch below turns that
                // into the layer error code.
                if (elemList.Count > 1)
                {
                    throw new Exception("Exp836182 Multi layer exist! txm:" + tmx_name);
                }

                for (int i = 0; i < elemList.Count; i++)
                {
                    XmlElement item = (XmlElement)elemList[i];
                    LoadTMX_Layer(item, LayerType.Ground);

                    nor_node_count++;
                    if (nor_node_count > 0)
                    {
                        break;
                    }
                }
            }
            catch (Exception exp)
            {
                LogHelper.ErrorFormat("Exp10177 Load terrain layer fail! Tmx:{0},  err:{1}", tmx_name, exp.Message);
                return (int)EResultCode.Exp10177_Load_terrain_layer_fail;
            }

            try
            {
                XmlNodeList objGrpList = doc.SelectNodes("/map/objectgroup");
                for (int i = 0; i < objGrpList.Count; i++)
                {
                    XmlElement item = (XmlElement)objGrpList[i];
                    string name = item.GetAttribute("name");
                    // Object groups are read only when LoadObject is true and the group is named
                    // "Obj"; all other groups are skipped.
                    if (name == ObjectGroupName_Obj&& LoadObject==true)
                    {
                        LoadTMX_Object(item);
                    }
                };
            }
            catch (Exception exp)
            {
                LogHelper.ErrorFormat("Exp10209 Load widget fail! Tmx:{0},  err:{1}", tmx_name, exp.Message);
                return (int)EResultCode.Exp10209_Load_widget_fail;
            }

            LogHelper.InfoFormat("Load tmx ok. File:{0} -  -  -  -  -  -  -  -  -  -  -  -  ", tmx_name);
            return 0;
        }

        /// <summary>
        /// Decodes an uncompressed base64 layer of 4-byte little-endian gids and writes it into the
        /// tiles with row 0 at the bottom. Any other encoding, any compression, or a byte count
        /// other than width * height * 4 throws.
        /// </summary>
        private void LoadTMX_Layer(XmlElement eleLayer, LayerType layer_type)
        {
            XmlElement eleData = (XmlElement)eleLayer.SelectSingleNode("data");
            if ("base64" != eleData.GetAttribute("encoding"))
                throw new Exception("Exp35567 encoding is not base64!");

            if (eleData.HasAttribute("compression"))
                throw new Exception("Exp35674 Data has compression!");

            uint width = System.Convert.ToUInt32(eleLayer.Attributes["width"].Value);
            uint height = System.Convert.ToUInt32(eleLayer.Attributes["height"].Value);

            byte[] bytesInfoList = System.Convert.FromBase64String(eleData.InnerText);
            LogHelper.InfoFormat("Load tmx layer : size {0} x {1}, byte x {2}.", width, height, bytesInfoList.Length);

            if (width * height * 4 != (uint)bytesInfoList.GetLength(0))
            {
                throw new Exception(string.Format("Exp358573 Data length {0} is invalid! It should be {1}.", bytesInfoList.GetLength(0), width * height * 4));
            }

            List<ushort> data_tile_list = new List<ushort>();
            for (int byteIndex = 0; byteIndex < bytesInfoList.GetLength(0);)
            {
                // Assembles one little-endian 32-bit gid from four bytes.
                int gid = bytesInfoList[byteIndex]
                    | bytesInfoList[byteIndex + 1] << 8
                    | bytesInfoList[byteIndex + 2] << 16
                    | bytesInfoList[byteIndex + 3] << 24;
                byteIndex += 4;

                // Tiles are stored as ushort, so a gid above 65535 is logged and replaced by 0.
                if (gid > 65535)
                {
                    LogHelper.ErrorFormat("Exp39872 Read invalid gid {0}, set it to 0. Tmx file : {1}. ", gid, this.mMapPath);
                    gid = 0;
                }
                data_tile_list.Add((ushort)gid);
            }

            // load to ground layer. Y flip.
            for (int xi = 0; xi < width; xi++)
            {
                for (int yi = 0; yi < height; yi++)
                {
                    int file_xi = xi;
                    // TMX rows run top to bottom; map row yi reads file row mYTileCount - 1 - yi.
                    // Example with 4 rows: yi 0 reads file row 3.
                    int file_yi = mYTileCount - 1 - yi;

                    int list_i = file_yi * (int)width + file_xi;
                    var tv = data_tile_list[list_i];

                    SetTile(xi, yi, tv);
                }
            }

            data_tile_list.Clear();
        }
        
        /// <summary>
        /// Writes one tile and then calls the change callback with the same coordinates.
        /// Coordinates outside the map give index -1, so the array write throws.
        /// </summary>
        void SetTile(int xi, int yi, ushort tv)
        {
            int index = GetTileIndex(xi, yi);
            mTiles[index] = tv;
            mModifyFlagOnChangeTile(this, xi, yi, tv);
        }

        private void LoadTMX_Widget(XmlElement eleGroup)
        {
        }

        /// <summary>
        /// Builds a MapObject for each object element, turning its pixel position into a cell and
        /// reading its typed properties into the object's DV variables.
        /// </summary>
        private void LoadTMX_Object(XmlElement eleGroup)
        {
            XmlNodeList objList = eleGroup.SelectNodes("object");
            for (int i = 0; i < objList.Count; i++)
            {
                XmlElement item = (XmlElement)objList[i];
                int id = int.Parse(item.GetAttribute("id"));
                string name = item.GetAttribute("name");
                string type = item.GetAttribute("type");
                int gid = int.Parse(item.GetAttribute("gid"));

                //+ TilePixelWidth / 2 折算到格子中心
                int x = int.Parse(item.GetAttribute("x")) + TilePixelWidth / 2;
                int xi = x / TilePixelWidth;

                //像素的y轴向下， 需要flip y
                int y = int.Parse(item.GetAttribute("y")) - TilePixelHeight / 2;
                int yi = mYTileCount - 1 - y / TilePixelHeight;

                LogHelper.InfoFormat("Read object '{0}', '{1}', gid {2}, tile-index {3},{4} , world pos {5}.",
                    name, type, gid, xi, yi, this.Grid2World(xi, yi, 0));

                MapObject obj = new MapObject(id, name, type, gid, xi, yi);

                //Load property.
                var proNode = item.SelectSingleNode("properties");
                if (proNode != null)
                {
                    XmlNodeList xmlNodes = proNode.SelectNodes("property");
                    for (int pi = 0; pi < xmlNodes.Count; pi++)
                    {
                        XmlElement proItem = xmlNodes[pi] as XmlElement;
                        string vName = proItem.GetAttribute("name");
                        string vType = proItem.GetAttribute("type");
                        string vStr = proItem.GetAttribute("value");
                        XVar val = LoadProperty(vName, vType, vStr);
                        obj.DV.VarSetValue(vName, val);
                        LogHelper.InfoFormat("Read object property : '{0}', '{1}',", vName, val );
                    }
                }

                mMapObjDataList.Add(obj);
            }
        }

        /// <summary>
        /// Maps a TMX property type string to VarType. The empty string maps to Str, so a property
        /// with no type attribute (GetAttribute returns "" then) reads as a string. Unknown types
        /// give Null.
        /// </summary>
        public static VarType GetVarType(string type_str)
        {
            if(mStrTypeDic.Count==0)
            {
                mStrTypeDic.Add("int", VarType.Int);
                mStrTypeDic.Add("float", VarType.Float);
                mStrTypeDic.Add("", VarType.Str);
                mStrTypeDic.Add("string", VarType.Str);
            }

            if (mStrTypeDic.ContainsKey(type_str))
                return mStrTypeDic[type_str];
            else
                return VarType.Null;
        }

        /// <summary>
        /// Parses the value text by its type; int uses int.Parse, which throws on bad text, and an
        /// unknown type returns null.
        /// </summary>
        public static XVar LoadProperty(string name, string type, string v_str)
        {
            switch (GetVarType(type))
            {
                case VarType.Int: return new XVar(int.Parse(v_str));
                case VarType.Float: return new XVar((dfloat)v_str);
                case VarType.Str: return new XVar(v_str);
            }

            return null;
        }

        /// <summary>
        /// 建筑置中情况下
        /// 获取建筑的左下角格子坐标
        /// center_pos 建筑中心世界坐标
        /// carpet_size 建筑长宽
        /// </summary>
        public VectorI2 GetCarpetBottomLeftGrid(DVector3 center_pos, VectorI2 carpet_size)
        {
            //leftUpPos是建筑的左下角
            if (carpet_size.x < 1 || carpet_size.y < 1)
            {
                return this.World2Grid(center_pos);
            }
            else
            {
                dfloat xHalfLen = ((dfloat)(carpet_size.x - 1)) * this.GridSize.x * dfloat.f0_5;
                dfloat yHalfLen = ((dfloat)(carpet_size.y - 1)) * this.GridSize.y * dfloat.f0_5;
                center_pos.x -= (xHalfLen);
                center_pos.y -= (yHalfLen);
                return this.World2Grid(center_pos);
            }
        }

        /// <summary>Grid坐标转世界坐标</summary>
        /// <param name="xi">格子x坐标</param>
        /// <param name="yi">格子y坐标</param>
        public DVector2 Grid2WorldV2(int xi, int yi)
        {
            return Grid2WorldV2(new VectorI2(xi, yi));
        }

        /// <summary>Grid坐标转世界坐标</summary>
        /// <param name="gridPos">格子坐标</param>
        public DVector2 Grid2WorldV2(VectorI2 gridPos)
        {
            // Drops the z component of the cell center.
            var p3 = Grid2World(gridPos, 0);
            return new DVector2(p3.x, p3.y);
        }

        /// <summary>
        /// 获取Grid的底部位置
        /// </summary>
        /// <param name="gridpos">格子坐标</param>
        /// <returns>世界坐标</returns>
        public DVector3 Grid2World(VectorI2 gridPos)
        {
            return Grid2World(gridPos.x, gridPos.y, 0);
        }

        /// <summary>
        /// 格子坐标转换世界坐标
        /// </summary>
        /// <param name="gridPos">格子坐标</param>
        /// <param name="worldHeight">指出该位置的世界高度</param>
        /// <returns>世界坐标</returns>
        public DVector3 Grid2World(VectorI2 gridPos, dfloat worldHeight)
        {
            return Grid2World(gridPos.x, gridPos.y, worldHeight);
        }

        public VectorI2 World2Grid(DVector3 worldPos)
        {
            // Uses only x and y; the z component is ignored.
            return World2Grid(worldPos.x, worldPos.y);
        }

        public VectorI2 World2Grid(DVector2 worldPosV2)
        {
            return World2Grid(worldPosV2.x, worldPosV2.y);
        }

        public static ETileOrientation ParseOrientation(string o)
        {
            // "orthogonal" becomes Square and "hexagonal" becomes Hex; any other text, including
            // an empty attribute, becomes Null.
            if (o == Orientation_orthogonal)
                return ETileOrientation.Square;
            else if (o == Orientation_hexagonal)
                return ETileOrientation.Hex;

            return ETileOrientation.Null;
        }

        /// <summary>
        /// Hook that LoadTMX calls after the corners are set and before any tiles are read; the
        /// base version does nothing.
        /// </summary>
        public virtual void WorkAfterLoadMapData()
        {
            
        }

        public virtual DVector2 CalBorderSize()
        {
            return new DVector2(mTileSideLen * MapSize.x, mTileSideLen * MapSize.y);
        }

        public virtual DVector2 CalGridSize()
        {
            return new DVector2(mTileSideLen, mTileSideLen);
        }

        /// <summary>
        /// Center minus half the map size on each axis. Example with 10 x 10 tiles of side 1
        /// centered at the origin: (-5, -5, 0).
        /// </summary>
        public virtual DVector3 CalBottomLeftCornerPos()
        {
            return new DVector3(
                mMapCenterPos.x - mXTileCount * mTileSideLen * dfloat.f0_5,
                mMapCenterPos.y - mYTileCount * mTileSideLen * dfloat.f0_5,
                0);
        }

        /// <summary>
        /// Returns the center of cell (x, y): corner plus (index + 0.5) grid sizes. Example with
        /// corner (-5, -5) and grid 1: cell (0, 0) is at (-4.5, -4.5).
        /// </summary>
        public virtual DVector3 Grid2World(int x, int y, dfloat worldHeight)
        {
            DVector3 pos = DVector3.zero;
            pos.x = mMapBottomLeftCornerPos.x + (x + dfloat.f0_5) * GridSize.x;
            pos.y = mMapBottomLeftCornerPos.y + (y + dfloat.f0_5) * GridSize.y;
            pos.z = worldHeight;
            return pos;
        }

        /// <summary>
        /// Offsets from the bottom-left corner are divided by the grid size and converted to int. A
        /// negative offset is first moved one more grid size down, so a point just outside the left
        /// or bottom edge lands in cell -1 instead of 0. Example with grid 1: offset -0.3 becomes
        /// -1.3, giving -1.
        /// </summary>
        public virtual VectorI2 World2Grid(dfloat x, dfloat y)
        {
            //根据偏移距离计算格子
            var x_off = x - mMapBottomLeftCornerPos.x;
            if (x_off < 0)
                x_off -= GridSize.x;

            var y_off = y - mMapBottomLeftCornerPos.y;
            if (y_off < 0)
                y_off -= GridSize.y;

            int xi = (int)(x_off / mGridSize.x);
            int yi = (int)(y_off / mGridSize.y);

            return new VectorI2(xi, yi);
        }

        /// <summary>
        /// 获取瓦块四边维度信息，上（1），右（0），下（2），左（3）
        /// </summary>
        /// <param name="xi"></param>
        /// <param name="yi"></param>
        /// <returns></returns>
        public EWangEdge[] GetWangEdges(int xi, int yi)
        {
            // Returns the edge types of the cell's scene tile, or null when there is no scene
            // tileset.
            var tsr = this.sceneTSR;
            if (tsr == null)
                return null;

            var tv = this.GetTile(xi, yi);
            var tileId = (ushort)(tv - tsr.FirstGid);
            var data = tsr.TS.GetTileStaticData(tileId);
            return data.wangEdges;
        }
        /// <summary>
        /// 通过网格获取所在不可行走区域边界点
        /// </summary>
        List<DVector2> mTempEdgePointList = new List<DVector2>();
        /// <summary>
        /// Collects the precomputed sample points of every side whose edge type is not Path, as
        /// offsets relative to the cell center. With no scene tileset the list comes back empty.
        /// </summary>
        public List<DVector2> GetWangEdgePointsOffset(int xi, int yi)
        {
            mTempEdgePointList.Clear();
            var tsr = this.sceneTSR;
            if (tsr == null)
                return mTempEdgePointList;

            var tv = this.GetTile(xi, yi);
            var tileId = (ushort)(tv - tsr.FirstGid);
            var data = tsr.TS.GetTileStaticData(tileId);
            for (int i = 0; i < 4; i++)
            {
                if (data.wangEdges[i] != EWangEdge.Path)
                    mTempEdgePointList.AddRange(mWangeEdgePointList[i]);
            }
            return mTempEdgePointList;
        }

        /// <summary>
        /// True only for 0 &lt;= x &lt; width and 0 &lt;= y &lt; height.
        /// </summary>
        public bool IsValidGrid(VectorI2 grid)
        {
            if (grid.x >= 0 && grid.x < sizeByGrid.x && grid.y >= 0 && grid.y < sizeByGrid.y)
                return true;

            return false;
        }
        #endregion

        #region WalkFlag

        /// <summary>
        /// is [grid_x, grid_y] flag contain 'mask'
        /// grids outside the map use default_flag_for_invalid_grid.
        /// </summary>
        /// <param name="grid_x"></param>
        /// <param name="grid_y"></param>
        /// <param name="mask"></param>
        /// <param name="default_flag_for_invalid_grid"></param>
        /// <returns></returns>
        public bool HasFlag(int grid_x, int grid_y, TileFlagMask mask, TileFlagMask default_flag_for_invalid_grid = TileFlagMask.forbid)
        {
            int map_flag = (int)default_flag_for_invalid_grid;

            if (grid_x >= 0 && grid_x < sizeByGrid.x && grid_y < sizeByGrid.y && grid_y >= 0)
            {
                map_flag = mFlags[GetGridIndex(grid_x, grid_y)];
            }

            return MathUtils.flag_test(map_flag, (int)mask);
        }

        public bool IsOutMap(int grid_x, int grid_y)
        {
            return !(grid_x >= 0 && grid_x < sizeByGrid.x && grid_y < sizeByGrid.y && grid_y >= 0);
        }

        public bool IsOutMap(VectorI2 gridPos)
        {
            return IsOutMap(gridPos.x, gridPos.y);
        }

        public bool IsInMap(VectorI2 gridPos)
        {
            return !IsOutMap(gridPos);
        }

        /// <summary>
        /// Inclusive on all four edges, so a point exactly on the top-right corner counts as
        /// inside.
        /// </summary>
        public bool IsPtInMap(dfloat x, dfloat y)
        {
            return x >= MapBottomLeftCornerPos.x && x <= MapTopRightCornerPos.x
                && y >= MapBottomLeftCornerPos.y && y <= MapTopRightCornerPos.y;
        }

        /// <summary>
        /// True when the cell lies in the first or last row or column.
        /// </summary>
        public bool IsEdgeGrid(VectorI2 g)
        {
            if (g.x != 0 && g.x != sizeByGrid.x - 1 && g.y != 0 && g.y != sizeByGrid.y - 1)
                return false;

            return true;
        }

        /// <summary>
        /// Get tile flags.
        /// </summary>
        /// <param name="grid_x"></param>
        /// <param name="grid_y"></param>
        /// <returns></returns>
        public TileFlagMask GetFlag(VectorI2 g, TileFlagMask default_flag_for_invalid_grid = TileFlagMask.forbid)
        {
            return GetFlag(g.x, g.y, default_flag_for_invalid_grid);
        }

        /// <summary>
        /// Reads the stored bits for an in-map cell; any off-map cell returns the given default.
        /// </summary>
        public TileFlagMask GetFlag(int grid_x, int grid_y, TileFlagMask default_flag_for_invalid_grid = TileFlagMask.forbid)
        {
            if (grid_x >= 0 && grid_x < sizeByGrid.x && grid_y < sizeByGrid.y && grid_y >= 0)
            {
                return (TileFlagMask)mFlags[grid_x + grid_y * sizeByGrid.x];
            }

            return default_flag_for_invalid_grid;
        }

        /// <summary>
        /// Set tile flags.
        /// </summary>
        /// <param name="grid_x"></param>
        /// <param name="grid_y"></param>
        /// <param name="mask"></param>
        public void SetFlag(int grid_x, int grid_y, TileFlagMask mask)
        {
            if (grid_x >= 0 && grid_x < sizeByGrid.x && grid_y < sizeByGrid.y && grid_y >= 0)
            {
                mFlags[grid_x + grid_y * sizeByGrid.x] = (int)mask;
            }
        }

        /// <summary>
        /// ORs the mask into an in-map cell through MathUtils.flag_add; off-map cells are left
        /// alone.
        /// </summary>
        public bool AddFlag(int grid_x, int grid_y, TileFlagMask mask)
        {
            if (grid_x >= 0 && grid_x < sizeByGrid.x && grid_y < sizeByGrid.y && grid_y >= 0)
            {
                MathUtils.flag_add(ref mFlags[grid_x + grid_y * sizeByGrid.x], (int)mask);
            }
            return false;
        }

        /// <summary>
        /// Converts the world point to its cell first, so a point off the map changes nothing.
        /// </summary>
        public bool AddFlag(DVector3 worldPos, TileFlagMask mask)
        {
            VectorI2 g = World2Grid(worldPos);
            return AddFlag(g.x, g.y, mask);
        }

        /// <summary>
        /// Remove all flags.
        /// </summary>
        public void RemoveAllFlag()
        {
            for(int i = 0; i < this.mFlags.Length; i++)
            {
                this.mFlags[i] = 0;
            }
        }

        public bool RemoveFlag(DVector3 worldPos, TileFlagMask mask)
        {
            VectorI2 g = World2Grid(worldPos);
            return RemoveFlag(g.x, g.y, mask);
        }

        /// <summary>
        /// Clears the mask bits of an in-map cell through MathUtils.flag_remove; off-map cells are
        /// left alone.
        /// </summary>
        public bool RemoveFlag(int grid_x, int grid_y, TileFlagMask mask)
        {
            if (grid_x >= 0 && grid_x < sizeByGrid.x && grid_y < sizeByGrid.y && grid_y >= 0)
            {
                MathUtils.flag_remove(ref mFlags[grid_x + grid_y * sizeByGrid.x], (int)mask);
            }
            return false;
        }

        #endregion

        #region 建筑置中

        /// <summary>
        /// 从中心index获得左边起始的index
        /// </summary>
        /// <param name="center_index"></param>
        /// <param name="side_len"></param>
        /// <returns></returns>
        public static int GetLeftIndex(int center_index, int side_len)
        {
            return center_index - side_len / 2;
        }

        /// <summary>
        /// 建筑置中情况下
        /// 获取建筑的左下角格子坐标
        /// center_pos 建筑中心世界坐标
        /// carpet_size 建筑长宽
        /// </summary>
        public VectorI2 GetTopLeftGrid(DVector3 center_pos, VectorI2 carpet_size)
        {
            //leftUpPos是建筑的左下角
            if (carpet_size.x < 1 || carpet_size.y < 1)
            {
                return World2Grid(center_pos);
            }
            else
            {
                dfloat xHalfLen = ((dfloat)(carpet_size.x - 1)) * this.GridSize.x * dfloat.f0_5;
                dfloat yHalfLen = ((dfloat)(carpet_size.y - 1)) * this.GridSize.y * dfloat.f0_5;
                center_pos.x -= (xHalfLen);
                center_pos.y -= (yHalfLen);
                return World2Grid(center_pos);
            }
        }

        /// <summary>
        /// 拿该建筑格子的左下格子的坐标获取建筑中心世界坐标
        /// 在格子表里用来表示应该摆放格子的此建筑中心世界坐标
        /// </summary>
        public DVector3 GetCenterPosByTopLeftGrid(VectorI2 topleft_grid, VectorI2 carpet_size)
        {
            if (carpet_size.x < 1 || carpet_size.y < 1)
            {
                return Grid2World(topleft_grid);
            }
            else
            {
                DVector3 center_pos = Grid2World(topleft_grid);
                center_pos.x += ((dfloat)(carpet_size.x - 1)) * this.GridSize.x * dfloat.f0_5;
                center_pos.y += ((dfloat)(carpet_size.y - 1)) * this.GridSize.y * dfloat.f0_5;
                return center_pos;
            }
        }

        public VectorI2 GetCenterGrid()
        {
            // Integer halves of the tile counts. Example: a 7 x 4 map gives (3, 2).
            return new VectorI2(MapSize.x / 2, MapSize.y / 2);
        }

        /// <summary>
        /// 建筑居中
        /// 获取建筑中心格子的世界坐标
        /// </summary>
        public DVector3 AlginBuildingCenterPos(DVector3 pos, VectorI2 carpet_size)
        {
            VectorI2 topleft_grid = GetTopLeftGrid(pos, carpet_size);
            return GetCenterPosByTopLeftGrid(topleft_grid, carpet_size);
        }
        #endregion

        /// <summary>
        /// 给规定格子加flag
        /// </summary>
        /// <param name="top_left"></param>
        /// <param name="gridSize"></param>
        /// <param name="mask"></param>
        /// <param name="start_space"></param>
        public void AddFlagByTopLeft(VectorI2 top_left, VectorI2 gridSize, TileFlagMask mask, VectorI2 start_space)
        {
            // The rectangle starts at top_left offset by start_space and spans gridSize cells on
            // each axis; AddFlag ignores any cell that falls off the map.
            int x_min = top_left.x + start_space.x;
            int z_min = top_left.y + start_space.y;
            for (int i = z_min; i < gridSize.y + z_min; i++)
            {
                for (int j = x_min; j < gridSize.x + x_min; j++)
                {
                    AddFlag(j, i, mask);
                }
            }
        }

        /// <summary>
        /// Mirror of AddFlagByTopLeft: clears the mask over the same offset rectangle, skipping
        /// off-map cells.
        /// </summary>
        public void RemoveFlagByTopLeft(VectorI2 top_left, VectorI2 gridSize, TileFlagMask mask, VectorI2 start_space)
        {
            int x_min = top_left.x + start_space.x;
            int z_min = top_left.y + start_space.y;
            for (int i = z_min; i < gridSize.y + z_min; i++)
            {
                for (int j = x_min; j < gridSize.x + x_min; j++)
                {
                    RemoveFlag(j, i, mask);
                }
            }
        }

        /// <summary>
        /// Spans gridSize cells around the cell under worldPos, with starts from GetLeftIndex, so
        /// for an even size the extra cell lies on the left and bottom.
        /// </summary>
        public void AddFlag(DVector3 worldPos, VectorI2 gridSize, TileFlagMask mask)
        {
            var tl_pos = World2Grid(worldPos);
            int x_min = GetLeftIndex(tl_pos.x, gridSize.x);
            int z_min = GetLeftIndex(tl_pos.y, gridSize.y);
            for (int i = z_min; i < gridSize.y + z_min; i++)
            {
                for (int j = x_min; j < gridSize.x + x_min; j++)
                {
                    AddFlag(j, i, mask);
                }
            }
        }

        /// <summary>
        /// 给规定格子移除flag
        /// </summary>
        /// <param name="worldPos"></param>
        /// <param name="gridSize"></param>
        /// <param name="mask"></param>
        public void RemoveFlag(DVector3 worldPos, VectorI2 gridSize, TileFlagMask mask)
        {
            var tl_pos = World2Grid(worldPos);
            int x_min = GetLeftIndex(tl_pos.x, gridSize.x);
            int z_min = GetLeftIndex(tl_pos.y, gridSize.y);
            for (int i = z_min; i < gridSize.y + z_min; i++)
            {
                for (int j = x_min; j < gridSize.x + x_min; j++)
                {
                    RemoveFlag(j, i, mask);
                }
            }
        }

        /// <summary>
        /// 地图格子测试
        /// </summary>
        /// <param name="worldPos">世界坐标</param>
        /// <param name="gridSize">占格长宽</param>
        public bool BuildingPlaceTest(DVector3 worldPos, VectorI2 gridSize)
        {
            VectorI2 gridPos = GetTopLeftGrid(worldPos, gridSize);
            return BuildingPlaceTest(gridPos, gridSize);
        }
        /// <summary>
        /// Fails on the first cell whose flags contain could_not_build; an off-map cell is tested
        /// with forbid in place of a stored value.
        /// </summary>
        public bool BuildingPlaceTest(VectorI2 topleft_grid, VectorI2 gridSize)
        {
            int x_min = topleft_grid.x;
            int z_min = topleft_grid.y;
            for (int i = z_min; i < gridSize.y + z_min; i++)
            {
                for (int j = x_min; j < gridSize.x + x_min; j++)
                {
                    if (HasFlag(j, i, TileFlagMask.could_not_build, TileFlagMask.forbid))
                        return false;
                }
            }

            return true;
        }

        #region Build tools
        /// <summary>
        /// Marks the whole footprint with has_building, then marks a smaller collision block with
        /// has_building_collision, placed in the middle of the footprint.
        /// </summary>
        public void AddFlagByCarpet(VectorI2 top_left_grid, VectorI2 gridSize, VectorI2 collisionGridSize)
        {
            //全体加建筑
            AddFlagByTopLeft(top_left_grid, gridSize, TileFlagMask.has_building, VectorI2.zero);

            //中心加建筑碰撞
            int spaceY = gridSize.y - collisionGridSize.y;
            // Centers the collision block; in y an odd leftover rounds the offset up. Example:
            // footprint (4, 5) with collision (2, 2) gives offset (1, 2), since spaceY 3 becomes 3
            // / 2 + 3 % 2 = 2.
            VectorI2 space = new VectorI2((gridSize.x - collisionGridSize.x) / 2, spaceY / 2 + spaceY % 2);
            AddFlagByTopLeft(top_left_grid, collisionGridSize, TileFlagMask.has_building_collision, space);

        }

        public void RemoveFlagByCarpet(VectorI2 top_left_grid, VectorI2 gridSize, VectorI2 collisionGridSize)
        {
            //全体移除建筑
            RemoveFlagByTopLeft(top_left_grid, gridSize, TileFlagMask.has_building, VectorI2.zero);

            //中心移除建筑碰撞
            int spaceY = gridSize.y - collisionGridSize.y;
            // Uses the same offset rule as AddFlagByCarpet, so the collision bits cleared here are
            // the same cells that were set.
            VectorI2 space = new VectorI2((gridSize.x - collisionGridSize.x) / 2, spaceY / 2 + spaceY % 2);
            RemoveFlagByTopLeft(top_left_grid, collisionGridSize, TileFlagMask.has_building_collision, space);

        }

        /// <summary>
        /// Finds the footprint's bottom-left cell from its world center the same way
        /// BuildingPlaceTest does, then marks it.
        /// </summary>
        public void AddFlag_Build(DVector3 worldPos, VectorI2 gridSize, VectorI2 collisionGridSize)
        {
            VectorI2 top_left_grid = GetTopLeftGrid(worldPos, gridSize);

            AddFlagByCarpet(top_left_grid, gridSize, collisionGridSize);
        }

        /// <summary>
        /// Uses the same bottom-left cell as AddFlag_Build, so equal arguments clear the marks it
        /// set.
        /// </summary>
        public void RemoveFlag_Build(DVector3 worldPos, VectorI2 gridSize, VectorI2 collisionGridSize)
        {
            VectorI2 top_left_grid = GetTopLeftGrid(worldPos, gridSize);

            RemoveFlagByCarpet(top_left_grid, gridSize, collisionGridSize);
        }

        #endregion
    }
}
