/*
 * Static hub for process-wide logging, the platform environment and the debug config. Every log
 * call takes one shared lock and goes to the external logger when one is set, and to the ILog
 * logger only otherwise; with neither set the message is dropped. The environment starts as the
 * do-nothing dummy and the debug config as default values until the Set methods replace or
 * overwrite them.
 */
namespace JALNEDOR.Base
{
    /// <summary>
    /// Global Context variables
    /// </summary>
    public static class Context
    {
        private static ILog globalLog = null;

        private static CyroZa.ILogger exLog = null;

        private static object lockObj = new object();

        public static string mainConfigPath = ""; //主配置路径
        private static IEnvironment env = new EnvironmentDummyImp();

        private static BaseDebugConfig debugConfig = new BaseDebugConfig();
        public static IEnvironment Env {
            get { return env; }
        }

        public static BaseDebugConfig DebugConfig {
            get { return debugConfig; }
        }

        // 是否启用Log4Net组件
        public static bool IsLog4NetEnable
        {
            get {
                // True once SetLog has stored a logger; SetExLogger does not affect it.
                return globalLog != null; 
            }
        }

        public static void EnableLog4Net(bool v)
        {

        }

        public static void SetLog(ILog logger)
        {
            globalLog = logger;
        }

        public static void SetExLogger(CyroZa.ILogger log)
        {
            exLog = log;
            // The same logger is also handed to LogHelper.Inst, so code that logs through
            // LogHelper reaches it too.
            CyroZa.LogHelper.Inst.SetLogger(log);
        }

        public static void SetEnvironment(IEnvironment v)
        {
            env = v;

        }
        public static void SetDebugConfig(BaseDebugConfig cfg)
        {
            // Values are copied into the existing object rather than swapping the reference, so
            // any BaseDebugConfig already read from DebugConfig sees the new settings.
            debugConfig.Set(cfg);
        }



        public static void Warning(string message)
        {
            // The lock serializes output from all threads across the four levels.
            lock (Context.lockObj)
            {
                if (exLog != null)
                {
                    exLog.Log(message);
                }
                else
                {
                    if (globalLog != null) globalLog.Warning(message);
                }
            }
        }
        public static void WarningFormat(string format , params object[] args)
        {
            // The message is formatted before the lock is taken; a format with more placeholders
            // than args throws FormatException here.
            Warning(string.Format( format, args));
        }

        public static void Info(string message)
        {
            lock (Context.lockObj)
            {
                if (exLog != null)
                {
                    exLog.Info(message);
                }
                else
                {
                    if (globalLog != null) globalLog.Info(message);
                }
            }
        }

        public static void InfoFormat(string format , params object[] args)
        {
            Info(string.Format( format, args));
        }

        public static void Debug(string message)
        {
            lock (Context.lockObj)
            {
                if (exLog != null)
                {
                    // The external logger receives debug messages at Info level.
                    exLog.Info(message);
                }
                else
                {
                    if (globalLog != null) globalLog.Debug(message);
                }
            }
        }

        public static void DebugFormat(string format , params object[] args)
        {
            Debug(string.Format( format, args));
        }


        public static void Error(string message)
        {
            lock (Context.lockObj)
            {
                if (exLog != null)
                {
                    exLog.Error(message);
                }
                else
                {
                    if (globalLog != null) globalLog.Error(message);
             
                }
            }
        }

        public static void ErrorFormat(string format , params object[] args)
        {
            Error(string.Format( format, args));
        }
        
    }


}
