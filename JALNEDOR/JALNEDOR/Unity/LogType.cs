/*
 * Four log levels, matching by name the four ILog methods.
 */
namespace JALNEDOR.Unity
{
    public enum LogType
    {
        Warning,
        Info,
        Debug,
        Error,
    }
}
