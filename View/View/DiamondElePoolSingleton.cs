/*
 * Holds one pool group of GetDiamondEle effects, built from the "Prefab/Effect/effect_coupon"
 * prefab when Init runs and reached through GetDiamondElePoolGroup.
 */
using System;
using UnityEngine;

namespace View
{
    /// <summary>
    /// 钻石粒子对象池
    /// </summary>
    public class DiamondElePoolSingleton : SingletonView<DiamondElePoolSingleton>, IDisposable
    {
        CyroZa.ObjPoolExGroup<GetDiamondEle> mGetDiamondElePoolGroup = new CyroZa.ObjPoolExGroup<GetDiamondEle>();//钻石对象池
        public CyroZa.ObjPoolExGroup<GetDiamondEle> GetDiamondElePoolGroup { get { return mGetDiamondElePoolGroup; } }

        public DiamondElePoolSingleton()
        {

        }

        public void Dispose()
        {
            
        }

        /// <summary>
        /// 对象池初始化
        /// </summary>
        public void Init()
        {
            // Init must run before the group is used; the four callbacks are GetDiamondEle's
            // static hooks, so that type controls creation, reuse, reclaim and destruction.
            mGetDiamondElePoolGroup.AddPool(1, 5, "Prefab/Effect/effect_coupon", GetDiamondEle.Pool_Create, GetDiamondEle.Pool_PreReuse, GetDiamondEle.Pool_Reclaim, GetDiamondEle.Pool_FinalDestroy);
        }
    }

}
