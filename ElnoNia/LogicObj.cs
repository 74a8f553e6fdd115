/*
 * A game-logic entity: an id, category, config id and level, plus a list of components kept sorted
 * by init priority and a queue of posted events. InvokeUpdate drives per-tick work: enabled
 * components update, then queued events go to every component, while SendLogicEvent delivers
 * immediately. The manager and factory references are static and overwritten by each constructor,
 * so all objects share the most recently supplied pair. The finalizer and FlushPendingRemoves use
 * a static locked id queue to reconcile collected objects with that manager.
 */
using JALNEDOR;
using CyroZa;
using System;
using System.Collections.Generic;

namespace ElnoNia
{
    public class LogicObj : IDisposable
    {
        /// <summary>
        /// Cap on queued events; PostLogicEvent drops the oldest once the cap is exceeded.
        /// </summary>
        const int MAX_LOGIC_EVENT_IN_QUEUE = 200;

        private static ILogicObjMgr    m_ObjMgrInterface = null;
        private static ILogicObjFactory m_ObjFactoryInterface = null;
        
        private static DummyObjView     m_DummyView = new DummyObjView();

        private static readonly Queue<ulong> s_PendingRemoveIds = new Queue<ulong>();

        /// <summary>
        /// Drains the queue under the same lock the finalizer takes, since finalizers run on a
        /// separate thread. RemoveObj is called only for ids that the manager no longer maps to an
        /// object.
        /// </summary>
        private static void FlushPendingRemoves()
        {
            if (m_ObjMgrInterface == null)
                return;
            lock (s_PendingRemoveIds)
            {
                while (s_PendingRemoveIds.Count > 0)
                {
                    ulong id = s_PendingRemoveIds.Dequeue();
                    if (m_ObjMgrInterface.GetObj(id) == null)
                        m_ObjMgrInterface.RemoveObj(id);
                }
            }
        }

        private ulong   m_Id;
        private int m_Category;
        private string m_CreatorName = string.Empty;
        int m_Level = 0;
        string m_CfgId = string.Empty;

        long m_TickCount = 0;

        //share view参数
        IObjView             m_View;

        //data
        private Dictionary<System.Type, ObjCmp> m_DicCmpByType = new Dictionary<Type, ObjCmp>();
        private ListEx<ObjCmp>   m_CmpList = new ListEx<ObjCmp>();

        Queue<LogicEventMsg> m_QueueLogicEvent = new Queue<LogicEventMsg>();
        DataVessel m_DV = null;
        /// <summary>
        /// 数据域 - 临时数据变量寄存器
        /// </summary>
        public DataVessel dv
        {
            get
            {
                // Created on first access, so objects that never use it allocate none.
                if (m_DV == null)
                {
                    m_DV = new DataVessel(false, null, false);
                }
                return m_DV;
            }
        }

        /// <summary>
        /// Any DummyObjView instance counts as invalid, because the check compares the runtime type
        /// with the shared dummy's type.
        /// </summary>
        public static bool IsObjViewValid(IObjView view)
        {
            if (view == null)
                return false;
            if (view.GetType() == m_DummyView.GetType())
                return false;
            return true;
        }

        public static IObjView GetDummyObjView()
        {
            return m_DummyView;
        }

        public static LogicObj Allocate(
            ILogicObjMgr ObjMgr
            , ILogicObjFactory ObjFactory
            , string creator_name
            , ulong Id
            , int category
            , string cfg_id
            , int level)
        {
            // An id of 0 is only logged here; the object is still built.
            if (Id == 0)
            {
                Singleton<LogHelper>.Inst.Log.ErrorFormat("Exp94309872 Logic obj id is 0 ! Cfg id '{0}', level {1}.", cfg_id, level);
            }
            // Pending removals are applied before the constructor replaces the static manager
            // reference.
            FlushPendingRemoves();
            return new LogicObj(ObjMgr, ObjFactory, creator_name, Id, category, cfg_id, level);
        }

        public void Dispose()
        {
        }
        
        internal LogicObj(
            ILogicObjMgr ObjMgr
            , ILogicObjFactory ObjFactory
            , string creator_name
            , ulong Id, int category
            , string cfg_id
            , int level)
        {
            m_ObjMgrInterface = ObjMgr;
            m_ObjFactoryInterface = ObjFactory;

            m_CreatorName = creator_name;
            m_Id = Id;
            m_Category = category;

            m_CfgId = cfg_id;
            m_Level = level;
        }
        /// <summary>
        /// The finalizer queues the id for removal from the static manager on the next allocation
        /// or lookup. An id held again by a live object is kept in the manager.
        /// </summary>
        ~LogicObj()
        {
            if (m_ObjMgrInterface != null)
            {
                lock (s_PendingRemoveIds)
                {
                    s_PendingRemoveIds.Enqueue(m_Id);
                }
            }
        }

        // 测试接口
        public bool IsAvatarObj()
        {
            return false;
        }
        
        public ulong Id { get { return m_Id; } }

        //调用TickUpdate的函数
        public void InvokeUpdate(long elapse_ms)
        {
            // Component updates run in list order, highest mPriorityOfInit first, and skip
            // disabled components.
            ListEx<ObjCmp> cmp_list = GetCmpList();
            for (int i = 0; i < cmp_list.Count; i++)
            {
                ObjCmp cmp = cmp_list[i];
                if (cmp.Enable)
                    cmp.OnUpdateMS(elapse_ms);
            }

            int msg_count = 0;
            // Queued events reach every component, enabled or not, after all updates have run. At
            // most six are handled per call, because the break fires once msg_count reaches 6; a
            // queue of 10 leaves 4 for the next tick.
            while (m_QueueLogicEvent.Count > 0)
            {
                LogicEventMsg msg = m_QueueLogicEvent.Dequeue();
                for (int i = 0; i < cmp_list.Count; i++)
                {
                    ObjCmp cmp = cmp_list[i];
                    cmp.OnLogicEvent(msg.Event_id, msg.Args);
                }

                msg_count++;
                if (msg_count > 5)
                {
                    break;
                }
            }

			m_TickCount++;
        }

        //设置不频繁读取的数据域外面保存的变量!!!!
        internal void SetRedundantCmpVar()
        {
        }

        public long TickCount { get { return m_TickCount; } }

        public string CreatorName { get { return m_CreatorName; } }

        public string CfgId { get { return m_CfgId; } }

        public int Level { get { return m_Level; } }

        public void SetLevel(int v) { m_Level = v; }

        public static ILogicObjMgr ObjMgr { get { return m_ObjMgrInterface; } }

        public static ILogicObjFactory ObjFactory { get { return m_ObjFactoryInterface; } }

        public static LogicObj FindObjById(ulong objid)
        {
            if (m_ObjMgrInterface == null)
                return null;
            FlushPendingRemoves();
            return m_ObjMgrInterface.GetObj(objid);
        }

        public int Category { get { return m_Category; } }

        /// <summary>
        /// Gives one bit per category: category 3 gives 8. C# masks a uint shift count to its low
        /// five bits, so category 33 gives 2.
        /// </summary>
        public uint CategoryMask
        {
            get
            {
                uint mask = 1;
                return (mask << m_Category);
            }
        }

        /// <summary>
        /// 真实view
        /// </summary>
        public IObjView RealView { get { return m_View; } }
        /// <summary>
        /// view的封装，防止空异常
        /// </summary>
        public IObjView View
        {
            get
            {
                if (m_View == null)
                    return m_DummyView;
                return m_View;
            }
        }

        /// <summary>
        /// The view may be null; View then returns the dummy and RealView returns null.
        /// </summary>
        public void SetViewInst(IObjView view)
        {
            m_View = view;
        }

        /// <summary>
        /// Returns the live list, not a copy; callers iterate it directly.
        /// </summary>
        public ListEx<ObjCmp> GetCmpList()
        {
            return m_CmpList;
        }

        public void EnableAllCmp(bool enable)
        {
            for (int i = 0; i < m_CmpList.Count; i++)
            {
                ObjCmp cmp = m_CmpList[i];
                cmp.SetEnable(enable);
            }
        }
        
        /// <summary>
        /// Looks up by exact runtime type, so a component registered as a subclass is not found
        /// through its base type.
        /// </summary>
        public T GetCmp<T>(bool log = false)
            where T : ObjCmp
        {
            Type t = typeof(T);
            if (m_DicCmpByType.ContainsKey(t))
                return m_DicCmpByType[t] as T;
            return null;
        }

        /// <summary>
        /// Removes the component from both the list and the type map without calling PreDestroy or
        /// any other hook on it.
        /// </summary>
        public bool RemoveCmp<T>()
            where T : ObjCmp
        {
            Type t = typeof(T);
            if (!m_DicCmpByType.ContainsKey(t))
                return false;
            ObjCmp cmp = m_DicCmpByType[t];
            m_CmpList.Remove(cmp);
            m_DicCmpByType.Remove(t);
            return true;
        }

        /// <summary>
        /// A second component of a type already present is ignored: it is neither added nor
        /// attached. A new one is added, the list is re-sorted by priority, its enable flag is set,
        /// and then OnAttach is called with the static factory.
        /// </summary>
        public void AddCmp(ObjCmp cmp, bool enable = true)
        {
            if (!m_DicCmpByType.ContainsKey(cmp.GetType()))
            {
                m_CmpList.Add(cmp);
                m_DicCmpByType.Add(cmp.GetType(), cmp);
                m_CmpList.Sort(ComparisonPriorityOfInit);

                cmp.SetEnable(enable);
                cmp.OnAttach(m_ObjFactoryInterface);
            }

            if (m_DicCmpByType.Count == 0)
                LogHelper.ErrorFormat("Invalid type-cmp dic count.  creator {0}.", m_CreatorName);
            if (m_CmpList.Count == 0)
                LogHelper.ErrorFormat("Invalid cmp list count.  creator {0}.", m_CreatorName);
        }

        /// <summary>
        /// Delivers synchronously to every component in list order, ignoring both the enable flag
        /// and the event queue.
        /// </summary>
        public void SendLogicEvent(int event_id, params object[] args)
        {
            ListEx<ObjCmp> cmp_list = GetCmpList();
            for (int i = 0; i < cmp_list.Count; i++)
            {
                cmp_list[i].OnLogicEvent(event_id, args);
            }
        }

        /// <summary>
        /// Higher mPriorityOfInit sorts first. The comparison never reports equality, so components
        /// with equal priority have no defined relative order.
        /// </summary>
        private int ComparisonPriorityOfInit(ObjCmp x, ObjCmp y)
	    {
		    if (x.mPriorityOfInit > y.mPriorityOfInit)
			    return -1;
            return 1;
	    }

        public void PostLogicEvent(int event_id, params object[] args)
        {
            // With 200 events queued, posting a 201st logs an error and discards the oldest,
            // leaving 200.
            m_QueueLogicEvent.Enqueue(new LogicEventMsg(event_id, args));
            if (m_QueueLogicEvent.Count > MAX_LOGIC_EVENT_IN_QUEUE)
            {
                Singleton<LogHelper>.Inst.Log.ErrorFormat("Exp40204093 Obj logic event queue overflow ! Obj {0}, {1}, event count {2}.", 
                    Id, CfgId, m_QueueLogicEvent.Count);
                m_QueueLogicEvent.Dequeue();
            }
        }

        public bool active { get { return mActive; } }
        bool mActive = true;
        public void SetActive(bool v)
        {
            mActive = v;
        }

        /// <summary>
        /// A record of one posted event; Args keeps the caller's array reference.
        /// </summary>
        internal class LogicEventMsg
        {
            internal int Event_id;
            internal object[] Args;

            internal LogicEventMsg(int event_id, object[] args)
            {
                Event_id = event_id;
                Args = args;
            }
        }
    }
}
