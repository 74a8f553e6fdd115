/*
 * Shows the loading panel with the logic core's login percentage on every frame while this stage
 * is active. Enter does nothing, and Exit closes all UI, shows the panel once more with the
 * current percentage, turns audio off and collects Unity data.
 */
using UnityEngine;
using JALNEDOR;
using JALNEDOR.Unity;
using CyroZa;
using PWClientLogic;
using ElnoNia;


namespace View
{
    public class ViewStageLogin : ViewStageBase
    {
        public ViewStageLogin(string id, FSMMachine control) : base(id, control)
        {
        }

        public override void Enter()
        {
            
        }


        public override void Exit()
        {
            SingletonView<UIMgr>.Instance.CloseAll();
            SingletonView<UIMgr>.Instance.ShowLoadindPanel(true, LogicSingleton<ClientLogicCore>.Inst.LoginPercent);
            Launcher.Inst.mAudioSource.GetComponent<AudioManager>().SetOFfAudio();
            UtilTools.CollectUnityAllData();
        }

        public override void Update(float dt)
        {
            SingletonView<UIMgr>.Instance.ShowLoadindPanel(true, LogicSingleton<ClientLogicCore>.Inst.LoginPercent);
        }

        public override IObjView GetSceneView()
        {
            return null;
        }
    }
}
