/*
 * Keeps one static id-to-record dictionary per record type T. ReadCfgFile fills it from every
 * element that a node path selects, and GetCfgData and GetAll read from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using CyroZa;

namespace ElnoNia
{
    public class CfgMgr<T> where T : CfgDataBase, new()
    {
        static Dictionary<string, T> mCfgDic = new Dictionary<string, T>();

        public static void GetAll(ICollection<T> res)
        {
            List<T> src_list = mCfgDic.Values.ToList();
            for (int i = 0; i < src_list.Count; i++)
            {
                res.Add(src_list[i]);
            }
        }

        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        public static T GetCfgData(string id)
        {
            if (mCfgDic.ContainsKey(id))
            {
                return (T)mCfgDic[id];
            }

            return null;
        }

        /// <summary>
        /// LoadXml sits outside the try, so bad XML throws to the caller before the old data is
        /// cleared. A record whose ReadCfg throws, or whose id repeats so that Add throws, is
        /// logged and dropped, and the first record with that id is kept.
        /// </summary>
        public static int ReadCfgFile(string file_data, string node_path)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(file_data);

            mCfgDic.Clear();

            XmlNodeList ele_list = doc.SelectNodes(node_path);
            for (int i = 0; i < ele_list.Count; i++)
            {
                XmlElement ele = ele_list[i] as XmlElement;
                if (ele == null)
                {
                    continue;
                }

                try
                {
                    var cfg_data = new T();
                    cfg_data.ReadCfg(ele);
                    mCfgDic.Add(cfg_data.dataId, cfg_data);
                }
                catch (Exception ec)
                {
                    LogHelper.ErrorFormat("Exp8390225 exp : " + ec.ToString());
                }
            }

            return 0;
        }
    }
}
