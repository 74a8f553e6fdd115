/*
 * Shared numeric codes for game boards, recorded events, role events, property-change causes,
 * commodities, order forms and notifications. Many members are aliases that reuse another member's
 * value, so a value comparison cannot tell an alias from its target. Several enums use short as
 * their base type and set explicit values that skip numbers, so later members count on from the
 * last explicit value.
 */
namespace ElnoNia
{
	/// <summary>
	/// Self and Opponent are 1 and 2; Bottom, Cur and Top only rename them, so Bottom, Cur and Self
	/// all equal 1.
	/// </summary>
	public enum EGameBoardDir
	{
		Null,
		Self,
		Opponent,
		Bottom = Self,
		Top = Opponent,
		Cur = Self
	}

	/// <summary>
	/// Record equals Motivate (1), Audit equals Viewer (2) and Unknown equals Null (0).
	/// </summary>
	public enum EGameBoardMode
	{
		Null,
		Motivate,
		Viewer,
		Unknown = Null,
		Record = Motivate,
		Audit = Viewer
	}

	public enum EChangeStageOption
	{
		Null,
		TO_XXL_PVE
	}

	public enum ECreateBombUsage
	{
		Null,
		EShowOnWin,
		EShop
	}

	/// <summary>
	/// Unlisted members count up from the previous one: BoomResult is 21 and ChangeGameControlParam
	/// is 22 after ReqBoom at 20, and AckHitDownUnit is 27. None is -1, below every other code.
	/// </summary>
	public enum ERecordEventType : short
	{
		TickBucketTail,
		ChangeBetMultiple,
		ReportConsumeIncome,
		ReceiveModel = 7,
		SendChat = 9,
		WaitForOfflinePlayer = 10,
		SrvChangeWater = 18,
		ReqBoom = 20,
		BoomResult,
		ChangeGameControlParam,
		NotifyIncomePoint = 24,
		ReqHitDownUnit = 26,
		AckHitDownUnit,
		BoardGameOver = 51,
		GameResult = 52,
		None = -1,
		EVENT_TYPE_BUCKET_TAIL = TickBucketTail,
		tick_bucket_tail = TickBucketTail,
		INPUT = TickBucketTail,
		EVENT_TYPE_CHANGE_BET_MULTIPLE = ChangeBetMultiple,
		EVENT_TYPE_CONSUME_INCOME_REPORT = ReportConsumeIncome,
		report_consume_income = ReportConsumeIncome,
		EVENT_TYPE_SRV_RECEIVE_MODEL = ReceiveModel,
		EVENT_TYPE_SEND_CHAT = SendChat,
		EVENT_TYPE_WAIT_FOR_OFFLINE_PLAYER = WaitForOfflinePlayer,
		EVENT_TYPE_SRV_CHANGE_WATER = SrvChangeWater,
		EVENT_TYPE_CLIENT_REQ_BOOM = ReqBoom,
		req_buy_item_asyn = ReqBoom,
		EVENT_TYPE_SRV_ACK_BOOM = BoomResult,
		EVENT_TYPE_CHANGE_CONTROL_PARAM = ChangeGameControlParam,
		EVENT_TYPE_CLIENT_REQ_HIT_DOWN = ReqHitDownUnit,
		ReqHitDownUnitMsg = ReqHitDownUnit,
		EVENT_TYPE_GAME_OVER = BoardGameOver,
		GameOver = BoardGameOver,
		normal_game_over = BoardGameOver,
		EVENT_TYPE_GAME_RESULT = GameResult
	}

	public enum ERecordEventNumSrc
	{
		Null,
		Board,
		Arbiter,
		GameBoard = Board,
		SrvOnline = Arbiter
	}

	public enum ERoleFlags
	{
		Null,
		Tester
	}

	public enum ERoleEventType
	{
		Null,
		CreateRole,
		Login,
		Offline,
		TransferP2P = 5,
		Recharge,
		Exchange
	}

	/// <summary>
	/// Numbering starts at 7, the same value ERoleEventType.Exchange reaches by counting on from
	/// TransferP2P at 5. BattleResultStatistic and PrivatePoolChange follow SubmitConsumeIncome as
	/// 10 and 11.
	/// </summary>
	public enum ERoleGameEventType
	{
		Exchange = 7,
		SubmitConsumeIncome = 9,
		BattleResultStatistic,
		PrivatePoolChange,
		SrvHitDownUnit = 14
	}

	/// <summary>
	/// Battle is an alias of ConsumeIncome (1). Implicit members count on from each explicit value,
	/// so DispatchByGameEnd 5 leads to NewGuyGold 6 through Tax 13, and DrinkLucky 15 leads to
	/// ReturnTempW2 18.
	/// </summary>
	public enum EChangePropertyCause : short
	{
		Null,
		ConsumeIncome,
		BoomResult,
		ForCouponRatio,
		DispatchByGameEnd = 5,
		NewGuyGold,
		NewGuyWater,
		SignIn,
		RescueGold,
		BonusWaterByPay,
		Pay,
		Exchange,
		Tax,
		DrinkLucky = 15,
		SPShareW,
		ReturnTempW,
		ReturnTempW2,
		ModifyByRole = 20,
		ItemInMail = 22,
		Roulette,
		CancelOrderForm = 25,
		DramaOp = 30,
		ByGMCmd = 32,
		ReturnWater1 = 40,
		GiveBossIP,
		BetWithCompany = 50,
		Battle = ConsumeIncome
	}

	/// <summary>
	/// All is -1, below every real code. EntityMobileBill and ACT_POINT are aliases for
	/// ShoppingCard (4) and ByAccPoint (9), and GMGift jumps to 60.
	/// </summary>
	public enum ECommodityType
	{
		Null,
		Gold,
		Prop,
		PhoneFare,
		ShoppingCard,
		DigitalProducts,
		Appliances,
		HouseHoldItems,
		ByAccPoint = 9,
		RechargeShop,
		CampaignShop,
		COUPON,
		WITHDRAW,
		GoldSell_Unique,
		Withdraw_User_Specified,
		GMGift = 60,
		EntityMobileBill = ShoppingCard,
		ACT_POINT = ByAccPoint,
		All = -1
	}

	/// <summary>
	/// Null is -1, so the implicit members start at 0, running from ExchangeGameProp 0 to GMGift 4.
	/// default(EOrderFormType) is therefore ExchangeGameProp, not Null.
	/// </summary>
	public enum EOrderFormType : short
	{
		Null = -1,
		ExchangeGameProp,
		ExchangeGoods,
		PayMoney,
		SystemGift,
		GMGift
	}

	public enum EOS
	{
		Null,
		Windows
	}

	public enum ERefreshWinBuffCause
	{
		Null
	}

	public enum EGameNotifyType : short
	{
		Null,
		HitDownNews,
		System,
		PreShutDown,
		ExchangeNews,
		RouletteNews
	}
}
