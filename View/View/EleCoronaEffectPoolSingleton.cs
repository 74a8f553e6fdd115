/*
 * Same pooling setup as the diamond pool but for EleCoronaEffect instances, exposed through a
 * property named GetDiamondElePoolGroup even though its elements are EleCoronaEffect.
 */
using System;
using UnityEngine;

namespace View
{
    /// <summary>
    /// 特效管理器（对象池，删除）
    /// </summary>
    public class EleCoronaEffectPoolSingleton : SingletonView<EleCoronaEffectPoolSingleton>, IDisposable
    {
        CyroZa.ObjPoolExGroup<EleCoronaEffect> mGetDiamondElePoolGroup = new CyroZa.ObjPoolExGroup<EleCoronaEffect>();//对象池
        public CyroZa.ObjPoolExGroup<EleCoronaEffect> GetDiamondElePoolGroup { get { return mGetDiamondElePoolGroup; } }

        public EleCoronaEffectPoolSingleton()
        {

        }

        /// <summary>
        /// 销毁资源
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // Registers the "effect_explodeGlod2" prefab with EleCoronaEffect's static create,
            // pre-reuse, reclaim and final-destroy hooks; until Init is called the group has no
            // pool added.
            mGetDiamondElePoolGroup.AddPool(1, 5, "Prefab/Effect/effect_explodeGlod2", EleCoronaEffect.Pool_Create, EleCoronaEffect.Pool_PreReuse, EleCoronaEffect.Pool_Reclaim, EleCoronaEffect.Pool_FinalDestroy);
        }
    }
}
