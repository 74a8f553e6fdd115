/*
 * Kind of input in a tick bucket, stored as short: server or final.
 */
using IntMath;

namespace ElnoNia
{
    public enum TickBucketInputType : short
    {
        Null,
        Srv,
        Final,
    }
}
