/*
 * The base class for components. Each holds its owning object and an enable flag, and overrides
 * only the empty hooks it needs; LogicObj calls those hooks in order of mPriorityOfInit.
 */
namespace ElnoNia
{
    public abstract class ObjCmp
    {
        private LogicObj m_Obj;
        private bool m_Enable;

        protected internal int mPriorityOfInit; // 优先级, 数字越大则该cmp初始化越早

        public ObjCmp(LogicObj obj)
        {
            m_Obj = obj;
            // Enabled by default, though AddCmp overwrites this with its enable argument. The flag
            // only gates OnUpdateMS, not events.
            m_Enable = true;
        }

        public LogicObj Obj
        {
            get
            {
                return m_Obj;
            }
        }

        public bool Enable { get { return m_Enable; } }

        public void SetEnable(bool v) { m_Enable = v; }

        virtual public void OnAttach(ILogicObjFactory factory) { }

        virtual public void OnStart() { }

        virtual public void PreDestroy(string reason = "") { }

        virtual public void OnUpdateMS(long ElapseMS) { }

        virtual public void OnLogicEvent(int event_id, params object[] args) { }
    }
}
