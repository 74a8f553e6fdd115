/*
 * Holds one map object's file id, instance name, type, tile gid, tile coordinates, mirroring flag
 * and a DataVessel, and can produce a copy that has a vessel of its own.
 */
namespace ElnoNia
{
    public class MapObject
    {
        public int IdInMapFile = 0;

        public string InstName;
        public string ObjType;

        public int TileGid = 0;
        public int TileXi = 0;
        public int TileYi = 0;
        public CyroZa.DataVessel DV = new CyroZa.DataVessel(false);
        public bool IsMirrored = false;

        public MapObject()
        {
        }

        public MapObject(
            int id_in_map_file,
            string _inst_name,
            string _obj_type,
            int _tile_gid,
            int _tile_xi,
            int _tile_yi)
        {
            IdInMapFile = id_in_map_file;
            InstName = _inst_name;
            ObjType = _obj_type;
            TileGid = _tile_gid;
            TileXi = _tile_xi;
            TileYi = _tile_yi;
        }

        public MapObject Clone()
        {
            var ret = CyroZa.ReflectionUtil.Clone<MapObject, MapObject>(this);
            // The copy gets a new vessel instead of keeping this object's DataVessel reference,
            // and CopyFrom then fills it with this object's contents.
            ret.DV = new CyroZa.DataVessel(false);
            ret.DV.CopyFrom(DV);
            return ret;
        }
    }
}
