/*
 * FSM state "Reaction" that tracks a work phase through EWork. Entering it locks user input and
 * resets the phase to FindDeadGraph, the last X searched to -1, and the boom countdown to
 * ReactionExecuteBoomMS from DebugConfig, so each visit starts from the first phase. Other code
 * reads the phase through workStatus and moves it on with SetWorkStatus.
 */
using System.Collections.Generic;
using CyroZa;
using IntMath;
using VectorI2 = UnityEngine.Vector2Int;

namespace ElnoNia
{
    public class BoardStateReaction : FSMState
    {
        /// <summary>
        /// Each work phase has its own value, so the phases can be told apart in comparisons
        /// and switches.
        /// </summary>
        public enum EWork : int
        {
			FindDeadGraph	= 0,
			ExecuteBoom		= 1, 
			WaitForDone 	= 2,
			Done            = 3,
        }

        public const string StateId = "Reaction";
        
        public EWork workStatus { get { return mWorkStatus; } }

        CmpGameBoardAirBattle mGB;
        EWork mWorkStatus;
        int mLastXToFind = -1;
        long mExecuteBoomCDMS;

		/// <summary>
		/// Scratch collections kept on the instance: a list of graphs and a lookup from grid to
		/// graph.
		/// </summary>
		List<XXLGraph> mTempGraphList = new List<XXLGraph>();
		Dictionary<VectorI2, XXLGraph> mTempGrid2GraphDic = new Dictionary<VectorI2, XXLGraph>();

        public BoardStateReaction(FSMMachine control, CmpGameBoardAirBattle gb)
            : base(BoardStateReaction.StateId, control, null)
        {
            mGB = gb;
        }

        public override bool CheckTransform(string des_state)
        {
            return true;
        }

        public override void Enter()
        {
            mGB.SetLockUserInput(true);

            SetWorkStatus(EWork.FindDeadGraph);
            mLastXToFind = -1;
            mExecuteBoomCDMS = LogicSingleton<DebugConfig>.Inst.ReactionExecuteBoomMS;
        }

        public override void Exit()
        {
        }

        public override void Tick(long elapse_ms)
        {
        }

        public void SetWorkStatus(EWork w)
        {
            mWorkStatus = w;
        }
    }

}
