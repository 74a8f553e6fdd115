/*
 * Lazy singleton for each subclass type: the first read of Instance builds T with its
 * parameterless constructor and runs its OnCreate hook. Dispose runs OnDispose and clears the
 * slot, so the next read builds a fresh object. IsInit checks the slot without creating anything.
 */
using System;

public class SingletonView<T> : IDisposable  where T: SingletonView<T>, new()
{
    /// <summary>
    /// This is a static field of a generic class, so each closed type T has its own slot.
    /// </summary>
    protected static T sInstance;

    //-------------------------------------------------------------
    // 构造 
    public SingletonView()
    {
    }

    //-------------------------------------------------------------
    public static T Instance
    {
        get
        {
            if (null == sInstance)
            {
                try
                {
                    sInstance = new T();
                    // sInstance is assigned before OnCreate runs. If OnCreate throws, the
                    // exception is logged and the object is still returned. If the constructor
                    // throws, null is returned.
                    sInstance.OnCreate();
                }
                catch (Exception ecp)
                {
                    UnityEngine.Debug.LogException(ecp);
                }
            }

            return sInstance;
        }
    }

    //-------------------------------------------------------------
    // 是否已创建了单件类 
    public static bool IsInit()
    {
        return !(null == sInstance);
    }

    //-------------------------------------------------------------
    public void Dispose()
    {
        if (null != sInstance)
        {
            // This acts on the static instance, not necessarily on the object Dispose was called
            // on.
            sInstance.OnDispose();
            sInstance = null;
        }
    }

    //-------------------------------------------------------------
    // 子类需要时重写  
    protected virtual void OnCreate() { }
    protected virtual void OnDispose() { }
};
