/*
 * Holds one pool group of BomberEffect objects for the view layer. Init registers one pool, loaded
 * from the warhead effect prefab, using BomberEffect's own create, pre-reuse, reclaim and
 * final-destroy callbacks. Init has to run before objects are taken from GetDiamondElePoolGroup.
 */
using JALNEDOR;
using CyroZa;
using System;
namespace View
{
    public class BomberEffectPoolSingleton : SingletonView<BomberEffectPoolSingleton>, IDisposable
    {
        private ObjPoolExGroup<BomberEffect> mGetDiamondElePoolGroup = new ObjPoolExGroup<BomberEffect>();
        public ObjPoolExGroup<BomberEffect> GetDiamondElePoolGroup
        {
            get
            {
                return this.mGetDiamondElePoolGroup;
            }
        }
        public void Dispose()
        {
        }
        public void Init()
        {
            this.mGetDiamondElePoolGroup.AddPool(1, 5, "Prefab/Effect/effect_FighterOfWarhead", new ObjPoolEx<BomberEffect>.CreateObjFun(BomberEffect.Pool_Create), new ObjPoolEx<BomberEffect>.InitPreReuse(BomberEffect.Pool_PreReuse), new ObjPoolEx<BomberEffect>.ReclaimObjFun(BomberEffect.Pool_Reclaim), new ObjPoolEx<BomberEffect>.FinalDestoryObjFun(BomberEffect.Pool_FinalDestroy));
        }

    }
}
