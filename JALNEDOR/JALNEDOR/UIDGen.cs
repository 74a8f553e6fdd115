/*
 * Builds 64-bit ids that pack an app id, the current Unix time in seconds and a per-second
 * counter. It also converts between such seconds and UTC DateTime values. GetId serializes callers
 * through a lock, and ParseId splits an id back into its three parts. SetAppId should be called
 * before GetId, or the ids carry app id 0.
 */
using System;
using JALNEDOR.Base;

namespace JALNEDOR
{
    public class UIDGen
    {
        private static long lastTimestamp;

        public static long CurrentTimeStamp()
        {
            DateTime d = DateTime.Now;
            d = d.ToUniversalTime();
            // 621355968000000000 is the tick count of the Unix epoch. Subtracting it and dividing
            // by ticks per second gives whole Unix seconds, rounded down.
            return (d.Ticks - 621355968000000000) / (long)TimeSpan.TicksPerSecond;
        }

        public static DateTime FromTimeStamp(long time_stamp)
        {
            long t = time_stamp * (long)TimeSpan.TicksPerSecond + 621355968000000000;
            return new DateTime(t, DateTimeKind.Utc);
        }

        static ushort id = 0;
        static object obj = new object();
        static ushort AppId = 0;

        public static void SetAppId(ushort appId)
        {
            // Zero is logged as an error but is still stored.
            if (appId == 0)
            {
                Context.ErrorFormat("Exp89348920 Invalid app id ! {0}.", appId);
            }

            AppId = appId;
            Context.InfoFormat("Set app id : {0}.   ID   ID   ID   ID   ID   ID", appId);
        }

        public static ushort GetAppId()
        {
            if (AppId == 0)
            {
                Context.ErrorFormat("Exp8390283 App id is zero !!!!!");
            }

            return AppId;
        }

        public static long GetId()
        {
            lock (obj)
            {
                long time_stamp = UIDGen.CurrentTimeStamp();
                // Within one second the counter rises. When it reaches 65535, the loop spins until
                // the clock moves to the next second and the counter restarts at 0. At most 65535
                // ids (0 to 65534) are therefore issued per second.
                if (lastTimestamp == time_stamp)
                {
                    id++;
                    if (id == 65535)
                    {
                        do
                        {
                            time_stamp = UIDGen.CurrentTimeStamp();
                        }
                        while (lastTimestamp == time_stamp);
                        lastTimestamp = time_stamp;
                        id = 0;
                    }
                }
                else
                {
                    lastTimestamp = time_stamp;
                    id = 0;
                }

                // Bits 48 to 63 hold the app id, bits 16 to 47 the seconds and bits 0 to 15 the
                // counter. For example, app id 1, seconds 0x10 and counter 2 give
                // 0x0001000000100002.
                return
                    ((AppId & (long)0xFFFF) << 48) |
                    ((time_stamp & uint.MaxValue) << 16) |
                    ((id & (long)0xFFFF));
            }
        }

        public static DateTime ParseId(long uid, out ushort app_id, out int time_part, out ushort num)
        {
            app_id = (ushort)((uint)((ulong)uid >> 48));
            time_part = (int)((uint)((uid & 0x0000FFFFFFFF0000) >> 16));
            num = (ushort)(uid & 0xFFFF);

            return UIDGen.FromTimeStamp(time_part);
        }
    }
}
