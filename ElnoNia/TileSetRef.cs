/*
 * Holds a tile set together with the global id range it covers, from FirstGid up to MaxGid.
 */
namespace ElnoNia
{
    public class TileSetRef
    {
        private int m_FirstGid;
        private int m_MaxGid;
        private TileSet m_TS;

        public int FirstGid { get { return m_FirstGid; } }
        public int MaxGid { get { return m_MaxGid; } }
        public TileSet TS { get { return m_TS; } }

        public TileSetRef(int _FirstGid, TileSet _TS)
        {
            m_FirstGid = _FirstGid;
            // One id per tile: FirstGid 1 with a 4 by 3 set gives MaxGid 12.
            m_MaxGid = _FirstGid + _TS.XCount * _TS.ZCount - 1;
            m_TS = _TS;
        }

        public bool IsValid()
        {
            return m_TS != null;
        }
    }
}
