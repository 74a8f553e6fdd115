/*
 * Role account states and sex, where Null is -1 and comes before Female.
 */
using JALNEDOR;


namespace JALNEDOR
{
	public enum ERoleState
	{
		Normal,
		Frozen,
		Deleted,
	}

	public enum ESex
	{
		Null = -1,
		/** 女性*/
		Female,
		/** 男性 */
		Male,
	}
}
