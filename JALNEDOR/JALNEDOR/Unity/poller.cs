/*
 * Runs queued callbacks on whichever thread calls Update. Add can be called from any thread and
 * only locks a staging queue. Update moves everything in that staging queue into a second queue
 * under the lock, then runs the actions outside it. Work added while a run is in progress waits
 * for the next Update.
 */
using System;
using System.Threading;
using System.Collections.Generic;

namespace JALNEDOR.Unity
{
    internal class Poller
    {
        Thread mWorker;
        bool mAsyncRunning = false;

        Queue<System.Action> localQueueTemp = new Queue<Action>();
        Queue<System.Action> workLocalqueueTemp = new Queue<Action>();
        Queue<System.Action> localQueue = new Queue<Action>();
        Queue<System.Action> workLocalqueue = new Queue<Action>();
        System.Threading.AutoResetEvent mAsyncWaiter = new System.Threading.AutoResetEvent(false);

        public Poller()
        {

        }

        public void Add(System.Action action)
        {
            lock (localQueueTemp)
                localQueueTemp.Enqueue(action);

        }

        /// <summary>
        /// Actions are moved out under the lock and executed after it is released, so a slow
        /// callback never holds the lock that other threads' Add calls need.
        /// </summary>
        public void Update()
        {
            lock (localQueueTemp)
            {
                while (localQueueTemp.Count > 0)
                {
                    localQueue.Enqueue(localQueueTemp.Dequeue());
                }
            }

            while (localQueue.Count > 0)
            {
                var action = localQueue.Dequeue();
                // A null action is skipped, and an exception from one action is logged without
                // stopping the remaining actions in this pass.
                if (action == null)
                    continue;
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Log.Error("Exp8905003 " + action.ToString() + ex.ToString() + " \n");
                }
            }
        }

        public void Dispose()
        {
            mAsyncRunning = false;
            if (mWorker != null)
                mWorker.Join();
        }
    }
}
