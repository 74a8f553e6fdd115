/*
 * Caches tile sets by file name and tile maps by scene config id, loading each one under the
 * shared base path. TileStaticData holds per-tile id, four edge values and string properties.
 */
using System.Collections.Generic;
using IntMath;

namespace ElnoNia
{
    public class TileMapMgr
    {
        private TileMap.ModifyFlagOnChangeTile mModifyFlag;
        private ILogicRunEnvironment mEnv = null;
        private string mPath = "";
        /// <summary>
        /// One map per scene config id; GetMap fills it lazily, while Add and Remove change it
        /// directly.
        /// </summary>
        Dictionary<uint, TileMap> m_Dic = new Dictionary<uint, TileMap>();
        Dictionary<string, TileSet> m_DicTileSet = new Dictionary<string, TileSet>();
        public TileMapMgr(ILogicRunEnvironment env, string path, TileMap.ModifyFlagOnChangeTile modify_flag)
        {
            mEnv = env;
            mPath = path;
            mModifyFlag = modify_flag;
        }

        public TileSet GetTileSet(string tsx_file_name)
        {
            // A tile set is cached only when LoadTSX returns 0; on a nonzero result nothing is
            // added, so null is returned below.
            if (!m_DicTileSet.ContainsKey(tsx_file_name))
            {
                var tileset = new TileSet();
                int ret_tsx = tileset.LoadTSX(mEnv, mPath, tsx_file_name);
                if (0 == ret_tsx)
                {
                    m_DicTileSet.Add(tsx_file_name, tileset);
                }
                else
                {
                    CyroZa.LogHelper.InfoFormat("Load tsx failed ! tsx name '{0}'.", tsx_file_name);
                }
            }

            return m_DicTileSet.ContainsKey(tsx_file_name) ? m_DicTileSet[tsx_file_name] : null;
        }

        /// <summary>
        /// Only the first call for an id loads anything; later calls return the cached map and
        /// ignore tile_side_len, tmx_name and LoadObject. Hex orientation builds a HexMap, and
        /// every other orientation builds a plain TileMap. A failed load is logged but the map is
        /// still cached, so it is not retried.
        /// </summary>
        public TileMap GetMap(uint scene_cfgid, dfloat tile_side_len, string tmx_name, bool LoadObject)
        {
            if (!m_Dic.ContainsKey(scene_cfgid))
            {
                ETileOrientation orientation = TileMap.ParseTileOrientation(mEnv, mPath, tmx_name);
                TileMap tileMap = null;
                if (ETileOrientation.Hex == orientation)
                {
                    tileMap = new HexMap(this, scene_cfgid, tile_side_len, mModifyFlag);
                }
                else if (ETileOrientation.Square == orientation)
                {
                    tileMap = new TileMap(this, scene_cfgid, tile_side_len, mModifyFlag);
                }
                else
                {
                    tileMap = new TileMap(this, scene_cfgid, tile_side_len, mModifyFlag);
                }

                int ret = tileMap.LoadTMX(mEnv, mPath, tmx_name, LoadObject);
                if (0 != ret)
                {
                    CyroZa.LogHelper.ErrorFormat("Exp392093 Load tmx failed ! tmx '{0}'.", tmx_name);
                }

                m_Dic.Add(scene_cfgid, tileMap);
            }

            return m_Dic[scene_cfgid];
        }

        /// <summary>
        /// Dictionary.Add throws if the id is already present, including one cached by GetMap.
        /// </summary>
        public void Add(uint scene_cfgid, TileMap vMap)
        {
            m_Dic.Add(scene_cfgid, vMap);
        }

        public void Remove(uint scene_cfgid)
        {
            m_Dic.Remove(scene_cfgid);
        }

        /// <summary>
        /// Returns only what is already cached, never loading, and gives null for unknown ids.
        /// </summary>
        public TileMap Get(uint scene_cfgid)
        {
            if (m_Dic.ContainsKey(scene_cfgid))
                return m_Dic[scene_cfgid];

            return null;
        }
    }

    public class TileStaticData
    {

        public ushort Id { get { return m_Id; } }
        public void SetId(ushort v) { m_Id = v; }

        public EWangEdge[] wangEdges { get { return m_WangEdges; } }

        public Dictionary<string, string> dicProperty { get { return m_dicProperty; } }

        ushort m_Id = 0;
        /// <summary>
        /// Four entries, one per edge, matching TileSet.WangEdgeCount and the order of
        /// TileSet.WangEdgeDir.
        /// </summary>
        EWangEdge[] m_WangEdges = new EWangEdge[4];
        Dictionary<string, string> m_dicProperty = new Dictionary<string, string>();

        public TileStaticData(ushort tile_id)
        {
            m_Id = tile_id;
        }
    }
}
