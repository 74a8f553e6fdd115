/*
 * Base state for a unit's state machine, plus an idle state built on it. The constructor takes
 * everything from the given unit base: the owning object, its UnitFSM, and its transform,
 * unit-base and move components. The scene component is found later, and only on demand, by
 * SetCmpSceneBase. Subclasses call it from Enter and Tick until a scene turns up.
 */
using IntMath;
using CyroZa;

namespace ElnoNia
{
    public class ArmyState : CyroZa.FSMState
    {
        protected LogicObj mSelf;
        protected UnitFSM mArmyFSMCtrl;
        protected CmpTransform mCmpTransform;
        protected CmpUnitBase mCmpUnitBase;
        protected CmpUnitMove mCmpUnitMove;

        protected CmpSceneBase tCmpTileMap;

        /// <summary>
        /// Each component lookup passes false to GetCmp; a null result is only logged, and
        /// construction goes on with that field left null.
        /// </summary>
        public ArmyState(string id, FSMMachine control, CmpUnitBase ub) : base(id, control)
        {
            mSelf = ub.Obj;
            mArmyFSMCtrl = ub.unitFSM;
            mCmpTransform = ub.Obj.GetCmp<CmpTransform>(false);
            if (mCmpTransform == null)
                LogHelper.Inst.Log.ErrorFormat("Exp39048219 Get cmp transform fail!");
            mCmpUnitBase = ub.Obj.GetCmp<CmpUnitBase>(false);
            if (mCmpUnitBase == null)
                LogHelper.Inst.Log.ErrorFormat("Exp39048219 Get cmp unit base fail!");
            mCmpUnitMove = ub.Obj.GetCmp<CmpUnitMove>(false);
            if (mCmpUnitMove == null)
                LogHelper.Inst.Log.ErrorFormat("Exp39048219 Get cmp unit move fail!");
        }

        public void SetCmpSceneBase()
        {
            // Searches only while unset; once found, the scene stays cached for this state even if
            // the transform's LocusSceneId changes.
            if (tCmpTileMap == null)
            {
                LogicObj tm_obj = LogicObj.FindObjById(mCmpTransform.LocusSceneId);
                if (tm_obj != null)
                    tCmpTileMap = tm_obj.GetCmp<CmpSceneBase>(false);
            }
        }
    }

    public class ArmyStateIdle : ArmyState
    {
        public const string StateName = "StateIdle";

        public ArmyStateIdle(string id, FSMMachine control, CmpUnitBase ub) : base(id, control, ub)
        {

        }

        /// <summary>
        /// Idle lets the machine switch to any state.
        /// </summary>
        public override bool CheckTransform(string des_state)
        {
            return true;
        }

        public override void Enter()
        {
            SetCmpSceneBase();
            if (tCmpTileMap == null)
            {
            }
        }

        public override void Exit()
        {

        }

        public override void Tick(long elapse_ms)
        {
            SetCmpSceneBase();
            if (tCmpTileMap == null)
            {
            }
        }
    }
}
