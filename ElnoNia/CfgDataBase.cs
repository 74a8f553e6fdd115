/*
 * Base for config records: subclasses set mDataId in ReadCfg, and CfgMgr uses it as the dictionary
 * key.
 */
using System.Xml;

namespace ElnoNia
{
    public class CfgDataBase
    {
        public string dataId { get { return mDataId; } }

        protected string mDataId = "";

        public virtual string GetNodePath()
        {
            return "";
        }
        public virtual int ReadCfg(XmlElement ele)
        {
            return 0;
        }
    }
}
