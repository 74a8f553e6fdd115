/*
 * Skill state whose Tick only counts calls; Enter and Exit do nothing. IsDone reports a flag that
 * ReqLeaveCurState sets, and TIME_OUT_TIME_MS gives 6000 milliseconds.
 */
using IntMath;
using CyroZa;

namespace ElnoNia
{
    public class ArmyStateSkill : ArmyState
    {
        public const string StateName = "StateSkill";
        public const long TIME_OUT_TIME_MS = 6000;

        private int mSkillInstId = 0;
        private bool mIsDone = false;

        /// <summary>
        /// Starts false; once ReqLeaveCurState sets it, nothing in this state clears it again.
        /// </summary>
        public bool IsDone { get { return mIsDone; } }

        private CmpSceneBase mSceneBase;
        private CmpGameBoardAirBattle mGameBoard;
        private CmpUnitBase mUnitBase;

        private long mTotCDMS = 0;
        private int mTickCount = 0;

        public ArmyStateSkill(string id, FSMMachine control, CmpUnitBase ub) : base(id, control, ub)
        {
            mUnitBase = ub;
        }

        public override bool CheckTransform(string des_state)
        {
            return true;
        }

        public override void Enter()
        {

        }

        public override void Exit()
        {

        }

        public override void Tick(long elapse_ms)
        {
            mTickCount++;
        }

        private void ReqLeaveCurState(string debug_reason)
        {
            mIsDone = true;
        }
    }
}
