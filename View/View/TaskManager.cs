/*
 * Runs coroutines as controllable tasks on one hidden MonoBehaviour that persists across scene
 * loads. Each Task steps its IEnumerator by hand in its own loop: it runs any IEnumerator yielded
 * by the coroutine in place and passes every other yielded value to Unity. The loop honours both
 * the task's own pause flag and the manager-wide Pause. Tasks made by CreateTask are kept in a
 * list, and each one removes itself when its loop ends, after its finish action runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using JALNEDOR;

namespace View
{
    /// <summary>
    /// 任务管理器。
    /// </summary>
    public class TaskManager : Singleton<TaskManager>
    {
        // 需要管理的任务。 
        public class Task
        {
            private bool mInCircle;         // 执行中；当想取消时，设为false就会结束；
            private bool mPaused;           // 暂停
            private IEnumerator mRunner;    // 执行中的任务
            private Action mFinish;

            // ----------------------------------------------------------
            public Task(IEnumerator coroutine, Action finish = null)
            {
                mFinish = finish;
                mInCircle = true;
                // Tasks begin paused: the loop starts right away but only idles until Start or
                // Unpause is called.
                mPaused = true;

                // Field initializers run before the constructor body, so the stack exists here
                // even though it is declared further down.
                mStandbyers.Push(coroutine);

                // StartCoroutine runs the loop up to its first yield at once; since the task is
                // paused, that yield is a one-frame wait.
                TaskRunnerT.Run(Circle());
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
                // This only sets a flag. The loop notices it on its next pass, drops the current
                // step, still runs the finish action and then removes the task.
                mInCircle = false;
            }

            public bool IsRunning()
            {
                // A task that ended on its own also reports not running, because the loop clears
                // mInCircle.
                return mInCircle && (!mPaused);
            }

            public bool IsPause()
            {
                return mInCircle && mPaused;
            }

            public bool IsStop()
            {
                return !mInCircle;
            }

            // 等待继续执行的任务栈。
            private Stack<IEnumerator> mStandbyers = new Stack<IEnumerator>();

            //--------------------------------------------------------------
            // 任务的主体循环 
            private IEnumerator Circle()
            {
                while (mInCircle)
                {
                    // A global pause waits one frame per pass and skips the rest of that pass.
                    if (Singleton<TaskManager>.Instance.Pause)
                    {
                        yield return null;
                        continue;
                    }

                    // 暂停时 
                    if (mPaused)
                    {
                        yield return null;
                    }
                    else
                    {
                        // 沒有遞歸著就取一個出來。 
                        if (mRunner == null)
                        {
                            if (mStandbyers.Count > 0)
                            {
                                // The first pop takes the root coroutine; later pops resume the
                                // parent of a nested coroutine that has just finished.
                                mRunner = mStandbyers.Pop();
                            }
                            else
                            {
                                // 結束。 
                                mInCircle = false;
                                break;
                            }
                        }

                        // 進入執行。 
                        if (mRunner != null && mRunner.MoveNext())
                        {
                            // A yielded IEnumerator runs in place without a frame wait: the parent
                            // is pushed and the child becomes the runner. For example, yield
                            // return LoadX() steps LoadX until it ends, and then the parent
                            // continues.
                            IEnumerator subtask = mRunner.Current as IEnumerator;
                            // Other values, such as null, WaitForSeconds or a ResourceRequest, go
                            // up to Unity, which resumes the loop when they complete.
                            if (subtask == null)
                            {
                                // invalid iteration.
                                // move to next while() loop 
                                yield return mRunner.Current;
                            }
                            else
                            {
                                mStandbyers.Push(mRunner);
                                mRunner = subtask;
                            }
                        }
                        else
                        {
                            // null任務不往前推進。 
                            mRunner = null;
                        }
                    }
                }

                // Reached both on normal completion and after Stop, so mFinish runs in either
                // case.
                if (mFinish != null)
                {
                    mFinish.Invoke();
                }

                // For a task not created through CreateTask, this finds nothing and does nothing.
                Singleton<TaskManager>.Instance.RemoveTask(this);
            }

            //--------------------------------------------------------------
            // 用来启动协程任务的驱动器 
            private static class TaskRunnerT
            {
                private class Runner : MonoBehaviour
                {
                    //---------------------------------------------------------
                    void Awake()
                    {
                    }

                    //---------------------------------------------------------
                    void Start()
                    {
                    }

                    //---------------------------------------------------------
                    void OnDestroy()
                    {
                    }
                };

                private static Runner mRunner;

                static TaskRunnerT()
                {
                    // The static constructor builds the host object the first time any Task is
                    // constructed; DontDestroyOnLoad keeps running tasks alive across scene loads.
                    mRunner = new GameObject("TaskRunner").AddComponent<Runner>();
                    UnityEngine.GameObject.DontDestroyOnLoad(mRunner.gameObject);
                }

                public static void Run(IEnumerator coroutine)
                {
                    mRunner.StartCoroutine(coroutine);
                }
            };
        };
        //--------------------------------------------------------------
        // 全局暂停 
        public bool Pause { get; set; }

        //----------------------------------------------------------
        // 需要执行的主体任务链表  
        private List<TaskManager.Task> m_TaskList = new List<TaskManager.Task>();

        //----------------------------------------------------------
        // 创建任务 
        public TaskManager.Task CreateTask(IEnumerator coroutine, bool auto_start = true)
        {
            var task = new TaskManager.Task(coroutine, null);
            m_TaskList.Add(task);
            // With auto_start false, the task stays paused, its loop idling each frame, until
            // Start or Unpause is called.
            if (auto_start)
            {
                task.Start();
            }

            return task;
        }

        //----------------------------------------------------------
        // 将一个子任务移除。 
        public void RemoveTask(TaskManager.Task task)
        {
            // Matches by reference; a task not in the list is left alone, not even stopped.
            int i = m_TaskList.FindIndex(a => { return a == task; });
            if (i >= 0)
            {
                task.Stop();
                m_TaskList.RemoveAt(i);
            }
        }

        //----------------------------------------------------------
        // 停止所有任务。 
        public void StopAllTask()
        {
            for (int i = 0; i < m_TaskList.Count; i++)
            {
                if (m_TaskList[i] != null)
                {
                    // Stop only sets a flag, so no task removes itself from the list during this
                    // loop; each loop ends on a later pass and still runs its finish action.
                    m_TaskList[i].Stop();
                }
            }

            m_TaskList.Clear();
        }
        
        //-------------------------------------------------------------
        protected override void OnCreate()
        {
            Pause = false;
        }
    };
}
