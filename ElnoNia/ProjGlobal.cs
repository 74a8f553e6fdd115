/*
 * Object categories and matching bit masks. Each mask value is 1 shifted left by its category
 * number, so Bullet 7 gives 128.
 */
namespace ElnoNia
{
	public enum EObjCategory
	{
		Null,
		Logic,
		Scene,
		UnitArmy = 5,
		UnitBuilding,
		Bullet
	}

	public enum EObjCategoryMask : uint
	{
		Null = 0u,
		Logic = 2u,
		Scene = 4u,
		UnitArmy = 32u,
		UnitBuilding = 64u,
		Bullet = 128u
	}

	public enum ESyncAvatarDataCause : short
	{
		Null,
		Property,
		CustomData,
		RewardRace
	}
}
