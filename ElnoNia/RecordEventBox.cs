/*
 * Record of one event as a type plus a string payload. Read must follow Write's order, a short for
 * the type and then the string, or the payload is misread.
 */
using JALNEDOR;
using CyroZa;

namespace ElnoNia
{
	/// <summary>
	/// 游戏结束的箱子
	/// </summary>
	public class RecordEventBox
	{
		/// <summary>
		/// 类型
		/// </summary>
		public ERecordEventType EventType;
		/// <summary>
		/// 数据
		/// </summary>
		public string EventData;

		#region 序列化/反序列化
		public void Read(IBuffer buf)
		{
			EventType = (ERecordEventType)buf.ReadShort();
			EventData = buf.ReadString();
		}
		public void Write(IBuffer buf)
		{
			buf.WriteShort((short)EventType);
			buf.WriteString(EventData);
		}
		#endregion
	}
}
