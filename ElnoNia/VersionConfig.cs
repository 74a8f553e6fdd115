/*
 * Reads MainVersion from the Value attribute of /Config/MainVersion in an XML text, passing 0 to
 * the reader as the fallback.
 */
using CyroZa;
using System.Xml;

namespace ElnoNia
{
    public class VersionConfig
    {
        public int MainVersion;

        public int LoadFromFile(string xml_text)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml_text);


            MainVersion = DebugConfig.ReadDebugConfig_ReadInt(doc, "/Config/MainVersion", "Value", 0);
            return 0;
        }
    }
}
