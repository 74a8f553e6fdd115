/*
 * Reads the delay attribute of the /Config/Ping element from an XML document into the static
 * PingRate, which keeps its prior value when that node is absent or is not an element.
 */
using System.Xml;

namespace ElnoNia
{
	public class DebugConfigForPing
	{
		public static int PingRate = 1000;

		/// <summary>
		/// 加载config
		/// </summary>
		public static void Load(System.Xml.XmlDocument doc)
		{
			XmlNode rootNode = doc.SelectSingleNode("/Config/Ping");
			if (rootNode != null)
			{
				XmlElement rootElement = rootNode as XmlElement;
				if (rootElement != null)
				{
					int delay = 1000;
					int.TryParse(rootElement.GetAttribute("delay"), out delay);
					PingRate = delay;
				}
			}

		}
	}
}
