/*
 * Two behaviour-tree preconditions reading the board's gameOver flag with opposite results:
 * Precondition_NotGameOver passes while the game runs, Precondition_GameOver once it has ended.
 */
namespace ElnoNia
{
    /// <summary>
    /// 游戏是否已经结束
    /// </summary>
    public class Precondition_NotGameOver : AIBTPrecondition
    {
        private CmpGameBoardAirBattle mBoard;

        public Precondition_NotGameOver(object context)
            : base(context)
        {
            // The context must be a CmpGameBoardAirBattle; otherwise the as-cast yields null and
            // Check throws.
            mBoard = context as CmpGameBoardAirBattle;
        }

        public override bool Check()
        {
            return false == mBoard.gameOver;
        }
    }

	/// <summary>
	/// 游戏是否已经结束
	/// </summary>
	public class Precondition_GameOver : AIBTPrecondition
	{
		private CmpGameBoardAirBattle mBoard;

		public Precondition_GameOver(object context)
			: base(context)
		{
			mBoard = context as CmpGameBoardAirBattle;
		}

		public override bool Check()
		{
			return mBoard.gameOver;
		}
	}
}
