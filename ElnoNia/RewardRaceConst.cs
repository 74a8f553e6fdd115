/*
 * Declares an empty RewardRaceConst class with no members.
 */
namespace ElnoNia
{
	public class RewardRaceConst
	{
	}
}
