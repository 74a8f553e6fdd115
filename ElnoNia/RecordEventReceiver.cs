/*
 * Holds incoming record events in first-in, first-out order: Push appends, Pop takes the oldest or
 * returns null when empty, and Reset drops everything pending.
 */
namespace ElnoNia
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    using JALNEDOR;

    public class RecordEventReceiver
    {
        Queue<RecordEvent> mInEventQueue = new Queue<RecordEvent>();

        public string GetStatistic()
        {
            return string.Format("re x {0}.", mInEventQueue.Count);
        }

        public void Reset()
        {
            mInEventQueue.Clear();
        }

        public void Push(RecordEvent re)
        {
            mInEventQueue.Enqueue(re);
        }

        public RecordEvent Pop()
        {
            if (mInEventQueue.Count == 0) return null;
            return mInEventQueue.Dequeue();
        }
    }
}
