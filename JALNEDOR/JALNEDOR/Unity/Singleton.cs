/*
 * Lazily creates one instance per subclass T on the first Instance access, using a double-checked
 * lock. OnCreate is called right after construction.
 */
using System;
namespace JALNEDOR.Unity
{
    public abstract class Singleton<T> : IDisposable where T : Singleton<T>, new()
    {
        private static object locker = new object();
        protected static T sInstance;

        public static T Instance
        {
            get {
                // The outer null check skips the lock once the instance exists. The inner check
                // stops two threads that both saw null from each constructing one.
                if (sInstance == null)
                {
                    lock (Singleton<T>.locker)
                    {
                        if (sInstance == null)
                        {
                            try
                            {
                                Singleton<T>.sInstance = new T();
                                Singleton<T>.sInstance.OnCreate();
                            }
                            catch (Exception e)
                            {
                                throw e;
                            }
                        }
                    }
                }
                return Singleton<T>.sInstance;
            }
        }

        public static bool IsInit() { return Singleton<T>.sInstance != null; }
        /// <summary>
        /// Constructing a second T while one exists throws, so callers must go through Instance
        /// rather than using new.
        /// </summary>
        public Singleton()
        {
            if (Singleton<T>.sInstance != null) {
                throw new Exception(string.Format("Singleton {0} repeat Construct!!", typeof(T)));
            }
        }

        protected abstract void OnCreate();

        protected abstract void OnDispose();
        /// <summary>
        /// Runs OnDispose on the current instance and clears it, so the next Instance access builds
        /// a new one.
        /// </summary>
        public void Dispose()
        {
            if (sInstance != null) {
                sInstance.OnDispose();
                sInstance = null;
            }
        }
    }

}
