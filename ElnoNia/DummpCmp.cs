/*
 * A component that overrides every ObjCmp hook with an empty body, so attaching it adds no
 * behaviour while still taking the single slot LogicObj allows per component type.
 */
using JALNEDOR;

namespace ElnoNia
{
    public class DummpCmp : ObjCmp
    {
        public DummpCmp(LogicObj obj)
            : base(obj)
        {
        }

        public override void OnAttach(ILogicObjFactory factory)
        {
        }

        public override void OnStart()
        {
        }

        public override void OnUpdateMS(long ElapseMS)
        {
        }

        public override void PreDestroy(string reason = "")
        {
        }

        public override void OnLogicEvent(int event_id, params object[] args)
        {
        }
    }
}
