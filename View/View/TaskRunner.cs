/*
 * Keeps at most one task alive: Run stops the previous task before starting a new one. The task is
 * built directly, so it never enters TaskManager's list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace View
{
    public class TaskRunner
    {
        // 需要管理的任务。 
        TaskManager.Task mTask = null;
       
        // ----------------------------------------------------------
        public void Run(IEnumerator coroutine, Action finish = null)
        {
            Stop();

            mTask = new TaskManager.Task(coroutine, finish);
            mTask.Start();
        }

        public void Stop()
        {
            if (mTask != null)
            {
                mTask.Stop();
                mTask = null;
            }
        }

        public bool IsRunning()
        {
            // No task, a paused task or a finished task all read as not running.
            return (mTask != null) ? mTask.IsRunning() : false;
        }

    };
}
