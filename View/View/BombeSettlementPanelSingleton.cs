/*
 * Holds one pool group of BomberSettlementPanel objects, filled from the bomber effect prefab once
 * Init runs.
 */
using System;
using CyroZa;
using UnityEngine;
using UnityEngine.UI;

namespace View
{
	public class BombeSettlementPanelSingleton:SingletonView<BombeSettlementPanelSingleton>,IDisposable
	{


		public BombeSettlementPanelSingleton(){
			
		}
		private ObjPoolExGroup<BomberSettlementPanel> mGetDiamondElePoolGroup = new ObjPoolExGroup<BomberSettlementPanel>();
		/// <summary>
		/// Callers share this one group, so Init must run before they use it.
		/// </summary>
		public ObjPoolExGroup<BomberSettlementPanel> GetDiamondElePoolGroup
		{
			get
			{
				return mGetDiamondElePoolGroup;
			}
		}

		public void Dispose()
		{

		}

		public void Init()
		{
			// Hooks BomberSettlementPanel's static callbacks into the pool's create, reuse,
			// reclaim and destroy steps.
			mGetDiamondElePoolGroup.AddPool(1, 5, "Prefab/Effect/effect_bomberEffect", BomberSettlementPanel.Pool_Create, BomberSettlementPanel.Pool_PreReuse, BomberSettlementPanel.Pool_Reclaim, BomberSettlementPanel.Pool_FinalDestroy);
		}
	}
}
