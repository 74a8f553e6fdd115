/*
 * Game type, room mode, room status, rule and run status codes. Most are short-based with explicit
 * values and aliases for invalid or normal cases.
 */
namespace ElnoNia
{
	public enum EGameType : short
	{
		Null = 0,
		XXL = 1,
		CatchCat = 2,
		TestSingle,
		Invalid = Null,
		Normal = XXL
	}

	public enum EGameRoomMode : short
	{
		Null = 0,
		PVPOnline = 1,
		AllViewer = 2,
		PVELocal = 3,
		SingleOnline = 4,
		/// <summary>
		/// Follows SingleOnline as 5.
		/// </summary>
		Mission,
		Invalid = Null
	}

	public enum EGameRoomStatus : short
	{
		Null = 0,
		WaitForClientReady = 1,
		InBattle = 2,
		BattleEnd = 3,
		Closed = 4,
		E_DestroyForLerge = 5
	}

	public enum EGameRule
	{
		Null,
		Single,
		RewardRace,
		Mission,
		WeekActivity,
		Bonanza,
		BLK,
		Unknown = Null,
		Normal = Single
	}

	public enum EGameStatus
	{
		Null,
		Stop,
		MakeUpInput,
		Running,
		Pause,
		Boom,
		Unknown = Null,
		Cover = Stop,
		Pausing = Pause
	}

	public enum EGameRunSubStatus
	{
		/// <summary>
		/// Numbering starts at 2. Start and GameOver both equal NormalRun (3), while Shop and
		/// PlayWin equal ReqToShop (2) and ShowPreStop (4).
		/// </summary>
		ReqToShop = 2,
		NormalRun,
		ShowPreStop,
		Start = NormalRun,
		GameOver = NormalRun,
		Shop = ReqToShop,
		PlayWin = ShowPreStop
	}

	public enum ESharedSdkPayResultState
	{
		Ok,
		Failed
	}
}
