/*
 * Enums for reward-race registration operations and room bonus kinds.
 */
namespace ElnoNia
{
	public enum ERewardRaceRegOp : short
	{
		Quit,
		StartBattle
	}

	public enum ERoomBonusType
	{
		Null,
		ForTicket,
		ForBomber
	}
}
