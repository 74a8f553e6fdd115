/*
 * Recorded game events that travel through a buffer as a box holding a type tag and the event
 * serialised to JSON. SaveToBuf boxes an event using its GetEventType and writes it; LoadFromBuf
 * reads a box and FromBox picks the concrete class from the tag before deserialising. Each event
 * carries a number, a tick and a board index, and subclasses add their own payload and a ToString
 * that extends the base text.
 */
using System;
using JALNEDOR;

namespace ElnoNia
{
	/// <summary>
	/// Base of every recorded event; a subclass must return a tag that FromBox knows, or a loaded
	/// copy comes back as null.
	/// </summary>
	public abstract class RecordEvent
	{
		public const int TO_REMOTE_SELF = (1 << 0); // 发给远程自己（自己不能本地缓存的小心数据）
		public const int TO_SELF = (1 << 2); // 发给自己的（自己可以本地缓存小心数据）

		/// <summary>
		/// Sequence number, tick and owning board index shared by every event; ToString prints the
		/// tick and board index but not mNum.
		/// </summary>
		public uint mNum;
		public int mTick;
		public short mBoardIndex;

		public int Tick { get { return mTick; } }
		public void SetTick(int v) { mTick = v; }

		public abstract ERecordEventType GetEventType();
        public abstract void ApplyRecordEvent(CmpGameRoom gs);

		public RecordEvent()
		{

		}

		public RecordEvent(uint num, int tick, short bd_index)
		{
			mNum = num;
			mTick = tick;
			mBoardIndex = bd_index;
		}

		/// <summary>
		/// Base text reused by the subclass ToString overrides, built from the virtual GetEventType
		/// so it names the concrete type.
		/// </summary>
		public override string ToString()
        {
            return string.Format("Record Event : Type {0}, tick {1}. board {2}."
                , GetEventType(), mTick, mBoardIndex);
        }

		/// <summary>
		/// Boxes the event with ToBox and writes the box; LoadFromBuf is the matching read.
		/// </summary>
		public static void SaveToBuf(IBuffer buf, RecordEvent re)
        {
            var box = ToBox(re);
            box.Write(buf);
        }

		/// <summary>
		/// Reads one box and converts it; a tag with no matching case returns null.
		/// </summary>
		public static RecordEvent LoadFromBuf(IBuffer buf)
		{
			var box = new RecordEventBox();
            box.Read(buf);
            return FromBox(box);
        }

		/// <summary>
		/// The type tag is stored beside the JSON so FromBox can pick the class to deserialise
		/// into.
		/// </summary>
		public static RecordEventBox ToBox(RecordEvent re) {
			RecordEventBox res = new RecordEventBox();
			res.EventType = re.GetEventType();
			res.EventData = JALNEDOR.JsonExtends.ToJson(re);
			return res;
		}
		
		/// <summary>
		/// Maps each tag to its class and deserialises the JSON into it; a new event type needs a
		/// case here, or its events load as null.
		/// </summary>
		public static RecordEvent FromBox(RecordEventBox box) {
			switch(box.EventType) {
				case ERecordEventType.EVENT_TYPE_BUCKET_TAIL: {
						RecordEventTickBucketTail re = JALNEDOR.JsonExtends.FromJson<RecordEventTickBucketTail>(box.EventData);
						return re;
					}
				case ERecordEventType.EVENT_TYPE_CHANGE_BET_MULTIPLE: {
						RecordEventChangeBetMultiple re = JALNEDOR.JsonExtends.FromJson<RecordEventChangeBetMultiple>(box.EventData);
						return re;
					}
                case ERecordEventType.EVENT_TYPE_CONSUME_INCOME_REPORT:
                    {
                        RecordEventReportConsumeIncome re = JALNEDOR.JsonExtends.FromJson<RecordEventReportConsumeIncome>(box.EventData);
                        return re;
                    }

                case ERecordEventType.EVENT_TYPE_CLIENT_REQ_HIT_DOWN:
					{
						RecordEventReqHitDownUnit re = JALNEDOR.JsonExtends.FromJson<RecordEventReqHitDownUnit>(box.EventData);
						return re;
					}
				case ERecordEventType.EVENT_TYPE_GAME_OVER: {
						RecordEventGameOver re = JALNEDOR.JsonExtends.FromJson<RecordEventGameOver>(box.EventData);
						return re;
					}
				case ERecordEventType.EVENT_TYPE_GAME_RESULT: {
						RecordEventGameResult re = JALNEDOR.JsonExtends.FromJson<RecordEventGameResult>(box.EventData);
						return re;
					}
				case ERecordEventType.EVENT_TYPE_SRV_CHANGE_WATER: {
						RecordEventSrvChangeWater re = JALNEDOR.JsonExtends.FromJson<RecordEventSrvChangeWater>(box.EventData);
						return re;
					}
				case ERecordEventType.EVENT_TYPE_CLIENT_REQ_BOOM: {
						RecordEventReqBoom re = JALNEDOR.JsonExtends.FromJson<RecordEventReqBoom>(box.EventData);
						return re;
					}
				case ERecordEventType.EVENT_TYPE_SRV_ACK_BOOM: {
						RecordEventBoomResult re = JALNEDOR.JsonExtends.FromJson<RecordEventBoomResult>(box.EventData);
						return re;
					}
                case ERecordEventType.EVENT_TYPE_SRV_RECEIVE_MODEL:
                    {
                        RecordEventReceiveModel re = JALNEDOR.JsonExtends.FromJson<RecordEventReceiveModel>(box.EventData);
                        return re;
                    }
                case ERecordEventType.EVENT_TYPE_SEND_CHAT:
                    {
                        RecordEventSendChat re = JALNEDOR.JsonExtends.FromJson<RecordEventSendChat>(box.EventData);
                        return re;
                    }
                case ERecordEventType.EVENT_TYPE_WAIT_FOR_OFFLINE_PLAYER:
                    {
                        RecordEventWaitForOfflinePlayer re = JALNEDOR.JsonExtends.FromJson<RecordEventWaitForOfflinePlayer>(box.EventData);
                        return re;
                    }
				case ERecordEventType.EVENT_TYPE_CHANGE_CONTROL_PARAM: {
						RecordEventChangeGameControlParam re = JALNEDOR.JsonExtends.FromJson<RecordEventChangeGameControlParam>(box.EventData);
						return re;
					}
			}

			// Any tag without a case above falls through to here.
			return null;
		}
	} // end of class RecordEvent

	/// <summary>
	/// 服务器记账，客户端对账缓存的整桶东西
	/// </summary>
	public class RecordEventTickBucketTail : RecordEvent
	{
		/// <summary>
		/// Carries only the base fields; it adds no payload of its own.
		/// </summary>
		public RecordEventTickBucketTail(uint num, int tick, short bd_index)
			: base(num, tick, bd_index)
		{
		}

		/// <summary>
		/// Its text is the base text with a bucket-tail label in front.
		/// </summary>
		public override string ToString()
		{
			return "Bucket Tail : " + base.ToString();
		}

		public override ERecordEventType GetEventType()
		{
			return ERecordEventType.EVENT_TYPE_BUCKET_TAIL;
		}

        public override void ApplyRecordEvent(CmpGameRoom gs)
        {
            
        }
    } // end of class RecordEventTickBucketTail

	/// <summary>
	/// 设置金额系数（普通1，幸运5）
	/// </summary>
	public class RecordEventChangeBetMultiple : RecordEvent
	{
		/// <summary>
		/// Defaults to 1; the constructor replaces it with the multiple passed in, and ToString
		/// prints it.
		/// </summary>
		public short BetMultiple = 1;

		public RecordEventChangeBetMultiple(uint num, int tick, short bd_index, short multiple)
			: base(num, tick, bd_index)
		{
			BetMultiple = multiple;
		}

		public override string ToString()
		{
			string str = base.ToString();
			str += string.Format(" bet multiple {0}, ", BetMultiple);
			return str;
		}

		public override ERecordEventType GetEventType()
		{
			return ERecordEventType.EVENT_TYPE_CHANGE_BET_MULTIPLE;
		}

        public override void ApplyRecordEvent(CmpGameRoom gs)
        {
            
        }
    } // end of class RecordEventChangeBetMultiple

	/// <summary>
	/// 服务器刷新消消乐所关联的玩家的消费和获得
	/// </summary>
	public class RecordEventReportConsumeIncome : RecordEvent
	{
		/// <summary>
		/// Gold and coupon changes reported with this event, printed by ToString as g+ and c+.
		/// </summary>
		public long GoldInc;
		public long CouponInc;

        /// <summary>
        /// Consumption and income changes, printed as cons and incom.
        /// </summary>
        public long ConsumeInc;
        public long IncomeInc;

        /// <summary>
        /// Of these four, ToString shows only Cause.
        /// </summary>
        public EChangePropertyCause Cause;
		public long Multiple;
		public string UnitCfgId;
        public int ClientIpt;

        public RecordEventReportConsumeIncome(uint num, int tick, short bd_index, long g_inc, long c_inc
            , long consume_inc, long income_inc
            , EChangePropertyCause cause, long multiple, string unit_cfg, int _client_ipt)
			: base(num, tick, bd_index)
		{
			GoldInc = g_inc;
			CouponInc = c_inc;
            ConsumeInc = consume_inc;
            IncomeInc = income_inc;
            Cause = cause;
			Multiple = multiple;
            UnitCfgId = unit_cfg;
            ClientIpt = _client_ipt;
        }

		public override string ToString()
		{
			string str = base.ToString();
			// The {2} slot is filled with an empty string, leaving an empty segment between the c+
			// value and cons.
			str += string.Format(" g+ {0}, c+ {1}. {2}. cons {3}, incom {4}. cause {5}.", GoldInc, CouponInc, "", ConsumeInc, IncomeInc, Cause);
			return str;
		}

		public override ERecordEventType GetEventType()
		{
			return ERecordEventType.EVENT_TYPE_CONSUME_INCOME_REPORT;
		}

        public override void ApplyRecordEvent(CmpGameRoom gs)
        {
            
        }
    } // end of class RecordEventReportConsumeIncome

    /// <summary>
    /// 服务器改变汤池水位
    /// </summary>
    public class RecordEventSrvChangeWater : RecordEvent
	{
		/// <summary>
		/// Increment, 0 by default; set by the constructor and printed after Inc by ToString.
		/// </summary>
		public int WaterInc = 0;

		public RecordEventSrvChangeWater(uint num, int tick, short bd_index, int water_inc)
			: base(num, tick, bd_index)
		{
			WaterInc = water_inc;
		}

		public override string ToString()
		{
			string str = base.ToString();
			str += string.Format(" Srv change water. Inc {0}.", WaterInc);
			return str;
		}

		public override ERecordEventType GetEventType()
		{
			return ERecordEventType.EVENT_TYPE_SRV_CHANGE_WATER;
		}

        public override void ApplyRecordEvent(CmpGameRoom gs)
        {
            
        }
    } // end of class RecordEventSrvChangeWater
} // end of namespace ElnoNia
