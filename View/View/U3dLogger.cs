/*
 * Logger that, while DebugConfig.CloseLog is off, keeps the last 40 lines in memory, sends each
 * line to the UILog form when one is available and writes to the Unity console. Info and Log
 * behave the same and reach the console only when LogToConsoleOnClient is set, while Error always
 * writes to it as an error. The format variants check CloseLog before formatting and then hand off
 * to Info, Log or Error. A shared lock guards the history.
 */
using CyroZa;
using ElnoNia;
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;
using JALNEDOR;
namespace View
{
    public class U3dLogger : Singleton<U3dLogger>, CyroZa.ILogger
    {
        /// <summary>
        /// Guards mLogHistory; C# lock is re-entrant, so AddToLogHistory can take it again while
        /// Info, Log or Error already hold it.
        /// </summary>
        object mLock = new object();
        List<string> mLogHistory = new List<string>();
        /// <summary>
        /// File output objects opened lazily by LogToFile and closed by OnDispose, the writer
        /// before the stream.
        /// </summary>
        FileStream mFile;
        StreamWriter mWriter;
        long mErrorCount;
        public U3dLogger()
        {

        }

        /// <summary>
        /// Appends a copy of the history to the caller's list without clearing the list first; the
        /// lock keeps a concurrent add from changing the history mid-copy.
        /// </summary>
        public void GetLogHistory(List<string> res_list)
        {
            lock (mLock)
            {
                res_list.AddRange(mLogHistory);
            }
        }
        ~U3dLogger()
        {
        }

        protected override void OnCreate()
        {

        }
        protected override void OnDispose()
        {
            base.OnDispose();
            if (null != mWriter)
            {
                mWriter.Close();
                mWriter = null;
            }
            if (null != mFile)
            {
                mFile.Close();
                mFile = null;
            }
        }

        public long GetErrorCount()
        {
            return mErrorCount;
        }

        public void Info(string s)
        {
            if (LogicSingleton<DebugConfig>.Inst.CloseLog == true)
            {
                return;
            }

            lock (mLock)
            {
                AddToLogHistory(s);
                LogToUILog(s);
                if (LogicSingleton<DebugConfig>.Inst.LogToConsoleOnClient == true)
                {
                    Debug.Log(s);
                }
            }
        }

        public void Log(string s)
        {
            if (LogicSingleton<DebugConfig>.Inst.CloseLog == true)
            {
                return;
            }

            lock (mLock)
            {
                AddToLogHistory(s);
                LogToUILog(s);
                if (LogicSingleton<DebugConfig>.Inst.LogToConsoleOnClient == true)
                {
                    Debug.Log(s);
                }
            }
        }

        public void Error(string s)
        {
            // Counted before the CloseLog check, so GetErrorCount includes errors sent while
            // logging is closed; ErrorFormat returns before it reaches Error in that case, so
            // those errors are not counted.
            mErrorCount++;

            if (LogicSingleton<DebugConfig>.Inst.CloseLog == true)
            {
                return;
            }

            lock (mLock)
            {
                AddToLogHistory(s);
                LogToUILog(s);
                Debug.LogError(s);
            }
        }

        public void InfoFormat(string format, params object[] args)
        {
            if (LogicSingleton<DebugConfig>.Inst.CloseLog == true)
            {
                return;
            }
            // Formatting happens only after the CloseLog check, so no string.Format work is done
            // while logging is off.
            string line = string.Format(format, args);
            Info(line);
        }

        public void InfoFormatEx(ConsoleColor color, string prefix, string format, params object[] args)
        {
            if (LogicSingleton<DebugConfig>.Inst.CloseLog == true)
            {
                return;
            }
            // The ConsoleColor argument is not applied; the prefix is joined directly to the
            // formatted text with nothing between.
            string log_line = UtilTools.StringBuilder(prefix, string.Empty, string.Format(format, args));
            Info(log_line);
        }

        public void LogFormat(string format, params object[] args)
        {
            if (LogicSingleton<DebugConfig>.Inst.CloseLog == true)
            {
                return;
            }

            string line = string.Format(format, args);
            Log(line);
        }

        public void ErrorFormat(string format, params object[] args)
        {
            if (LogicSingleton<DebugConfig>.Inst.CloseLog == true)
            {
                return;
            }

            string line = string.Format(format, args);
            Error(line);
        }

        private void LogToFile(string s)
        {
            if (null == mWriter)
            {
                // The log folder sits beside the Assets folder, and the file is named from
                // DateTime.Now.ToBinary(); Flush after every line keeps the file current.
                string path_folder = Application.dataPath + "/../ClientLogs";
                Directory.CreateDirectory(path_folder);
                string path = UtilTools.StringBuilder(path_folder, "/Log_", System.DateTime.Now.ToBinary().ToString(), ".txt");
                mFile = new FileStream(path, FileMode.Append);
                mWriter = new StreamWriter(mFile);
            }

            if (null == mWriter)
            {
                Debug.LogError("Exp1421003 Log file writer is null !");
                return;
            }

            mWriter.WriteLine(s);
            mWriter.Flush();
        }

        public void AddToLogHistory(string line)
        {
            lock (mLock)
            {
                mLogHistory.Add(line);
                // Caps the history at 40 lines by dropping the oldest; e.g. adding the 41st line
                // removes the first.
                if (mLogHistory.Count > 40)
                {
                    mLogHistory.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Output to UI log form.
        /// </summary>
        /// <param name="line"></param>
        private void LogToUILog(string line)
        {
            // A line reaches the log form only when UIMgr returns one; otherwise it is skipped for
            // the UI.
            UILog log_form = SingletonView<UIMgr>.Instance.Get<UILog>() as UILog;
            if (null != log_form)
            {
                log_form.OutputLine(line);
            }
        }
    }

}
