/*
 * A pool of disposable objects: Create takes the most recently returned object or builds a new
 * one, and Destroy disposes an object and keeps it while room remains.
 */
using System;
using System.Collections.Generic;



namespace JALNEDOR
{
    // 注意这个ObjPool只是个演示例子！ 没有加锁

    /// <summary>
    /// 可复用的对象池
    /// 可从此池中取得对象，此池中的对象可以复用，降低对象的创建销毁次数
    /// 但要注意，从此池取对象来用后，要用完立即归还至此池。
    /// 否则会造成并发数据问题
    /// </summary>

    public class ObjPool<T> : IDisposable where T : class, IDisposable, new()
    {
        private List<T> m_List = new List<T>();
        int m_MaxCapacity = 0;

        public ObjPool(int init_capacity, int max_capacity)
        {
            m_MaxCapacity = max_capacity;
            if (init_capacity > max_capacity) init_capacity = max_capacity;
            for (int i = 0; i < init_capacity; i++)
            {
                m_List.Add(new T());
            }
        }

        public void Dispose()
        {
            // After Dispose the maximum is 0, so Destroy no longer keeps anything.
            m_MaxCapacity = 0;
            m_List.Clear();
        }

        public void SetMaxCapacity(int v) { m_MaxCapacity = v; }

        // 从池中拿一个可复用对象
        public T Create()
        {
            // 从池中取对象或创建新对象
            T res = null;
            if (m_List.Count > 0)
            {
                res = m_List[m_List.Count - 1];
                m_List.RemoveAt(m_List.Count - 1);

            }
            else
            {
                res = new T();
            }

            return res;

        }

        // 销毁可复用对象
        public void Destroy(T inst)
        {
            // 对象使用完后，都直接defer归还入池
            inst.Dispose();

            // 足够归还的情况才归还入池
            if (m_List.Count + 1 < m_MaxCapacity)
            {
                // Objects are stored after Dispose, so Create can hand out disposed instances and
                // T must be usable again afterwards. The test lets the pool hold at most max minus
                // one: with max 4 and 3 stored, 4 < 4 fails and the object is dropped.
                m_List.Add(inst);
            }
        }
    }
}
