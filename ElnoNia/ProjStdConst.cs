/*
 * Element configuration ids, element function bit masks and order form states.
 */
namespace ElnoNia
{
	public enum EEleCfgId : uint
	{
		Null = 0u,
		Red = 1u,
		Orange = 2u,
		Yellow = 3u,
		Green = 4u,
		Cyan = 5u,
		Blue = 6u,
		Purple = 7u,
		White = 8u,
		E9 = 9u,
		E10 = 10u,
		RainbowBall = 11u,
		BombX = 12u,
		BombY = 13u,
		BombSmall = 14u,
		BombBig = 15u,
		Bear = 16u,
		Rock = 17u,
		Box = 18u,
		EleCount = 19u,
		InvalidId = Null,
		/// <summary>
		/// NormalStart to NormalEnd spans ids 1 to 10 and BombStart to BombEnd spans 12 to 15.
		/// Count equals EleCount (19), one past Box (18).
		/// </summary>
		NormalStart = Red,
		NormalEnd = E10,
		BombStart = BombX,
		BombEnd = BombBig,
		Count = EleCount
	}

	public enum EEleFunMask
	{
		Null = 0,
		FunNormal = 1,
		FunBomb = 2,
		FunRainbow = 4,
		FunCollect = 0x20,
		FunRock = 0x40,
		FunBox = 0x80
	}

	public enum EOrderFormState
	{
		Unpaid = 0,
		Paid = 1,
		Delivered = 2,
		ReturnGoods = 4,
		Done = 8,
		Canceled = 0x10,
		/// <summary>
		/// All is -1, which as an int has every bit set.
		/// </summary>
		All = -1
	}
}
