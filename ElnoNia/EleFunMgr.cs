/*
 * Keeps a registry of element functions keyed by their mask. Each registered type is created with
 * its parameterless constructor and stored under the mask that the instance reports. Lookups
 * return null when no function has that mask.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using VectorI2 = UnityEngine.Vector2Int;
using VectorI3 = UnityEngine.Vector3Int;

namespace ElnoNia
{
    public class EleFunMgr : JALNEDOR.Singleton<EleFunMgr>
    {
        public EleFunMgr()
        {
            
        }

        protected override void OnCreate()
        {
            
        }

        protected override void OnDispose()
        {
            
        }

        private Dictionary<EEleFunMask, EleFun> mFunDic = new Dictionary<EEleFunMask, EleFun>();
        /// <summary>
        /// Dictionary.Add throws if a function for the same mask is already registered.
        /// </summary>
        public void RegEleFun(string assemassembly_name, Type t)
        {
            EleFun fun = Activator.CreateInstance(t) as EleFun;
            mFunDic.Add(fun.GetFunMask(), fun);
        }

        public EleFun GetEleFun(EEleFunMask mask )
        {
            EleFun fun = null;
            mFunDic.TryGetValue(mask, out fun);
            return fun;
        }
    }

    public abstract class EleFun
    {
        //这个是用于register EleFun的判断用的
        public abstract EEleFunMask GetFunMask();

        public virtual void TriggerEleFun(CmpGameBoardAirBattle gb, VectorI2 grid, EleCfgData ele_cfg)
        {
            
        }
    }

    
}
