/*
 * Defines the CatchCat stage as a minimal state. Enter and Exit do nothing and Tick only
 * increments a private counter; mParamForRoom is created empty and is not read within this class.
 */
using JALNEDOR;
using JALNEDOR.Base;
using ElnoNia;
using CyroZa;

namespace PWClientLogic {
    public class LogicStageCatchCat : FSMState
    {
        public const string StateId = "CatchCat";

        public DataVessel mParamForRoom = new DataVessel(false, null, false);

        int mTickCount = 0;

        public LogicStageCatchCat(FSMMachine control)
            : base(StateId, control, null)
        {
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
    }
}
