/*
 * Caches rows of the RoomUnitCfg table as RoomUnitCfgData records, indexed by room level and unit
 * id. Load replaces the cache from a DataVessel. Get and GetHitDownRate look records up by the
 * composite key, and list exposes the kept rows in table order.
 */
using JALNEDOR;
using CyroZa;
using System.Collections.Generic;

namespace ElnoNia
{
    public class RoomUnitCfgMgr
    {
        public class RoomUnitCfgData
        {
            public int RoomLevel = 0;
            public string UnitID;
            public int UnitLevel = 0;
            public int ArmorMin = 0;
            public int ArmorMax = 0;
            public double HitDownRate = 0;
        }

        Dictionary<string, RoomUnitCfgData> mDic = new Dictionary<string, RoomUnitCfgData>();
        List<RoomUnitCfgData> mList = new List<RoomUnitCfgData>();

        public void Clear()
        {
            mDic.Clear();
            mList.Clear();
        }

        /// <summary>
        /// A row whose room and unit repeat an earlier row is logged and dropped, so the first
        /// occurrence wins in both the map and the list. Always returns 0.
        /// </summary>
        public int Load(DataVessel cfg_dv)
        {
            Clear();
            int rs = cfg_dv.TableGetRowCount("RoomUnitCfg");
            for (int i = 0; i < rs; i++)
            {
                RoomUnitCfgData each = new RoomUnitCfgData();
                each.RoomLevel = cfg_dv.TableFieldGetInt("RoomUnitCfg", i, "RoomLevel");
                each.UnitID = cfg_dv.TableFieldGetStr("RoomUnitCfg", i, "UnitID");
                each.UnitLevel = cfg_dv.TableFieldGetInt("RoomUnitCfg", i, "Level");
                each.ArmorMin = cfg_dv.TableFieldGetInt("RoomUnitCfg", i, "ArmorMin");
                each.ArmorMax = cfg_dv.TableFieldGetInt("RoomUnitCfg", i, "ArmorMax");
                each.HitDownRate = cfg_dv.TableFieldGetDouble("RoomUnitCfg", i, "HitDownRate");
                string key = MakeKey(each.RoomLevel, each.UnitID);
                if (!mDic.ContainsKey(key))
                {
                    mDic.Add(key, each);
                    mList.Add(each);
                }
                else
                {
                    LogHelper.ErrorFormat("Exp399023 Duplicated key. room {0}, unit '{1}'.", each.RoomLevel, each.UnitID);
                }
            }
            return 0;
        }

        /// <summary>
        /// Joins the parts with an underscore: room 3 and unit "A12" give "3_A12". An int contains
        /// no underscore, so distinct pairs give distinct keys.
        /// </summary>
        static string MakeKey(int room, string unit_id)
        {
            return room.ToString() + "_" + unit_id;
        }

        /// <summary>
        /// Returns null when no row matches.
        /// </summary>
        public RoomUnitCfgData Get(int room, string unit_cfg)
        {
            string key = MakeKey(room, unit_cfg);
            RoomUnitCfgData outv = null;
            mDic.TryGetValue(key, out outv);
            return outv;
        }

        public List<RoomUnitCfgData> list { get { return mList; } }

        /// <summary>
        /// Falls back to def_rate only when no row matches; a matched row with HitDownRate 0
        /// returns 0.
        /// </summary>
        public double GetHitDownRate(int room, string unit_cfg, double def_rate = 0)
        {
            RoomUnitCfgData cfg = Get(room, unit_cfg);
            if (cfg != null)
                return cfg.HitDownRate;
            return def_rate;
        }
    }
}
