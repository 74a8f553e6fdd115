/*
 * Short transit stage that counts down briefly and then starts a PVE battle.
 */
using JALNEDOR;
using GarteVik;
using ElnoNia;
using CyroZa;

namespace PWClientLogic
{
    public class LogicStageB2B : CyroZa.FSMState
    {
        public long mToBattleCDMS = 0;

        public EChangeStageOption mOption;
        public const string StateId = "B2B";

        public LogicStageB2B(CyroZa.FSMMachine control)
            : base("B2B", control, null)
        {
        }

        public override void Enter()
        {
            // Arms 500 ms only when the counter is exactly 0, so a value left over from an earlier
            // visit is kept.
            if (mToBattleCDMS == 0)
            {
                mToBattleCDMS = 500;
            }
        }

        public override void Exit()
        {
        }

        public override void Tick(long elapse_ms)
        {
            mToBattleCDMS -= elapse_ms;
            // Once the counter is at or below zero, StartPVE is called on every tick for as long
            // as this stage stays active.
            if (mToBattleCDMS <= 0)
            {
                LogicStageBattle.StartPVE();
            }
        }

    }
}
