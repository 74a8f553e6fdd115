/*
 * Hosts the module system and the main-thread loop. Core finds every concrete IModule type in the
 * assemblies held by AssemblyDatabase and creates one instance per type. It calls BeforeLaunch
 * when a module is registered and Init once all are loaded, and later calls ReStart or Shutdown on
 * the registered modules. Run is the per-frame pump: it applies deferred update-list changes,
 * calls each update action, advances the time wheel, then drains the Poller. Call and the
 * installed synchronization context queue their work on the Poller, so it executes on the thread
 * that ran Init. ILogicModule gives modules protected shortcuts to Core's lookup, logging,
 * assertions and scheduling.
 */
using JALNEDOR;
using JALNEDOR.Base;
using CyroZa;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

public abstract class ILogicModule : IModule
{
    public abstract bool Init();
    public abstract bool ReStart();
    public abstract bool Shutdown();

    public virtual bool BeforeLaunch()
    {
        return true;
    }

    protected T GetLogicModule<T>() where T : ILogicModule
    {
        // Lookup is by the exact type T, as in Core.GetModule.
        return Core.GetModule<T>();
    }

    protected T CreateMessage<T>() where T : CustomMessage
    {
        return FxMessageExtends.CreateMessage<T>();
    }

    protected void LOGE(string msg)
    {
        Core.LOGE(msg);
    }

    /// <summary>
    /// Always runs string.Format, even with no args, whereas Core.LOGE(msg, args) passes msg
    /// through untouched when args is empty. A literal brace in msg can therefore throw
    /// FormatException here; the other formatting overloads below behave the same way.
    /// </summary>
    protected void LOGE(string msg, params object[] args)
    {
        LOGE(string.Format(msg, args));
    }

    protected void LOGI(string msg)
    {
        Core.LOGI(msg);
    }

    protected void LOGI(string msg, params object[] args)
    {
        LOGI(string.Format(msg, args));
    }

    protected void LOGD(string msg)
    {
        Core.LOGD(msg);
    }

    protected void LOGD(string msg, params object[] args)
    {
        LOGD(string.Format(msg, args));
    }

    protected void LOGW(string msg)
    {
        Core.LOGW(msg);
    }

    protected void LOGW(string msg, params object[] args)
    {
        LOGW(string.Format(msg, args));
    }

    protected void Assert(bool condition, string msg)
    {
        Core.Assert(condition, msg);
    }

    protected void Assert(bool condition, string msg, params object[] args)
    {
        Assert(condition, string.Format(msg, args));
    }

    /// <summary>
    /// Returns the time wheel's timer id, which DeleteSchedule takes to cancel the timer.
    /// </summary>
    public int ScheduleDelayMs(long dtMs, Action<int, float, object> task, object context)
    {
        return Core.ScheduleDelayMs(dtMs, task, context);
    }

    protected int Schedule(long timeMs, Action<int, float, object> task, object context)
    {
        return Core.Schedule(timeMs, task, context);
    }

    protected int ScheduleFixedRate(long timeMs, float periodS, Action<int, float, object> task, object context)
    {
        return Core.ScheduleFixedRate(timeMs, periodS, task, context);
    }

    protected int ScheduleFixedRate(float delayS, float periodS, Action<int, float, object> task, object context)
    {
        return Core.ScheduleFixedRate(delayS, periodS, task, context);
    }

    protected bool DeleteSchedule(int timerId)
    {
        return Core.DeleteSchedule(timerId);
    }

    protected long GetCurrentTimeMS()
    {
        return Core.GetCurrentTimeMS();
    }

    protected void Call(Action action)
    {
        Core.Call(action);
    }
}

public static class Core
{
    /// <summary>
    /// Keyed by concrete runtime type, so it holds at most one instance per module class. Lookups
    /// must use that exact type.
    /// </summary>
    private static IDictionary<Type, IModule> sModules = new Dictionary<Type, IModule>();
    private static JALNEDOR.Unity.Poller Poller = new JALNEDOR.Unity.Poller();
    /// <summary>
    /// Serialises concurrent Exit calls; each call still runs ShutDown in turn.
    /// </summary>
    private static object sExitLock = new object();
    /// <summary>
    /// Makes later Init calls return immediately. Exit clears it, so Init can run again afterwards.
    /// </summary>
    private static bool start = false;

    private class OneThreadSynchronizationContext : SynchronizationContext
    {
        /// <summary>
        /// Continuations posted here run later, inside Poller.Update in Run. Send is not
        /// overridden, so it keeps the base behaviour of invoking the callback at once on the
        /// caller's thread.
        /// </summary>
        public override void Post(SendOrPostCallback callback, object state)
        {
            Core.Poller.Add(() =>
            {
                callback(state);
            });
        }
    }

    public static string ResourcePath { get; private set; }
    public static string WriteAblePath { get; private set; }
    public static bool Running { get; private set; }

    public static void Call(Action action)
    {
        Poller.Add(action);
    }

    private static Thread mSelfThread;

    public static bool IsMainThread()
    {
        // True only on the thread that called Init. Before Init, mSelfThread is null and this
        // returns false.
        return Thread.CurrentThread == mSelfThread;
    }

    public static void Exit()
    {
        lock (sExitLock)
        {
            Running = false;
            start = false;

            // Reports how many errors were logged during the run before modules shut down.
            var error_count = Singleton<LogHelper>.Inst.Log.GetErrorCount();
            if (error_count != 0)
                JALNEDOR.Base.Context.ErrorFormat("Log error count {0}. Please check your log" +
                    "   !   !   !   !   !   !   !   !   !   !   !   !   !   !   !   !   !",
                    error_count);
            JALNEDOR.Base.Context.InfoFormat("Pre Shut down " +
                "====================================");
            ShutDown();
            JALNEDOR.Base.Context.InfoFormat("After Shut down " +
                "-----------------------------------------------------------");
        }
    }

    public static void Init(string resPath, string writeAblePath)
    {
        if (start) return;

        start = true;

        JALNEDOR.Base.Context.InfoFormat(
            "Core Init :  res path '{0}', write Able Path '{1}'.  ----   ----  ----  ----  ----  ----  ---- ",
            resPath, writeAblePath);

        Running = true;
        // The calling thread becomes the main thread for IsMainThread. The synchronization context
        // that follows is installed only on this thread.
        mSelfThread = Thread.CurrentThread;
        // Awaits and network callbacks on this thread come back through the Poller that Run drives.
        SynchronizationContext.SetSynchronizationContext(new OneThreadSynchronizationContext());

        // Caps worker and I/O threads at twice the core count, and sets minimums of 1 worker and
        // one I/O thread per core. With 8 cores that is a maximum of 16/16 and a minimum of 1/8.
        ThreadPool.SetMaxThreads(
            Environment.ProcessorCount * 2,
            Environment.ProcessorCount * 2);
        ThreadPool.SetMinThreads(1,
            Environment.ProcessorCount);

        ResourcePath = resPath;
        WriteAblePath = writeAblePath;

        // Core's own assembly is registered first so that its module types are included in the
        // scan.
        JALNEDOR.Unity.Singleton<JALNEDOR.Unity.AssemblyDatabase>.Instance.Add(typeof(Core).GetAssembly().FullName, typeof(Core).GetAssembly());

        var AssemblyLoaded = new List<Assembly>();
        _LoadModule(AssemblyLoaded);
        // The list only deduplicates assemblies within this one scan and is not kept.
        AssemblyLoaded.Clear();

        // Works on a snapshot of the values, so modules registered during another module's Init
        // don't change the list being walked, and they get no Init from this loop. Module order is
        // simply the dictionary's enumeration order.
        var modules = sModules.Values.ToList();
        for (int i = 0; i < modules.Count; i++)
        {
            IModule module = modules[i];
            if (module != null)
            {
                try
                {
                    LogHelper.InfoFormat("Pre init module '{0}'.   1   1   1   1   1   1   1   1   1   1   1   1   1",
                        module.GetType());
                    // A false return is only logged through Assert, and an exception is caught and
                    // logged. In either case the loop moves on to the next module.
                    var ret = module.Init();
                    Assert(ret, "[module]:" + module.GetType().FullName + " Init error");
                }
                catch (Exception e)
                {
                    LOGE("[module]:" + module.GetType().FullName + "  Init Exception");
                    LOGE(e.ToString());
                }
            }
        }
    }

    private static void _LoadModule(List<Assembly> assemblyLoaded)
    {
        var assemblies1 = JALNEDOR.Unity.Singleton<JALNEDOR.Unity.AssemblyDatabase>.Instance.GetAssemblies();
        if (assemblies1 != null)
        {
            foreach (var assembly in assemblies1)
            {
                // Null and already-scanned assemblies are skipped.
                if (assembly == null)
                {
                    continue;
                }

                if (assemblyLoaded.Contains(assembly))
                {
                    continue;
                }

                assemblyLoaded.Add(assembly);
                string module_assembly = assembly.GetName().Name;
                Context.InfoFormat(
                    "Core Init :  Load module, assembly '{0}'.",
                    module_assembly);

                try
                {
                    // If GetTypes throws ReflectionTypeLoadException, the whole assembly is
                    // skipped and each of its loader exceptions is logged below.
                    Type[] types = assembly.GetTypes();
                    if (types != null)
                    {
                        for (int i = 0; i < types.Length; i++)
                        {
                            Type type = types[i];
                            if (type == null)
                            {
                                continue;
                            }

                            try
                            {
                                // Each type is offered both as a module and as a message factory.
                                // An exception from one type is logged and the scan continues with
                                // the next.
                                AddLogicModule(type);
                                FxMessageExtends.RegMessageFactory(type);
                            }
                            catch (Exception e)
                            {
                                Context.Error(e.ToString());
                            }
                        }
                    }
                }
                catch (ReflectionTypeLoadException rtle)
                {
                    Exception[] loaderExceptions = rtle.LoaderExceptions;
                    for (int ind = 0; ind < loaderExceptions.Length; ind++)
                    {
                        LogHelper.ErrorFormat("Exp83898812 {0} : Loader exp '{1}'.", ind, loaderExceptions[ind]);
                    }
                }
                catch (Exception exception)
                {
                    Context.Error("Exp83898810" + exception.ToString());
                }
            }
        }
    }

    /// <summary>
    /// Walked once per Run. Changes go through the two pending lists and take effect at the start
    /// of the next Run.
    /// </summary>
    private static List<Action> UpdateList = new List<Action>();
    /// <summary>
    /// 暂存加入的列表 ，防止update时 集合被更改 的冲突
    /// </summary>
    private static List<Action> UpdateListTmpRemove = new List<Action>();
    private static List<Action> UpdateListTmpAdd = new List<Action>();
    /// <summary>
    /// Takes effect at the next Run. Adding the same action twice makes it run twice per frame.
    /// </summary>
    public static void AddUpdate(Action action)
    {
        UpdateListTmpAdd.Add(action);
    }

    public static void RemoveUpdate(Action action)
    {
        // Removal also waits for the next Run and removes one occurrence per call. Adds are
        // applied first, so AddUpdate followed by RemoveUpdate in the same frame cancel out.
        UpdateListTmpRemove.Add(action);
    }

    public static void Run()
    {
        // Update List logic
        if (UpdateListTmpAdd.Count > 0)
        {
            UpdateList.AddRange(UpdateListTmpAdd);
            UpdateListTmpAdd.Clear();
        }

        if (UpdateListTmpRemove.Count > 0)
        {
            foreach (var action in UpdateListTmpRemove)
            {
                UpdateList.Remove(action);
            }
            UpdateListTmpRemove.Clear();
        }

        // Update state
        foreach (Action action in UpdateList)
        {
            if (action != null)
            {
                action();
            }
        }

        // Timers fire after the update actions, and Poller work (Call and posted continuations)
        // runs last in the frame.
        TimeWheel.Update();

        Poller.Update();
    }

    public static void ShutDown()
    {
        // Same snapshot-and-continue pattern as Init: failures are logged and the remaining
        // modules still shut down. Modules stay registered afterwards.
        var modules = sModules.Values.ToList();
        for (int i = 0; i < modules.Count; i++)
        {
            IModule module = modules[i];
            if (module != null)
            {
                try
                {
                    var ret = module.Shutdown();
                    Assert(ret, "[module]:" + module.GetType().FullName + " Shutdown error");
                }
                catch (Exception e)
                {
                    LOGE("[module]:" + module.GetType().FullName + "  Shutdown Exception");
                    LOGE(e.ToString());
                }
            }
        }
    }

    public static void Restart()
    {
        // Same pattern again, calling ReStart on each registered module.
        var modules = sModules.Values.ToList();
        for (int i = 0; i < modules.Count; i++)
        {
            IModule module = modules[i];
            if (module != null)
            {
                try
                {
                    var ret = module.ReStart();
                    Assert(ret, "[module]:" + module.GetType().FullName + " ReStart error");
                }
                catch (Exception e)
                {
                    LOGE("[module]:" + module.GetType().FullName + "  ReStart Exception");
                    LOGE(e.ToString());
                }
            }
        }
    }

    internal static void AddLogicModule(Type type)
    {
        // Considers only non-abstract types whose interface list, inherited ones included,
        // contains IModule. A type already registered is left alone.
        if (JALNEDOR.MethodInfoExtends.IsAbstract(type) == false && type.GetInterfaces().Contains(typeof(IModule)))
        {
            IModule module = GetLogicModule(type);
            if (module != null)
                return;
            try
            {
                // Activator needs a parameterless constructor, and a construction failure is
                // logged here.
                module = Activator.CreateInstance(type) as IModule;
            }
            catch (Exception e)
            {
                LOGE("[module]:" + type.FullName + "  Add error");
                LOGE(e.ToString());
            }
            JALNEDOR.Unity.Log.Info("[Module] add:" + type.Name);
            AddLogicModule(module);
        }
    }

    public static IModule AddLogicModule(IModule module)
    {

        Type type = module.GetType();
        // An existing registration wins: its instance is returned, and the passed-in module is not
        // stored and gets no BeforeLaunch.
        if (sModules.ContainsKey(type))
        {
            return sModules[type];
        }
        else
        {
            sModules.Add(type, module);
            try
            {
                // BeforeLaunch runs once, right after the module is stored. If it fails, the
                // failure is logged and the module stays registered.
                var ret = module.BeforeLaunch();
                Assert(ret, type.FullName + " Awake error");
            }
            catch (Exception e)
            {
                LOGE("[module]:" + type.FullName + "  Awake error");
                LOGE(e.ToString());
            }
            return module;
        }
    }

    public static T AddLogicModule<T>() where T : class, IModule, new()
    {

        Type type = typeof(T);
        if (sModules.ContainsKey(type))
        {
            return sModules[type] as T;
        }
        else
        {
            // The key typeof(T) equals the created instance's type, so entries are shared with the
            // non-generic overload.
            T module = Activator.CreateInstance<T>();
            sModules.Add(typeof(T), module);
            try
            {
                var ret = module.BeforeLaunch();
                Assert(ret, type.FullName + " BeforeLaunch error");
            }
            catch (Exception e)
            {
                LOGE("[module]:" + type.FullName + "  BeforeLaunch error");
                LOGE(e.ToString());
            }
            return module;
        }
    }

    public static T GetLogicModule<T>() where T : IModule
    {
        IModule module = null;
        // Exact-type lookup: asking for a base class or an interface returns default (null) even
        // when a derived module is registered.
        if (sModules.TryGetValue(typeof(T), out module) == false)
        {
            return default(T);
        }
        return (T)module;
    }

    private static IModule GetLogicModule(Type type)
    {
        IModule module = null;
        if (sModules.TryGetValue(type, out module) == false)
        {
            return null;
        }
        return module;
    }

    public static T GetModule<T>() where T : IModule
    {
        // Performs the same exact-type lookup as GetLogicModule<T>; ILogicModule's helper goes
        // through this one.
        IModule module = null;
        if (sModules.TryGetValue(typeof(T), out module) == false)
        {
            return default(T);
        }
        return (T)module;
    }

    public static void LOGI(string msg)
    {
        JALNEDOR.Unity.Log.Info(msg);
    }

    public static void LOGI(string msg, params object[] args)
    {
        if (args == null || args.Length == 0)
        {
            JALNEDOR.Unity.Log.Info(msg);
        }
        else
        {
            JALNEDOR.Unity.Log.Info(string.Format(msg, args));
        }
    }

    public static void LOGD(string msg)
    {
        JALNEDOR.Unity.Log.Debug(msg);
    }

    public static void LOGD(string msg, params object[] args)
    {
        if (args == null || args.Length == 0)
        {
            JALNEDOR.Unity.Log.Debug(msg);
        }
        else
        {
            JALNEDOR.Unity.Log.Debug(string.Format(msg, args));
        }
    }

    public static void LOGW(string msg)
    {
        JALNEDOR.Unity.Log.Warning(msg);
    }

    public static void LOGW(string msg, params object[] args)
    {
        if (args == null || args.Length == 0)
        {
            JALNEDOR.Unity.Log.Warning(msg);
        }
        else
        {
            JALNEDOR.Unity.Log.Warning(string.Format(msg, args));
        }
    }

    public static void Assert(bool condition, string msg)
    {
        // Only logs an error; execution continues past a failed assertion.
        if (!condition)
        {
           JALNEDOR.Unity.Log.Error(msg);
        }
    }

    public static void Assert(bool condition, string msg, params object[] args)
    {
        if (!condition)
        {
            if (args == null || args.Length == 0)
            {
                JALNEDOR.Unity.Log.Error(msg);
            }
            else
            {
                JALNEDOR.Unity.Log.Error(string.Format(msg, args));
            }
        }
    }

    public static void LOGE(string msg)
    {
        JALNEDOR.Unity.Log.Error(msg);
    }

    public static void LOGE(string msg, params object[] args)
    {
        if (args == null || args.Length == 0)
        {
            JALNEDOR.Unity.Log.Error(msg);
        }
        else
        {
            JALNEDOR.Unity.Log.Error(string.Format(msg, args));
        }
    }

    public static long GetCurrentTimeMS()
    {
        // Ticks are 100 ns each, so dividing by 10000 gives milliseconds since DateTime.MinValue
        // in local time. The value shifts when the local clock or time zone changes.
        return (DateTime.Now.Ticks / 10000L);
    }
    
    public static int GetTimerCount()
    {
        return TimeWheel.GetTimerCount();
    }

    /// 需要使用时【人工介入调整】，否则会由于 object pool 被对象撑爆导致物理内存不够而被操作系统结束进程。
    public static void SetTimeWheelParam(int max_pool_capacity )
    {
        TimeWheel.SetTimeWheelParam( max_pool_capacity);
    }

    public static int ScheduleDelayMs(long dtMs, Action<int, float, object> task, object context)
    {
        return TimeWheel.ScheduleDelayMs(dtMs, task, context);
    }

    public static int Schedule(long timeMs, Action<int, float, object> task, object context)
    {
        return TimeWheel.Schedule(timeMs, task, context);
    }

    public static int ScheduleFixedRate(long startTimeMs, float periodS, Action<int, float, object> task, object context)
    {
        return TimeWheel.ScheduleFixedRate(startTimeMs, periodS, task, context);
    }

    public static int ScheduleFixedRate(float delayS, float periodS, Action<int, float, object> task, object context)
    {
        return TimeWheel.ScheduleFixedRate(delayS, periodS, task, context);
    }

    public static bool DeleteSchedule(int timer_id)
    {
        return TimeWheel.DeleteSchedule(timer_id);
    }

    /// <summary>
    /// All static field initializers run before Core is first used, so declaring this field last
    /// has no effect on its availability.
    /// </summary>
    private static JALNEDOR.Unity.TimeWheel TimeWheel = new JALNEDOR.Unity.TimeWheel();
}
