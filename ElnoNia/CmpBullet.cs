/*
 * A pooled bullet component that holds its movement direction and speed, damage and camp, and
 * reports each movement or view change to the object's view as a logic event. The pool calls
 * SetPrefabPath to record the prefab path and pool key, and InitPreUse to reactivate the bullet
 * and cache its board and the map's valid rectangle. PreReclaim deactivates the bullet when it is
 * released. ReqDestroySelf only sets a flag, while DestroySelf hands the bullet back to the
 * board's bullet pool group.
 */
using IntMath;
using System;
using System.Collections.Generic;
using UnityEngine;
using CyroZa;

namespace ElnoNia
{
	/// <summary>
	/// 一种新的游戏逻辑框架, 采用所以组件模式 (考虑到服务器要用 Unity plugin 组件模式不支持, 但是这个逻辑可以复用到服务器).
	/// 对象之间关系宽松, 以行为和事件驱动而不是成员所属关系.
	/// </summary>
	public class CmpBullet : ObjCmp, IObjInPoolEx, IDisposable
	{
		private const string DefaultCfgId = "Bullet_";
		/// <summary>
		/// For example, index 3 gives "Bullet_3".
		/// </summary>
		public static string MakeBulletCfg(int idx) { return DefaultCfgId + idx; }

		CmpTransform mTsf;

		public bool mReqDestroySelf = false;
		private string mPrefabPath = "";
		private string mPoolKey = "";

		private long mUpdateCount = 0;

		private DVector3 mMoveDir = DVector3.zero;
		private dfloat mMoveSpeed = dfloat.zero;
		public dfloat mDamage;
		public CampInfo mCampInfo;

		public bool mPrint = false;

		public CmpTransform tsf
		{
			get { return mTsf; }
		}

		public DVector3 dir
		{
			get { return mMoveDir; }
		}

		public dfloat moveSpeed
		{
			get { return mMoveSpeed; }
		}

		public bool reqDestroySelf
		{
			get { return mReqDestroySelf; }
		}

		//----------------------------------------------------------------------------------------

		public CmpBullet(LogicObj obj)
			: base(obj)
		{
			// The transform is looked up once here. InitPreUse, DestroySelf and SetPositionImp all
			// read it, so the object needs its transform component in place when this component is
			// built.
			mTsf = obj.GetCmp<CmpTransform>(false);
		}

		public override void OnAttach(ILogicObjFactory factory)
		{
		}

		public override void OnStart()
		{
		}

		public override void OnUpdateMS(long ElapseMS)
		{
		}

		public override void PreDestroy(string reason = "")
		{
		}

		public override void OnLogicEvent(int event_id, params object[] args)
		{
		}


		//---------------------------------------------------------------------------
		//  IDispose
		//---------------------------------------------------------------------------
		public void Dispose()
		{
		}



		//---------------------------------------------------------------------------
		// IObjInPoolEx
		//---------------------------------------------------------------------------

		public string prefabPath
		{
			get { return mPrefabPath; }
		}


		public string GetUniqueKey()
		{
			return mPoolKey;
		}

		// 在 pool 中创建的对象, 在使用前的初始化.
		CmpGameBoardAirBattle mBoard;
		public void InitPreUse(string prefab_path, object pool)
		{
			Obj.SetActive(true);
			// Clears any destroy request left over from the bullet's previous use.
			mReqDestroySelf = false;
			mBoard = mTsf.SceneBase.board;
			mValidRect = mBoard.sceneBase.Map.ValidRect;
		}

		// 在 仓库中释放对象时回调.
		public void PreReclaim()
		{
			Obj.SetActive(false);
			// Logging is switched off again so it does not carry over to the bullet's next use.
			mPrint = false;
		}

		public void SetPrefabPath(string v, string pool_key)
		{
			mPrefabPath = v;
			mPoolKey = pool_key;
		}


		//---------------------------------------------------------------------------


		// 按照子弹自己设定的方向, 运动.
		public void StartMove(DVector3 dir, dfloat speed)
		{
			mMoveDir = dir;
			// The direction is normalized, so speed alone sets how far the bullet moves. For
			// example, (3,0,4) becomes (0.6,0,0.8).
			mMoveDir.Normalize();
			mMoveSpeed = speed;
			Obj.View.OnLogicEvent((int)EGameEvent.BulletStartMove);	// 在 UnityView 中开启 trail 效果.
		}

		public void StopMove()
		{
			Obj.View.OnLogicEvent((int)EGameEvent.BulletStopMove);
			mMoveDir = DVector3.zero;
			mMoveSpeed = dfloat.zero;
		}

		public void ReqDestroySelf()
		{
			// Only sets the flag read through reqDestroySelf. Unlike DestroySelf, it does not
			// remove the bullet.
			mReqDestroySelf = true;
		}

		// 从场景中消失.
		public void DestroySelf(int reason)
		{
			if(mPrint)
				LogHelper.InfoFormat("Bullet : Destroy self. Isid {0}, reason {1}. ", mTsf.InSceneId, reason);

			mTsf.SceneBase.board.bulletPoolGroup.Destroy(this);
		}

		void SetPositionImp(DVector3 pos)
		{
			mTsf.SetPos(pos);
			Obj.View.OnLogicEvent((int)EGameEvent.BulletChangeViewPos, pos);
		}


		void SetDirectionImp(DVector3 dir)
		{
			// Unlike StartMove, this does not normalize the direction, so callers must pass a unit
			// vector.
			mMoveDir = dir;
			Obj.View.OnLogicEvent((int)EGameEvent.BulletChangeViewDir, dir);
		}


		// -------------------------------------------------
		List<LogicObj> mTempCollectList = new List<LogicObj>();
		static readonly dfloat MaxHitTestStepLen = (dfloat)"0.4";

		DRect mValidRect;
	}

} // end of namespace
