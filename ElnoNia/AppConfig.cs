/*
 * Holds the app's startup settings read from XML, plus two address lists that a second,
 * web-supplied XML can replace. ReadAppCfgFile fills every field and then passes the document to
 * ReadCfg_Share. ReadStartConfigFromWeb also calls ReadCfg_Share, so a web load rewrites only the
 * ABUrl list, the login address list and the Net2G mode. ReadLoginAddressList turns each login
 * host:port entry into one or more ip:port strings, and ParseMainVer turns version strings into
 * comparable numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Net;
using CyroZa;


namespace ElnoNia
{
	public class AppConfig : LogicSingleton<AppConfig>, IDisposable
	{
		const string ValueAttName = "Value";
		public const string UDP = "UDP";
		public const string TCP = "TCP";

		string mVersion = "";
		string mChannel = "";
		string mChannelAppID = "";
		string mLanguage = "";

		public string DevAccount { get; private set; }
		public string DevPW { get; private set; }
		public bool IgnoreWebCfg { get; private set; }

		CyroZa.ListEx<string> mABUrlList = new ListEx<string>();
		CyroZa.ListEx<string> mLoginAddressList = new ListEx<string>();
		/// <summary>
		/// Returns the first ABUrlList entry, or an empty string when the list is empty.
		/// </summary>
		public string GetABUrl()
		{
			if(mABUrlList.Count == 0)
			{
				return "";
			}

			return mABUrlList[0];
		}
		/// <summary>
		/// Returns the entry at index, or an empty string when the list is empty or index is past
		/// its end.
		/// </summary>
		public string GetLoginAddressList(int index)
		{
			if (mLoginAddressList.Count <= 0 || index >= mLoginAddressList.Count)
			{
				return "";
			}

			return mLoginAddressList[index];
		}

		/// <summary>
		/// Stores the value as given, without the lowercasing that ReadAppCfgFile applies.
		/// </summary>
		public void SetChannel(string v)
		{
			mChannel = v;
		}

		public string version { get { return mVersion; } }
		public string channel { get { return mChannel; } }
		public string channelAppID { get { return mChannelAppID; } }
		public CyroZa.ListEx<string> abUrlList { get { return mABUrlList; } }
		public CyroZa.ListEx<string> loginAddressList { get { return mLoginAddressList; } }

		public string GetFirstLoginAddress()
		{
			if (mLoginAddressList.Count > 0)
			{
				return mLoginAddressList[0];
			}

			return "";
		}

		public string language { get { return mLanguage; } }
		string mNetMode2Gate = "";
		string mVersionFromSrv = "";
		string mReceiptValidateUrl = "";
		public string netMode2Gate { get { return mNetMode2Gate; } }
		public string receiptValidateUrl { get { return mReceiptValidateUrl; } }
		public int mainVerFromSrv { get { return ParseMainVer(mVersionFromSrv); } }
		public int mainVerOfInstall { get { return ParseMainVer(mVersion); } }
		/// <summary>
		/// Drops the last dot-separated part and packs the rest, right to left, in base 1000:
		/// "1.2.3" gives 2*1 + 1*1000 = 1002. A string with fewer than two parts gives 0, and a
		/// non-numeric part or a null string throws inside the try and also gives 0.
		/// </summary>
		public static int ParseMainVer(string ver)
		{
			int res = 0;
			try
			{
				string[] parts = ver.Split('.');

				if (parts.Length >= 2)
				{
					int multFactor = 1;
					for (int i = parts.Length - 2; i >= 0; --i)
					{
						int itemValue = int.Parse(parts[i]);
						res += multFactor * itemValue;
						multFactor *= 1000;
					}
				}
			}
			catch (System.Exception)
			{
				return 0;
			}

			return res;
		}
		/// <summary>
		/// Always returns 0, and errors only reach the log. If a step throws, fields assigned
		/// before it keep their new values and later ones keep their old values.
		/// </summary>
		public int ReadAppCfgFile(string file_data)
		{
			LogHelper.InfoFormat("Read app config : data len {0}.", file_data.Length);
			XmlDocument doc = new XmlDocument();

			try
			{
				doc.LoadXml(file_data);

				mVersion = DebugConfig.ReadDebugConfig_ReadString(doc, "/Config/Version", ValueAttName, "");
				mChannel = DebugConfig.ReadDebugConfig_ReadString(doc, "/Config/Channel", ValueAttName, "").ToLower();
				mChannelAppID = DebugConfig.ReadDebugConfig_ReadString(doc, "/Config/ChannelAppID", ValueAttName, "");
				mLanguage = DebugConfig.ReadDebugConfig_ReadString(doc, "/Config/Language", ValueAttName, "");
				DevAccount = DebugConfig.ReadDebugConfig_ReadString(doc, "/Config/DevAccount", ValueAttName, "");
				DevPW = DebugConfig.ReadDebugConfig_ReadString(doc, "/Config/DevPW", ValueAttName, "");
				IgnoreWebCfg = DebugConfig.ReadDebugConfig_ReadBool(doc, "/Config/IgnoreWebCfg", ValueAttName, false);

				ReadCfg_Share(doc);

				LogHelper.InfoFormat("App Config : Loaded , Cur language file name '{0}'. ignore web cfg '{1}'. ch '{2}', appid '{3}'."
					, language, IgnoreWebCfg, channel, channelAppID);
			}
			catch (System.Exception ec)
			{
				LogHelper.ErrorFormat("Exp : " + ec.ToString());
			}

			return 0;
		}
		/// <summary>
		/// Each list is cleared right before it is refilled, so a document without that node leaves
		/// the list empty. from_web only changes the log line.
		/// </summary>
		void ReadCfg_Share(XmlDocument doc, bool from_web = false)
		{
			LogHelper.InfoFormat("Read cfg share : from web {0}.  ==  ==  ==  ==  ==  ==  ==  ==  ==  ==  ==  ==  ==", from_web);

			mABUrlList.Clear();

			string strABUrl = DebugConfig.ReadDebugConfig_ReadString(doc, "/Config/ABUrlList", ValueAttName, "");
			// Empty pieces are dropped but pieces are not trimmed: "a,,b" yields a and b, and " b"
			// keeps its leading space.
			string[] strABUrlVec = strABUrl.Split(',');
			for (int i = 0; i < strABUrlVec.Length; i++)
			{
				if (strABUrlVec[i].Length > 0)
				{
					LogHelper.InfoFormat("Read url : '{0}'.", strABUrlVec[i]);
					mABUrlList.Add(strABUrlVec[i]);
				}

			}

			mLoginAddressList.Clear();

			string att_value = DebugConfig.ReadDebugConfig_ReadString(doc, "/Config/LoginAddressList", ValueAttName, "");
			ReadLoginAddressList(att_value, mLoginAddressList);

			// Net2G is read from the attribute named by the UDP constant, not from Value.
			mNetMode2Gate = DebugConfig.ReadDebugConfig_ReadString(doc, "/Config/Net2G", UDP, "");
		}
		/// <summary>
		/// Replaces only the shared settings, so version, channel, language and the dev fields stay
		/// as the first load left them. If the XML does not parse, nothing changes.
		/// </summary>
		public int ReadStartConfigFromWeb(string file_data)
		{
			LogHelper.InfoFormat("Read app config from web : data len {0}.", file_data.Length);
			XmlDocument doc = new XmlDocument();

			try
			{
				doc.LoadXml(file_data);

				ReadCfg_Share(doc, true);
			}
			catch (System.Exception ec)
			{
				LogHelper.ErrorFormat("Exp : " + ec.ToString());
			}

			return 0;
		}

		/// <summary>
		/// Appends to pplist without clearing it. Entries without a port are skipped, and an entry
		/// that fails to parse or resolve is logged and skipped while the rest continue.
		/// </summary>
		public static void ReadLoginAddressList(string att_value, List<string> pplist)
		{
			if (pplist != null)
			{
				string[] login_add_vec = att_value.Split(',');
				for (int i = 0; i < login_add_vec.Length; i++)
				{
					if (login_add_vec[i].Length <= 0)
					{
						continue;
					}

					string ori_str = login_add_vec[i];
					if (StringHelper.ContainsPort(ori_str) == false)
					{
						continue;
					}

					try
					{
						IPAddress ip_address = null;
						int port = 0;
						// A literal ip and port is rewritten through IPAddress.ToString; anything
						// else is treated as a host name.
						if (StringHelper.TryParseIpPortString(ori_str, out ip_address, out port))
						{
							pplist.Add(ip_address.ToString() + ":" + port.ToString());
						}
						else
						{
							// This branch takes the port from the text after the colon.
							int foundIndex = ori_str.IndexOf(':');
							string hostNameOrAddress = ori_str.Substring(0, foundIndex);
							port = int.Parse(ori_str.Substring(foundIndex + 1));

							// Dns.GetHostEntry blocks until resolution ends. Every address it
							// returns is added with the same port, so one entry can yield several
							// items.
							IPHostEntry host = Dns.GetHostEntry(hostNameOrAddress);
							for (int j = 0; j < host.AddressList.Length; j++)
							{
								ip_address = host.AddressList[j];

								pplist.Add(ip_address.ToString() + ":" + port.ToString());
							}
						}
					}
					catch (System.Exception ec)
					{
						LogHelper.ErrorFormat("Parse url failed ! '{0}', exp '{1}'.", ori_str, ec);
					}
				}
			}

			LogHelper.InfoFormat("Read pp count {0} [] [] [] [] [] [] [] [] [] [] [] [] [] []", pplist.Count);
			for (int i = 0; i < pplist.Count; i++)
			{
				LogHelper.InfoFormat("Des : {0}", pplist[i]);
			}
		}
	}
}
