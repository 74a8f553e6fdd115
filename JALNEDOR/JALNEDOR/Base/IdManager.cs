/*
 * Keyed stores of disposable objects that take ownership of their values: replacing or removing an
 * entry disposes the old value. ManagerNoSingleton is a plain instance, while Manager repeats the
 * same map logic on top of Singleton, whose OnDispose disposes every value and empties the map
 * when the singleton is disposed. ManagerT closes the generic self-type so each K, V pair gets one
 * shared instance through Inst.
 */
using System;
using System.Collections.Generic;

namespace JALNEDOR.Base
{
    public class ManagerNoSingleton<K, V> where V : class, IDisposable
    {
        protected Dictionary<K, V> mMap = new Dictionary<K, V>();

        public virtual V Get(K key)
        {
            // Only a reference-type key can be null here; a null key returns null instead of
            // reaching the dictionary, which would throw.
            if (key == null)
                return null;

            return (mMap.ContainsKey(key)) ? mMap[key] : null;
        }

        public U Get<U>(K key) where U : class,V
        {
            V val = Get(key);
            return val as U;
        }


        public U Get<U>() where U : class, V 
        {
            foreach (var info in mMap.Values)
            {
                // Matches the exact runtime type, so a subclass of U is not returned; with several
                // matches the first in dictionary order wins.
                if (info.GetType().Equals(typeof(U)))
                {
                    return info as U;
                }
            }
            return null;
        }
        public bool Put(K key, V value)
        {
            // Putting the instance already stored returns false and keeps it alive; a different
            // value disposes the old one before taking its place, and a new key is added with
            // true.
            if (mMap.ContainsKey(key))
            {
                if (value == mMap[key])
                {
                    return false;
                }
                V old = mMap[key];
                old.Dispose();
                mMap[key] = value;
            }
            else
            {
                mMap.Add(key, value);
            }
            return true;
        }

        public virtual bool Add(K key, V value)
        {
            return this.Put(key, value);
        }


        public virtual bool Remove(K key)
        {
            // Returns true whether or not the key existed; an existing value is disposed before
            // its entry goes.
            if (mMap.ContainsKey(key))
            {
                var it = mMap[key];
                it.Dispose();
                mMap.Remove(key);
            }
            return true;
        }


        public virtual void Clear()
        {
            // Entries are dropped without being disposed, unlike Remove.
            mMap.Clear();
        }


        public Dictionary<K, V>.ValueCollection Values
        {
            get { return this.mMap.Values; }
        }



    }

    public class Manager<T, K, V> : Singleton<T> where T : Singleton<T>, new() where V : class, IDisposable
    {

        protected Dictionary<K, V> mMap = new Dictionary<K, V>();

        protected override void OnCreate()
        {

        }

        protected override void OnDispose()
        {

            foreach (V one in mMap.Values)
            {
                one.Dispose();
            }
            mMap.Clear();
        }

        public virtual V Get(K key)
        {
            if (key == null)
                return null;

            return (mMap.ContainsKey(key)) ? mMap[key] : null;
        }

        public U Get<U>(K key) where U : class,V
        {
            V val = Get(key);
            return val as U;
        }


        public U Get<U>() where U : class, V 
        {
            foreach (var info in mMap.Values)
            {
                if (info.GetType().Equals(typeof(U)))
                {
                    return info as U;
                }
            }
            return null;
        }
        public bool Put(K key, V value)
        {
            if (mMap.ContainsKey(key))
            {
                if (value == mMap[key])
                {
                    return false;
                }
                V old = mMap[key];
                old.Dispose();
                mMap[key] = value;
            }
            else
            {
                mMap.Add(key, value);
            }
            return true;
        }

        public virtual bool Add(K key, V value)
        {
            return this.Put(key, value);
        }


        public virtual bool Remove(K key)
        {
            if (mMap.ContainsKey(key))
            {
                var it = mMap[key];
                it.Dispose();
                mMap.Remove(key);
            }
            return true;
        }

        public Dictionary<K, V>.ValueCollection Values
        {
            get { return this.mMap.Values; }
        }

 
    }

    /// <summary>
    /// Passes itself as T, giving a ready-made singleton manager for any key and value types.
    /// </summary>
    public class ManagerT<K, V> : Manager<ManagerT<K, V>, K, V> where V : class, IDisposable
    {

    }
}
