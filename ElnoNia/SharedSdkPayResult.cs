/*
 * Plain holder for an SDK payment result; its ToString lists every field except is_test, for
 * logging.
 */
using System;
using IntMath;

namespace ElnoNia
{
	/// <summary>
	/// SDK支付结果
	/// </summary>
	public class SharedSdkPayResult
	{
		public int is_test;
		public ulong game_order;
		public string order_no;
		public DateTime pay_time;
		public dfloat amountYuan;
		public int status;
		public string extrasParams;

		public override string ToString()
		{
			return string.Format("game_order:'{0}', order_no:'{1}', pay_time:'{2}', amountYuan:'{3}', status:'{4}', extrasParams:'{5}'.", game_order, order_no, pay_time, amountYuan, status, extrasParams);
		}
	}
}
