/*
 * Runs the startup stage. Enter loads the localized text and guide configuration, points
 * StartStepMgr at its first step and resets ClientLogicCore; each Tick then advances the step
 * manager. The text comes from the folder under ResourceConfig.Path_Text that AppConfig.language
 * names. A successful parse raises logic event 51 on the environment. A failure in either load is
 * only logged, and Enter carries on.
 */
using JALNEDOR;
using JALNEDOR.Base;
using JALNEDOR.Unity;
using ElnoNia;
using CyroZa;
using System;
using System.IO;

namespace PWClientLogic {
	public class LogicStageStart : FSMState
	{
		public const string StateId = "Start";

		DateTime mEnterTime;

		StartStepMgr mStartStepMgr = new StartStepMgr();
		public StartStepMgr startStepMgr { get { return mStartStepMgr; } }

		public LogicStageStart(FSMMachine control)
			: base(StateId, control, null)
		{
		}

		public override void Enter()
		{
			mEnterTime = DateTime.Now;

			//Debug
			LogicSingleton<ClientLogicCore>.Inst.mForbidAllClientOp = false;

			//cfg
			string file_content;
			// An empty language is only logged; the path then becomes Path_Text followed by "/".
			if (string.IsNullOrEmpty(LogicSingleton<AppConfig>.Inst.language))
			{
				LogHelper.ErrorFormat("Cur language is empty !");
			}
			LogHelper.InfoFormat("Cur language file name '{0}'.", LogicSingleton<AppConfig>.Inst.language);
			string path_language = ResourceConfig.Path_Text + LogicSingleton<AppConfig>.Inst.language + "/";
			file_content = LogicSingleton<ClientLogicCore>.Inst.Environment.GetTextData("Text", ResourceConfig.Path_Text + LogicSingleton<AppConfig>.Inst.language + "/");
			if (string.IsNullOrEmpty(file_content))
			{
				LogHelper.ErrorFormat("Exp8900314 Get text data failed ! Path : '{0}'.", ResourceConfig.Path_Text + LogicSingleton<AppConfig>.Inst.language + "/");
			}
			else
			{
				int lang_err = TextCfg.ReadCfgFile(file_content);
				if (lang_err != 0)
				{
					LogHelper.ErrorFormat("Exp8900315 Read config failed ! Err {0}. Path : {1}.", lang_err, path_language);
				}
				else
				{
					LogicSingleton<ClientLogicCore>.Inst.Environment.OnLogicEvent(51);
				}
			}
			{
				// The guide config is loaded whether or not the text load succeeded.
				file_content = LogicSingleton<ClientLogicCore>.Inst.Environment.GetTextData("GuideConfig", ResourceConfig.Path_Config);
				if (string.IsNullOrEmpty(file_content))
				{
					LogHelper.ErrorFormat("Exp8900316 Get text data failed ! Path : '{0}'.", ResourceConfig.Path_Config + "GuideConfig");
				}
				else
				{
					int lang_err = GuideCfg.ReadCfgFile(file_content);
					if (lang_err != 0)
					{
						LogHelper.ErrorFormat("Exp8900317 Read config failed ! ");
					}
				}
			}


			// The first Tick sees this state differ from the manager's last state, so the download
			// step runs.
			mStartStepMgr.state = StartStepMgr.EState.A_DownloadRemoteAppConfig;

			LogicSingleton<ClientLogicCore>.Inst.Reset();
		}

		public override void Exit()
		{
		}

		
		public override void Tick(long elapse_ms)
		{
			mStartStepMgr.Update(elapse_ms);
		}
	}
}
