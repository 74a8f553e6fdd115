/*
 * Holds an id, a time value and a task completion source.
 */
using System.Threading.Tasks;


namespace JALNEDOR.Unity
{
    class Timer
    {
        public long Id { get; set; }

        public long Time { get; set; }

        public TaskCompletionSource<bool> tcs;
    }
}
