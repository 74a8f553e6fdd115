/*
 * Declares a class with no state and only an empty public constructor.
 */
namespace ElnoNia
{
    public class RecordEventUtil
    {
        public RecordEventUtil()
        {
        }
    }
}
