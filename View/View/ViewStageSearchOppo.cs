/*
 * Finite-state stage that shows the UISearchOppo panel on Enter and closes it on Exit. Each step
 * runs only when UIMgr already holds that panel. The stage records its UTC entry time, does no
 * per-frame work and has no scene view.
 */
using CyroZa;
using ElnoNia;
using System;

namespace View
{
    public class ViewStageSearchOppo : ViewStageBase
    {
        private DateTime mStartTime;

        public ViewStageSearchOppo(string id, FSMMachine control) : base(id, control) { }

        public override void Enter()
        {
            mStartTime = DateTime.UtcNow;

            UIBase page = SingletonView<UIMgr>.Instance.Get<UISearchOppo>();
            // When Get yields null, this stage does not create the panel; ShowUI is simply
            // skipped.
            if (null != page)
            {
                SingletonView<UIMgr>.Instance.ShowUI<UISearchOppo>();
            }
        }

        public override void Exit()
        {
            UIBase page = SingletonView<UIMgr>.Instance.Get<UISearchOppo>();
            if (null != page)
            {
                SingletonView<UIMgr>.Instance.CloseUI<UISearchOppo>(true, false);
            }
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
