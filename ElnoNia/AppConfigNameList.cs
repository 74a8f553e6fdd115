/*
 * Loads a list of names from an XML string and holds it. ReadCfgFile replaces the list, and
 * appConfigNameList exposes that same live list rather than a copy.
 */
using CyroZa;
using System;
using System.Collections.Generic;
using System.Xml;

namespace ElnoNia
{
    public class AppConfigNameList : LogicSingleton<AppConfigNameList>, IDisposable
    {
        const string ValueAttName = "Value";

        List<string> mAppConfigNameList = new List<string>();

        public List<string> appConfigNameList { get { return mAppConfigNameList; } }

        public int ReadCfgFile(string data)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the input are not
            // fetched.
            doc.XmlResolver = null;

            try
            {
                // The list is cleared before parsing, so if LoadXml throws, the list is left
                // empty.
                mAppConfigNameList.Clear();

                doc.LoadXml(data);


                XmlNodeList name_list = doc.SelectNodes("/Config/Name");
                for (int i = 0; i < name_list.Count; i++)
                {
                    XmlElement element = name_list[i] as XmlElement;
                    // A Name element without the attribute adds an empty string, in document
                    // order.
                    string name = element.GetAttribute(ValueAttName);
                    mAppConfigNameList.Add(name);
                }
            }
            catch (System.Exception e)
            {
                LogHelper.Error("Exp9490031 : " + e);
            }
            return 0;
        }
    }
}
