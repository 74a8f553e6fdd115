/*
 * A generic lazily created singleton base and time conversion helpers. Singleton builds T on first
 * access to Instance or Inst under a lock, runs OnCreate, and Dispose clears the static slot so
 * the next access builds a fresh instance.
 */
using System;

namespace JALNEDOR
{
    public abstract class Singleton<T> : IDisposable where T : Singleton<T>, new()
    {
        protected static T sInstance;
        protected virtual void OnCreate() { }
        protected virtual void OnDispose() { }
        static object locker = new System.Object();
        public static T Inst { get { return Instance; } }
        public static T Instance {
            get { 
                // Double-checked: the outer test avoids the lock once built, the inner one stops a
                // second thread that also saw null; failures are logged and rethrown.
                if (sInstance == null)
                {
                    lock (locker)
                    {
                        if (sInstance == null)
                        {
                            try
                            {
                                sInstance = new T();
                                sInstance.OnCreate();
                            }
                            catch (Exception e)
                            {
                                Base.Context.Error(e.ToString());
                                throw e;
                            }
                        }
                    }

                }
                return sInstance;
            }
        }

        // 看你在CF里的自身有没有初始化到__sInstance里了
        public static bool IsInit()
        {
            return sInstance != null;
        }

        public Singleton()
        {
            // sInstance is assigned only after the constructor returns, so the first build passes;
            // constructing T directly while an instance exists throws.
            if (sInstance != null)
            {
                throw new Exception(string.Format("Singleton {0} repeat Construct!!", typeof(T)));
            }

        }

        public void Dispose()
        {
            // Calls OnDispose on the stored instance, whichever object Dispose is called on.
            if (sInstance != null)
            {
                sInstance.OnDispose();
                sInstance = null;
            }
        }
    }



    public class TimeUtil
    {
        // 返回当前时间，单位毫秒
        public static long GetCurrentTimeMS()
        {
            // Ticks count 100 ns units, so dividing by 10000 gives milliseconds of local time
            // since the start of DateTime's range.
            return (DateTime.Now.Ticks / 10000);
        }
        
        public static string DateTimeToDBString(DateTime dt)
        {
            // Fields are not zero-padded, so a single-digit month or minute is written with one
            // digit.
            return string.Format("{0}-{1}-{2} {3}:{4}:{5}", dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
        }

        public static DateTime DBStringToDateTime(string dt_s)
        {
            return DBStringToDateTime(dt_s, DateTime.MinValue);
        }
        public static DateTime DBStringToDateTime(string dt_s,DateTime def_value)
        {
            try
            {
                return Convert.ToDateTime(dt_s);
            }
            catch (Exception)
            {

            }
            return def_value;
        }

        public static int DateTimeToUnixTime(DateTime dateTime)
        {
            // No time zone conversion is done, and the fractional part of the seconds is truncated
            // by the int cast.
            return (int)(dateTime - new DateTime(1970, 1, 1)).TotalSeconds;
        }
        // 如果时间值为负数，则会抛出ArgumentOutOfRangeException异常。 
        public static DateTime UnixTimeToDateTime(int unix_times_tamp)
        {
            if (unix_times_tamp < 0)
                throw new ArgumentOutOfRangeException("time is out of range");
            return new DateTime(1970, 1, 1).AddSeconds(unix_times_tamp);
        }
  
    }

}
