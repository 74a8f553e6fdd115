/*
 * Reads per-level settings from XML: a background prefab and comma-separated lists of player and
 * bullet prefabs. LevelCfg looks these settings up by level number.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using CyroZa;
using JALNEDOR;

namespace ElnoNia
{
    public class LevelCfgData : CfgDataBase
    {
		public string BgPrefab { get; private set; }
		public List<string> PlayerPrefabList { get; private set; }
		public List<string> BulletPrefabList { get; private set; }

        /// <summary>
        /// The lists are created before the try, so a failed read still leaves them empty rather
        /// than null; errors are logged with the data id, and 0 is returned either way.
        /// </summary>
        public override int ReadCfg(XmlElement ele)
        {
			PlayerPrefabList = new List<string>();
			BulletPrefabList = new List<string>();

            try
            {
				mDataId = ele.GetAttribute("LevelId");
				BgPrefab = ele.GetAttribute("BgPrefab");

				PlayerPrefabList.Clear();
				string PlayerPrefabStr = ele.GetAttribute("PlayerPrefabList");
				// Empty entries from doubled or trailing commas are skipped, so "a,,b," yields [a,
				// b].
				string[] PlayerPrefabs = PlayerPrefabStr.Split(',');
				for(int i=0;i<PlayerPrefabs.Length;i++)
				{
					if(PlayerPrefabs[i].Length > 0 )
					{
						PlayerPrefabList.Add(PlayerPrefabs[i]);
					}
				}

				BulletPrefabList.Clear();
				string BulletPrefabStr = ele.GetAttribute("BulletPrefabList");
				string[] BulletPrefabs = BulletPrefabStr.Split(',');
				for (int i = 0; i < BulletPrefabs.Length; i++)
				{
					if (BulletPrefabs[i].Length > 0)
					{
						BulletPrefabList.Add(BulletPrefabs[i]);
					}
				}

			}
            catch (System.Exception exp)
            {
                LogHelper.ErrorFormat("Exp900016 Key '{0}'. Exp {1}.", dataId, exp.ToString());
            }

			return 0;
        }
    }

    public class LevelCfg : CfgMgr<LevelCfgData>
    {
		public static LevelCfgData GetCfgData(int level)
		{
			// Level ids are stored as strings, so the number is formatted in decimal before the
			// lookup.
			string levelstr = level.ToString();
			return GetCfgData(levelstr);
		}
    }
}
