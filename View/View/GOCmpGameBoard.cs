/*
 * Drives the board's pooled particle effects and a timed line of boom explosions. InitGocGameBoard
 * registers four particle pools, keyed by effect prefab paths from GlobalCfg, and all of them use
 * the private ParticlePool_ callbacks to create, reuse, reclaim and destroy instances.
 * CreateParticle takes an instance from those pools, places it and plays it.
 * CreateBoomEffectTaskList queues one task per map row, and Update takes them one at a time from
 * the front, spawning a boom effect at each task's position when its countdown runs out. The boom
 * pool is registered in InitGocGameBoard, so that method has to run before the queue is built.
 */
#pragma warning restore CA1416
using ElnoNia;
using CyroZa;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace View
{
    /// <summary>
    /// 棋盘特效组件
    /// </summary>
    public class GOCmpGameBoard : MonoBehaviour, IDisposable
    {
        private CmpGameBoardAirBattle mGB;

        #region boom particle
        
        /// <summary>
        /// Pools of particle components grouped by prefab path; they are filled in InitGocGameBoard
        /// and released in Dispose.
        /// </summary>
        private ObjPoolExGroup<GOCmpEleParticle> mParticlePoolGroup = new ObjPoolExGroup<GOCmpEleParticle>();

        public ObjPoolExGroup<GOCmpEleParticle> particlePoolGroup
        {
            get { return mParticlePoolGroup;}
        }
        
        #endregion boom particle

        #region line boom

        /// <summary>
        /// Picks the random column of each boom row in CreateBoomEffectTaskList.
        /// </summary>
        private System.Random mRandom = new System.Random();

        /// <summary>
        /// Pending boom tasks, used front first by UpdateBoomEffectTaskList; an empty list means
        /// nothing is scheduled.
        /// </summary>
        private List<BoomEffectTask> mBoomEffectTaskList = new List<BoomEffectTask>();

        #endregion line boom


        
        public GOCmpGameBoard()
        {
        }

        /// <summary>
        /// Hands pool cleanup to the pool group; the boom task list is cleared in OnDestroy
        /// instead.
        /// </summary>
        public void Dispose()
        {
            mParticlePoolGroup.Dispose();
        }

        void OnEnable() { }

        void OnDisable() { }

        void Start() { }
        
        private void OnDestroy()
        {
            // Drops pending boom tasks; the particle pools are freed separately through Dispose.
            mBoomEffectTaskList.Clear();
        }

        private void Update()
        {
            // Advances the boom queue by this frame's Time.deltaTime.
            UpdateBoomEffectTaskList();
        }

        
        /// <summary>
        /// 初始化组件
        /// </summary>
        public void InitGocGameBoard(CmpGameBoardAirBattle board)
        {
            // Stores the board, then registers one pool per effect path: explosion, boom, bullet
            // hit and bullet shoot. All four pools share the same callbacks, so they differ only
            // in prefab path and the two size arguments.
            mGB = board;
            
            // particle 
            mParticlePoolGroup.AddPool(16, 16, LogicSingleton<GlobalCfg>.Inst.ExplodeEffect
                ,ParticlePool_Create, ParticlePool_PreReuse, ParticlePool_Reclaim, ParticlePool_FinalDestroy);
            mParticlePoolGroup.AddPool(6, 6, LogicSingleton<GlobalCfg>.Inst.BoomEffect
                ,ParticlePool_Create, ParticlePool_PreReuse, ParticlePool_Reclaim, ParticlePool_FinalDestroy);
            mParticlePoolGroup.AddPool(8, 8, LogicSingleton<GlobalCfg>.Inst.BulletHitEffect
                , ParticlePool_Create, ParticlePool_PreReuse, ParticlePool_Reclaim, ParticlePool_FinalDestroy);
            mParticlePoolGroup.AddPool(6, 8, LogicSingleton<GlobalCfg>.Inst.BulletShootEffect
                , ParticlePool_Create, ParticlePool_PreReuse, ParticlePool_Reclaim, ParticlePool_FinalDestroy);
        }


        #region pool ele particle

        /// <summary>
        /// Instantiates the prefab through CreateGO with this component's transform and parks it at
        /// MathConst.FarAwayPosForPool, so a fresh instance stays out of view until it is used; any
        /// exception is logged and null is returned instead.
        /// </summary>
        private GOCmpEleParticle ParticlePool_Create(ObjPoolEx<GOCmpEleParticle> pool, string prefab_path)
        {
            try
            {
                GameObject go = GameObjectUtil.CreateGO(transform, prefab_path, Vector3.up, true);
                go.transform.localPosition = MathConst.FarAwayPosForPool;
                GOCmpEleParticle cmp = go.GetComponent<GOCmpEleParticle>();
                return cmp;                
            }
            catch (Exception)
            {
                LogHelper.ErrorFormat("Exp3990223 Create ele failed ! ");
            }
            return null;
        }
        /// <summary>
        /// Runs before an instance is handed out and records its prefab path through InitPreUse,
        /// passing the component itself as the second argument.
        /// </summary>
        private void ParticlePool_PreReuse(ObjPoolEx<GOCmpEleParticle> pool, string prefab_path, GOCmpEleParticle cmp)
        {
            cmp.InitPreUse(prefab_path, cmp);
        }
        /// <summary>
        /// Hides a reclaimed instance by moving it back to the far-away position rather than
        /// destroying it.
        /// </summary>
        private void ParticlePool_Reclaim(ObjPoolEx<GOCmpEleParticle> pool, GOCmpEleParticle cmp)
        {
            cmp.gameObject.transform.localPosition = MathConst.FarAwayPosForPool;
        }
        /// <summary>
        /// Runs when the pool drops an instance for good: disposes the component, then destroys its
        /// GameObject.
        /// </summary>
        private void ParticlePool_FinalDestroy(ObjPoolEx<GOCmpEleParticle> pool, GOCmpEleParticle cmp)
        {
            cmp.Dispose();
            GameObject.Destroy(cmp.gameObject);
        }
        #endregion pool ele particle


        #region pool boom

        /// <summary>
        /// Takes an instance for prefab_path from the pool group, sets its local position and plays
        /// it; if the instance has a child SpriteRenderAnimation, that is replayed as well.
        /// </summary>
        public GOCmpEleParticle CreateParticle(string prefab_path, Vector3 pos)
        {
            GOCmpEleParticle particle = particlePoolGroup.Create(prefab_path);
            particle.transform.localPosition = pos;
            particle.Play();

            var ani = particle.gameObject.GetComponentInChildren<SpriteRenderAnimation>();
            if (null != ani)
            {
                ani.RePlay();
            }
            return particle;
        }

        /// <summary>
        /// Splits the map's bounding box into a 12 by 6 grid and queues one task per row, bottom
        /// row first, each in a random column. Example: corners (0,0) and (1200,600) give x_unit
        /// 100 and y_unit 100; with BoomLineSpeed 500 each task waits 0.2 s, and row i=2 with index
        /// 7 lands at (700, 200).
        /// </summary>
        public void CreateBoomEffectTaskList(CmpGameBoardAirBattle board)
        {
            // Tasks left over from an earlier call are discarded.
            mBoomEffectTaskList.Clear();
            var left = (float)board.sceneBase.Map.mapBottomLeftPos.x;
            var bot = (float)board.sceneBase.Map.mapBottomLeftPos.y;
            var right = (float)board.sceneBase.Map.MapTopRightCornerPos.x;
            var top = (float)board.sceneBase.Map.MapTopRightCornerPos.y;
            
            var w = right - left;
            var h = top - bot;

            var x_unit = w / 12.0f;
            var y_unit = h / 6.0f;
            
            var line_speed = (float)LogicSingleton<GlobalCfg>.Inst.BoomLineSpeed;

            for (int i = 0; i < 6; i++)
            {
                // The column is 0 to 11, so x ranges from left up to right minus x_unit, and the
                // right edge itself is never used.
                int index = mRandom.Next() % 12;
            
                float x = left + index * x_unit;
                // i runs from 0 to 5, so the top edge at bot + 6 * y_unit is never used.
                float y = bot + i * y_unit;

                // Every task gets the same delay: the time needed to cover one row height at
                // BoomLineSpeed.
                BoomEffectTask task = new BoomEffectTask
                {
                    Pos = new Vector3(x, y, 0.0f),
                    CDSec = y_unit / line_speed,
                };
                mBoomEffectTaskList.Add(task);
            }
        }

        /// <summary>
        /// Only the head task is counted down, so tasks fire strictly in list order, bottom row
        /// first, with at most one boom per frame.
        /// </summary>
        private void UpdateBoomEffectTaskList()
        {
            if (mBoomEffectTaskList.Count == 0) return;

            BoomEffectTask task = mBoomEffectTaskList[0];
            task.CDSec -= Time.deltaTime;
            if (task.CDSec <= 0.0f)
            {
                CreateParticle(LogicSingleton<GlobalCfg>.Inst.BoomEffect, task.Pos);
                mBoomEffectTaskList.RemoveAt(0);
                
            }
        }
        
        #endregion line boom
    }
}
