/*
 * Board work of the FindPropose kind that keeps one X value, mLastHandleX, which is set to -1 when
 * the work is built and again each time Init starts it; its update and dispose hooks add nothing
 * to BoardWork's countdown.
 */
using CyroZa;
using IntMath;

namespace ElnoNia
{
    public class BoardFindPropose : BoardWork
    {
        CmpGameBoardAirBattle mGB;
        int mLastHandleX;

        public BoardFindPropose(int tick, CmpGameBoardAirBattle gb)
            : base(tick, 99990000)
        {
            mGB = gb;
            mLastHandleX = -1;
        }

        public override EBoardWorkType GetBoardWorkType()
        {
            return EBoardWorkType.FindPropose;
        }

        protected override void OnStartWork()
        {
            mLastHandleX = -1;
        }

        protected override void OnUpdate(long elapse_ms)
        {
            
        }

        protected override void PreDispose()
        {
            
        }
        
    }
}
