using JALNEDOR;
using CyroZa;
using IntMath;

namespace ElnoNia
{
	/// <summary>
	/// 行为树执行结果
	/// </summary>
	public enum AIBTResult
	{
		/// <summary>
		/// 已结束
		/// </summary>
		Ended = 1,
		/// <summary>
		/// 进行中
		/// </summary>
		Running = 2,
		Accomplished = Ended,
		Success = Ended,
		Continue = Running,
		Runing = Running,
	}
}
