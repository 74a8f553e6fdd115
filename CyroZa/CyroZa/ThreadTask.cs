/*
 * Runs work items on background threads and hands them back to a polling thread. ThreadTaskMgr
 * owns a list of ThreadTaskChannel objects, each with one worker thread. The worker repeatedly
 * takes a batch from its locked queue, calls Execute, marks the task Done and pushes it to the
 * manager's locked done queue. The owner then calls Update to pop finished tasks, run their finish
 * callbacks and dispose them on its own thread. FinishAllTasksAndStop stops every worker, runs
 * leftover tasks on the calling thread, and fires callbacks for whatever is in the done queue.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using JALNEDOR;

namespace CyroZa
{
    public enum EThreadTaskStatus
    {
        Null,       //初始化但还未加入任务队列
        Running,    //正在执行中
        Done,       //已经执行完成
    }

    /// <summary>
    /// Base class for a unit of work: Execute runs on a worker thread, and the finish callback
    /// later runs on whichever thread drains the manager's done queue.
    /// </summary>
    public abstract class IThreadTask : IDisposable
    {
        /// <summary>
        /// Error code and message a subclass may fill in Execute for the callback to read; the base
        /// class only exposes them.
        /// </summary>
        protected int mLastErr = 0;
        protected string mLastErrMsg = "";
        public int LastErr
        {
            get
            {
                return mLastErr;
            }
        }
        public string LastErrMsg
        {
            get
            {
                return mLastErrMsg;
            }
        }

        private long mTaskId = 0;
        private EThreadTaskStatus mStatus = EThreadTaskStatus.Null;
        private Action<IThreadTask> mFinishCallback;
        private long mAffairId = 0;
        public long GetAffairId()
        {
            return mAffairId;
        }
        public void SetAffairId(long v)
        {
            mAffairId = v;
        }
        /// <summary>
        /// Takes the id from the manager's counter; see GenerateTaskId for its threading rule.
        /// </summary>
        public IThreadTask(ThreadTaskMgr mgr, Action<IThreadTask> callback)
        {
            this.mTaskId = mgr.GenerateTaskId();
            this.mFinishCallback = callback;
        }
        public IThreadTask(long task_id, Action<IThreadTask> callback)
        {
            this.mTaskId = task_id;
            this.mFinishCallback = callback;
        }
        public long TaskId
        {
            get
            {
                return mTaskId;
            }
        }

        public EThreadTaskStatus GetStatus()
        {
            return mStatus;
        }

        public void SetStatus(EThreadTaskStatus s)
        {
            mStatus = s;
        }

        public Action<IThreadTask> GetFinishCallback()
        {
            return mFinishCallback;
        }

        public void SetFinishCallback(Action<IThreadTask> call_back)
        {
            mFinishCallback = call_back;
        }
        // 在工作线程中执行
        public abstract int Execute(int channel_index);

        /// <summary>
        /// Called by ThreadTaskMgr.Update after the finish callback, so subclass cleanup in
        /// PreDispose runs after the callback has seen the results.
        /// </summary>
        public void Dispose()
        {
            PreDispose();
        }
        public virtual string GetBrief()
        {
            return "";
        }

        // 实现的时候用 virtual 和重载 就可以
        public virtual void PreDispose()
        {

        }
    }

    /// <summary>
    /// One FIFO queue served by one worker thread. Tasks pushed to the same channel run one at a
    /// time in push order.
    /// </summary>
    public class ThreadTaskChannel : IDisposable
    {
        private ThreadTaskMgr mMgr;
        // 一个频道上跑一个工作线程
        private Thread mDBThread;
        public Thread workThread
        {
            get
            {
                return mDBThread;
            }
        }
        public void Dispose()
        {
            
        }

        /// <summary>
        /// Passed to each Execute so a task knows which channel ran it.
        /// </summary>
        private int mChannelIndex = -1;
        public ThreadTaskChannel(int channel_index, ThreadTaskMgr mgr, string conn_str)
        {
            try
            {
                mChannelIndex = channel_index;
                this.mMgr = mgr;
            }
            catch (Exception e)
            {
                LogHelper.Error("Exp4829033 " + e.ToString());
            }
        }

        /// <summary>
        /// Volatile so the worker loop sees StopThread's write without a lock.
        /// </summary>
        private volatile bool mIsThreadRunning = false;

        /// <summary>
        /// Counts queued tasks plus the size of the batch taken last. That batch size stays counted
        /// until the next update takes a new batch, even if the tasks are done.
        /// </summary>
        public int taskCount
        {
            get
            {
                lock (mTaskQueueLock)
                {
                    return mTaskQueue.Count + mDealingTaskCount;
                }
            }
        }
        public int StartThread()
        {
            mDBThread = new Thread(this.MyThreadMain);
            mIsThreadRunning = true;
            mDBThread.Start();
            return 0;
        }

        /// <summary>
        /// Joins the worker unless called from that worker itself, which would wait on itself
        /// forever. The worker finishes its current batch first, and tasks still queued stay there
        /// for PopAllTasks.
        /// </summary>
        public int StopThread()
        {
            mIsThreadRunning = false;
            if (mDBThread != null && mDBThread != Thread.CurrentThread)
                mDBThread.Join();
            return 0;
        }

        /// <summary>
        /// Loops until StopThread clears the flag, sleeping about 1 ms between batches so an empty
        /// queue does not spin the CPU.
        /// </summary>
        public void MyThreadMain()
        {
            long frame_counter = 0;
            while (mIsThreadRunning)
            {
                frame_counter++;
                ThreadTaskChannel_Update();
                Thread.Sleep(1);
            }
        }








        /// <summary>
        /// Guards mTaskQueue and mDealingTaskCount, which are shared between pushing threads and
        /// the worker.
        /// </summary>
        private object mTaskQueueLock = new object();
        private System.Collections.Generic.Queue<IThreadTask> mTaskQueue = new System.Collections.Generic.Queue<IThreadTask>();
        // 正在执行中的数量
        private int mDealingTaskCount = 0;

        public void Push(IThreadTask task)
        {
            lock (mTaskQueueLock)
            {
                mTaskQueue.Enqueue(task);
            }
        }

        /// <summary>
        /// Empties the queue under the lock. Used at shutdown after the worker has stopped.
        /// </summary>
        public List<IThreadTask> PopAllTasks()
        {
            List<IThreadTask> ret = new List<IThreadTask>();
            lock (mTaskQueueLock)
            {
                while (mTaskQueue.Count > 0)
                {
                    ret.Add(mTaskQueue.Dequeue());
                }
            }
            return ret;
        }

        /// <summary>
        /// Reused batch buffer touched only by the worker thread, so it needs no lock.
        /// </summary>
        List<IThreadTask> mExecuteList = new List<IThreadTask>();
        public void ThreadTaskChannel_Update()
        {
            mExecuteList.Clear();
            // 取出备执行的请求
            lock (mTaskQueueLock)
            {
                // The batch grows with the backlog: 0 to 49 queued allows 60 tasks, and 500 queued
                // allows 70.
                int pop_count = 60 + mTaskQueue.Count / 50;
                for (int i = 0; i < pop_count; i++)
                {
                    if (mTaskQueue.Count > 0)
                    {
                        IThreadTask t = mTaskQueue.Dequeue();
                        if (t != null)
                            mExecuteList.Add(t);
                    }
                    else
                    {
                        break;
                    }
                }
                // Recorded under the same lock as the queue so taskCount sees a consistent total.
                mDealingTaskCount = mExecuteList.Count;
            }
            // Tasks run outside the lock, so Push is not blocked while Execute works.
            List<IThreadTask> task_list = mExecuteList;
            int executeCount = 0;
            for (int i = 0; i < task_list.Count; i++)
            {
                IThreadTask task = task_list[i];
                try
                {
                    task.Execute(mChannelIndex);
                }
                catch (Exception e)
                {
                    LogHelper.Error("ThreadTask Execute " + e.ToString());
                }
                // A task is marked Done and handed back even when Execute throws, so its callback
                // still runs.
                task.SetStatus(EThreadTaskStatus.Done);
                mMgr.PushDoneTask(task);
                executeCount++;
            }
            task_list.Clear();
        }
    }
    /// <summary>
    /// Owns the channels and the done queue. Update and FinishAllTasksAndStop must be called by the
    /// owner thread, since callbacks run there.
    /// </summary>
    public class ThreadTaskMgr
    {
        public List<ThreadTaskChannel> mChannelList = new List<ThreadTaskChannel>();
        public long mLastTaskId = 0;
        // 已经完成的任务队列
        public object mDoneListLock = new object();
        public Queue<IThreadTask> mDoneQueue = new Queue<IThreadTask>();

        /// <summary>
        /// Workers start immediately, so tasks can be pushed as soon as construction returns.
        /// </summary>
        public ThreadTaskMgr(int channel_count = 1)
        {
            for (int i = 0; i < channel_count; i++)
            {
                mChannelList.Add(new ThreadTaskChannel(i, this, ""));
            }
            Start();
        }

        /// <summary>
        /// Drains the whole done queue in one call. The lock is held only inside PopDoneTask, so
        /// callbacks run unlocked and may push new tasks.
        /// </summary>
        public void Update()
        {
            while (true)
            {
                IThreadTask t = PopDoneTask();
                if (t == null)
                    return;
                var cb = t.GetFinishCallback();
                if (cb != null)
                    cb(t);
                t.Dispose();
            }
        }

        /// <summary>
        /// The increment is not synchronized; ids stay unique only when all calls come from one
        /// thread.
        /// </summary>
        public long GenerateTaskId()
        {
            mLastTaskId++;
            return mLastTaskId;
        }
        public int GetToDoTaskCount()
        {
            int task_count = 0;
            for (int i = 0; i < mChannelList.Count; i++)
            {
                task_count += mChannelList[i].taskCount;
            }
            return task_count;
        }
        /// <summary>
        /// Spreads players over all channels but the last, which PushThreadTaskForSystem uses. Each
        /// role id always maps to the same channel, so one player's tasks run in order.
        /// </summary>
        public void PushThreadTaskForPlayer(IThreadTask task, long role_id)
        {
            long total = mChannelList.Count - 1;
            // With 4 channels total is 3, and role 7 goes to channel 7 % 3 = 1. With one channel
            // total is 0, and everything goes to channel 0.
            int channel = total > 0 ? (int)(role_id % total) : 0;
            PushThreadTask(task, channel);
        }

        /// <summary>
        /// System work always goes to the last channel.
        /// </summary>
        public void PushThreadTaskForSystem(IThreadTask task)
        {
            int channel = mChannelList.Count - 1;
            PushThreadTask(task, channel);
        }

        public void PushThreadTask(IThreadTask task, int channel_id = 0)
        {
            // An index past the end falls back to channel 0.
            if (channel_id >= mChannelList.Count)
                channel_id = 0;
            mChannelList[channel_id].Push(task);
        }

        public int GetDoneQueueCount()
        {
            int ret = 0;
            lock (mDoneListLock)
            {
                ret = mDoneQueue.Count;
            }
            return ret;
        }

        /// <summary>
        /// Called by worker threads; the lock pairs with PopDoneTask on the owner thread.
        /// </summary>
        internal void PushDoneTask(IThreadTask t)
        {
            lock (mDoneListLock)
            {
                mDoneQueue.Enqueue(t);
            }
        }

        /// <summary>
        /// Returns null when nothing is done, which ends Update's loop.
        /// </summary>
        public IThreadTask PopDoneTask()
        {
            IThreadTask ret = null;
            lock (mDoneListLock)
            {
                if (mDoneQueue.Count > 0)
                    ret = mDoneQueue.Dequeue();
            }
            return ret;
        }

        /// <summary>
        /// Same steps as a channel's batch run, but on the caller's thread and without a batch
        /// limit.
        /// </summary>
        private int ExecuteTasks(int channel, List<IThreadTask> task_list)
        {
            int executeCount = 0;
            for (int i = 0; i < task_list.Count; i++)
            {
                IThreadTask task = task_list[i];
                try
                {
                    task.Execute(channel);
                }
                catch (Exception e)
                {
                    LogHelper.Error("ThreadTask Execute " + e.ToString());
                }
                task.SetStatus(EThreadTaskStatus.Done);
                PushDoneTask(task);
                executeCount++;
            }
            task_list.Clear();
            return executeCount;
        }

        public int Start()
        {
            for (int i = 0; i < mChannelList.Count; i++)
            {
                ThreadTaskChannel channel = mChannelList[i];
                channel.StartThread();
            }
            return 0;
        }

        /// <summary>
        /// Threads are stopped and joined first, so no worker is still dequeuing or executing while
        /// the queues are drained.
        /// </summary>
        public void FinishAllTasksAndStop()
        {
            List<IThreadTask> task_list = new List<IThreadTask>();
            for (int i = 0; i < mChannelList.Count; i++)
            {
                mChannelList[i].StopThread();
            }
            for (int i = 0; i < mChannelList.Count; i++)
            {
                task_list.AddRange(mChannelList[i].PopAllTasks());
            }
            // Leftover tasks run with channel index -1, which Execute can use to tell it is
            // running during shutdown.
            int executeCount = ExecuteTasks(-1, task_list);
            // Callbacks here run while mDoneListLock is held, and these tasks are not disposed.
            lock (mDoneListLock)
            {
                while (mDoneQueue.Count > 0)
                {
                    IThreadTask t = mDoneQueue.Dequeue();
                    if (t != null && t.GetFinishCallback() != null)
                    {
                        t.GetFinishCallback()(t);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Returns the managed thread id as text for log lines.
    /// </summary>
    public class ThreadUtils
    {
        public static string GetCurThreadDebugInfo()
        {
            return System.Threading.Thread.CurrentThread.ManagedThreadId.ToString();
        }
    }
    public interface IObjPool
    {
        string GetStatistic();
    }
    public interface IObjInPoolEx
    {
        string GetUniqueKey();
        void InitPreUse(string str_id, object pool);
        void PreReclaim();
    }
}
