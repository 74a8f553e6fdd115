/*
 * Downloads a notify text from the asset-bundle URL on a coroutine hosted by Launcher.Inst and,
 * when the text is non-empty, shows it in a one-button tip box and stops. A failed or empty
 * download is only logged, with no retry.
 */
using System.Collections;
using System.Collections.Generic;
using PWClientLogic;
using ElnoNia;
using CyroZa;
using UnityEngine;
using JALNEDOR;

namespace View
{
	public class NotifyTextDownMgr : Singleton<NotifyTextDownMgr>
	{
		Coroutine mDownTask;

		string strNotifyUrl = string.Empty;

		public void StartRun()
		{
			mDownTask = Launcher.Inst.StartCoroutine(DownNotifyText());
		}
		public void StopRun()
		{
			Launcher.Inst.StopCoroutine(mDownTask);
		}

		IEnumerator DownNotifyText()
		{
			strNotifyUrl = LogicSingleton<AppConfig>.Inst.GetABUrl() + "/Notify/text.txt";

			LogHelper.InfoFormat("Pre download notify from web : url '{0}'.    TTTTTTTTTTTTTTTTTT", strNotifyUrl);


			string strGetNotifyInfo = "";

			WWW www = null;
			// If the WWW constructor throws, www stays null; yielding null waits one frame and the
			// failure branch logs the URL.
			try
			{
				www = new WWW(strNotifyUrl);
			}
			catch { };

			yield return www;
			if (www != null && string.IsNullOrEmpty(www.error))
			{
				string http_text = www.text;
				strGetNotifyInfo = http_text;
				www.Dispose();
			}
			else
			{
				LogHelper.InfoFormat("Download NotifyText file failed ! url '{0}'.", strNotifyUrl);
			}
			LogHelper.InfoFormat("===================GetNotifyInfo::{0}", strGetNotifyInfo);


			if (!string.IsNullOrEmpty(strGetNotifyInfo))
			{
				string content = MultiTextMgr.FormatStringByKey(strGetNotifyInfo);
				TipsManagerPanel.BoxTipText("CommonPanel_0001", content, TipsManagerPanel.ButtonNumType.UseOneButton);
				StopRun();
			}
		}
	}

}
