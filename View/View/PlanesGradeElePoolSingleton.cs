/*
 * Holds a pool group of PlanesGradeEle elements. Init registers one pool loaded from
 * "Prefab/Effect/Fighter_Lv", using PlanesGradeEle's static callbacks for creation, pre-reuse,
 * reclaim and final destruction; the group has no pools until Init runs.
 */
using System;
using CyroZa;
using JALNEDOR;
using UnityEngine;

namespace View
{
    public class PlanesGradeElePoolSingleton : SingletonView<PlanesGradeElePoolSingleton>, IDisposable
    {
        private ObjPoolExGroup<PlanesGradeEle> mPlanesGradeElePoolGroup = new ObjPoolExGroup<PlanesGradeEle>();
        public ObjPoolExGroup<PlanesGradeEle> planesGradeElePoolGroup { get { return mPlanesGradeElePoolGroup; } }

        public void Dispose()
        {
            
        }
        public void Init()
        {
			mPlanesGradeElePoolGroup.AddPool(30, 60, "Prefab/Effect/Fighter_Lv",
				PlanesGradeEle.Pool_Create,
				PlanesGradeEle.Pool_PreReuse,
				PlanesGradeEle.Pool_Reclaim,
				PlanesGradeEle.Pool_FinalDestroy);
		}
		
    }

}
