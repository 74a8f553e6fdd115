/*
 * Stores per-tree blackboard values in a string-keyed dictionary, read back with a caller-supplied
 * default for absent keys, next to a data vessel exposed through its interface.
 */
using System.Collections.Generic;

namespace ElnoNia
{
    public class AIBTDatabase
    {
        private CyroZa.DataVessel m_DV = new CyroZa.DataVessel(false);
        public CyroZa.IDataVessel dv
        {
            get { return m_DV; }
        }

        private Dictionary<string, object> mDicData = new Dictionary<string, object>();
        public AIBTDatabase()
        {
        }
        public T GetData<T>(string key, T def_value)
        {
            if (mDicData.ContainsKey(key))
                return (T)mDicData[key];
            return def_value;
        }
        public void SetData<T>(string key, T data)
        {
            mDicData[key] = data;
        }
    }
}
