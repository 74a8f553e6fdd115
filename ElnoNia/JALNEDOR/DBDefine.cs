/*
 * Holds shared database defaults: a starting level of 1 and a placeholder timestamp string.
 */
namespace JALNEDOR
{
    public class DBDefine
    {    
        public const int DefaultLevel = 1;
        public const string DateTimeLongAgo = "2000-01-01 00:00:00";    // 本机时区1月1日 0点
    }
}
