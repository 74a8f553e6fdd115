/*
 * Creates, tracks and destroys the view attached to each logic object. The logic object's creator
 * name selects a view type from a table filled in OnCreate; the new instance is attached,
 * initialized and recorded by object id, with DummyObjView substituted when construction or
 * initialization throws. DestroyObjView reverses this, and the GetView overloads look views up by
 * object or id.
 */
using System;
using System.Collections.Generic;
using CyroZa;
using ElnoNia;
using UnityEngine;
using JALNEDOR;
namespace View
{
    public class ObjViewFactory : Singleton<ObjViewFactory>, IObjViewFactory
    {

        /// <summary>
        /// Keys are matched against LogicObj.CreatorName; adding the same name twice throws from
        /// Dictionary.Add.
        /// </summary>
        private Dictionary<string, Type> mDicCreator = new Dictionary<string, Type>();

        /// <summary>
        /// One view per logic object id; CreateObjView adds entries and DestroyObjView removes
        /// them.
        /// </summary>
        Dictionary<ulong, IObjView> mViews = new Dictionary<ulong, IObjView>();
		
		public int GetViewCount()
		{
			return mViews.Count;
		}

		public int GetDicCreatorCount()
		{
			return mDicCreator.Count;
		}

        /// <summary>
        /// Entries whose logic object can no longer be found by id are skipped.
        /// </summary>
        public void PrintExistedView()
        {
            Singleton<LogHelper>.Inst.Log.InfoFormat("Print existed view , count {0} :", mViews.Count);
            foreach (var pair in mViews)
            {
                ulong  id = pair.Key;
                IObjView view = pair.Value;
                var obj = ElnoNia.LogicObj.FindObjById(id);
                if (null == obj)
                {
                    continue;
                }
                string goName = string.Empty;
                bool hActive = false;
                GameObject go = view.GetGameObject();
                if (null != go)
                {
                    goName = go.name;
                    hActive = go.active;
                }
                Singleton<LogHelper>.Inst.Log.InfoFormat("Obj view : '{0}', {1}. go '{2}', active {3}."
                , 
                obj.CfgId, 
                obj.Id, 
                goName,
                hActive
                );
            }
        }

        protected override void OnCreate()
        {
            _InitObjViewFactory();
        }

        private void _InitObjViewFactory()
        {
            mDicCreator.Add("GameRoom", typeof(ViewGameRoom));
            mDicCreator.Add("GameBoardAirBattle", typeof(ViewGameBoardAirBattle));
            mDicCreator.Add("UnitAirBattle", typeof(ViewUnitAirBattle));
            mDicCreator.Add("Bullet", typeof(ViewBullet));
        }

        /// <summary>
        /// Returns the existing view unchanged when the object already has one, and null when the
        /// creator name is unregistered or the instance does not implement IObjView; nothing is
        /// recorded in either case.
        /// </summary>
        public IObjView CreateObjView(LogicObj obj)
        {
            if (null != obj.RealView)
            {
                Singleton<LogHelper>.Inst.Log.ErrorFormat("Exp4902983982 View of obj is not null ! Obj '{0}', id {1}.  Existed obj view type '{2}'.",
                    obj.CfgId,obj.Level, obj.RealView.GetType()
                    );
                return obj.RealView;
            }
            IObjView objView = null;
            string creatorName = obj.CreatorName;
            if (!mDicCreator.ContainsKey(creatorName))
            {

                LogHelper.ErrorFormat("Exp42392883 Can't find view creator for " + creatorName);
                return null;
            }
            Type type = mDicCreator[creatorName];
            try
            {
                objView = Activator.CreateInstance(type) as IObjView;
            }
            catch (System.Exception ex)
            {
                LogHelper.ErrorFormat("ObjectChiefType {0}, 's view {1}create failed:",
                creatorName, type.FullName);
                LogHelper.ErrorFormat(ex.StackTrace);
                // A construction failure still yields a view, so the object is not left without
                // one on this path.
                objView = new DummyObjView();
            }
            if (null != objView)
            {
                Type viewType = objView.GetType();
                try
                {
                    obj.SetViewInst(objView);
                    objView.InitView(obj);
                }
                catch (Exception ex)
                {
                    Singleton<LogHelper>.Inst.Log.ErrorFormat("Init view failed !  Obj {0}, {1}. View '{2}'. Msg '{3}'.", 
                    creatorName, obj.CfgId, viewType, ex.Message);
                    Singleton<LogHelper>.Inst.Log.Error(ex.StackTrace);
                    // The dummy replaces the failed view on the logic object and is initialized in
                    // its place.
                    objView = new DummyObjView();
                    obj.SetViewInst(objView);
                    objView.InitView(obj);
                }
                // On a duplicate id the earlier entry stays in mViews and only an error is logged,
                // while the logic object now holds the new view.
                if (mViews.ContainsKey(obj.Id))
                {
                    Singleton<LogHelper>.Inst.Log.ErrorFormat("同一个LogicObj 创建了两次View {0} {1}. Logic obj '{2}', {3}.",
                    objView, GetView(obj), creatorName, obj.Id);
                }
                else
                {
                    mViews.Add(obj.Id, objView);
                }
            }
            return objView;
        }

        /// <summary>
        /// Detaches the view before DeInitView runs; returns 0 in every case, including when the
        /// object had no view.
        /// </summary>
        public int DestroyObjView(LogicObj obj)
        {
            IObjView objView = obj.RealView;
            obj.SetViewInst(null);
            if (null == objView)
            {
                return 0;
            }
            objView.DeInitView();
            ulong id = obj.Id;
            if (mViews.ContainsKey(id))
            {
                mViews.Remove(id);
            }
            else 
            {
                LogHelper.ErrorFormat("Can't find view of obj {0}, {1}.",
                    obj.Id, obj.CfgId
                    );
            }
            return 0;
        }
        
        public T GetView<T>(LogicObj obj) where T : class, IObjView
        {
            return GetView<T>(obj.Id);
        }
        /// <summary>
        /// Returns null when no view is recorded for the id or the recorded view is not a T.
        /// </summary>
        public T GetView<T>(ulong objId) where T : class, IObjView
        {
            if (mViews.ContainsKey((ulong)objId))
            {
                return mViews[(ulong)objId] as T;
            }
            return default(T);
        }
        public IObjView GetView(LogicObj obj)
        {
            return GetView(obj.Id);
        }
        public IObjView GetView(ulong objId)
        {
            if (mViews.ContainsKey(objId))
            {
                return mViews[objId] as IObjView;
            }
            return null;
        }


    }
}
