namespace JALNEDOR
{
    /// <summary>
    /// 日志接口
    /// </summary>
    public interface ILog
    {
        /// <summary>
        /// 警告日志
        /// </summary>
        void Warning(string message);

        /// <summary>
        /// 信息日志
        /// </summary>
        void Info(string message);

        /// <summary>
        /// 调试日志
        /// </summary>
        void Debug(string message);

        /// <summary>
        /// 错误日志
        /// </summary>
        void Error(string message);
    }
}
