/*
 * Reads a tile set's XML description (name, tile pixel size, columns and source image size) and
 * keeps a per-tile data table keyed by tile id. The grid of tiles in the image is found by integer
 * division of image size by tile size, and tile indexes map to cells row by row. LoadTSX clears
 * the per-tile table before reading, so data created earlier is lost on reload.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using CyroZa;
using IntMath;
using VectorI2 = UnityEngine.Vector2Int;

namespace ElnoNia
{
    public class TileSet
    {
        public string Name { get { return m_Name; } }
        public string ImageSource { get { return m_ImageSource; } }
        public int TilePixelWidth { get { return m_TilePixelWidth; } }
        public int TilePixelHeight { get { return m_TilePixelHeight; } }
        public int Columns { get { return m_Columns; } }
        /// <summary>
        /// Integer division drops partial tiles; for example, a 250-pixel-wide image with 32-pixel
        /// tiles gives 7.
        /// </summary>
        public int XCount { get { return m_ImageWidth / m_TilePixelWidth; } }
        public int ZCount { get { return m_ImageHeight / m_TilePixelHeight; } }

        public const int WangEdgeCount = 4;
        /// <summary>
        /// Edge index 0 to 3 maps to +y, +x, -y, -x in that order.
        /// </summary>
        public static readonly VectorI2[] WangEdgeDir = new VectorI2[] {
            new VectorI2( 0,  1)
            , new VectorI2( 1,  0)
            , new VectorI2( 0, -1)
            , new VectorI2(-1,  0)
        };

        public const string WangSetPath = "WangSetPath";
        string m_Name;
        int m_TilePixelWidth;
        int m_TilePixelHeight;
        int m_Columns;
        string m_ImageSource;
        int m_ImageWidth;
        int m_ImageHeight;

        public Dictionary<ushort, TileStaticData> mDataSet = new Dictionary<ushort, TileStaticData>();
        public TileSet()
        {
        }

        /// <summary>
        /// Get-or-create: an existing entry is returned unchanged, so repeated calls with one id
        /// share one object.
        /// </summary>
        public TileStaticData CreateTileStaticData(ushort tile_id)
        {
            TileStaticData node = null;
            if (mDataSet.TryGetValue(tile_id, out node))
            {
                return node;
            }
            else
            {
                node = new TileStaticData(tile_id);
                mDataSet.Add(tile_id, node);
                return node;
            }
        }

        /// <summary>
        /// Returns null for an unknown id without creating an entry.
        /// </summary>
        public TileStaticData GetTileStaticData(ushort tile_id)
        {
            TileStaticData data = null;
            if (mDataSet.TryGetValue(tile_id, out data))
            {

            }
            return data;
        }

        public void Clear()
        {
            mDataSet.Clear();
        }

        /// <summary>
        /// Row-major split by XCount. For example, with XCount 8, index 19 gives xi 3 and zi 2.
        /// </summary>
        public void GetTileXZByIndexInTSX(int tile_index, out int xi, out int zi)
        {
            xi = tile_index % XCount;
            zi = tile_index / XCount;

            return;
        }

        /// <summary>
        /// The name is cut at its first dot, so "a.b.tsx" becomes "a"; a leading dot is kept. The
        /// combined path is used only for logging. Returns 0 whenever it finishes; a malformed
        /// number makes int.Parse throw instead of returning a code.
        /// </summary>
        public int LoadTSX(ILogicRunEnvironment env, string path, string tsx_name)
        {
            Clear();
            int sub_index = tsx_name.IndexOf('.');
            if (sub_index > 0)
                tsx_name = tsx_name.Substring(0, sub_index);

            string full_path = path + tsx_name;
            LogHelper.InfoFormat("TileSet::LoadTSX, path:" + full_path + " --------------");

            // Load.
            string text = env.GetTextData(tsx_name, path);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(text);
            XmlElement node = doc.SelectSingleNode("/tileset") as XmlElement;
            m_Name = node.GetAttribute("name");
            m_TilePixelWidth = int.Parse(node.GetAttribute("tilewidth"));
            m_TilePixelHeight = int.Parse(node.GetAttribute("tileheight"));
            m_Columns = int.Parse(node.GetAttribute("columns"));

            XmlElement image_node = doc.SelectSingleNode("/tileset/image") as XmlElement;
            m_ImageSource = image_node.GetAttribute("source");
            m_ImageWidth = int.Parse(image_node.GetAttribute("width"));
            m_ImageHeight = int.Parse(image_node.GetAttribute("height"));

            // Log and Statistics.
            int tileCountInTSX = XCount * ZCount;
            LogHelper.InfoFormat("TileSet::LoadTSX, name {0}, grid count {1} ///////////////////////", Name, tileCountInTSX);
            return 0;
        }
    }
}
