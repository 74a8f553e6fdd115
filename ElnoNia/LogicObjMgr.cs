/*
 * Keeps live logic objects in a dictionary keyed by id, plus a queue holding objects removed with
 * delay until ProcessDelQueue drains it. Subclasses supply id generation through GenUID.
 */
using JALNEDOR;
using CyroZa;
using System;
using System.Collections.Generic;

namespace ElnoNia
{
    public abstract class LogicObjMgr : ILogicObjMgr
    {
        public abstract ulong GenUID();

        public LogicObjMgr(ILogger Log = null)
        {
        }

        Dictionary<UInt64, LogicObj> m_Dic = new Dictionary<ulong, LogicObj>();

        Queue<LogicObj> m_DelQueue = new Queue<LogicObj>();

        public int GetObjCount()
        {
            return m_Dic.Count;
        }

        public LogicObj GetObj(ulong Id)
        {
            {
                if (m_Dic.ContainsKey(Id))
                    return m_Dic[Id];
                return null;
            }
        }

        /// <summary>
        /// Only drops the dictionary entry, and no component hook runs; removing an absent id still
        /// returns true.
        /// </summary>
        public bool RemoveObj(ulong id)
        {
            m_Dic.Remove(id);
            return true;
        }

        public string MakeDebugStatistic()
        {
            return string.Format("LogicObj x {0}.", m_Dic.Count);
        }

        public void Reset()
        {
            m_Dic.Clear();
            m_DelQueue.Clear();
        }

        /// <summary>
        /// Dequeues and discards every delayed object; nothing further is called on them here.
        /// </summary>
        public virtual void ProcessDelQueue(long ElapseMS)
        {
            while (m_DelQueue.Count > 0)
            {
                LogicObj each_obj = m_DelQueue.Dequeue();
            }
        }

        /// <summary>
        /// Re-keys a registered object under savedId, while obj.Id itself is unchanged. savedId
        /// must not already be a key, or Add throws before the old entry is removed.
        /// </summary>
        public void ChangeId(LogicObj obj,ulong savedId)
        {
            if (m_Dic.ContainsKey(obj.Id))
            {
                m_Dic.Add(savedId, obj);
                m_Dic.Remove(obj.Id);
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate id; CreateObject checks with GetObj first.
        /// </summary>
        public void AddObj(LogicObj obj)
        {
                m_Dic.Add(obj.Id, obj);
        }

        /// <summary>
        /// Calls PreDestroy on each component, then removes the entry. With Delay, the object is
        /// also queued, which keeps it referenced until ProcessDelQueue.
        /// </summary>
        public void RemoveObj(ulong Id, bool Delay = false)
        {
            if (m_Dic.ContainsKey(Id))
            {
                LogicObj obj = m_Dic[Id];
                ListEx<ObjCmp> cmp_list = obj.GetCmpList();
                for (int i = 0; i < cmp_list.Count; i++) cmp_list[i].PreDestroy();
                if (Delay)
                    m_DelQueue.Enqueue(obj);
                m_Dic.Remove(Id);
            }
        }
    }
}
