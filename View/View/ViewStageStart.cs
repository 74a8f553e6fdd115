/*
 * Start stage of the view state machine, run on every Enter. It counts and logs the visit, then
 * initializes the sound manager and the pool singletons. It creates the start and login panels and
 * plays background music unless the MusicClose preference is set. It resets sprite scales, hides
 * DefaultPanel and prefills the login fields from AppConfig. It initializes star-player
 * achievements once, starts the notice text runner and queues the start-config download. Exit
 * closes every UI panel.
 */
using ElnoNia;
using PWClientLogic;
using CyroZa;
using UnityEngine;
using System;
using View;
using JALNEDOR;

namespace View
{
    public class ViewStageStart : ViewStageBase
    {
        /// <summary>
        /// Counts Enter calls over this object's lifetime and is only logged. It starts at zero, so
        /// the first entry logs 1.
        /// </summary>
        private int mEnterCount;
        private DateTime mStartTime;

        public ViewStageStart(string id, FSMMachine control) : base(id, control) { }

        public override void Enter()
        {
            ++mEnterCount;
            LogHelper.InfoFormat("View Stage : enter '{0}'. enter count {1}. VVVVVVVVVVVVVVVVVVVVVVVVVVVVVV", GetID(), mEnterCount);

            mStartTime = DateTime.UtcNow;

            SingletonView<SoundManager>.Instance.Init();

            // Each pool singleton's Init runs on every entry to this stage, not just the first.
            SingletonView<PoolSingleton>.Instance.Init();
            SingletonView<GoldBlowingPoolSingleton>.Instance.Init();
            SingletonView<FlyWordPoolSingleton>.Instance.Init();
            SingletonView<DiamondElePoolSingleton>.Instance.Init();
            SingletonView<EleCoronaEffectPoolSingleton>.Instance.Init();
            SingletonView<BomberEffectPoolSingleton>.Instance.Init();
            SingletonView<BombeSettlementPanelSingleton>.Instance.Init();

            SingletonView<UIMgr>.Instance.CreateUI<UIStart>();
            // UILogin must exist before the Get-and-cast below. Otherwise the as-cast yields null
            // and setting inputAccount throws.
            SingletonView<UIMgr>.Instance.CreateUI<UILogin>();
            //背景音乐
            Launcher.Inst.mAudioSource.GetComponent<AudioManager>().OnStart();
            // Music starts only when MusicClose is 0, which is also the default when the
            // preference was never saved. Any other stored value keeps it silent.
            if (Singleton<ClientEnv>.Instance.PlayerPrefs_GetInt("MusicClose", 0) == 0)
            {
                Launcher.Inst.mAudioSource.GetComponent<AudioManager>().SetBgAudio(0, true);
            }
            var cameraScale = Launcher.Inst.mCamera.GetComponent<CameraScaleOrthographic>();
            var oneScale = Vector3.one;  
            // The sprite scale and both sprite root transforms are reset to (1,1,1) on every
            // entry.
            Launcher.Inst.mSpriteScale = oneScale;
            Launcher.Inst.m3DSpriteTsf.localScale = oneScale;
            Launcher.Inst.m3DSpriteTopTsf.localScale = oneScale;
            var defaultPanelTransform = Launcher.Inst.mUICanvasTsf.Find("DefaultPanel");
            // Transform.Find returns null when the canvas has no child named DefaultPanel, and
            // then the hide step is skipped.
            if (null != defaultPanelTransform)
            {
                UtilTools.SetActiveSafe(defaultPanelTransform.gameObject, false);
            }

            UILogin login = (SingletonView<UIMgr>.Instance.Get<UILogin>() as UILogin);
            login.inputAccount.text = LogicSingleton<AppConfig>.Inst.DevAccount;
            login.inputPassword.text = LogicSingleton<AppConfig>.Inst.DevPW;

            // The initialization flag keeps achievement setup from repeating when the stage is
            // re-entered.
            if (false == StarPlayersManager.Instance.StarPlayersAchievementinitialize)
                StarPlayersManager.Instance.AchievementInit();

            if (LogicSingleton<ClientLogicCore>.Inst.StageMgr.lastStateID == "Login")
            {
            }

            Singleton<NotifyTextDownMgr>.Instance.StartRun();

            Singleton<TaskManager>.Instance.CreateTask(Launcher.Inst.CoDownLoadStartConfigImp(), true);
        }

        public override void Exit()
        {
            // Closes every panel, including the UIStart and UILogin panels created in Enter.
            SingletonView<UIMgr>.Instance.CloseAll();
        }

        public override void Update(float dt)
        {
        }

        public override IObjView GetSceneView()
        {
            return null;
        }
    }
}
