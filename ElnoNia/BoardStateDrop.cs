/*
 * FSM state registered as "Drop" that holds a group list, a per-grid count map and a destination
 * set for drop handling. Its Enter, Exit and Tick bodies are empty, so it changes nothing while it
 * is active and stays current until other code calls ChangeState.
 */
using System.Collections.Generic;
using CyroZa;
using IntMath;
using VectorI2 = UnityEngine.Vector2Int;

namespace ElnoNia
{
	public class BoardStateDrop : FSMState
	{
        public const string StateId = "Drop";

        CmpGameBoardAirBattle mGB;

		List<List<DropInfo>> mDropGroupList = new List<List<DropInfo>>();
		Dictionary<VectorI2, int> mXToOutsideDropCountDic = new Dictionary<VectorI2, int>();
		HashSet<VectorI2> mDropDesSet = new HashSet<VectorI2>();
		long mCreateDropWorkCDMS;
        long mElapsedMS;
        
        public BoardStateDrop(FSMMachine control, CmpGameBoardAirBattle gb)
            : base(BoardStateDrop.StateId, control, null)
        {
            mGB = gb;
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
		}
	}
}
