/*
 * Defines message classes that map a fixed set of public fields to and from an IBuffer. In each
 * class, read pulls the fields in one exact sequence and write pushes them in the same sequence,
 * so the two methods must stay in lockstep or every later field is misread. Each CustomMessage
 * subclass reports its identifier through getId, usually a literal and sometimes a public OpCode
 * constant of the same value, and request and reply classes take adjacent identifiers such as
 * 10030 and 10031. BattleStartBean nests a counted list of PlayerBriefBean records, and two
 * replies read counted arrays into fixed five-slot fields.
 */
using System;
using System.Collections.Generic;
using JALNEDOR;
using CyroZa;

namespace ElnoNia
{
    /// <summary>
    /// Carries seven boolean switches under identifier 10000, each encoded with ReadBool or
    /// WriteBool in declaration order.
    /// </summary>
    public class ReqSetBaseDebugConfigMessage : CustomMessage
    {
        public bool OpenLoignLog = false;                   // 是否打开登录日志
        public bool OpenDBLog = false;                      // 是否打开数据库日志
        public bool OpenNetLog = false;                     // 是否打开网络日志
        public bool OpenHBLog = false;                      // 是否打开心跳日志
        public bool DevMode = false;                     // 是否为开发模式
        public bool LogClientMessage = false;               // 是否保存客户端协议
        public bool PrintNetWorkStatus = false;             // 是否打印时时网络状态

        public ReqSetBaseDebugConfigMessage()
		{
		}
		
		public override ushort getId()
		{
			return 10000;
		}

        /// <summary>
        /// Fills the seven flags in the same order write emits them; swapping two lines on only one
        /// side would move each value onto the wrong switch without any error, because every field
        /// has the same type. Success is reported without inspecting what the buffer returned.
        /// </summary>
        public override bool read(IBuffer buffer)
		{
			OpenLoignLog = buffer.ReadBool();
			OpenDBLog = buffer.ReadBool();
			OpenNetLog = buffer.ReadBool();
			OpenHBLog = buffer.ReadBool();
			DevMode = buffer.ReadBool();
			LogClientMessage = buffer.ReadBool();
			PrintNetWorkStatus = buffer.ReadBool();

			return true;
		}

        public override bool write(IBuffer buffer)
		{
			buffer.WriteBool(OpenLoignLog);
			buffer.WriteBool(OpenDBLog);
			buffer.WriteBool(OpenNetLog);
			buffer.WriteBool(OpenHBLog);
			buffer.WriteBool(DevMode);
			buffer.WriteBool(LogClientMessage);
			buffer.WriteBool(PrintNetWorkStatus);

			return true;
		}
		
	}

	/// <summary>
	/// Reply under identifier 10001, one above the request, carrying a single integer result code.
	/// </summary>
	public class AckSetBaseDebugConfigMessage : CustomMessage
    {
        public int ResultCode;

        public AckSetBaseDebugConfigMessage()
		{
		}
		
		public override ushort getId()
		{
			return 10001;
		}

        public override bool read(IBuffer buffer)
		{
			ResultCode = buffer.ReadInt();

			return true;
		}

        public override bool write(IBuffer buffer)
		{
			buffer.WriteInt(ResultCode);

			return true;
		}

	}

    /// <summary>
    /// Describes a battle start as a room mode, an opaque room parameter blob and a list of player
    /// summaries. As a Bean it has no getId and is read and written as part of whatever carries it.
    /// </summary>
    public class BattleStartBean : Bean
    {
        /// <summary>
        /// Sent as a 16-bit short through casts in both directions, so the enum's numeric values
        /// must fit the short range to survive the round trip.
        /// </summary>
        public EGameRoomMode GameSceneMode;

        public byte[] mRoomParam = null;
        /// <summary>
        /// Created along with the object and cleared at the start of each read, so reading into the
        /// same instance twice replaces the list instead of appending to it.
        /// </summary>
        public ListEx<PlayerBriefBean> mBeanList = new ListEx<PlayerBriefBean>();

        public override bool read(IBuffer buffer)
        {
            GameSceneMode = (EGameRoomMode)buffer.ReadShort();

            mRoomParam = buffer.ReadBinary();

            mBeanList.Clear();
            // The element count precedes the elements; with zero or a negative value the loop body
            // never runs and the list stays empty.
            int len = buffer.ReadInt();
            for (int i = 0; i < len; ++i)
            {
                PlayerBriefBean listBean = new PlayerBriefBean();
                // A fresh PlayerBriefBean is made for each element; on the first one that fails,
                // the method returns false at once, leaving mBeanList with only the elements read
                // before it.
                if (listBean.read(buffer))
                {
                    mBeanList.Add(listBean);
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteShort((short)GameSceneMode);

            buffer.WriteBinary(mRoomParam);

            // The int written here must equal the number of bean encodings that follow, because
            // read uses it as its loop bound; for example, three players produce the int 3
            // followed by three bean encodings.
            int mBeanListCount = mBeanList.Count;
            buffer.WriteInt(mBeanListCount);
            for (int i = 0; i < mBeanListCount; ++i)
            {
                PlayerBriefBean pListBean = mBeanList[i];
                pListBean.write(buffer);
            }

            return true;
        }
    }

    /// <summary>
    /// Requests client configuration for one role; the public constant 10235 is also what getId
    /// returns, so callers can use the identifier without an instance.
    /// </summary>
    public class ReqGetClientCfgMessage : CustomMessage
    {
        public const ushort OpCode = 10235;
        public UInt64 RoleId;
        public ReqGetClientCfgMessage()
        {
        }

        public override ushort getId()
        {
            return OpCode;
        }

        public override bool read(IBuffer buffer)
        {
            RoleId = buffer.ReadUInt64();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteUInt64(RoleId);

            return true;
        }
    }

    /// <summary>
    /// Reply 10236 to the configuration request: an error code, then the role id.
    /// </summary>
    public class AckGetClientCfgMessage : CustomMessage
    {
        public const ushort OpCode = 10236;
        public int Err;
        public UInt64 RoleId;
        public AckGetClientCfgMessage()
        {
        }

        public override ushort getId()
        {
            return OpCode;
        }

        public override bool read(IBuffer buffer)
        {
            Err = buffer.ReadInt();
            RoleId = buffer.ReadUInt64();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt(Err);
            buffer.WriteUInt64(RoleId);

            return true;
        }
    }
    /// <summary>
    /// Rank data request keyed by role, a long ClientAfid and the KeyFn string; the reply sends
    /// ClientAfid and KeyFn back as its first two fields.
    /// </summary>
    public class ReqGetRankDataMessage : CustomMessage
    {
        public const ushort OpCode = 10246;
        public UInt64 RoleId;
        public long ClientAfid;
        public string KeyFn;
        public ReqGetRankDataMessage()
        {
        }

        /// <summary>
        /// Returns the literal 10246, the same value as OpCode, so changing one without the other
        /// would make them disagree.
        /// </summary>
        public override ushort getId()
        {
            return 10246;
        }

        public override bool read(IBuffer buffer)
        {
            RoleId = buffer.ReadUInt64();
            ClientAfid = buffer.ReadInt64();
            KeyFn = buffer.ReadString();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteUInt64(RoleId);
            buffer.WriteInt64(ClientAfid);
            buffer.WriteString(KeyFn);

            return true;
        }
    }

    /// <summary>
    /// Reply to the rank request: the echoed ClientAfid and KeyFn come first, then the error code
    /// and an opaque result blob.
    /// </summary>
    public class AckGetRankDataMessage : CustomMessage
    {
        public const ushort OpCode = 10247;

        public long ClientAfid;
        public string KeyFn;
        public int Err;
        public byte[] ResDVData;

        public AckGetRankDataMessage()
        {
        }

        /// <summary>
        /// The literal 10247 matches OpCode.
        /// </summary>
        public override ushort getId()
        {
            return 10247;
        }

        public override bool read(IBuffer buffer)
        {
            ClientAfid = buffer.ReadInt64();
            KeyFn = buffer.ReadString();
            Err = buffer.ReadInt();
            ResDVData = buffer.ReadBinary();
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt64(ClientAfid);
            buffer.WriteString(KeyFn);
            buffer.WriteInt(Err);
            buffer.WriteBinary(ResDVData);
            return true;
        }
    }
    /// <summary>
    /// Pushes one named configuration table as an opaque blob under identifier 10052; the name
    /// string precedes the bytes.
    /// </summary>
    public class NotifyCfgFromServerMessage : CustomMessage
    {
        public string CfgTblName;
        public byte[] CfgBin;

        public NotifyCfgFromServerMessage()
		{
		}
		
		public override ushort getId()
		{
			return 10052;
		}

        public override bool read(IBuffer buffer)
		{
			CfgTblName = buffer.ReadString();
			CfgBin = buffer.ReadBinary();

			return true;
		}

        public override bool write(IBuffer buffer)
		{
			buffer.WriteString(CfgTblName);
			buffer.WriteBinary(CfgBin);

			return true;
		}
        
    }

    /// <summary>
    /// Reports the outcome of a change to a role's properties under 10156: a failure code, a cause,
    /// seven 64-bit amounts and a unit configuration id.
    /// </summary>
    public class NotifyChangePlayerPropertyResultMessage : CustomMessage
    {
        public const ushort Opcode = 10156;
        public UInt64 RoleId;
        public int FailCode;
        /// <summary>
        /// Sent as a short, like GameSceneMode, so the enum's values must fit in 16 bits.
        /// </summary>
        public EChangePropertyCause Cause;
        public long GoldInc;
        public long CouponInc;
        public long AccPointInc;
        public long BombInc;
        public long Consume;
        public long Income;
        public long Multiple;
        public string UnitCfgId;

        public NotifyChangePlayerPropertyResultMessage()
        {
        }

        public override ushort getId()
        {
            return 10156;
        }

        /// <summary>
        /// Seven Int64 values follow the cause in a fixed sequence; swapping two of them in only
        /// read or only write would silently exchange their meanings, because all of them share the
        /// same type and width.
        /// </summary>
        public override bool read(IBuffer buffer)
        {
            RoleId = buffer.ReadUInt64();
            FailCode = buffer.ReadInt();
            Cause = (EChangePropertyCause)buffer.ReadShort();
            GoldInc = buffer.ReadInt64();
            CouponInc = buffer.ReadInt64();
            AccPointInc = buffer.ReadInt64();
            BombInc = buffer.ReadInt64();
            Consume = buffer.ReadInt64();
            Income = buffer.ReadInt64();
            Multiple = buffer.ReadInt64();
            UnitCfgId = buffer.ReadString();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteUInt64(RoleId);
            buffer.WriteInt(FailCode);
            buffer.WriteShort((short)Cause);
            buffer.WriteInt64(GoldInc);
            buffer.WriteInt64(CouponInc);
            buffer.WriteInt64(AccPointInc);
            buffer.WriteInt64(BombInc);
            buffer.WriteInt64(Consume);
            buffer.WriteInt64(Income);
            buffer.WriteInt64(Multiple);
            buffer.WriteString(UnitCfgId);

            return true;
        }
    }
    /// <summary>
    /// Bundles six independent binary blobs under identifier 10050; ReadBinary and WriteBinary
    /// delimit each one, and none of them is decoded here.
    /// </summary>
    public class NotifyClientGlobalMessage : CustomMessage
    {
        public byte[] ClientGlobalDV;
        public byte[] RoomRuleDV;
        public byte[] BetMultipleSuggestDV;
        public byte[] ClientTextDV;
        public byte[] VipCfgBin;
        public byte[] FixedPortraitListBin;

        public NotifyClientGlobalMessage()
		{
		}
		
		public override ushort getId()
		{
			return 10050;
		}

        /// <summary>
        /// The blobs carry no tag, so their position in this sequence is the only thing that tells,
        /// for example, RoomRuleDV apart from ClientTextDV.
        /// </summary>
        public override bool read(IBuffer buffer)
		{
            ClientGlobalDV = buffer.ReadBinary();
			RoomRuleDV = buffer.ReadBinary();
            BetMultipleSuggestDV = buffer.ReadBinary();
            ClientTextDV = buffer.ReadBinary();
            VipCfgBin = buffer.ReadBinary();
            FixedPortraitListBin = buffer.ReadBinary();

			return true;
		}

        public override bool write(IBuffer buffer)
		{
			buffer.WriteBinary(ClientGlobalDV);
			buffer.WriteBinary(RoomRuleDV);
			buffer.WriteBinary(BetMultipleSuggestDV);
			buffer.WriteBinary(ClientTextDV);
			buffer.WriteBinary(VipCfgBin);
			buffer.WriteBinary(FixedPortraitListBin);

            return true;
		}
        
    }
    /// <summary>
    /// Hit request 10233 carrying the role, the target object, a multiple, a unit configuration and
    /// level, and gold and coupon amounts.
    /// </summary>
    public class ReqHitDownUnitMessage : CustomMessage
    {
        public const ushort Opcode = 10233;
        public UInt64 RoleId;
        public UInt64 TargetObjId;
        public long Multiple;
        public string UnitCfg;
        public int UnitLevel;
        public int GoldReq;
        public int CouponReq;
        public ReqHitDownUnitMessage()
        {
        }

        public override ushort getId()
        {
            return 10233;
        }

        public override bool read(IBuffer buffer)
        {
            RoleId = buffer.ReadUInt64();
            TargetObjId = buffer.ReadUInt64();
            Multiple = buffer.ReadInt64();
            UnitCfg = buffer.ReadString();
            UnitLevel = buffer.ReadInt();
            GoldReq = buffer.ReadInt();
            CouponReq = buffer.ReadInt();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteUInt64(RoleId);
            buffer.WriteUInt64(TargetObjId);
            buffer.WriteInt64(Multiple);
            buffer.WriteString(UnitCfg);
            buffer.WriteInt(UnitLevel);
            buffer.WriteInt(GoldReq);
            buffer.WriteInt(CouponReq);

            return true;
        }
    }

    /// <summary>
    /// Reply 10234 to the hit request; it echoes the target, multiple, unit configuration and both
    /// amounts, leaves out RoleId and UnitLevel, and ends with FailCode.
    /// </summary>
    public class AckHitDownUnitMessage : CustomMessage
    {
        public const ushort Opcode = 10234;
        public UInt64 TargetObjId;
        public long Multiple;
        public string UnitCfg;
        public int GoldReq;
        public int CouponReq;
        public int FailCode;
        public AckHitDownUnitMessage()
        {
        }

        public override ushort getId()
        {
            return 10234;
        }

        public override bool read(IBuffer buffer)
        {
            TargetObjId = buffer.ReadUInt64();
            Multiple = buffer.ReadInt64();
            UnitCfg = buffer.ReadString();
            GoldReq = buffer.ReadInt();
            CouponReq = buffer.ReadInt();
            FailCode = buffer.ReadInt();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteUInt64(TargetObjId);
            buffer.WriteInt64(Multiple);
            buffer.WriteString(UnitCfg);
            buffer.WriteInt(GoldReq);
            buffer.WriteInt(CouponReq);
            buffer.WriteInt(FailCode);

            return true;
        }
    }

    /// <summary>
    /// Notification 10232, one below the hit request, reporting the gold and coupon dropped for a
    /// hit on a target, together with a text string.
    /// </summary>
    public class NotifyHitDownUnitMessage : CustomMessage
    {
        public UInt64 RoleId;
        public UInt64 TargetObjId;
        public long Multiple;
        public string UnitCfg;
        public long DropGold;
        public long DropCoupon;
        public string Text;
        public NotifyHitDownUnitMessage()
        {
        }

        public override ushort getId()
        {
            return 10232;
        }

        public override bool read(IBuffer buffer)
        {
            RoleId = buffer.ReadUInt64();
            TargetObjId = buffer.ReadUInt64();
            Multiple = buffer.ReadInt64();
            UnitCfg = buffer.ReadString();
            DropGold = buffer.ReadInt64();
            DropCoupon = buffer.ReadInt64();
            Text = buffer.ReadString();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteUInt64(RoleId);
            buffer.WriteUInt64(TargetObjId);
            buffer.WriteInt64(Multiple);
            buffer.WriteString(UnitCfg);
            buffer.WriteInt64(DropGold);
            buffer.WriteInt64(DropCoupon);
            buffer.WriteString(Text);

            return true;
        }
    }

    /// <summary>
    /// Identifier 10230; the three strings go first and the two blobs follow, in the same order on
    /// both sides.
    /// </summary>
    public class NotifyLogToClientMessage : CustomMessage
    {
        public string Log;
        public string S1;
        public string S2;
        public byte[] Bin1;
        public byte[] Bin2;

        public NotifyLogToClientMessage()
        {
        }

        public override ushort getId()
        {
            return 10230;
        }

        public override bool read(IBuffer buffer)
        {
            Log = buffer.ReadString();
            S1 = buffer.ReadString();
            S2 = buffer.ReadString();
            Bin1 = buffer.ReadBinary();
            Bin2 = buffer.ReadBinary();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteString(Log);
            buffer.WriteString(S1);
            buffer.WriteString(S2);
            buffer.WriteBinary(Bin1);
            buffer.WriteBinary(Bin2);

            return true;
        }
    }
    /// <summary>
    /// Identifier 10215: a counted list of strings followed by one blob.
    /// </summary>
    public class NotifyPlayerStatisticMessage : CustomMessage
    {
        public byte[] DV;
        /// <summary>
        /// Initialized at construction and cleared on each read, so a reused instance never
        /// accumulates strings from earlier reads.
        /// </summary>
        public List<string> TextList = new List<string>();

        public NotifyPlayerStatisticMessage()
        {
        }

        public override ushort getId()
        {
            return 10215;
        }

        public override bool read(IBuffer buffer)
        {
            TextList.Clear();
            // The count comes first; zero or a negative value reads no strings and leaves the list
            // empty.
            var c = buffer.ReadInt();
            for (var i = 0; i < c; i++)
            {
                TextList.Add(buffer.ReadString());
            }
            // The blob sits after the list, which is why write has to emit every string before DV.
            DV = buffer.ReadBinary();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            // The count is taken once before the loop; for example, two strings produce the int 2
            // followed by both strings, and then the blob.
            var c = TextList.Count;
            buffer.WriteInt(c);
            for (var i = 0; i < c; i++)
            {
                buffer.WriteString(TextList[i]);
            }
            buffer.WriteBinary(DV);

            return true;
        }
    }
    /// <summary>
    /// Battle creation request 10030: WorkNum, the settings blob, AT and the role id, in that
    /// order.
    /// </summary>
    public class ReqCreateBattleMessage : CustomMessage
    {
        public const ushort OpCode = 10030;
        /// <summary>
        /// The reply AckCreateBattleMessage sends this value back as its first field.
        /// </summary>
        public long WorkNum;
        public byte[] BattleSettingsData;
        /// <summary>
        /// Starts as the empty string, so a write before any assignment passes a non-null string to
        /// WriteString.
        /// </summary>
        public string AT = "";
        public UInt64 RoleId;

        public ReqCreateBattleMessage()
        {
        }

        public override ushort getId()
        {
            return OpCode;
        }

        public override bool read(IBuffer buffer)
        {
            WorkNum = buffer.ReadInt64();
            BattleSettingsData = buffer.ReadBinary();
            AT = buffer.ReadString();
            RoleId = buffer.ReadUInt64();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt64(WorkNum);
            buffer.WriteBinary(BattleSettingsData);
            buffer.WriteString(AT);
            buffer.WriteUInt64(RoleId);

            return true;
        }
    }

    /// <summary>
    /// Reply 10031 to battle creation: it echoes WorkNum, AT and RoleId, then adds a temporary room
    /// number, an error code and a prompt key.
    /// </summary>
    public class AckCreateBattleMessage : CustomMessage
    {
        public long WorkNum;
        public string AT = "";
        public UInt64 RoleId;
        public int TempRoomNum;
        public int Err;
        public string PromptKey;
        public AckCreateBattleMessage()
        {
        }

        public override ushort getId()
        {
            return 10031;
        }

        public override bool read(IBuffer buffer)
        {
            WorkNum = buffer.ReadInt64();
            AT = buffer.ReadString();
            RoleId = buffer.ReadUInt64();
            TempRoomNum = buffer.ReadInt();
            Err = buffer.ReadInt();
            PromptKey = buffer.ReadString();
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt64(WorkNum);
            buffer.WriteString(AT);
            buffer.WriteUInt64(RoleId);
            buffer.WriteInt(TempRoomNum);
            buffer.WriteInt(Err);
            buffer.WriteString(PromptKey);
            return true;
        }
    }
    /// <summary>
    /// Request 10186 to create a payment order for a commodity, carrying the role, the client IP
    /// and the channel, with the commodity id first.
    /// </summary>
    public class ReqCreatePayOrderMessage : CustomMessage
    {
        public string CommodityId;
        public UInt64 RoleId;
        public string ClientIp;
        public string Channel;

        public ReqCreatePayOrderMessage()
        {
        }

        public override ushort getId()
        {
            return 10186;
        }

        public override bool read(IBuffer buffer)
        {
            CommodityId = buffer.ReadString();
            RoleId = buffer.ReadUInt64();
            ClientIp = buffer.ReadString();
            Channel = buffer.ReadString();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteString(CommodityId);
            buffer.WriteUInt64(RoleId);
            buffer.WriteString(ClientIp);
            buffer.WriteString(Channel);

            return true;
        }
    }

    /// <summary>
    /// Reply 10187 describing the created order: error fields, order identifiers, a pay URL, prices
    /// in cents, and a trailing group of six strings.
    /// </summary>
    public class AckCreatePayOrderMessage : CustomMessage
    {
        public int error;
        public string errMessage;
        public UInt64 RoleId;
        public string Channel;
        public string commodityId;
        public int gameId;
        public string gameBillNo;
        public string tradeNo;
        public string payUrl;
        /// <summary>
        /// Integer amounts in cents, so a value of 600 stands for 6.00 in the currency's main unit.
        /// </summary>
        public int realPriceCent;
        public int originPriceCent;
        public string commodityName;
        public string commodityDesc;
        /*微信返回数据*/
        public string appid;
        public string mchid;
        public string prepayid;
        public string noncestr;
        /// <summary>
        /// Travels as a string, not a number, like the other five strings in this group.
        /// </summary>
        public string timestamp;
        public string sign;
        public AckCreatePayOrderMessage()
        {
        }

        public override ushort getId()
        {
            return 10187;
        }

        /// <summary>
        /// Nineteen fields in all; the integers gameId, realPriceCent and originPriceCent sit
        /// between strings, so a read of the wrong type or in the wrong place here misaligns every
        /// field after it.
        /// </summary>
        public override bool read(IBuffer buffer)
        {
            error = buffer.ReadInt();
            errMessage = buffer.ReadString();
            RoleId = buffer.ReadUInt64();
            Channel = buffer.ReadString();
            commodityId = buffer.ReadString();
            gameId = buffer.ReadInt();
            gameBillNo = buffer.ReadString();
            tradeNo = buffer.ReadString();
            payUrl = buffer.ReadString();
            realPriceCent = buffer.ReadInt();
            originPriceCent = buffer.ReadInt();
            commodityName = buffer.ReadString();
            commodityDesc = buffer.ReadString();
            appid = buffer.ReadString();
            mchid = buffer.ReadString();
            prepayid = buffer.ReadString();
            noncestr = buffer.ReadString();
            timestamp = buffer.ReadString();
            sign = buffer.ReadString();
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt(error);
            buffer.WriteString(errMessage);
            buffer.WriteUInt64(RoleId);
            buffer.WriteString(Channel);
            buffer.WriteString(commodityId);
            buffer.WriteInt(gameId);
            buffer.WriteString(gameBillNo);
            buffer.WriteString(tradeNo);
            buffer.WriteString(payUrl);
            buffer.WriteInt(realPriceCent);
            buffer.WriteInt(originPriceCent);
            buffer.WriteString(commodityName);
            buffer.WriteString(commodityDesc);
            buffer.WriteString(appid);
            buffer.WriteString(mchid);
            buffer.WriteString(prepayid);
            buffer.WriteString(noncestr);
            buffer.WriteString(timestamp);
            buffer.WriteString(sign);
            return true;
        }
    }

    /// <summary>
    /// Final payment result 10189 naming the order by gameBillNo and tradeNo, with the paid amount
    /// in cents and an integer trade status.
    /// </summary>
    public class NotifyResultOfPayMessage : CustomMessage
    {
        public int error;
        public string errMessage;
        public string gameBillNo;
        public string tradeNo;
        public int amountCent;
        public string commodityId;
        public int tradeStatus;

        public NotifyResultOfPayMessage()
        {
        }

        public override ushort getId()
        {
            return 10189;
        }

        public override bool read(IBuffer buffer)
        {
            error = buffer.ReadInt();
            errMessage = buffer.ReadString();
            gameBillNo = buffer.ReadString();
            tradeNo = buffer.ReadString();
            amountCent = buffer.ReadInt();
            commodityId = buffer.ReadString();
            tradeStatus = buffer.ReadInt();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt(error);
            buffer.WriteString(errMessage);
            buffer.WriteString(gameBillNo);
            buffer.WriteString(tradeNo);
            buffer.WriteInt(amountCent);
            buffer.WriteString(commodityId);
            buffer.WriteInt(tradeStatus);

            return true;
        }
    }
    /// <summary>
    /// Battle end request 10034; it uses the creation request's fields and order without the
    /// settings blob.
    /// </summary>
    public class ReqEndBattleMessage : CustomMessage
    {
        public const ushort OpCode = 10034;
        public long WorkNum;
        public string AT = "";
        public UInt64 RoleId;

        public ReqEndBattleMessage()
        {
        }

        public override ushort getId()
        {
            return OpCode;
        }

        public override bool read(IBuffer buffer)
        {
            WorkNum = buffer.ReadInt64();
            AT = buffer.ReadString();
            RoleId = buffer.ReadUInt64();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt64(WorkNum);
            buffer.WriteString(AT);
            buffer.WriteUInt64(RoleId);

            return true;
        }
    }

    /// <summary>
    /// Reply 10035; it follows the layout of AckCreateBattleMessage without TempRoomNum.
    /// </summary>
    public class AckEndBattleMessage : CustomMessage
    {
        public long WorkNum;
        public string AT = "";
        public UInt64 RoleId;
        public int Err;
        public string PromptKey;
        public AckEndBattleMessage()
        {
        }

        public override ushort getId()
        {
            return 10035;
        }

        public override bool read(IBuffer buffer)
        {
            WorkNum = buffer.ReadInt64();
            AT = buffer.ReadString();
            RoleId = buffer.ReadUInt64();
            Err = buffer.ReadInt();
            PromptKey = buffer.ReadString();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt64(WorkNum);
            buffer.WriteString(AT);
            buffer.WriteUInt64(RoleId);
            buffer.WriteInt(Err);
            buffer.WriteString(PromptKey);

            return true;
        }
    }
    /// <summary>
    /// Exchange request 10160: the role, an AffairId, the target goods id and an opaque order blob.
    /// </summary>
    public class ReqExchangeMessage : CustomMessage
    {
        public UInt64 RoleId;
        public long AffairId;
        public string TargetGoodsId;
        public byte[] OrderInfo;

        public ReqExchangeMessage()
        {
        }

        public override ushort getId()
        {
            return 10160;
        }

        public override bool read(IBuffer buffer)
        {
            RoleId = buffer.ReadUInt64();
            AffairId = buffer.ReadInt64();
            TargetGoodsId = buffer.ReadString();
            OrderInfo = buffer.ReadBinary();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteUInt64(RoleId);
            buffer.WriteInt64(AffairId);
            buffer.WriteString(TargetGoodsId);
            buffer.WriteBinary(OrderInfo);

            return true;
        }
    }
    /// <summary>
    /// Reply 10161 to an exchange. Besides echoing AffairId, the goods id and the order blob, it
    /// carries a delivery flag, an order number, a goods name, error fields and a five-slot Spend
    /// array.
    /// </summary>
    public class AckExchangeMessage : CustomMessage
    {
        public long AffairId;
        public string TargetGoodsId;
        public byte[] OrderInfo;
        public bool HasDelivered;
        public UInt64 OrderNum;
        public string GoodsName;
        public int Error;
        public string ErrTextKey;
        /// <summary>
        /// Fixed at five slots: read refuses a larger count, and write sends however many the array
        /// holds.
        /// </summary>
        public long[] Spend = new long[5];
        public AckExchangeMessage()
        {
        }

        public override ushort getId()
        {
            return 10161;
        }

        public override bool read(IBuffer buffer)
        {
            AffairId = buffer.ReadInt64();
            // The count is a signed short read right after AffairId. Above five, read returns
            // false with only AffairId and the count read; zero or a negative value reads no
            // values. For example, a count of 3 fills Spend[0] through Spend[2], while Spend[3]
            // and Spend[4] keep what they held before.
            var c = buffer.ReadShort();
            if (c > Spend.Length)
            {
                return false;
            }
            for (var i = 0; i < c; i++)
            {
                Spend[i] = buffer.ReadInt64();
            }
            TargetGoodsId = buffer.ReadString();
            OrderInfo = buffer.ReadBinary();
            HasDelivered = buffer.ReadBool();
            OrderNum = buffer.ReadUInt64();
            GoodsName = buffer.ReadString();
            Error = buffer.ReadInt();
            ErrTextKey = buffer.ReadString();
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt64(AffairId);

            // Writes Spend.Length as the count, which is 5 unless the public array has been
            // replaced, followed by every element, so a reader with the same five-slot limit
            // accepts it.
            buffer.WriteShort((short)Spend.Length);
            for (var i = 0; i < Spend.Length; i++)
            {
                buffer.WriteInt64(Spend[i]);
            }

            buffer.WriteString(TargetGoodsId);
            buffer.WriteBinary(OrderInfo);
            buffer.WriteBool(HasDelivered);
            buffer.WriteUInt64(OrderNum);
            buffer.WriteString(GoodsName);
            buffer.WriteInt(Error);
            buffer.WriteString(ErrTextKey);
            return true;
        }
    }
    /// <summary>
    /// Lookup request 10150 for a role, with AffairId and AT placed before the role id.
    /// </summary>
    public class ReqFindRoleInNodeMessage : CustomMessage
    {
        public const ushort OpCode = 10150;
        public long AffairId;
        public string AT = "";
        public UInt64 RoleId;

        public ReqFindRoleInNodeMessage()
        {
        }

        public override ushort getId()
        {
            return OpCode;
        }

        public override bool read(IBuffer buffer)
        {
            AffairId = buffer.ReadInt64();
            AT = buffer.ReadString();
            RoleId = buffer.ReadUInt64();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt64(AffairId);
            buffer.WriteString(AT);
            buffer.WriteUInt64(RoleId);

            return true;
        }
    }

    /// <summary>
    /// Reply 10151 that echoes AffairId, AT and RoleId and adds the FindIt flag last.
    /// </summary>
    public class AckFindRoleInNodeMessage : CustomMessage
    {
        public long AffairId;
        public string AT = "";
        public UInt64 RoleId;
        public bool FindIt;
        public AckFindRoleInNodeMessage()
        {
        }

        public override ushort getId()
        {
            return 10151;
        }

        public override bool read(IBuffer buffer)
        {
            AffairId = buffer.ReadInt64();
            AT = buffer.ReadString();
            RoleId = buffer.ReadUInt64();
            FindIt = buffer.ReadBool();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt64(AffairId);
            buffer.WriteString(AT);
            buffer.WriteUInt64(RoleId);
            buffer.WriteBool(FindIt);

            return true;
        }
    }
    /// <summary>
    /// Request 10110 carrying a role id followed by two Int64 amounts, gold before coupon.
    /// </summary>
    public class ReqGetIncomePointMessage : CustomMessage
    {
        public UInt64 RoleId;
        public long ReqGoldIP;
        public long ReqCouponIP;

        public ReqGetIncomePointMessage()
        {
        }

        public override ushort getId()
        {
            return 10110;
        }

        public override bool read(IBuffer buffer)
        {
            RoleId = buffer.ReadUInt64();
            ReqGoldIP = buffer.ReadInt64();
            ReqCouponIP = buffer.ReadInt64();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteUInt64(RoleId);
            buffer.WriteInt64(ReqGoldIP);
            buffer.WriteInt64(ReqCouponIP);

            return true;
        }
    }
    /// <summary>
    /// Reply 10111: the role, the two amounts, then PPS as a 32-bit int followed by the 64-bit PPW
    /// and PPG. PPS is the only 32-bit field, so its read and write widths must stay matched.
    /// </summary>
    public class AckGetIncomePointMessage : CustomMessage
    {
        public UInt64 RoleId;
        public long GoldIP;
        public long CouponIP;
        public int PPS;
        public long PPW;
        public long PPG;
        public AckGetIncomePointMessage()
        {
        }

        public override ushort getId()
        {
            return 10111;
        }

        public override bool read(IBuffer buffer)
        {
            RoleId = buffer.ReadUInt64();
            GoldIP = buffer.ReadInt64();
            CouponIP = buffer.ReadInt64();
            PPS = buffer.ReadInt();
            PPW = buffer.ReadInt64();
            PPG = buffer.ReadInt64();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteUInt64(RoleId);
            buffer.WriteInt64(GoldIP);
            buffer.WriteInt64(CouponIP);
            buffer.WriteInt(PPS);
            buffer.WriteInt64(PPW);
            buffer.WriteInt64(PPG);

            return true;
        }
    }
    /// <summary>
    /// Request 10220 to take an item from mail, with OrderId sent before RoleId.
    /// </summary>
    public class ReqGetItemInMailMessage : CustomMessage
    {
        public UInt64 OrderId;
        public UInt64 RoleId;

        public ReqGetItemInMailMessage()
        {
        }

        public override ushort getId()
        {
            return 10220;
        }

        /// <summary>
        /// Both fields are UInt64, so reversing their order on one side would not fail; it would
        /// silently exchange the order id and the role id.
        /// </summary>
        public override bool read(IBuffer buffer)
        {
            OrderId = buffer.ReadUInt64();
            RoleId = buffer.ReadUInt64();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteUInt64(OrderId);
            buffer.WriteUInt64(RoleId);

            return true;
        }
    }

    /// <summary>
    /// Reply 10221 echoing both ids, then the error code, the error text key and GotItemStr.
    /// </summary>
    public class AckGetItemInMailMessage : CustomMessage
    {
        public UInt64 OrderId;
        public UInt64 RoleId;
        public int Error;
        public string ErrTextKey;
        public string GotItemStr;
        public AckGetItemInMailMessage()
        {
        }

        public override ushort getId()
        {
            return 10221;
        }

        public override bool read(IBuffer buffer)
        {
            OrderId = buffer.ReadUInt64();
            RoleId = buffer.ReadUInt64();
            Error = buffer.ReadInt();
            ErrTextKey = buffer.ReadString();
            GotItemStr = buffer.ReadString();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteUInt64(OrderId);
            buffer.WriteUInt64(RoleId);
            buffer.WriteInt(Error);
            buffer.WriteString(ErrTextKey);
            buffer.WriteString(GotItemStr);

            return true;
        }
    }

    /// <summary>
    /// Request 10164 holding only a role id.
    /// </summary>
    public class ReqGetSignInDailyBonusListMessage : CustomMessage
    {
        public UInt64 RoleId;

        public ReqGetSignInDailyBonusListMessage()
        {
        }

        public override ushort getId()
        {
            return 10164;
        }

        public override bool read(IBuffer buffer)
        {
            RoleId = buffer.ReadUInt64();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteUInt64(RoleId);

            return true;
        }
    }

    /// <summary>
    /// Reply 10165: error fields followed by a counted array of up to five Int64 bonuses.
    /// </summary>
    public class AckGetSignInDailyBonusListMessage : CustomMessage
    {
        public int Error;
        public string ErrTextKey;
        public long[] Bonus = new long[5];
        public AckGetSignInDailyBonusListMessage()
        {
        }

        public override ushort getId()
        {
            return 10165;
        }

        public override bool read(IBuffer buffer)
        {
            Error = buffer.ReadInt();
            ErrTextKey = buffer.ReadString();
            // The count is unsigned, so there is no negative case. A count above five makes read
            // return false after Error and ErrTextKey are already set. For example, a count of 2
            // fills Bonus[0] and Bonus[1] and leaves Bonus[2] through Bonus[4] unchanged.
            ushort count = buffer.ReadUShort();
            if (count > Bonus.Length)
            {
                return false;
            }
            // i holds the count read above, and j walks from 0 up to it as the array index.
            for (ushort i = count, j = 0; j < i; j++)
            {
                Bonus[j] = buffer.ReadInt64();
            }

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt(Error);
            buffer.WriteString(ErrTextKey);
            // Always announces five and writes Bonus[0] through Bonus[4], whatever count was read;
            // this matches both the default array size and the limit in read.
            buffer.WriteUShort(5);
            for (ushort i = 0; i < 5; i++)
            {
                buffer.WriteInt64(Bonus[i]);
            }
 
            return true;
        }
    }

    /// <summary>
    /// Command request 10010 carrying an affair id, a command string, AT, a role id and a DesType
    /// sent as an int.
    /// </summary>
    public class ReqGMCmdMessage : CustomMessage
    {
        public long ReqAffairId;
        public string Cmd = "";
        public string AT = "";
        public ulong RoleId = 0;
        public Group DesType = default(Group);

        public ReqGMCmdMessage()
        {
        }

        public override ushort getId()
        {
            return 10010;
        }

        public override bool read(IBuffer buffer)
        {
            ReqAffairId = buffer.ReadInt64();
            Cmd = buffer.ReadString();
            AT = buffer.ReadString();
            RoleId = buffer.ReadUInt64();
            DesType = (Group)buffer.ReadInt();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt64(ReqAffairId);
            buffer.WriteString(Cmd);
            buffer.WriteString(AT);
            buffer.WriteUInt64(RoleId);
            buffer.WriteInt((int)DesType);

            return true;
        }
    }

    /// <summary>
    /// 服务器返回GM的处理结果
    /// </summary>
    public class AckGMCmdMessage : CustomMessage
    {
        /// <summary>
        /// These four fields repeat the request's ReqAffairId, Cmd, AT and RoleId ahead of the
        /// result code, the message and two opaque blobs; the identifier 10011 follows the
        /// request's 10010.
        /// </summary>
        public long ReqAffairId;
        public string Cmd = "";
        public string AT = "";
        public ulong RoleId = 0;
        public int Result = 0;
        public string ResultMsg = "";
        public byte[] DVData1;
        public byte[] DVData2;
        public AckGMCmdMessage()
        {
        }

        public override ushort getId()
        {
            return 10011;
        }

        public override bool read(IBuffer buffer)
        {
            ReqAffairId = buffer.ReadInt64();
            Cmd = buffer.ReadString();
            AT = buffer.ReadString();
            RoleId = buffer.ReadUInt64();
            Result = buffer.ReadInt();
            ResultMsg = buffer.ReadString();
            DVData1 = buffer.ReadBinary();
            DVData2 = buffer.ReadBinary();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt64(ReqAffairId);
            buffer.WriteString(Cmd);
            buffer.WriteString(AT);
            buffer.WriteUInt64(RoleId);
            buffer.WriteInt(Result);
            buffer.WriteString(ResultMsg);
            buffer.WriteBinary(DVData1);
            buffer.WriteBinary(DVData2);

            return true;
        }
    }
    /// <summary>
    /// Request 10144 for match data, naming a role and a MatchTreeId.
    /// </summary>
    public class ReqMatchDataMessage : CustomMessage
    {
        public UInt64 RoleId;
        public UInt64 MatchTreeId;

        public ReqMatchDataMessage()
        {
        }

        public override ushort getId()
        {
            return 10144;
        }

        /// <summary>
        /// Both ids are UInt64 and are told apart only by position, so read and write must keep
        /// RoleId first.
        /// </summary>
        public override bool read(IBuffer buffer)
        {
            RoleId = buffer.ReadUInt64();
            MatchTreeId = buffer.ReadUInt64();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteUInt64(RoleId);
            buffer.WriteUInt64(MatchTreeId);

            return true;
        }
    }
}
