/*
 * A stage with no scene of its own: it passes its id and machine to ViewStageBase, and
 * GetSceneView returns null.
 */
using ElnoNia;
using CyroZa;

namespace View
{
    public class ViewStageDummy : ViewStageBase
    {
        public ViewStageDummy(string id, FSMMachine control) : base(id, control)
        {

        }

        //-------------------------------------------------------------
        public override IObjView GetSceneView()
        {
            return null;
        }
    }
}
