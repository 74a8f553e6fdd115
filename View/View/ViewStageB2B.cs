/*
 * View-side state-machine stage that closes the LoserPanel when it is entered and only logs when
 * it is left. It does no per-frame work and supplies no scene view.
 */
using CyroZa;
using PWClientLogic;
using ElnoNia;

namespace View
{
    public class ViewStageB2B : ViewStageBase
    {
        public ViewStageB2B(string id, FSMMachine control)
            : base(id, control)
        {
        }
        #region 需要重载的方法
        public override void Enter()
        {
            LogHelper.InfoFormat("View B2B Enter +++");
            //在这里销毁战斗界面
            SingletonView<UIMgr>.Instance.CloseUI<LoserPanel>(true);
        }

        public override void Exit()
        {
            LogHelper.InfoFormat("View B2B Exit ------");
        }

        public override void Update(float dt)
        {

        }

        /// <summary>
        /// Returning null means this stage has no scene view for callers to use.
        /// </summary>
        public override IObjView GetSceneView()
        {
            return null;
        }
        #endregion
    }
}
