/*
 * A view factory that gives every object the shared dummy view and treats destruction as a no-op
 * returning 0.
 */
namespace ElnoNia
{
    public class DummyObjViewFactory : IObjViewFactory
    {
        public IObjView CreateObjView(LogicObj obj)
        {
            return LogicObj.GetDummyObjView();
        }

        public int DestroyObjView(LogicObj obj)
        {
            return 0;
        }
    }
}
