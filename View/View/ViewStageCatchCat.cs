/*
 * A view stage whose Enter, Exit and Update do nothing and whose scene view is null, so entering
 * it changes no UI or audio.
 */
using JALNEDOR;
using JALNEDOR.Unity;
using ElnoNia;
using CyroZa;


namespace View
{
    public class ViewStageCatchCat : ViewStageBase
    {
        public ViewStageCatchCat(string id, FSMMachine control) : base(id, control)
        {
        }

        public override void Enter()
        {
        }

        public override void Exit()
        {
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
