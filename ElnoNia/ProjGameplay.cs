/*
 * Gameplay codes for room levels, unit kinds and movement, unit campaigns and camps, win buffs,
 * match results, gold-pool states and inform styles. Several unit enums are ushort-based.
 */
namespace ElnoNia
{
	/// <summary>
	/// Starts at 1, so default(ERoomLevel) is 0 and matches no member.
	/// </summary>
	public enum ERoomLevel
	{
		Lvl1 = 1,
		Lvl2,
		Lvl3
	}

	public enum EUnitType : ushort
	{
		Null = 0,
		Army = 1,
		Building = 2,
		/// <summary>
		/// All is 3, the bitwise OR of Army (1) and Building (2).
		/// </summary>
		All = 3,
		None = Null,
		Normal = Army,
		Enemy = Army,
		Unit = Army
	}

	public enum EUnitMoveMode : ushort
	{
		Null = 0,
		Ground = 1,
		Air = 2,
		NoCrack
	}

	public enum EUnitL2Type : ushort
	{
		Normal,
		Boss,
		Coupon,
		Special,
		Bomber,
		NumberShip,
		LuckyUFO,
		Robot
	}

	public enum EUnitUsage
	{
		Null,
		Attack,
		Defence
	}

	/// <summary>
	/// NPC is 0, so Monster, Enemy, Neutral and an unset value all mean NPC.
	/// </summary>
	public enum EUnitCampType
	{
		NPC,
		Player,
		Monster = NPC,
		Enemy = NPC,
		Neutral = NPC,
		Player1 = Player
	}

	public enum EWinBuff
	{
		Null,
		Lose,
		Win
	}

	public enum EGameResult
	{
		Null,
		OneWinner,
		DrawGame,
		None = Null,
		Win = OneWinner,
		Draw = DrawGame
	}

	public enum EGameResultForPlayer
	{
		Null,
		Win,
		Lose,
		Draw,
		NULL = Null,
		UnDefine = Null,
		Unknown = Null,
		WIN = Win,
		SelfWin = Win,
		eGrp_Win = Win,
		OtherWin = Lose
	}

	public enum EGoldPoolState
	{
		Idle,
		Suck,
		DrawOff,
		Free = Idle
	}

	public enum EInformType : short
	{
		TreadmillLamp,
		ModalDialog
	}
}
