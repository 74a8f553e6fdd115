/*
 * Holds a pool group of GoldStarParabola effects built from "Prefab/Effect/effect_explodeGlod"
 * once Init is called, reachable through the lower-case goldStarParabolaPoolGroup property.
 */
using System;
using UnityEngine;

namespace View
{
    /// <summary>
    /// 吹金币特效复用管理器
    /// </summary>
    public class GoldBlowingPoolSingleton : SingletonView<GoldBlowingPoolSingleton>, IDisposable
    {
        CyroZa.ObjPoolExGroup<GoldStarParabola> mGoldStarParabolaPoolGroup = new CyroZa.ObjPoolExGroup<GoldStarParabola>();
        public CyroZa.ObjPoolExGroup<GoldStarParabola> goldStarParabolaPoolGroup { get { return mGoldStarParabolaPoolGroup; } }

        public GoldBlowingPoolSingleton()
        {

        }

        /// <summary>
        /// Dispose资源
        /// </summary>
        public void Dispose()
        {

        }

        public void Init()
        {
            // Registration passes GoldStarParabola's static hooks, so that type decides how pooled
            // instances are created, readied, reclaimed and finally destroyed; Dispose leaves the
            // group untouched.
            mGoldStarParabolaPoolGroup.AddPool(5, 10, "Prefab/Effect/effect_explodeGlod", GoldStarParabola.Pool_Create, GoldStarParabola.Pool_PreReuse, GoldStarParabola.Pool_Reclaim, GoldStarParabola.Pool_FinalDestroy);
        }
    }
}
