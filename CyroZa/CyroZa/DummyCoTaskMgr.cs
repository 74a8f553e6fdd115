/*
 * Runs IEnumerator coroutines by hand, one step per task on each manager Update, with support for
 * nested coroutines. Each task keeps a stack of suspended enumerators: when a step yields another
 * IEnumerator, the current one is pushed and the yielded one runs until it ends, after which its
 * parent resumes. When the stack is empty, or after Stop, the task's next Update invokes its
 * finish callback and removes it from the manager. The manager's Pause flag freezes every live
 * task without changing each task's own pause state.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CyroZa
{
    public class DummyCoTaskMgr
    {
        private ListEx<DummyCoTask> m_TaskList = new ListEx<DummyCoTask>();
        private ListEx<DummyCoTask> mTempList = new ListEx<DummyCoTask>();

        public bool Pause { get; set; }

        public int GetTaskCount()
        {
            return m_TaskList.Count;
        }

        public void Update()
        {
            mTempList.Clear();
            // Iterates a copy because a finishing task calls RemoveTask during its own Update,
            // which would shift m_TaskList under the loop. Tasks created during this pass first
            // run on the next Update.
            mTempList.AddRange(m_TaskList);
            for (int i = 0; i < mTempList.Count; i++)
            {
                DummyCoTask task = mTempList[i];
                task.Update();
            }
        }

        public DummyCoTask CreateTask(IEnumerator coroutine, Action finish = null, bool auto_start = true)
        {
            DummyCoTask task = new DummyCoTask(this, coroutine, finish);
            m_TaskList.Add(task);
            if (auto_start)
            {
                task.Start();
            }
            return task;
        }

        /// <summary>
        /// Removing a task directly stops and drops it without invoking its finish callback, since
        /// the manager no longer updates it.
        /// </summary>
        public void RemoveTask(DummyCoTask task)
        {
            int index = m_TaskList.FindIndex(a => a == task);
            if (index >= 0)
            {
                task.Stop();
                m_TaskList.RemoveAt(index);
            }
        }

        public void StopAllTask(bool finish = true)
        {
            if (finish)
            {
                bool pause = Pause;
                Pause = false;
                // Repeats until every task has ended and removed itself, and also starts tasks
                // created with auto_start false. This requires every coroutine to reach its end,
                // otherwise the loop does not exit.
                while (true)
                {
                    for (int i = 0; i < m_TaskList.Count; i++)
                    {
                        if (m_TaskList[i] != null)
                        {
                            m_TaskList[i].Unpause();
                        }
                    }
                    Update();
                    if (GetTaskCount() == 0)
                    {
                        break;
                    }
                }
                Pause = pause;
            }
            // With finish false, tasks are stopped and dropped without their finish callbacks.
            for (int i = 0; i < m_TaskList.Count; i++)
            {
                if (m_TaskList[i] != null)
                {
                    m_TaskList[i].Stop();
                }
            }
            m_TaskList.Clear();
        }

        public class DummyCoTask
        {
            public DummyCoTask(DummyCoTaskMgr mgr, IEnumerator coroutine, Action finish = null)
            {
                mMgr = mgr;
                mFinish = finish;
                mInCircle = true;
                // Tasks start paused; CreateTask unpauses them only when auto_start is true.
                mPaused = true;
                mStandbyers.Push(coroutine);
            }

            public void Start()
            {
                mPaused = false;
            }

            public void Pause()
            {
                mPaused = true;
            }

            public void Unpause()
            {
                mPaused = false;
            }

            public void Stop()
            {
                mInCircle = false;
            }

            public bool IsRunning()
            {
                return mInCircle && !mPaused;
            }

            public bool IsPause()
            {
                return mInCircle && mPaused;
            }

            public bool IsStop()
            {
                return !mInCircle;
            }

            public void Update()
            {
                // The pause checks sit inside this branch, so a stopped task still finishes and
                // removes itself while the manager or the task is paused.
                if (mInCircle)
                {
                    if (mMgr.Pause)
                    {
                        return;
                    }
                    if (mPaused) return;
                    if (mRunner == null)
                    {
                        if (mStandbyers.Count > 0)
                        {
                            mRunner = mStandbyers.Pop();
                        }
                        else
                        {
                            mInCircle = false;
                            return;
                        }
                    }
                    // Trace: coroutine A yields B. Update 1 pops A, steps it, sees B, pushes A and
                    // switches to B. Later Updates step B until it ends, which clears the runner;
                    // the next Update pops A and steps it again. After A ends, one more Update
                    // finds the stack empty and ends the task.
                    if (mRunner != null && mRunner.MoveNext())
                    {
                        // Any yield value that isn't an IEnumerator, including null, simply ends
                        // this step.
                        IEnumerator subCor = mRunner.Current as IEnumerator;
                        if (subCor == null)
                        {
                            return;
                        }
                        mStandbyers.Push(mRunner);
                        mRunner = subCor;
                    }
                    else
                    {
                        mRunner = null;
                    }
                }
                if (!mInCircle)
                {
                    if (mFinish != null) mFinish.Invoke();
                    mMgr.RemoveTask(this);
                }
            }

            private DummyCoTaskMgr mMgr;
            private bool mInCircle;
            private bool mPaused;
            private IEnumerator mRunner;
            private Stack<IEnumerator> mStandbyers = new Stack<IEnumerator>();
            private Action mFinish;
        }
    }
}
