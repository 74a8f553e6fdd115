/*
 * Maps each event id to a single handler and invokes it on dispatch. Registering again for the
 * same id replaces the earlier handler rather than adding to it.
 */
using System.Collections.Generic;

namespace ElnoNia
{
    public class LogicEventDispatcher
    {
        public delegate void HandleLogicEvent(int event_id, object[] args);

        private Dictionary<int, HandleLogicEvent> mDelegateDic = new Dictionary<int, HandleLogicEvent>();

        public void AddHandleDelegate(int event_id, HandleLogicEvent d)
        {
            if (mDelegateDic.ContainsKey(event_id))
                mDelegateDic.Remove(event_id);
            mDelegateDic.Add(event_id, d);
        }

        public void RemoveHandleDelegate(int event_id)
        {
            mDelegateDic.Remove(event_id);
        }

        public void DispathLogicEvent(int event_id, object[] args)
        {
            // An id with no handler is ignored silently.
            if (mDelegateDic.ContainsKey(event_id))
                mDelegateDic[event_id].Invoke(event_id, args);
        }
    }   
}
