/*
 * Routes log calls through one ILogger held by the LogHelper singleton, which starts as a
 * DummyLogger until SetLogger replaces it. Each static wrapper fetches the singleton's Log on
 * every call and catches any exception, reporting it and its stack trace through Error. Error
 * falls back to the standard error stream, so an exception from the logger is reported rather than
 * passed to the caller. The class also holds a load step value guarded by a lock, a few static
 * switches, an assert that is compiled in only under a symbol, and helpers that print a list one
 * item per line.
 */
using System;
using System.Diagnostics;

namespace CyroZa
{
    /// <summary>
    /// 日志辅助。
    /// </summary>
    public class LogHelper : JALNEDOR.Singleton<LogHelper>
    {
        protected override void OnCreate()
        {
        }

        protected override void OnDispose()
        {
        }

        #region logger

        /// <summary>
        /// Begins as a DummyLogger so the static calls have a target before SetLogger runs.
        /// </summary>
        private ILogger m_Log = new DummyLogger();

        public ILogger Log
        {
            get { return m_Log; }
        }

        /// <summary>
        /// Passing null makes every later static call throw inside its own try, and the catch then
        /// calls Error, whose own failure goes to the standard error stream.
        /// </summary>
        public void SetLogger(ILogger log)
        {
            m_Log = log;
        }

        private readonly object m_Lock = new object();

        private int m_LoadStep = 0;
        /// <summary>
        /// Each get and set takes m_Lock, so threads reading and writing the step are serialized.
        /// </summary>
        public int GetLoadStep() { lock (m_Lock) { return m_LoadStep; } }
        public void SetLoadStep(int v) { lock (m_Lock) { m_LoadStep = v; } }

        private const string EventLogPrefix = "EventLog: ";

        public static void AddEventLog(string text)
        {
            try
            {
                // Event logs go to LogToFile with the prefix in front, so the text start is logged
                // as 'EventLog: start'.
                string text2 = EventLogPrefix + text;
                LogHelper.LogToFile(text2);
            }
            catch (Exception exp)
            {
                // The exception text and its stack trace are reported as two separate Error calls;
                // every wrapper below follows the same pattern.
                LogHelper.Error("Exp3939209 " + exp.ToString());
                LogHelper.Error(exp.StackTrace);
            }
        }

        public static void AddEventLog(string format, params object[] args)
        {
            try
            {
                // A bad format string or argument count makes string.Format throw, and that
                // exception is caught below just like a logger failure.
                string text = EventLogPrefix + string.Format(format, args);
                LogHelper.LogToFile(text);
            }
            catch (Exception exp)
            {
                LogHelper.Error("Exp3939209 " + exp.ToString());
                LogHelper.Error(exp.StackTrace);
            }
        }

        public static void Info(string s)
        {
            try
            {
                // The singleton is resolved on each call, so a logger set later by SetLogger takes
                // effect at once.
                JALNEDOR.Singleton<LogHelper>.Inst.Log.Info(s);
            }
            catch (Exception exp)
            {
                LogHelper.Error("Exp3939209 " + exp.ToString());
                LogHelper.Error(exp.StackTrace);
            }
        }

        public static void LogToFile(string s)
        {
            try
            {
                JALNEDOR.Singleton<LogHelper>.Inst.Log.Log(s);
            }
            catch (Exception exp)
            {
                LogHelper.Error("Exp3939209 " + exp.ToString());
                LogHelper.Error(exp.StackTrace);
            }
        }

        /// <summary>
        /// The catch writes to the standard error stream, so a logger whose Error itself throws does
        /// not recurse.
        /// </summary>
        public static void Error(string s)
        {
            try
            {
                JALNEDOR.Singleton<LogHelper>.Inst.Log.Error(s);
            }
            catch (Exception exp)
            {
                Console.Error.WriteLine("Exp3939209 " + exp.ToString());
                Console.Error.WriteLine(exp.StackTrace);
            }
        }

        public static void InfoFormat(string format, params object[] args)
        {
            try
            {
                JALNEDOR.Singleton<LogHelper>.Inst.Log.InfoFormat(format, args);
            }
            catch (Exception exp)
            {
                LogHelper.Error("Exp3939209 " + exp.ToString());
                LogHelper.Error(exp.StackTrace);
            }
        }

        public static void LogToFileFormat(string format, params object[] args)
        {
            try
            {
                JALNEDOR.Singleton<LogHelper>.Inst.Log.LogFormat(format, args);
            }
            catch (Exception exp)
            {
                LogHelper.Error("Exp3939209 " + exp.ToString());
                LogHelper.Error(exp.StackTrace);
            }
        }

        public static void ErrorFormat(string format, params object[] args)
        {
            try
            {
                JALNEDOR.Singleton<LogHelper>.Inst.Log.ErrorFormat(format, args);
            }
            catch (Exception exp)
            {
                LogHelper.Error("Exp3939209 " + exp.ToString());
                LogHelper.Error(exp.StackTrace);
            }
        }

        public static void InfoFormatEx(ConsoleColor color, string prefix, string format, params object[] args)
        {
            try
            {
                // Color and prefix pass to the logger unchanged; how they show depends on the
                // ILogger implementation.
                JALNEDOR.Singleton<LogHelper>.Inst.Log.InfoFormatEx(color, prefix, format, args);
            }
            catch (Exception exp)
            {
                LogHelper.Error("Exp3939209 " + exp.ToString());
                LogHelper.Error(exp.StackTrace);
            }
        }


        public static bool LogLoadScene = true;


        public static bool LogCoroutine = true;


        public static bool LogViewStage = true;


        public static bool LogLogicStage = true;

        /// <summary>
        /// Conditional removes every call to Assert, along with the evaluation of its arguments,
        /// from builds that do not define OPEN_ASSERT. When it is compiled in, a false condition
        /// logs s as an error, and a null logger skips the check.
        /// </summary>
        [Conditional("OPEN_ASSERT")]
        public void Assert(bool condition, string s)
        {
            if (m_Log == null)
                return;
            if (condition)
                return;
            m_Log.Error(s);
        }

        #endregion

        #region print list

        /// <summary>
        /// Instance form that prints through this helper's current logger.
        /// </summary>
        public void PrintList<T>(string title, System.Collections.Generic.List<T> ele_list) where T : class
        {
            PrintList<T>(m_Log, title, ele_list);
        }

        public static void PrintList<T>(ILogger log, string title, System.Collections.Generic.List<T> ele_list) where T : class
        {
            // An empty title skips the header line. The loop calls ToString on each element with
            // no null check and no try, so a null element, list or title throws to the caller.
            if (title.Length > 0)
            {
                // For the title Items and three elements, the header reads 'Items' list count 3.
                log.InfoFormat("'{0}' list count {1}.", new object[] { title, ele_list.Count });
            }
            for (int i = 0; i < ele_list.Count; i++)
            {
                log.Info(ele_list[i].ToString());
            }
        }

        #endregion
    }
}
