using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Timers by name for the panels, counted down with the frames that Core.Run steps (the Launcher
/// calls it every frame). Adding a name that runs already replaces it.
/// </summary>
public static class TimerManager
{
    public delegate void TimerCallBack(params object[] args);

    private class Timer
    {
        public float left;
        public float interval;  // 0 for a delay timer, which runs once
        public TimerCallBack callBack;
        public object[] args;
    }

    private static Dictionary<string, Timer> sTimers = new Dictionary<string, Timer>();

    static TimerManager()
    {
        Core.AddUpdate(Update);
    }

    public static bool IsHaveTimer(string name)
    {
        return sTimers.ContainsKey(name);
    }

    public static void AddTimerRepeat(string name, float interval, TimerCallBack callBack)
    {
        sTimers[name] = new Timer { left = interval, interval = interval, callBack = callBack, args = new object[0] };
    }

    public static void AddDelayTimer(string name, float delay, TimerCallBack callBack, params object[] args)
    {
        sTimers[name] = new Timer { left = delay, callBack = callBack, args = args };
    }

    public static void DestroyTimer(string name)
    {
        sTimers.Remove(name);
    }

    public static void ClearAllTimer()
    {
        sTimers.Clear();
    }

    private static void Update()
    {
        // A copy of the names, since a callback may add or destroy timers.
        foreach (var name in new List<string>(sTimers.Keys))
        {
            Timer t;
            if (!sTimers.TryGetValue(name, out t))
            {
                continue;
            }
            t.left -= Time.deltaTime;
            if (t.left > 0)
            {
                continue;
            }
            if (t.interval > 0)
            {
                t.left += t.interval;
            }
            else
            {
                sTimers.Remove(name);
            }
            t.callBack(t.args);
        }
    }
}
