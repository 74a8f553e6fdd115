/*
 * Keeps an in-memory table of AssetBundle records keyed by relative path, each with a locus value
 * and a Hash128, and writes or reads that table as XML. The table is filled by AddOrUpdate or
 * LoadFromFile and then queried for paths and hashes. SaveToFile writes one info element per
 * record under a root element, storing Locus as a short, so LoadFromFile can read the same shape
 * back. LoadFromFile clears the table first, so a failed load leaves it empty or partly filled.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using CyroZa;

namespace ABF
{
    /// AssetBundle 信息。
    public class ABInfo
    {
        public string RelativePath = null;
        public EABLocusType Locus;
        public Hash128 Hash;

        public override string ToString()
        {
            return string.Format("'{0}', {1}, '{2}'.", RelativePath, Locus.ToString(), Hash.ToString());
        }
    }


    /// AssetBundle 信息列表。
    public class ABInfoList
    {
        /// RelativePath -> ABInfo。
        private Dictionary<string, ABInfo> mDic = new Dictionary<string, ABInfo>();

        /// <summary>
        /// Returned for unknown paths; it is a default-constructed Hash128, so a missing path and a
        /// path stored with a default hash give the same result.
        /// </summary>
        static Hash128 sDummyHash128 = new Hash128();

        #region 公共方法

        public List<string> GetAllAssetBundles()
        {
            // The keys are copied into a new list, so the caller can change it without touching
            // the table.
            List<string> res = new List<string>(mDic.Keys);
            return res;
        }

        public Hash128 GetAssetBundleHash(string relative_path)
        {
            ABInfo info = Get(relative_path);
            if (info == null)
            {
                return sDummyHash128;
            }
            return info.Hash;
        }
        #endregion


        #region 增删改查等操作

        public ABInfo AddOrUpdate(string relative_path, EABLocusType locus, Hash128 hash)
        {
            ABInfo info = null; ;
            // An existing record is updated in place, so ABInfo references handed out earlier see
            // the new locus and hash.
            mDic.TryGetValue(relative_path, out info);
            if (info == null)
            {
                info = new ABInfo()
                {
                    RelativePath = relative_path,
                    Locus = locus,
                    Hash = hash,
                };
                mDic.Add(info.RelativePath, info);
            }
            else
            {
                info.RelativePath = relative_path;
                info.Locus = locus;
                info.Hash = hash;
            }
            return info;
        }

        public void Remove(string relative_path)
        {
            // Removing a path that is not present does nothing.
            mDic.Remove(relative_path);
        }

        public ABInfo Get(string relative_path)
        {
            ABInfo ret = null;
            // Leaves ret as null when the path is absent.
            mDic.TryGetValue(relative_path, out ret);
            return ret;
        }

        #endregion

        #region 文件读写

        public void PrintDebugLog(int print_line_count)
        {
            LogHelper.InfoFormat("ABInfo x {0}.",mDic.Count);
            List<string> relativePathList = new List<string>(mDic.Keys);
            // Logs at most print_line_count records after the count line, in dictionary
            // enumeration order; zero or a negative count logs only the count.
            for (int i = 0; i < relativePathList.Count; ++i)
            {
                if (i >= print_line_count)
                {
                    break;
                }
                string relava_path = relativePathList[i];
                var info = mDic[relava_path];
                LogHelper.Info(info.ToString());
            }
        }

        /// <summary>
        /// 存储到文件。
        /// </summary>
        /// <param name="path"> 文件路径。</param>
        public int SaveToFile(string path)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();

                XmlDeclaration head = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                xmlDoc.AppendChild(head);

                XmlElement rootNode = xmlDoc.CreateElement("root");
                xmlDoc.AppendChild(rootNode);

                List<string> relativePathList = new List<string>(mDic.Keys);
                for (int i = 0; i < relativePathList.Count; ++i)
                {
                    string relava_path = relativePathList[i];
                    var info = mDic[relava_path];
                    XmlElement bundle = xmlDoc.CreateElement("info");
                    rootNode.AppendChild(bundle);
                    // Locus is written as a number so that short.Parse in LoadFromFile can read it
                    // back.
                    bundle.SetAttribute("Locus", ((short)info.Locus).ToString());
                    bundle.SetAttribute("Hash", info.Hash.ToString());
                    bundle.SetAttribute("RelativePath", info.RelativePath);
                }

                // An existing file at path is overwritten.
                xmlDoc.Save(path);
            }
            catch(Exception exp)
            {
                LogHelper.Error("Exp3889208 exp : " + exp);
                // Any exception while building or writing is logged and reported as a nonzero
                // code; 0 means success.
                return 78061;
            }
            return 0;
        }

        public int LoadFromFile(string path)
        {
            mDic.Clear();
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, external resources referenced by the document are not fetched
                // during Load.
                xmlDoc.XmlResolver = null;

                xmlDoc.Load(path);

                // Only info elements directly under root are read.
                XmlNodeList xnl = xmlDoc.SelectNodes("/root/info");
                for (int i = 0; i < xnl.Count; i++)
                {
                    XmlElement node = xnl[i] as XmlElement;
                    var info = new ABInfo();
                    // A missing or non-numeric attribute makes Parse throw, which ends the load
                    // with the error code and keeps the records read so far.
                    info.Locus = (EABLocusType)short.Parse(node.GetAttribute("Locus"));
                    info.Hash = Hash128.Parse(node.GetAttribute("Hash"));
                    info.RelativePath = node.GetAttribute("RelativePath"); ;
                    // Add throws on a repeated RelativePath, so a file that lists the same path
                    // twice fails at that entry.
                    mDic.Add(info.RelativePath, info);
                }
            }
            catch (Exception exp)
            {
                LogHelper.Error("Exp3889208 exp : " + exp);
                return 78066;
            }
            return 0;
        }

        #endregion

    }
}
