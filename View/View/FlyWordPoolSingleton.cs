/*
 * Owns a pool group of FlyWordParabole instances from "Prefab/Effect/effect_explodeFont",
 * registered by Init and exposed through FlyWordParabolePoolGroup.
 */
using System;
using UnityEngine;

namespace View
{
    /// <summary>
    /// 飞字对象池单例
    /// </summary>
    public class FlyWordPoolSingleton : SingletonView<FlyWordPoolSingleton>, IDisposable
    {
        CyroZa.ObjPoolExGroup<FlyWordParabole> mFlyWordParabolePoolGroup = new CyroZa.ObjPoolExGroup<FlyWordParabole>();
        public CyroZa.ObjPoolExGroup<FlyWordParabole> FlyWordParabolePoolGroup { get { return mFlyWordParabolePoolGroup; } }

        public FlyWordPoolSingleton()
        {

        }

        /// <summary>
        /// 销毁实例
        /// </summary>
        public void Dispose()
        {

        }

        public void Init()
        {
            // Passes the numbers 5 and 10, where the diamond and corona pools pass 1 and 5; the
            // create, pre-reuse, reclaim and final-destroy hooks all come from FlyWordParabole.
            mFlyWordParabolePoolGroup.AddPool(5, 10, "Prefab/Effect/effect_explodeFont", FlyWordParabole.Pool_Create, FlyWordParabole.Pool_PreReuse, FlyWordParabole.Pool_Reclaim, FlyWordParabole.Pool_FinalDestroy);
        }
    }

}
