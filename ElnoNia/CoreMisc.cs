/*
 * Enums for an object category placeholder and robot AI plan states.
 */
namespace ElnoNia
{
	public enum ObjCategory
	{
		Unknown
	}

	public enum RobotAIPlanState
	{
		Null,
		PreReady,
		Ready,
		Running,
		Ended
	}
}
