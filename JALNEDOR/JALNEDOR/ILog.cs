/*
 * Four logging levels, each taking a single message string.
 */
namespace JALNEDOR
{
    public interface ILog
    {
        void Info(string message);

        void Debug(string message);

        void Warning(string message);

        void Error(string message);
    }
}
