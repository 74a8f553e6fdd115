/*
 * Behaviour-tree action that stops the unit and fills the movement component's pending path list.
 * After entry, each tick either waits out a cooldown, succeeds at once if the list already holds
 * points, or calls FindPathForUnit and succeeds when it produced at least two points. A failed
 * search logs an error and starts a two-second cooldown, during which the node reports Runing.
 * mMove.mNextPath is the hand-off point: Action_WatchMove starts a move along it and then clears
 * it.
 */
using System.Collections.Generic;
using IntMath;
using CyroZa;

namespace ElnoNia
{
    public class Action_FindNewPath : AIBTNodeAction
    {
        LogicObj mObj;
        CmpTransform mTsf;
        CmpUnitBase mUB;
        CmpUnitMove mMove;
        /// <summary>
        /// Cooldown after a failed search, in milliseconds. With 16 ms ticks, 125 ticks bring it to
        /// zero and the following tick searches again.
        /// </summary>
        const long WaitCDMSMax = 2000;
        long mWaitCDMS = 0;

        public Action_FindNewPath( AIBehavioursTree tree, AIBTPrecondition precondition, int priority) : base(tree, precondition, priority)
        {
            mObj = tree.Context as LogicObj;
            mTsf = mObj.GetCmp<CmpTransform>();
            mUB = mObj.GetCmp<CmpUnitBase>();
            mMove = mObj.GetCmp<CmpUnitMove>();
        }

        public override string GetName()
        {
            return GetSimpleNameOfClass(this);
        }

        protected override void ActionEnter()
        {
            mWaitCDMS = 0;
            mUB.AppendUnitLog("{0} Enter :   +  +  +  +  +  + find path cnt {1}, working ms {2} / {3}.", GetType(), mUB.mFindPathCount, mUB.workingMS, mUB.targetWorkingMS);

            // Halts any current motion so the unit stands still while a new path is chosen.
            if (mMove.CurMoveSpeed > dfloat.zero) mMove.StopMove( "FindNewPath");
        }

        protected override void ActionExit()
        {
            mUB.AppendUnitLog("{0} Exit :   --  --  --  --  --  -- ", GetType());
        }

        protected override AIBTResult ActionTick( long elapse_ms)
        {
            if (mWaitCDMS > 0)
            {
                mWaitCDMS -= elapse_ms;
                return AIBTResult.Runing;
            }

            // Units with no AI mode never search and never leave this node, and the search counter
            // is not incremented for them.
            if (mUB.unitCfgData.AIMode == EAIMode.None) return AIBTResult.Runing;

            ++mUB.mFindPathCount;

            CmpSceneBase sceneInfo = mTsf.SceneBase;
            if (mMove.mNextPath.Count > 0)
            {
                mUB.AppendUnitLog("There are nodes in path already. End cur action.");
                return AIBTResult.Success;
            }

            int ret = FindPathForUnit(mUB, mMove.mNextPath);
            
            // A usable path needs a start and at least one further point. Any AI mode other than
            // the two handled below leaves the list untouched and falls into the failure branch.
            if (mMove.mNextPath.Count >= 2)
            {
                mUB.AppendUnitLog("Find path ok. End cur action.");
                return AIBTResult.Success;
            }

            LogHelper.ErrorFormat("Exp39209883 find new path failed ! Unit {0}, '{1}'.",
                mTsf.InSceneId, mObj.CfgId);

            mWaitCDMS = WaitCDMSMax;
            return AIBTResult.Runing;
        }

        /// <summary>
        /// Appends to out_path without clearing it first. MoveToBirthPoint adds every point of a
        /// randomly selected air line, and MoveToSpaceAndLeave adds the current position plus one
        /// target point. Returns 0 in every branch.
        /// </summary>
        static public int FindPathForUnit(CmpUnitBase ub, List<DVector3> out_path)
        {
            CmpTransform tsf = ub.Obj.GetCmp<CmpTransform>();
            if ((int)EAIMode.MoveToBirthPoint == (int)ub.unitCfgData.AIMode)
            {
                AirLine path = AirLine.SelectRandomPathForUnit(tsf.SceneBase);
                out_path.AddRange(path.ptList);
                
                if (DebugConfig.Inst.AppendUnitLog) ub.AppendUnitLog("Find path for unit A : cfg id '{0}', ub {1}, al {2}.", 
                    ub.unitCfgData.dataId, ub.tsf.InSceneId, path.Num);
            }
            else if ((int)EAIMode.MoveToSpaceAndLeave == (int)ub.unitCfgData.AIMode)
            {
                out_path.Add(tsf.Pos);
                CmpGameBoardAirBattle board = tsf.SceneBase.board;

                DVector3 targetPt;

                // Before the unit reaches its target working time it roams to a point inside the
                // battlefield, or outside it when the EnemyMoveToEdge debug switch is on.
                // Afterwards the target is always outside, so the unit heads off the battlefield.
                if (ub.workingMS < ub.targetWorkingMS)
                {
                    if (DebugConfig.Inst.EnemyMoveToEdge) 
                        targetPt = AirLine.GenerateOnePointOutsideBattlefield(tsf.SceneBase);
                    else 
                        targetPt = AirLine.GenerateOnePointInsideBattlefield(tsf.SceneBase, ub.unitCfgData.HitRadius);
                    if (DebugConfig.Inst.AppendUnitLog) ub.AppendUnitLog("Find des pt in side map-rect. rc '{0}'.  pt '{1}'.", board.enemyRect, targetPt);
                }
                else
                {
                    targetPt = AirLine.GenerateOnePointOutsideBattlefield(tsf.SceneBase);
                    if (DebugConfig.Inst.AppendUnitLog) ub.AppendUnitLog("Ready to quit. Find des pt out side map-rect. rc '{0}'.  pt '{1}'.", board.enemyRect, targetPt);
                }
                    
                out_path.Add(targetPt);

                if (DebugConfig.Inst.AppendUnitLog) ub.AppendUnitLog("Find path for unit B : cfg id '{0}', ub {1}.",
                    ub.unitCfgData.dataId, ub.tsf.InSceneId);
            }
            
            return 0;
        }
    }
}
