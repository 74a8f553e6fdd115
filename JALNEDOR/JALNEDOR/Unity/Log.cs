/*
 * Logging for a Unity client. SelfLog writes timestamped lines to Info.txt and Error.txt and
 * echoes them to the Unity console. The static Log class forwards each level to Context.
 */
using System;
using System.IO;
using System.Text;
using JALNEDOR.Base;

namespace JALNEDOR.Unity
{
    internal class SelfLog : ILog
    {
        /// <summary>
        /// Points under the persistent data path by default. The constructor switches it to ./Logs
        /// when running in the editor.
        /// </summary>
        static string LogDir = $"{UnityEngine.Application.persistentDataPath}/Logs";
        readonly StreamWriter info;
        readonly StreamWriter error;
        /// <summary>
        /// Always true here, so each line reaches its file as soon as it is written.
        /// </summary>
        bool IsNeedFlush = true;

        public SelfLog()
        {
            if (UnityEngine.Application.isEditor)
            {
                LogDir = "./Logs";
            }

            if (!Directory.Exists(LogDir))
            {
                Directory.CreateDirectory(LogDir);
            }
          
            // Both files are truncated on every start (append false) and written as UTF-16 with a
            // buffer size of 1024.
            this.info = new StreamWriter($"{LogDir}/Info.txt", false, Encoding.Unicode, 1024);
            this.error = new StreamWriter($"{LogDir}/Error.txt", false, Encoding.Unicode, 1024);
        }

        public void Debug(string message)
        {
            DateTime d = DateTime.Now;
            // Debug and Error lines also carry TimeHelper.ClientNow() after the wall-clock time.
            // Info and Warning lines do not.
            var msg = $"{d.ToString("yyyy-MM-dd HH:mm:ss")} {TimeHelper.ClientNow()} {message}";

            this.info.WriteLine(msg);
            if (IsNeedFlush)
            {
                this.info.Flush();
            }

            UnityEngine.Debug.Log(msg);
        }

        public void Error(string message)
        {
            DateTime d = DateTime.Now;
            var msg = $"{d.ToString("yyyy-MM-dd HH:mm:ss")} {TimeHelper.ClientNow()} {message}";

            // Errors are written to Error.txt and repeated in Info.txt, so the info file holds the
            // full sequence of messages.
            this.error.WriteLine(msg);
            if (IsNeedFlush)
            {
                this.error.Flush();
            }

            this.info.WriteLine(msg);
            if (IsNeedFlush)
            {
                this.info.Flush();
            }

            UnityEngine.Debug.LogError(msg);
        }

        public void Info(string message)
        {
            DateTime d = DateTime.Now;
            var msg = $"{d.ToString("yyyy-MM-dd HH:mm:ss")} " + message;

            this.info.WriteLine(msg);
            if (IsNeedFlush)
            {
                this.info.Flush();
            }

            UnityEngine.Debug.Log(msg);
        }

        public void Warning(string message)
        {
            DateTime d = DateTime.Now;
            var msg = $"{d.ToString("yyyy-MM-dd HH:mm:ss")} " + message;

            // Warnings share Info.txt with info lines and are told apart only in the Unity
            // console.
            this.info.WriteLine(msg);
            if (IsNeedFlush)
            {
                this.info.Flush();
            }

            UnityEngine.Debug.LogWarning(msg);
        }

        public void Flush()
        {
            this.info.Flush();
            this.error.Flush();
        }
    }

    public static class Log
    {
        static Log()
        {
            
        }

        public static void Warning(string msg)
        {
            Context.Warning(msg);
        }

        public static void Info(string msg)
        {
            Context.Info(msg);
        }

        public static void Debug(string msg)
        {
            Context.Debug(msg);
        }

        public static void Error(string msg)
        {
            Context.Error(msg);
        }

        public static void InfoFormat(string format, params object[] args)
        {
            var msg = string.Format(format, args);
            Log.Info(msg);
        }

        /// <summary>
        /// The formatted text is sent to the info level, not the debug level.
        /// </summary>
        public static void DebugFormat(string format, params object[] args)
        {
            var msg = string.Format(format, args);
            Log.Info(msg);
        }

        public static void ErrorFormat(string format, params object[] args)
        {
            var msg = string.Format(format, args);
            Log.Error(msg);
        }

        public static void Flush()
        {
        }
    }
}
