namespace ElnoNia
{
	/// <summary>
	/// Room levels start at 1 and there is no zero member.
	/// </summary>
	public enum ERoomLevel
	{
		Lvl1 = 1,
		Lvl2,
		Lvl3
	}

	/// <summary>
	/// All equals Army OR Building, so the values can also serve as flags.
	/// </summary>
	public enum EUnitType : ushort
	{
		Null = 0,
		Army = 1,
		Building = 2,
		All = 3
	}

	public enum EUnitMoveMode : ushort
	{
		Null = 0,
		Ground = 1,
		Air = 2
	}

	public enum EUnitL2Type : ushort
	{
		Normal,
		Boss,
		Coupon,
		Special,
		Bomber,
		NumberShip,
		LuckyUFO
	}

	public enum EUnitUsage
	{
		Null,
		Attack,
		Defence
	}

	public enum EUnitCampType
	{
		NPC,
		Player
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
		DrawGame
	}

	public enum EGameResultForPlayer
	{
		Null,
		Win,
		Lose,
		Draw
	}

	public enum EGoldPoolState
	{
		Idle,
		Suck,
		DrawOff
	}

	public enum EInformType : short
	{
		TreadmillLamp,
		ModalDialog
	}
}
