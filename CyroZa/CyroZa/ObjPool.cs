/*
 * Object pools that recycle class instances instead of reallocating them. ObjPool<T> builds
 * objects with new T(). ObjPoolEx<T> instead hands creation, reuse setup, reclaim and final
 * destruction to callbacks, and tracks every object it has created. ObjPoolExGroup<T> keeps one
 * ObjPoolEx per string key and routes Destroy by each object's unique key. Both pool types
 * register in ObjPoolUtil.allPools when constructed and unregister in Dispose, so GetStatisticAll
 * can report each pool's idle count and cap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CyroZa
{
    public class ObjPoolUtil
    {
        private static List<IObjPool> mAllPools = new List<IObjPool>();
        public static List<IObjPool> allPools
        {
            get { return mAllPools; }
        }

        /// <summary>
        /// Concatenates every registered pool's line with no separator between them.
        /// </summary>
        public static string GetStatisticAll()
        {
            StringBuilder sb = new StringBuilder();
            for(int i = 0; i < allPools.Count; ++i)
            {
                IObjPool pool = allPools[i];
                sb.Append(pool.GetStatistic());
            }
            return sb.ToString();
        }
    }

    public class ObjPool<T> : IDisposable, IObjPool
        where T : class, IDisposable, new()
    {
        ListEx<T> m_List = new ListEx<T>();
        int m_MaxCapacity;

        #region IObjPool Impl
        public string GetStatistic()
        {
            string str = string.Format("T '{0}', inst {1} / {2}.", typeof(T).ToString(), m_List.Count, m_MaxCapacity);
            return str;
        }
        #endregion IObjPool Impl

        public ObjPool(int init_capacity, int max_capacity)
        {
            m_MaxCapacity = max_capacity;
            // Clamping keeps pre-filling within the cap; for example, init 10 with max 4 creates 4
            // objects.
            if (init_capacity > max_capacity) init_capacity = max_capacity;
            for (int index = 0; index < init_capacity; ++index)
            {
                m_List.Add(new T());
            }
            ObjPoolUtil.allPools.Add(this);
        }

        public void Dispose()
        {
            ObjPoolUtil.allPools.Remove(this);
            m_MaxCapacity = 0;
            m_List.Clear();
        }

        /// <summary>
        /// Lowering the cap trims no idle objects; it only limits later Destroy calls.
        /// </summary>
        public void SetMaxCapacity(int v)
        {
            m_MaxCapacity = v;
        }

        public T Create()
        {
            T obj = null;
            if (m_List.Count > 0)
            {
                // Taking from the end avoids shifting the list, so idle objects are reused last
                // in, first out.
                obj = m_List[m_List.Count - 1];
                m_List.RemoveAt(m_List.Count - 1);
            }
            else
            {
                obj = new T();
            }
            return obj;
        }

        public void Destroy(T go)
        {
            // The object is disposed before it is kept, and Create hands it out again without
            // reinitialising, so T must work after Dispose.
            go.Dispose();
            // Keeps the object only while the idle count stays below max minus one; for example,
            // max 4 with 3 idle drops it. After Dispose sets max to 0, nothing is kept.
            if (m_List.Count + 1 < m_MaxCapacity)
            {
                m_List.Add(go);
            }
        }
    }

    public class ObjPoolEx<T> : IDisposable, IObjPool
        where T : class, IDisposable, IObjInPoolEx
    {
        /// <summary>
        /// Static fields of a generic class are separate for each T, so this list is distinct from
        /// ObjPoolUtil.allPools, which is where the constructor registers.
        /// </summary>
        private static List<IObjPool> mAllPools = new List<IObjPool>();
        public static List<IObjPool> allPools
        {
            get { return mAllPools; }
        }
        public static string GetStatisticAll()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < allPools.Count; ++i)
            {
                IObjPool pool = allPools[i];
                sb.Append(pool.GetStatistic());
            }
            return sb.ToString();
        }
        ListEx<T> m_List = new ListEx<T>();
        /// <summary>
        /// Holds every object this pool created and has not final-destroyed, whether idle or handed
        /// out, so Dispose can release them all.
        /// </summary>
        HashSet<T> m_CreatedSet = new HashSet<T>();
        int m_MaxCapacity;
        string m_PrefabPath = "";
        CreateObjFun m_Create;
        InitPreReuse m_PreReuse;
        ReclaimObjFun m_Reclaim;
        FinalDestoryObjFun m_FinalDestroy;
        public string poolKeyId
        {
            get { return m_PrefabPath; }
        }
        public int objCount { get { return m_List.Count; } }

        #region IObjPool Impl
        public string GetStatistic()
        {
            string str = string.Format("T '{0}', inst {1} / {2}. Created cnt {3}.", typeof(T).ToString(), m_List.Count, m_MaxCapacity, m_CreatedSet.Count);
            return str;
        }
        #endregion IObjPool Impl

        public ObjPoolEx(int init_capacity, int max_capacity, string str_id, CreateObjFun create, InitPreReuse pre_reuse, ReclaimObjFun reclaim, FinalDestoryObjFun final_destroy)
        {
            ObjPoolUtil.allPools.Add(this);
            m_MaxCapacity = max_capacity;
            m_PrefabPath = str_id;
            m_Create = create;
            m_PreReuse = pre_reuse;
            m_Reclaim = reclaim;
            m_FinalDestroy = final_destroy;
            if (init_capacity > max_capacity) init_capacity = max_capacity;
            // Pre-fills by passing each new object through pre_reuse and then Destroy, so idle
            // objects go through the same reclaim steps as returned ones. A null from create logs
            // an error and stops pre-filling early.
            for (int index = 0; index < init_capacity; ++index)
            {
                T obj = m_Create(this, m_PrefabPath);
                if (obj == null)
                {
                    LogHelper.ErrorFormat("Exp38909882 Create obj failed! Prefab path '{0}'.", m_PrefabPath);
                    return;
                }
                m_PreReuse(this, m_PrefabPath, obj);
                if (obj != null && !m_CreatedSet.Contains(obj)) m_CreatedSet.Add(obj);
                if (obj == null)
                {
                    LogHelper.ErrorFormat("Exp890041 Create object failed ! Prefab path '{0}'.", m_PrefabPath);
                    continue;
                }
                else
                {
                    Destroy(obj);
                }
            }
        }

        public void Dispose()
        {
            ObjPoolUtil.allPools.Remove(this);
            m_MaxCapacity = 0;
            m_List.Clear();
            // Final-destroys every created object, including ones callers still hold.
            foreach(var kpcv in m_CreatedSet)
            {
                T  cur = kpcv;
                m_FinalDestroy(this, cur);
            }
            m_CreatedSet.Clear();
        }

        /// <summary>
        /// As in ObjPool, lowering the cap trims no idle objects.
        /// </summary>
        public void SetMaxCapacity(int v)
        {
            m_MaxCapacity = v;
        }

        public T Create()
        {
            T obj = null;
            if (m_List.Count > 0)
            {
                obj = m_List[m_List.Count - 1];
                m_List.RemoveAt(m_List.Count - 1);
            }
            else
            {
                obj = m_Create(this, m_PrefabPath);
                // The Contains guard keeps the set free of duplicates if create returns an
                // instance already tracked.
                if (obj != null && !m_CreatedSet.Contains(obj)) m_CreatedSet.Add(obj);
                if (obj == null)
                {
                    LogHelper.ErrorFormat("Exp890042 Create object failed ! Prefab path '{0}'.", m_PrefabPath);
                    return null;
                }
            }
            // Every handout, new or reused, goes through the pool's pre_reuse callback and then
            // the object's own InitPreUse, which receives the key and the pool.
            m_PreReuse(this, m_PrefabPath, obj);
            obj.InitPreUse(m_PrefabPath, this);
            return obj;
        }

        public void Destroy(T go)
        {
            // On return the order is the object's PreReclaim, its Dispose, then the reclaim
            // callback; only after that is the object kept or discarded.
            go.PreReclaim();
            go.Dispose();
            m_Reclaim(this, go);
            // Unlike ObjPool, this keeps up to max idle objects; for example, max 2 with 2 idle
            // sends a third to final destroy. After Dispose sets max to 0, every returned object
            // is final-destroyed.
            if (m_List.Count < m_MaxCapacity)
            {
                m_List.Add(go);
            }
            else
            {
                m_CreatedSet.Remove(go);
                m_FinalDestroy(this, go);
            }
        }

        /// <summary>
        /// Every callback receives the pool; create and pre_reuse also receive the key passed at
        /// construction.
        /// </summary>
        public delegate T CreateObjFun(ObjPoolEx<T> pool, string str_id);
        public delegate void InitPreReuse(ObjPoolEx<T> pool, string str_id, T obj);
        public delegate void ReclaimObjFun(ObjPoolEx<T> pool, T obj);
        public delegate void FinalDestoryObjFun(ObjPoolEx<T> pool, T obj);
    }

    public class ObjPoolExGroup<T> : IDisposable
        where T : class, IDisposable, IObjInPoolEx
    {
        Dictionary<string, ObjPoolEx<T>> mPoolDic = new Dictionary<string, ObjPoolEx<T>>();
        List<ObjPoolEx<T>> mPoolList = new List<ObjPoolEx<T>>();
        
        public List<ObjPoolEx<T>> poolList { get { return mPoolList; } }

        public ObjPoolExGroup()
        {
        }
        public void Dispose()
        {
            // Disposing each pool final-destroys every object it created and unregisters it from
            // ObjPoolUtil.allPools.
            for (int i = 0; i < mPoolList.Count; ++i)
            {
                ObjPoolEx<T> pool = mPoolList[i];
                pool.Dispose();
            }
            mPoolDic.Clear();
            mPoolList.Clear();
        }

        public int GetPoolCount()
        {
            return mPoolDic.Count;
        }

        public int AddPool(int init_capacity, int max_capacity, string str_id,
            ObjPoolEx<T>.CreateObjFun create,
            ObjPoolEx<T>.InitPreReuse pre_reuse,
            ObjPoolEx<T>.ReclaimObjFun reclaim,
            ObjPoolEx<T>.FinalDestoryObjFun final_destroy)
        {
            ObjPoolEx<T> found = null;
            mPoolDic.TryGetValue(str_id, out found);
            // An existing key keeps its pool and the new capacities and callbacks are discarded;
            // the result is 0 either way.
            if (found == null)
            {
                found = new ObjPoolEx<T>(init_capacity, max_capacity, str_id, create, pre_reuse, reclaim, final_destroy);
                mPoolDic.Add(str_id, found);
                mPoolList.Add(found);
            }
            return 0;
        }

        public ObjPoolEx<T> GetPool(string str_id)
        {
            ObjPoolEx<T> found = null;
            mPoolDic.TryGetValue(str_id, out found);
            return found;
        }

        public T Create(string str_id)
        {
            if (mPoolDic.ContainsKey(str_id))
            {
                ObjPoolEx<T> pool = mPoolDic[str_id];
                return pool.Create();
            }
            else
            {
                // An unknown key logs an error and returns null.
                LogHelper.ErrorFormat("Exp393901 Get pool failed ! Prefab '{0}'.", str_id);
                return null;
            }
        }

        public void Destroy(T go)
        {   
            // Routes by the object's GetUniqueKey, which must equal the str_id its pool was added
            // under. For an unknown key the error is only logged, and the object is neither
            // disposed nor reclaimed.
            string str_id = go.GetUniqueKey();
            if (mPoolDic.ContainsKey(str_id))
            {
                ObjPoolEx<T> pool = mPoolDic[str_id];
                pool.Destroy(go);
            }
            else
            {
                LogHelper.ErrorFormat("Exp393903 Get pool failed ! Prefab '{0}'.", str_id);
            }
        }
    }
}
