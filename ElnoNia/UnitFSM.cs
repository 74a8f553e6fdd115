/*
 * State machine for one unit that holds the move and skill parameters its states read.
 * ArmyStateMove takes the cause and path from paramForMove when it starts a move, so they must be
 * set before that state enters or ticks. Each parameter object is created once with the machine
 * and handed out by reference.
 */
using System.Collections.Generic;
using IntMath;
using CyroZa;

namespace ElnoNia
{
    public class UnitFSM : CyroZa.FSMMachine
    {
        private LogicObj mSelf;

        private CmpUnitBase mCmpUnitBase;

        public ParamForMove paramForMove { get { return mParamForMove; } }

        public ParamForSkill paramForSkill { get { return mParamForSkill; } }

        private long mStartTimestamp = 0;
        private ParamForMove mParamForMove = new ParamForMove();
        private ParamForSkill mParamForSkill = new ParamForSkill();

        public UnitFSM(dfloat tick_interval, LogicObj self_obj) : base(UnitFSM.eOwnerType.Unit, false)
        {
            mSelf = self_obj;
            mCmpUnitBase = mSelf.GetCmp<CmpUnitBase>(false);
        }
        public override void PreStateEnter(string state)
        {
            // Records the Unix time from DateTime.Now, the wall clock, before each state entry.
            mStartTimestamp = JALNEDOR.TimeUtil.DateTimeToUnixTime(System.DateTime.Now);
        }
        public override void PostStateEnter(string state)
        {
        }
        public override void PreStateExit(string state)
        {
        }
        public override void PostStateExit(string state)
        {
        }

        public void ChangeArmyState(string stateid, bool delay)
        {
            ChangeState(stateid, delay);
        }

        /// <summary>
        /// The cast throws InvalidCastException if the current state is not an ArmyState; a null
        /// state returns null.
        /// </summary>
        public ArmyState GetCurrentArmyState()
        {
            return (ArmyState)GetCurrentState();
        }
    }

    public class ParamForMove
    {
        public EMoveCause move_cause;
        /// <summary>
        /// Created with the object, so the list is non-null until replaced.
        /// </summary>
        public List<DVector3> path = new List<DVector3>();
    }

    public class ParamForSkill
    {

    }
}
