/*
 * Behaviour-tree action that sends the unit along the path left in mMove.mNextPath and watches
 * until it stops. Entry stops any current motion, places the unit on the first point, starts the
 * move and clears the list. Ticks report Runing while the unit has speed. Once speed reaches zero
 * the node succeeds and may set mReqReclaim, depending on AI mode, working time and position.
 */
using System.Runtime.CompilerServices;
using IntMath;

namespace ElnoNia
{
    public class Action_WatchMove : AIBTNodeAction
    {
        private LogicObj mObj;
        CmpUnitBase mUB;
        CmpTransform mTsf;
        CmpUnitMove mMove;

        bool mStarted = false;
        bool mReqQuit = false;
        public Action_WatchMove( AIBehavioursTree tree, AIBTPrecondition precondition, int priority) : base(tree, precondition, priority)
        {
            mObj = tree.Context as LogicObj;
            mUB = mObj.GetCmp<CmpUnitBase>();
            mTsf = mObj.GetCmp<CmpTransform>();
            mMove = mObj.GetCmp<CmpUnitMove>();
        }

        public override string GetName()
        {
            return GetSimpleNameOfClass(this);
        }

        protected override void ActionEnter()
        {
            mUB.AppendUnitLog("{0} Enter :   +  +  +  +  +  + ", GetType());
            mStarted = false;
            mReqQuit = false;

            if (mMove.CurMoveSpeed > dfloat.zero)
            {
                mMove.StopMove(  "Action_WatchMove");
            }

            // With no path there is nothing to follow, so the first tick ends the node.
            if (mMove.mNextPath.Count == 0)
            {
                mReqQuit = true;
                return;
            }

            UnitCfgData ucd = CfgMgr< UnitCfgData>.GetCfgData(mUB.Obj.CfgId);
            dfloat spd = mUB.GetMoveSpeed();
            // Snapping to the first point makes the motion begin exactly at the path start.
            mTsf.SetPos(mMove.mNextPath[0], true);
            mMove.StartMoveImp(EMoveCause.JustMove, mMove.mNextPath, spd, ucd.MoveAcc);
            // Emptying the list lets Action_FindNewPath search anew instead of returning early on
            // leftover points.
            mMove.mNextPath.Clear();
        }

        protected override void ActionExit()
        {
            mUB.AppendUnitLog("{0} Exit :   --  --  --  --  --  -- ", GetType());
        }

        protected override AIBTResult ActionTick( long elapse_ms)
        {
            // An inactive object ends the watch at once.
            if (!mObj.active) return AIBTResult.Success;

            if (mReqQuit) return AIBTResult.Success;

            if (mMove.CurMoveSpeed == dfloat.zero)
            {
                // 2018.4.8 策划确认 生成一次的敌人应该可以移动出屏幕不同动的情况下直接销毁
                if (mUB.unitCfgData.AIMode == EAIMode.MoveToBirthPoint)
                {
                    mUB.mReqReclaim = true;
                }
                else
                {
                    CmpSceneBase info = mTsf.SceneBase;
                    DVector3 pos = mTsf.Pos;
                    // Other modes are reclaimed only when working time is past the target and the
                    // unit has stopped outside enemyRect. A unit that stops inside the rectangle
                    // succeeds without the flag.
                    if (mUB.workingMS > mUB.targetWorkingMS && !info.board.enemyRect.HitByPoint(pos.x, pos.y))
                    {
                        // 检查是否在屏幕内
                        mUB.mReqReclaim = true;
                    }
                }
                return AIBTResult.Success;
            }

            return AIBTResult.Runing;
        }
    }
}
