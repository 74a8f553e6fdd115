/*
 * Holds one language's text table as a key-to-string dictionary and rebuilds it from XML. Each
 * call to ReadCfgFile replaces the contents of the shared static table, so code reading curTextRes
 * sees the most recently loaded file.
 */
using JALNEDOR;
using System.Collections.Generic;
using System.Xml;
using CyroZa;
using UnityEngine;

namespace ElnoNia
{
	public class TextResOfLanguage
	{
		public Dictionary<string, string> mTextDic = new Dictionary<string, string>();
		public void Reset()
		{
			mTextDic.Clear();
		}
	}
	public class TextCfg
	{
		public const string TextFileName = "Text";
		private static TextResOfLanguage mCurTextRes = new TextResOfLanguage();
		public static TextResOfLanguage curTextRes
		{
			get
			{
				return mCurTextRes;
			}
		}

		public static int ReadCfgFile(string file_data)
		{
			XmlDocument xd = new XmlDocument();
			// Parsing runs before Reset, so malformed XML throws here and leaves the previous
			// texts in place.
			xd.LoadXml(file_data);

			if (mCurTextRes == null)
				mCurTextRes = new TextResOfLanguage();
			mCurTextRes.Reset();

			XmlNodeList nl = xd.SelectNodes("/Root/Text");
			for (int i = 0; i < nl.Count; i++)
			{
				XmlElement ele = nl[i] as XmlElement;
				if (ele == null)
					continue;

				string id = ele.GetAttribute("Key");
				if (string.IsNullOrEmpty(id))
					continue;

				// For a duplicate key the first text is kept and an error is logged.
				if (mCurTextRes.mTextDic.ContainsKey(id))
				{
					LogHelper.ErrorFormat("Exp38390789 Duplicate key '{0}'.", id);
					continue;
				}

				string col_text = ele.GetAttribute(TextFileName);
				mCurTextRes.mTextDic.Add(id, col_text);
			}

			return 0;
		}
    }
}
