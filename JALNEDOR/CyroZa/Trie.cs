/*
 * Keeps a spread flag byte for each name in a dictionary. Entries are added one at a time and
 * duplicates throw, while lookups of unknown names give null or 0. The config constructor hands
 * the new manager to cfg.Init.
 */
using System;
using System.Collections.Generic;

namespace CyroZa
{
    public class DataFlag
    {
        byte m_SpreadFlag;
        public DataFlag(byte SpreadFlag)
        {
            m_SpreadFlag = SpreadFlag;
        }

        public byte SpreadFlag
        {
            get
            {
                return m_SpreadFlag;
            }
        }

    }

    /// <summary>
    /// 保存了每个变量的 flag
    /// </summary>
    public class DataFlagMgr
    {
        Dictionary<string, DataFlag> m_Dic = new Dictionary<string, DataFlag>();

        public DataFlagMgr()
        {
        }

        public DataFlagMgr(DataFlagConfig cfg)
        {
            cfg.Init(this);
        }

        public DataFlag GetDataFlag(string Name)
        {
            if (m_Dic.ContainsKey(Name)) return m_Dic[Name];
            return null;
        }

        /// <summary>
        /// An unknown name yields 0, so no spread bits are set.
        /// </summary>
        public byte GetSpreadFlag(string Name)
        {
            if (m_Dic.ContainsKey(Name)) return m_Dic[Name].SpreadFlag;
            return (byte)0;
        }

        public void AddDataFlag(string Name, byte SpreadFlag)
        {
            // Adding a name twice throws instead of overwriting the first flag.
            if (m_Dic.ContainsKey(Name)) throw new Exception(string.Format("Duplicate add data flag, name {0}", Name));

            m_Dic.Add(Name, new DataFlag(SpreadFlag));
        }
    }

}
