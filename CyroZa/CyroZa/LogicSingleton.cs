using System;

namespace CyroZa
{
    /// <summary>
    /// Lazy singleton of the logic layer: created on the first Inst/Instance access; Dispose drops
    /// it, so the next access builds a fresh one.
    /// </summary>
    public class LogicSingleton<T> where T : LogicSingleton<T>, new()
    {
        protected static T sInstance;
        static object locker = new object();

        public static T Inst { get { return Instance; } }

        public static T Instance
        {
            get
            {
                if (sInstance == null)
                {
                    lock (locker)
                    {
                        if (sInstance == null)
                            sInstance = new T();
                    }
                }
                return sInstance;
            }
        }

        public void Dispose()
        {
            if (sInstance == this)
                sInstance = null;
        }
    }
}
