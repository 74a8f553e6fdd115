/*
 * Enums for a match's run state, a match tree's phases, and the match type.
 */
using JALNEDOR;
using CyroZa;


namespace JALNEDOR
{
	public enum EMatchState
	{
		Null,
		Running,
		Done,
	}
	public enum EMatchTreeState
	{
		Null,
		PreSignup,
		Signup,
		Underway,
		Ended,
	}
	public enum EMatchType
	{
		Null,
		/** 淘汰 */
		Tnmt,
	}

}
