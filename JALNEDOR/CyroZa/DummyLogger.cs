/*
 * An ILogger that discards every message it is given and always reports an error count of zero.
 */
using System;

namespace CyroZa
{
    public class DummyLogger : ILogger
    {
        public DummyLogger()
        {
        }

        /// <summary>
        /// Always 0, because Error records nothing.
        /// </summary>
        public long GetErrorCount()
        {
            return 0L;
        }

        public void Info(string s)
        {
        }

        public void Log(string s)
        {
        }

        public void Error(string s)
        {
        }

        public void InfoFormat(string format, params object[] args)
        {
        }

        public void LogFormat(string format, params object[] args)
        {
        }

        public void ErrorFormat(string format, params object[] args)
        {
        }

        public void InfoFormatEx(System.ConsoleColor color, string prefix, string format, params object[] args)
        {

        }
    }
}
