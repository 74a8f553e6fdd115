/*
 * Builds and destroys logic objects. Creators are registered by reflection under the name each
 * reports. CreateObject resolves an id, registers the new object with the manager, lets the named
 * creator attach components, then starts them. DestroyObject tears down the view, calls PreDestroy
 * on the components and removes the object from the manager, optionally through its delay queue.
 * Init must be called before use, since the logger, manager and view factory are assigned there.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using JALNEDOR;
using CyroZa;

namespace ElnoNia
{
    public class LogicObjectFactory : ILogicObjFactory
    {
        protected ILogger m_Log;

        protected Dictionary<string, LogicObjCreator> mDicLogicObjCreator = new Dictionary<string, LogicObjCreator>();

        protected LogicObjMgr m_ObjMgr = null;

        public LogicObjectFactory()
        {
        }

        public virtual void Init(LogicObjMgr objmgr, IObjViewFactory view_factory)
        {
            m_Log = Singleton<LogHelper>.Inst.Log;
            m_ObjMgr = objmgr;

            m_ViewFactory = view_factory;
        }

        private int GetCategory(string creator_name)
        {
            if (!mDicLogicObjCreator.ContainsKey(creator_name))
                return 0; // 返回无效的分类
            return mDicLogicObjCreator[creator_name].GetCategory();
        }

        /// <summary>
        /// Instantiates the type through its parameterless constructor. A type that fails to
        /// construct is logged and skipped. When two creators report the same name, the first
        /// registered keeps it and the later one is logged and dropped.
        /// </summary>
        public void RegisterLogicObjCreator(string assembly_name, Type type)
        {
            if (!type.IsAbstract && type.IsSubclassOf(typeof(LogicObjCreator)))
            {
                LogicObjCreator creator = null;
                try
                {
                    creator = Activator.CreateInstance(type) as LogicObjCreator;
                }
                catch (System.Exception e)
                {
                    m_Log.Error(" Error when Create:" + type.FullName);
                    m_Log.Error(e.StackTrace);
                }
                if (creator == null)
                {
                    Singleton<LogHelper>.Inst.Log.ErrorFormat("Exp710937241 Creator is null ! Assembly '{0}', Type '{1}'.", assembly_name, type);
                    return;
                }
                int cat = creator.GetCategory();
                string name = creator.GetCreatorName();
                if (mDicLogicObjCreator.ContainsKey(name))
                    m_Log.Error("Exp3404928 Duplicate creator type :" + name);
                else
                    mDicLogicObjCreator.Add(name, creator);
            }
        }

        public string GetStatistic()
        {
            return m_ObjMgr.MakeDebugStatistic();
        }


        private IObjViewFactory m_ViewFactory = null;

        /// <summary>
        /// A non-zero specify_id is used as given, while 0 asks the manager's GenUID for one. A
        /// null cfg_id, an id of 0 from either source, or an id already in the manager returns null
        /// after logging; the duplicate case also logs the current stack trace.
        /// </summary>
        public LogicObj CreateObject(
            string creator_name
            , string cfg_id
            , int level
            , ulong specify_id = 0)
        {
            if (cfg_id == null)
            {
                Singleton<LogHelper>.Inst.Log.ErrorFormat("Exp49409720 Create object fail ! Cfg id is null !");
                return null;
            }
            
            // An unregistered creator name still yields an object, with category 0 and no
            // components.
            int category = GetCategory(creator_name);
            ulong id = 0;
            if (specify_id != 0)
                id = specify_id;
            else
                id = m_ObjMgr.GenUID();
           
            if (id == 0)
            {
                m_Log.ErrorFormat("Exp3049287721 Inst id is zero !  Specify id {0}.", specify_id);
                return null;
            }
            LogicObj other_obj = m_ObjMgr.GetObj(id);
            if (other_obj != null)
            {
                m_Log.ErrorFormat("Exp3049287123 Inst id is duplicated !  Id {0}. Exist lo '{1}'. Try to create '{2}'. specify id '{3}'.", id, other_obj.CfgId, cfg_id, specify_id);

                // debug
                StackFrame[] stackframe = new StackTrace().GetFrames();
                m_Log.Error(StringHelper.StackFrameArrayToString(stackframe));
                return null;
            }

            LogicObj new_object = LogicObj.Allocate(m_ObjMgr, this, creator_name, id, category, cfg_id, level);


            // The object is registered before components are attached, so it is already findable
            // by id during AttachCmpForObj and OnStart.
            m_ObjMgr.AddObj(new_object);

            // 注册CMP
            LogicObjCreator logicobj_creator = null;
            if (mDicLogicObjCreator.TryGetValue(creator_name, out logicobj_creator))
            {
                logicobj_creator.AttachCmpForObj(new_object);
            }

            new_object.SetRedundantCmpVar();

            // OnStart runs after all components are attached, in priority order with the highest
            // first.
            ListEx<ObjCmp> object_cmps = new_object.GetCmpList();
            for (int i = 0; i < object_cmps.Count; i++) 
                object_cmps[i].OnStart();

            return new_object;
        }

        /// <summary>
        /// obj.View substitutes the dummy view for a missing one, so this branch always runs. With
        /// a view factory set, DestroyObjView is called instead of DeInitView.
        /// </summary>
        public void DestroyObject(LogicObj obj, bool delay=false)
        {
            IObjView view = obj.View;
            if (view != null)
            {
                if (m_ViewFactory != null)
                    m_ViewFactory.DestroyObjView(obj);
                else
                    view.DeInitView();
            }
            
            ListEx<ObjCmp> object_cmps = obj.GetCmpList();
            for (int i = 0; i < object_cmps.Count; i++)
            {
                ObjCmp each_cmp = object_cmps[i];
                each_cmp.PreDestroy();
            }

            // With delay true, the manager queues the object until ProcessDelQueue; either way,
            // the id leaves the map.
            m_ObjMgr.RemoveObj(obj.Id, delay);
        }

        /// <summary>
        /// An unknown id is ignored.
        /// </summary>
        public void DestroyObject(ulong ObjId, bool delay=false)
        {
            LogicObj new_object = m_ObjMgr.GetObj(ObjId);
            if (new_object == null)
            {
                return;
            }

            DestroyObject(new_object, delay);
        }
    }
}
