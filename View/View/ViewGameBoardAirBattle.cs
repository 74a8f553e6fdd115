/*
 * Builds and drives the on-screen air-battle board for one logic object. InitView reads the board
 * component, creates the level's background prefab and the board prefab under the launcher's 3D
 * sprite root, and passes the board component to the prefab's GOCmpGameBoard. That GOCmpGameBoard
 * later creates every particle and bomb-effect task. OnLogicEvent casts the event id to EGameEvent
 * and routes fire, bomb and bet events to handlers that spawn effects and refresh the battle
 * panel. DeInitView destroys what InitView created. InitView has to run before any event arrives,
 * because the handlers use the fields it sets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CyroZa;
using PWClientLogic;
using ElnoNia;
using JALNEDOR;
using VectorI2 = UnityEngine.Vector2Int;

namespace View
{
    public class ViewGameBoardAirBattle : IObjView
    {
        /// <summary>
        /// Public grid coordinate of (-1, -1). Both axes are negative, so it lies outside any
        /// non-negative grid index.
        /// </summary>
        public static readonly VectorI2 INVALID_GRID = new VectorI2(-1, -1);

        /// <summary>
        /// Logic board component read in InitView. It is the source of the level config, the
        /// current bomb count and the state used to build bomb effect tasks.
        /// </summary>
        private CmpGameBoardAirBattle mGB;
        /// <summary>
        /// Unity component on the board prefab created in InitView. All particle creation here goes
        /// through it, and DeInitView disposes it and then destroys its GameObject.
        /// </summary>
        private GOCmpGameBoard mGOCGB;
        /// <summary>
        /// Background transform, kept so that DeInitView can destroy the background object.
        /// </summary>
        private Transform mSceneBG;
        private Dictionary<int, GameObject> mTileDic = new Dictionary<int, GameObject>();
        
		public ViewGameBoardAirBattle()
        { }
        
        /// <summary>
        /// Gives other code access to the board's Unity component after InitView has run.
        /// </summary>
        public GOCmpGameBoard gocmpGameBoard { get { return mGOCGB; } }

        #region 实现IObjView接口

        /// <summary>
        /// Visibility is not tracked: IsVisible always answers true and SetVisible ignores its
        /// argument.
        /// </summary>
        public bool IsVisible() { return true; }
        public void SetVisible(bool visible) {}

        public void InitView(LogicObj lo)
        {   
            // Any exception while creating the scene is logged and swallowed. A failure part way
            // through leaves the later fields unset, and the handlers and DeInitView then find
            // them null.
            try
            {
                mGB = lo.GetCmp<CmpGameBoardAirBattle>();

                var bg_pf = mGB.levelCfgData.BgPrefab;
                if (LogicSingleton<DebugConfig>.Inst.VitalLog)
                { LogHelper.InfoFormat("Pre create baltte bg : '{0}'.", bg_pf); }
    	        // The background is parented to the launcher's 3D sprite root, and its local
    	        // position is then forced to zero so that it sits at that root's origin.
    	        GameObject goBG = GameObjectUtil.CreateGO(Launcher.Inst.m3DSpriteTsf, bg_pf, Vector3.up);
    	        mSceneBG = goBG.transform;
    	        mSceneBG.localPosition = Vector3.zero;

    	        string gb_pf = "Prefab/GameScene/GameBoardAirBattle";
    	        // The board prefab is created under the same root and its local position is also
    	        // forced to zero, so it lines up with the background.
    	        var go = GameObjectUtil.CreateGO(Launcher.Inst.m3DSpriteTsf, gb_pf, Vector3.up);
    	        go.transform.localPosition = Vector3.zero;

                // The board prefab must carry GOCmpGameBoard. InitGocGameBoard has to receive the
                // board component before any handler calls CreateParticle or
                // CreateBoomEffectTaskList.
                mGOCGB = go.GetComponent<GOCmpGameBoard>();
                mGOCGB.InitGocGameBoard(mGB);
            }
            catch (Exception exp)
            { LogHelper.ErrorFormat("Exp393905 {0}", exp); }
        }

        /// <summary>
        /// Uses DestroyImmediate, so the objects are gone at once rather than at the end of the
        /// frame. The board component is disposed while its GameObject still exists, and only then
        /// destroyed.
        /// </summary>
        public void DeInitView()
        {
            GameObject.DestroyImmediate(mSceneBG.gameObject);
            mGOCGB.Dispose();
            GameObject.DestroyImmediate(mGOCGB.gameObject);
        }

        /// <summary>
        /// The board exposes no single transform or GameObject, so these getters return null, and
        /// direction and position changes are ignored.
        /// </summary>
        public void Refresh() { }
        public void SetDirection(Vector3 dir) { }
        public void SetPosition(Vector3 pos) { }
        public Transform GetTransform() { return null; }
        public GameObject GetGameObject() { return null; }

        /// <summary>
        /// Each event packs its own arguments in args. The state events pass a string id, AfterFire
        /// passes the firing LogicObj, and NotifyBoomDrop passes a boxed long. The other events
        /// receive the whole args array.
        /// </summary>
        public void OnLogicEvent(int event_id, params object[] args)
        {
            switch ((EGameEvent)event_id)
            {
            // Accepted and ignored, so it does not fall through to any handler.
            case EGameEvent.STATE_BEFORE_ENTER:
                break;
            case EGameEvent.BoardStateOnEnter:
                {
                    // The `as` cast turns a non-string argument into a null state id instead of
                    // throwing.
                    var state_id = args[0] as string;
                    Handle_BoardStateOnEnter(state_id);
                }
                break;
            case EGameEvent.BoardStatePreExit:
                {
                    var state_id = args[0] as string;
                    Handle_BoardStatePreExit(state_id);
                }
                break;
            case EGameEvent.AfterFire:
                {
                    var lo = args[0] as LogicObj;
                    Handle_AfterFire(lo);
                }
                break;
            case EGameEvent.StartBoomAnim:
                Handle_StartBoomAnim(args);
                break;
            case EGameEvent.GetBoomResult:
                Handle_GetBoomResult(args);
                break;
            case EGameEvent.EndBoomAnim:
                Handle_EndBoomAnim(args);
                break;
            case EGameEvent.BetMultipleChanged:
                OnLogicEvent_BetMultipleChanged();
                break;
            case EGameEvent.NotifyBoomDrop:
                {
                    // The unboxing cast needs an exact boxed long. A boxed int here throws
                    // InvalidCastException.
                    long drop_coin = (long)args[0];
                    OnLogicEvent_NotifyBoomDrop(drop_coin);
                }
                break;
            }
        }

        private void OnLogicEvent_NotifyBoomDrop(long drop_gold)
        {
            // Only a positive drop spawns the effect. Zero or a negative value shows nothing.
            if (drop_gold > 0)
            {
                // The bomber effect comes from the settlement panel singleton's pool and runs with
                // the drop amount at the logic origin.
                var effect = SingletonView<BombeSettlementPanelSingleton>.Instance.GetDiamondElePoolGroup.Create("Prefab/Effect/effect_bomberEffect");
                effect.StartRun(drop_gold, IntMath.DVector3.zero);
            }
        }
        
        private void OnLogicEvent_BetMultipleChanged()
        {
            // The bet multiple is read from the local game board through ClientLogicCore, not from
            // mGB. It is broadcast through the battle panel's delegate only while that panel
            // exists.
            var gameBoard = LogicSingleton<ClientLogicCore>.Inst.clientGameRoom.gameRoom.GetLocalGameBoard() as CmpGameBoardAirBattle;
            LogHelper.InfoFormat("Bet multiple changed to-----------------------+++++++++++++------------------------------ {0}.", gameBoard.betMultiple);
            var p = SingletonView<UIMgr>.Instance.Get<BattlePanel>();
            if (null != p)
            { BattlePanel.UpdatePlayerMagnificationDele.ExecuteCalls(gameBoard.betMultiple); }
        }
        
        private void Handle_StartShowAfterGameOver(EGameResultForPlayer my_result)
        {
        }
        public void Handle_PlayGorgeous()
        {
        }
        public void Handle_ShowShopInBattle()
        {
        }
        
        /// <summary>
        /// Recognises the Idle, Reaction and CreateBombs state ids. Each branch is empty, and an
        /// unknown id matches no case and does nothing.
        /// </summary>
        public void Handle_BoardStateOnEnter(string sid)
        {
            switch (sid)
            {
            case "Idle":
                break;
            case "Reaction":
                break;
            case "CreateBombs":
                break;
            }
        }
        
        /// <summary>
        /// Mirrors the enter handler for the same three state ids. Every branch is empty.
        /// </summary>
        public void Handle_BoardStatePreExit(string sid)
        {
            switch (sid)
            {
            case "Idle":
                break;
            case "Reaction":
                break;
            case "CreateBombs":
                break;
            }
        }
        
        private void Handle_AfterFire(LogicObj lo)
        {
            // Reloads the player info on the battle panel first, if the panel is open.
            var bp = (SingletonView<UIMgr>.Instance.Get<BattlePanel>() as BattlePanel);
            if (null != bp)
            { bp.LoadPlayerInfo(); }
            
            var t = lo.View.GetTransform();
            
            // The shoot effect is created at the shooter's local position and then parented to the
            // shooter. Its local scale, position and rotation are reset so that it sits on the
            // shooter and follows it.
            var target = mGOCGB.CreateParticle(LogicSingleton<GlobalCfg>.Inst.BulletShootEffect, t.localPosition);
            if (null != target)
            {
                target.transform.parent = t;
                target.transform.localScale = UnityEngine.Vector3.one;
                target.transform.localPosition = UnityEngine.Vector3.zero;
                target.transform.localRotation = UnityEngine.Quaternion.identity;
                target.Play();

                // A sprite animation anywhere under the effect is restarted with RePlay, in
                // addition to Play on the particle component.
                var ani = target.gameObject.GetComponentInChildren<SpriteRenderAnimation>();
                if (null != ani)
                { ani.RePlay(); }
            }
        }
        
        /// <summary>
        /// The event arguments are ignored. The effect task list is built from mGB's own state.
        /// </summary>
        private void Handle_StartBoomAnim(object[] args)
        {
            LogHelper.InfoFormat("Start boom anim : cur bomb {0}, ", mGB.bomb);
            mGOCGB.CreateBoomEffectTaskList(mGB);
        }
        
        private void Handle_GetBoomResult(object[] args)
        {
            // args[0] must be a boxed long holding the number of bombs used. It is only logged,
            // while the panel reloads its own player info and warhead cooldown.
            long use_bomb = (long)args[0];
            LogHelper.InfoFormat("Get boom result : use bomb {0}, cur bomb {1}.", use_bomb, mGB.bomb);

            var p = SingletonView<UIMgr>.Instance.Get<BattlePanel>() as BattlePanel;
            if (null != p)
            {
                p.LoadPlayerInfo();
                p.SetWarheadCD();
            }
        }
        
        private void Handle_EndBoomAnim(object[] args)
        {
            // args[0] must be a long[] with at least four entries, because all four are logged.
            // Only the first is shown on screen.
            var reward_list = args[0] as long[];
            LogHelper.InfoFormat("End boom ainm : get property {0},{1},{2},{3}.", reward_list[0], reward_list[1], reward_list[2], reward_list[3]);

            var p = SingletonView<UIMgr>.Instance.Get<BattlePanel>() as BattlePanel;
            if (null != p)
            {
                string prefab_path = "Prefab/Effect/effect_warhead";
                // The warhead effect is parented to the battle panel and later moved to the
                // panel's world position.
                var go = GameObjectUtil.CreateGO(p.gameObject.transform, prefab_path, Vector3.up);
                if (null == go)
                { LogHelper.ErrorFormat("Exp9840332 Load prefab failed ! '{0}'.", prefab_path); }
                var audio_source = go.transform.GetComponent<AudioSource>();
                // Sound plays only when the prefab has an AudioSource and the client environment
                // does not report sound as closed. The clip name is logged only when SoundLog is
                // set.
                if (null != audio_source && !Singleton<ClientEnv>.Instance.IsSoundClose())
                {
                    if (LogicSingleton<DebugConfig>.Inst.SoundLog)
                    { LogHelper.InfoFormat("Pre play sound of ele particle : clip '{0}'.", audio_source.clip.name); }
                    audio_source.Play();
                }
                var hp = go.transform.GetComponent<GOSelfDestroy>();
                // The GOSelfDestroy text shows the first reward as plain digits. For example, a
                // reward list starting with 500 shows "500".
                hp.mText.text = reward_list[0].ToString();
                go.transform.position = p.gameObject.transform.position;

                p.LoadPlayerInfo();
                p.SetWarheadCD();
            }
        }

        /// <summary>
        /// Forwards to the board component. ViewUnitAirBattle uses this to place its explosion
        /// effect on the board.
        /// </summary>
        public GOCmpEleParticle CreateParticle(string prefab_path, Vector3 pos)
        { return mGOCGB.CreateParticle(prefab_path, pos); }
        #endregion
    }

    /// <summary>
    /// Plain data pairing an effect position with a cooldown in seconds.
    /// </summary>
    public class BoomEffectTask
    {
        public Vector3 Pos;
        public float CDSec;
    }
}
