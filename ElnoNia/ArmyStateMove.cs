/*
 * Move state that passes the path stored in the machine's ParamForMove to the unit's move
 * component once per entry. Enter clears the started flag, then starts the move if the unit is
 * alive and a scene is found. If the scene is missing, Tick retries the lookup and starts the move
 * as soon as it succeeds.
 */
using IntMath;
using CyroZa;
using VectorI2 = UnityEngine.Vector2Int;

namespace ElnoNia
{
    public class ArmyStateMove : ArmyState
    {
        public const string StateName = "StateMove";

        /// <summary>
        /// Cleared in Enter and set right after StartMoveImp, so later ticks do not restart the
        /// move.
        /// </summary>
        private bool mMoveStarted = false;
        private VectorI2 mLastTargetGrid = TileMap.INVALID_GRID;

        public ArmyStateMove(string id, FSMMachine control, CmpUnitBase ub) : base(id, control, ub)
        {

        }

        public override bool CheckTransform(string des_state)
        {
            return true;
        }

        /// <summary>
        /// Dead units and units without a scene skip the start; Tick then looks the scene up again
        /// and retries.
        /// </summary>
        public override void Enter()
        {
            if (mCmpUnitBase.IsUnitDead())
                return;
            mMoveStarted = false;
            SetCmpSceneBase();
            if (tCmpTileMap == null)
                return;
            TryStartMove();
        }

        public override void Exit()
        {

        }

        public override void Tick(long elapse_ms)
        {
            if (tCmpTileMap == null) SetCmpSceneBase();
            if (tCmpTileMap == null) return;
            TryStartMove();
        }

        private void TryStartMove()
        {
            if (!mMoveStarted)
                StartMoveDoIt();
        }

        private void StartMoveDoIt()
        {
            ParamForMove p = mArmyFSMCtrl.paramForMove;
            // Speed comes from the unit base and acceleration from its config, both read at the
            // moment the move starts.
            mCmpUnitMove.StartMoveImp(p.move_cause, p.path, mCmpUnitBase.GetMoveSpeed(), mCmpUnitBase.unitCfgData.MoveAcc);
            mMoveStarted = true;
        }
    }
}
