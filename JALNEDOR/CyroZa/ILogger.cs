/*
 * Logging sink with Info, Log and Error in plain and format-string forms, where each Format method
 * takes a format string plus params arguments. InfoFormatEx additionally takes a ConsoleColor and
 * a prefix, and GetErrorCount reports errors.
 */
using System;

namespace CyroZa
{
    public interface ILogger
    {
        /// <summary>
        /// 打印出错的次数, 用于服务器统计
        /// </summary>
        /// <returns></returns>
        long GetErrorCount();

        void Info(string s);
        void Log(string s);
        void Error(string s);

        void InfoFormat(string format, params object[] args);
        void LogFormat(string format, params object[] args);
        void ErrorFormat(string format, params object[] args);

        /// <summary>
        /// 输出带颜色的log
        /// </summary>
        /// <param name="color">颜色的名字</param>
        /// <param name="prefix">log前缀</param>
        /// <param name="format">text内容</param>
        void InfoFormatEx(ConsoleColor color, string prefix, string format, params object[] args);
    }
}
