/*
 * A state-machine state whose constructor only passes its id and machine to the base, and whose
 * Enter, Exit and Update do nothing.
 */
using CyroZa;

namespace View
{
    public class GameSubStageBlock : FSMState
    {
        public GameSubStageBlock(string id, FSMMachine control)
            : base(id, control)
        {

        }

        public override void Enter()
        {

        }

        public override void Exit()
        {

        }

        public override void Update(float dt)
        {

        }
    }

}
