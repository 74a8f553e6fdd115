using System.Collections.Generic;
using System.Threading.Tasks;

namespace JALNEDOR.Unity
{
    /// <summary>
    /// Waits on the network's update: the task of WaitAsync completes in the first Update at or
    /// after the time asked for.
    /// </summary>
    internal sealed class TimerManager
    {
        readonly List<Timer> timers = new List<Timer>();

        public Task WaitAsync(long ms)
        {
            var timer = new Timer { Time = TimeHelper.Now() + ms, tcs = new TaskCompletionSource<bool>() };
            timers.Add(timer);
            return timer.tcs.Task;
        }

        public void Update()
        {
            if (timers.Count == 0)
                return;
            long now = TimeHelper.Now();
            var due = timers.FindAll(t => t.Time <= now);
            timers.RemoveAll(t => t.Time <= now);
            foreach (var timer in due)
                timer.tcs.SetResult(true);
        }
    }
}
