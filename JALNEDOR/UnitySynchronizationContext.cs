/*
 * Queues callbacks that async code posts from any thread and runs them when the owning loop calls
 * ExecutePendingContinuations, on that loop's thread. Activate fires the Activated subscribers
 * once and then drops them.
 */
using System;
using System.Threading;
using System.Collections.Concurrent;
using System.Collections.Generic;

/// <summary>
/// 用于将异步系统和消息主循环衔接起来
/// </summary>
public class UnitySynchronizationContext : SynchronizationContext
{
    public string Name { get; }
    public event EventHandler Activated;
    /// <summary>
    /// BlockingCollection makes Post safe to call from any thread alongside the draining thread.
    /// </summary>
    private readonly BlockingCollection<KeyValuePair<SendOrPostCallback, object>> queue = new BlockingCollection<KeyValuePair<SendOrPostCallback,object>>();

    public UnitySynchronizationContext(string name)
    {
        this.Name = name;
    }

    public void Activate()
    {
        this.Activated?.Invoke(this, EventArgs.Empty);
        // Cleared after invoking, so each subscriber fires at most once per subscription.
        this.Activated = null;
    }

    public override void Post(SendOrPostCallback d, object state)
    {
        this.queue.Add(new KeyValuePair<SendOrPostCallback, object>(d, state));
    }

    /// <summary>
    /// 主线程调用，执行Post到本SynchronizationContext的回调
    /// </summary>
    public void ExecutePendingContinuations()
    {
        KeyValuePair<SendOrPostCallback, object> pair;
        // TryTake never blocks, and the loop stops once the queue is empty. Callbacks posted while
        // draining run in the same pass. An exception from a callback ends the drain and leaves
        // the remaining items queued.
        while (queue.TryTake(out pair))
        {
            pair.Key(pair.Value);
        }
    }
}
