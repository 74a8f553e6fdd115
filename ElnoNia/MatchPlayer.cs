/*
 * Defines network messages and one bean that each copy a fixed set of public fields to and from an
 * IBuffer. Every class except PlayerBriefBean derives from CustomMessage and pairs getId, which
 * returns a numeric id, with read and write. Read and write must visit the same fields in the same
 * order and with the same Read/Write widths, because nothing on the wire names a field: only
 * position decides which value lands where. Variable-length data goes out as a count followed by
 * that many elements, and reads that fill lists clear them first so an instance can be reused.
 * Many requests and replies come in pairs with consecutive ids, such as 10016 and 10017, and all
 * ids returned here are different from one another.
 */
using System;
using System.Collections.Generic;

using ElnoNia;

namespace ElnoNia
{
    /// <summary>
    /// Carries a RoleId and a list of binary blobs; on the wire the blob count comes right after
    /// RoleId so read knows how many ReadBinary calls to make.
    /// </summary>
    public class AckMatchDataMessage : CustomMessage
    {
        
        public ulong        RoleId;
        /// <summary>
        /// Initialized here so read can call Clear and write can read Count without a null check;
        /// setting the field to null would make both methods throw.
        /// </summary>
        public List<byte[]> DataList = new List<byte[]>();
        
        public AckMatchDataMessage()
        {
            
        }
        
        public override ushort getId()
        {
            // Fixed id for this layout; the other messages here each return a different literal or
            // OpCode constant.
            return 10145;
        }

        public override bool read(IBuffer buffer)
        {
            RoleId      = buffer.ReadUInt64();
            // Cleared before filling so a reused instance does not keep blobs from an earlier
            // read; a count of zero or below skips the loop and leaves the list empty.
            DataList.Clear();
            int count   = buffer.ReadInt();
            for(int i = 0; i < count; ++i)
            {
                DataList.Add(buffer.ReadBinary());
            }

            // Returns true unconditionally; no count or value is checked in this method.
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteUInt64(RoleId);
            // The count is written with WriteInt to match ReadInt in read; changing its width on
            // one side only would shift every blob that follows.
            buffer.WriteInt(DataList.Count);
            for(int i = 0; i < DataList.Count; ++i)
            {
                buffer.WriteBinary(DataList[i]);
            }

            return true;
        }
    }

    /// <summary>
    /// The whole payload is one blob; read replaces the AnnounceDV array reference rather than
    /// filling an existing array.
    /// </summary>
    public class NotifyAnnounceMessage : CustomMessage
    {
        public byte[] AnnounceDV;
        
        public NotifyAnnounceMessage()
        {
            
        }

        public override ushort getId()
        {
            return 10172;
        }

        public override bool read(IBuffer buffer)
        {
            // Assigns a new array from the buffer, so any array the caller held before this read
            // is no longer referenced by the message.
            AnnounceDV = buffer.ReadBinary();
            
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteBinary(AnnounceDV);
            return true;
        }
    }

    /// <summary>
    /// A flat record of one change for a role: an enum cause, seven long amounts and a string, all
    /// sent in declaration order.
    /// </summary>
    public class NotifyChangeConsumeIncomeMessageToSS : CustomMessage
    {
        public ulong                RoleId;
        public EChangePropertyCause Cause;
        public long    GoldInc;
        public long    CouponInc;
        public long    AccPointInc;
        public long    BombInc;
        public long    Consume;
        public long    Income;
        public long    Multiple;
        public string  UnitCfgId;

        public NotifyChangeConsumeIncomeMessageToSS()
        {
            
        }

        public override ushort getId()
        {
            return 10113;
        }

        public override bool read(IBuffer buffer)
        {
            RoleId      = buffer.ReadUInt64();
            // The enum travels as a short, and write casts it back the same way, so only
            // EChangePropertyCause values that fit in a short keep their meaning.
            Cause       = (EChangePropertyCause)buffer.ReadShort();
            GoldInc     = buffer.ReadInt64();
            CouponInc   = buffer.ReadInt64();
            AccPointInc = buffer.ReadInt64();
            BombInc     = buffer.ReadInt64();
            Consume     = buffer.ReadInt64();
            Income      = buffer.ReadInt64();
            Multiple    = buffer.ReadInt64();
            // UnitCfgId is the only variable-length field and comes last, after the fixed-width
            // block, so the fixed fields sit at the same positions in every message.
            UnitCfgId   = buffer.ReadString();
            
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteUInt64(RoleId);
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
    /// Two blobs back to back with CfgDVData first; read and write must change together if their
    /// order ever changes, or each side would receive the other's data.
    /// </summary>
    public class NotifyExchangeShopCfgMessage : CustomMessage
    {
        public byte[]   CfgDVData;
        public byte[]   TitleDVData;
        public NotifyExchangeShopCfgMessage()
        {
            
        }

        public override ushort getId()
        {
            return 10168;
        }

        public override bool read(IBuffer buffer)
        {
            CfgDVData = buffer.ReadBinary();
            TitleDVData = buffer.ReadBinary();
            
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteBinary(CfgDVData);
            buffer.WriteBinary(TitleDVData);

            return true;
        }
    }

    /// <summary>
    /// A notification record that mixes a fixed five-slot bonus array with a counted list of
    /// strings; read tolerates any bonus count from the sender, while write always sends five.
    /// </summary>
    public class NotifyGameNotifyMessage : CustomMessage
    {
        public EGameNotifyType  NotifyType;
        public ulong            RoleId;
        public string           Nick;
        /// <summary>
        /// Fixed five-slot array; write sends exactly five values from it, and read fills at most
        /// these five slots.
        /// </summary>
        public long[]           Bonus = new long[5];
        public string           TextKey;
        public List<string>     VarListInText = new List<string>();

        public NotifyGameNotifyMessage()
        {
            
        }

        public override ushort getId()
        {
            return 10213;
        }

        public override bool read(IBuffer buffer)
        {
            NotifyType      = (EGameNotifyType)buffer.ReadShort();
            RoleId          = buffer.ReadUInt64();
            Nick            = buffer.ReadString();
            // The sender's bonus count arrives as a ushort and need not equal five.
            ushort num      = buffer.ReadUShort();
            for(ushort i = 0; i < num; ++i)
            {
                long bonus  = buffer.ReadInt64();
                // Values past the array are still read so the stream stays aligned for TextKey,
                // then dropped. Example: num 7 stores indices 0 to 4 and discards 5 and 6; num 3
                // overwrites 0 to 2 and leaves 3 and 4 with whatever they held before this read.
                if(i < Bonus.Length)
                {
                    Bonus[i] = bonus;
                }
            }
            TextKey         = buffer.ReadString();
            VarListInText.Clear();
            // This count is a short, unlike the ushort bonus count above; a value of zero or below
            // skips the loop and leaves the list empty after Clear.
            short textvarnum= buffer.ReadShort();
            for(short i = 0; i < textvarnum; ++i)
            {
                VarListInText.Add(buffer.ReadString());
            }
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteShort((short)NotifyType);
            buffer.WriteUInt64(RoleId);
            buffer.WriteString(Nick);
            // Always announces five bonuses, matching the length Bonus is created with, whatever
            // count was received in an earlier read.
            buffer.WriteUShort((ushort)5);
            for(ushort i = 0; i < 5; ++i)
            {
                buffer.WriteInt64(Bonus[i]);
            }
            buffer.WriteString(TextKey);
            // The count is cast to short, and the loop compares against the same cast value, so
            // the number of strings written equals the count written.
            buffer.WriteShort((short)VarListInText.Count);
            for(short i = 0; i < (short)(VarListInText.Count); ++i)
            {
                buffer.WriteString(VarListInText[i]);
            }
            return true;
        }
    }

    /// <summary>
    /// The payload is a single int; OpCode exposes the id as a constant so callers can match it
    /// without creating an instance.
    /// </summary>
    public class NotifyMakeUpInputMessage : CustomMessage
    {
        public const ushort OpCode = 10138;

        public int TailTick;
        
        public NotifyMakeUpInputMessage()
        {
            
        }

        public override ushort getId()
        {
            return OpCode;
        }

        public override bool read(IBuffer buffer)
        {
            // ReadInt matches the WriteInt in write; TailTick is the only field, so the message
            // body is just this one value.
            TailTick = buffer.ReadInt();
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt(TailTick);
            return true;
        }
    }

    /// <summary>
    /// Carries an int StateValue followed by a long ResidualMS; read and write keep this
    /// int-then-long order.
    /// </summary>
    public class NotifyPPSChangeMessage : CustomMessage
    {
        public int  StateValue;
        public long ResidualMS;
        public NotifyPPSChangeMessage()
        {
            
        }

        public override ushort getId()
        {
            return 10072;
        }

        public override bool read(IBuffer buffer)
        {
            StateValue = buffer.ReadInt();
            ResidualMS = buffer.ReadInt64();
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt(StateValue);
            buffer.WriteInt64(ResidualMS);
            return true;
        }
    }

    /// <summary>
    /// Two flags followed by a text; the bools come first on the wire and Text last.
    /// </summary>
    public class NotifyPreShutdownMessage : CustomMessage
    {
        public bool     ReqStopFire;
        public bool     ReqEndBattle;
        public string   Text;
        
        public NotifyPreShutdownMessage()
        {
            
        }

        public override ushort getId()
        {
            return 10058;
        }

        public override bool read(IBuffer buffer)
        {
            // The two flags are read in the same order write sends them, so swapping ReqStopFire
            // and ReqEndBattle on one side only would swap their meaning.
            ReqStopFire     = buffer.ReadBool();
            ReqEndBattle    = buffer.ReadBool();
            Text            = buffer.ReadString();
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteBool(ReqStopFire);
            buffer.WriteBool(ReqEndBattle);
            buffer.WriteString(Text);
            return true;
        }
    }

    /// <summary>
    /// Fixed-layout record mixing int and long fields; each field's Read/Write call matches its
    /// declared type, so changing a field's type means changing both methods together.
    /// </summary>
    public class NotifyPrivatePoolStateMessage : CustomMessage
    {
        public ulong RoleId;
        public int GoldPoolState;
        public long Water;
        public long Goal;
        public long LastGoal;
        public int DifficultPercent;
        public long StartWater;
        public NotifyPrivatePoolStateMessage()
        {
            
        }

        public override ushort getId()
        {
            return 10191;
        }

        public override bool read(IBuffer buffer)
        {
            // Seven fields are read with no count or length prefix, so the receiver depends
            // entirely on this exact sequence of widths.
            RoleId = buffer.ReadUInt64();
            GoldPoolState = buffer.ReadInt();
            Water = buffer.ReadInt64();
            Goal = buffer.ReadInt64();
            LastGoal = buffer.ReadInt64();
            // DifficultPercent is an int read between two longs; its position, not its name,
            // decides which bytes it receives.
            DifficultPercent = buffer.ReadInt();
            StartWater = buffer.ReadInt64();
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteUInt64(RoleId);
            buffer.WriteInt(GoldPoolState);
            buffer.WriteInt64(Water);
            buffer.WriteInt64(Goal);
            buffer.WriteInt64(LastGoal);
            buffer.WriteInt(DifficultPercent);
            buffer.WriteInt64(StartWater);
            return true;
        }
    }

    /// <summary>
    /// A counted list of strings followed by one blob.
    /// </summary>
    public class NotifyPropertyStatisticMessage : CustomMessage
    {
        public List<string> TextList = new List<string>();
        public byte[]       DV;

        public NotifyPropertyStatisticMessage()
        {
            
        }

        public override ushort getId()
        {
            return 10218;
        }

        public override bool read(IBuffer buffer)
        {
            // Cleared before filling so strings from an earlier read do not remain; a count of
            // zero or below leaves the list empty.
            TextList.Clear();
            int num = buffer.ReadInt();
            for(int i = 0; i < num; ++i)
            {
                TextList.Add(buffer.ReadString());
            }

            DV = buffer.ReadBinary();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            // The count is taken once so the value written and the loop bound always agree.
            int num = TextList.Count;
            buffer.WriteInt(num);
            for(int i = 0; i < num; ++i)
            {
                buffer.WriteString(TextList[i]);
            }
            // The blob follows the strings, so the receiver only finds it after reading exactly
            // num strings.
            buffer.WriteBinary(DV);

            return true;
        }
    }

    /// <summary>
    /// The payload is a single config blob, the same shape as NotifyAnnounceMessage but under its
    /// own id.
    /// </summary>
    public class NotifySignInDailyCfgMessage : CustomMessage
    {
        public byte[] CfgDVData;
        
        public NotifySignInDailyCfgMessage()
        {
            
        }

        public override ushort getId()
        {
            return 10167;
        }

        public override bool read(IBuffer buffer)
        {
            CfgDVData = buffer.ReadBinary();
            
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteBinary(CfgDVData);

            return true;
        }
    }

    /// <summary>
    /// Fixed-layout status record that puts RoleId third, after the room number and score.
    /// </summary>
    public class NotifySSBattleInfoMessage : CustomMessage
    {
        public const ushort OpCode = 10207;
        public int RRRoomNum;
        public long CurScore;
        public ulong RoleId;
        public EGameRoomStatus RRRoomState;
        public long ResidualRaceMS;

        public NotifySSBattleInfoMessage()
        {

        }

        public override ushort getId()
        {
            return OpCode;
        }

        public override bool read(IBuffer buffer)
        {
            RRRoomNum = buffer.ReadInt();
            CurScore = buffer.ReadInt64();
            RoleId = buffer.ReadUInt64();
            // Room state travels as a short and is cast back to EGameRoomStatus; write narrows it
            // with the matching cast.
            RRRoomState = (EGameRoomStatus)buffer.ReadShort();
            ResidualRaceMS = buffer.ReadInt64();
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt(RRRoomNum);
            buffer.WriteInt64(CurScore);
            buffer.WriteUInt64(RoleId);
            buffer.WriteShort((short)RRRoomState);
            buffer.WriteInt64(ResidualRaceMS);
            return true;
        }
    }

    /// <summary>
    /// 奖励赛局结果通知
    /// </summary>
    public class NotifyBattleResultMessage : CustomMessage
    {
        /// <summary>
        /// Room result with two parallel lists whose length is carried once, in TrackCount, rather
        /// than taken from either list.
        /// </summary>
        public const ushort OpCode = 10209;
        public int RRRoomNum;
        public ulong BattleRecordId;
        public EGameRoomStatus RRRoomState;
        public long ResidualRaceMS;
        /// <summary>
        /// Shared length for RoleIdList and ScoreList; write indexes both lists from 0 up to
        /// TrackCount, so each must hold at least that many entries before write is called.
        /// </summary>
        public short TrackCount;
        public List<ulong> RoleIdList = new List<ulong>();
        public List<long> ScoreList = new List<long>();

        public NotifyBattleResultMessage()
        {

        }

        public override ushort getId()
        {
            return OpCode;
        }

        public override bool read(IBuffer buffer)
        {
            RRRoomNum = buffer.ReadInt();
            BattleRecordId = buffer.ReadUInt64();
            RRRoomState = (EGameRoomStatus)buffer.ReadShort();
            ResidualRaceMS = buffer.ReadInt64();
            TrackCount = buffer.ReadShort();
            RoleIdList.Clear();
            // All role ids are read first, then all scores, matching the two separate loops in
            // write; a TrackCount of zero or below leaves both lists empty.
            for (short i = 0; i < TrackCount; ++i)
                RoleIdList.Add(buffer.ReadUInt64());
            ScoreList.Clear();
            for (short i = 0; i < TrackCount; ++i)
                ScoreList.Add(buffer.ReadInt64());
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt(RRRoomNum);
            buffer.WriteUInt64(BattleRecordId);
            buffer.WriteShort((short)RRRoomState);
            buffer.WriteInt64(ResidualRaceMS);
            // TrackCount, not either list's Count, decides how many entries follow, and list
            // entries past it are not sent. Example: TrackCount 2 with three ids sends ids 0 and
            // 1, then scores 0 and 1.
            buffer.WriteShort(TrackCount);
            for (short i = 0; i < TrackCount; ++i)
                buffer.WriteUInt64(RoleIdList[i]);
            for (short i = 0; i < TrackCount; ++i)
                buffer.WriteInt64(ScoreList[i]);
            return true;
        }
    }

    /// <summary>
    /// Starts with an error code and message, then the room id and ClientAfid, then a nested
    /// BattleStartBean, then a counted list of role ids.
    /// </summary>
    public class NotifyInitGameSceneMessage : CustomMessage
    {
        /// <summary>
        /// Err and ErrMsg start at 0 and an empty string, so an instance written before being
        /// filled still sends defined values for them.
        /// </summary>
        public int  Err     = 0;
        public string  ErrMsg = "";
        public uint RoomId;
        public long ClientAfid;
        /// <summary>
        /// Created up front because read and write call into it directly; the bean's own layout is
        /// embedded mid-stream, so any change to it moves where RoleList begins.
        /// </summary>
        public BattleStartBean StartBean = new BattleStartBean();
        public List<ulong> RoleList = new List<ulong>();

        public NotifyInitGameSceneMessage()
        {
            
        }

        public override ushort getId()
        {
            return 10061;
        }

        public override bool read(IBuffer buffer)
        {
            Err         = buffer.ReadInt();
            ErrMsg      = buffer.ReadString();
            RoomId      = buffer.ReadUint();
            ClientAfid  = buffer.ReadInt64();
            // Hands the same buffer to the bean, which consumes its own fields before the role
            // count is read here.
            StartBean.read(buffer);
            RoleList.Clear();
            // After the Clear above, a count of zero or below leaves RoleList empty.
            int num     = buffer.ReadInt();
            for(int i = 0; i < num; ++i)
            {
                RoleList.Add(buffer.ReadUInt64());
            }
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt(Err);
            buffer.WriteString(ErrMsg);
            buffer.WriteUint(RoomId);
            buffer.WriteInt64(ClientAfid);
            StartBean.write(buffer);
            // The role count is written from RoleList.Count, so unlike NotifyBattleResultMessage
            // the list itself decides how many ids are sent.
            buffer.WriteInt(RoleList.Count);
            for(int i = 0; i < RoleList.Count; ++i)
            {
                buffer.WriteUInt64(RoleList[i]);
            }
            return true;
        }
    }

    /// <summary>
    /// Request carrying WorkNum, begin and end times as strings, AT, then RoleId; AT defaults to an
    /// empty string.
    /// </summary>
    public class ReqGetOrderFormMessage : CustomMessage
    {
        public const ushort OpCode   = 10180;
        public long     WorkNum;
        public string   BeginTime;
        public string   EndTime;
        public string   AT           = "";
        public ulong    RoleId;

        public ReqGetOrderFormMessage()
        {
            
        }

        public override ushort getId()
        {
            return OpCode;
        }

        public override bool read(IBuffer buffer)
        {
            WorkNum     = buffer.ReadInt64();
            // Times are read as plain strings; no parsing or range check happens here.
            BeginTime   = buffer.ReadString();
            EndTime     = buffer.ReadString();
            AT          = buffer.ReadString();
            RoleId      = buffer.ReadUInt64();
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt64(WorkNum);
            buffer.WriteString(BeginTime);
            buffer.WriteString(EndTime);
            buffer.WriteString(AT);
            buffer.WriteUInt64(RoleId);
            return true;
        }
    }

    /// <summary>
    /// Reply with the id one above ReqGetOrderFormMessage; it carries WorkNum and RoleId like the
    /// request and puts the result in one blob, TableData.
    /// </summary>
    public class AckGetOrderFormMessage : CustomMessage
    {
        public const ushort OpCode  = 10181;
        public long WorkNum;
        public ulong RoleId;
        public byte[] TableData;

        public AckGetOrderFormMessage()
        {
            
        }

        public override ushort getId()
        {
            return OpCode;
        }

        public override bool read(IBuffer buffer)
        {
            WorkNum     = buffer.ReadInt64();
            RoleId      = buffer.ReadUInt64();
            TableData   = buffer.ReadBinary();
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt64(WorkNum);
            buffer.WriteUInt64(RoleId);
            buffer.WriteBinary(TableData);
            return true;
        }
    }

    /// <summary>
    /// Sends only a TableData blob, with no WorkNum or RoleId.
    /// </summary>
    public class NotifySyncOrderFormMessage : CustomMessage
    {
        public const ushort OpCode  = 10182;
        public byte[] TableData;

        public NotifySyncOrderFormMessage()
        {
            
        }

        public override ushort getId()
        {
            return OpCode;
        }

        public override bool read(IBuffer buffer)
        {
            TableData   = buffer.ReadBinary();
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteBinary(TableData);
            return true;
        }
    }

/// <summary>
/// Derives from Bean rather than CustomMessage, so it has read and write but no getId of its own.
/// </summary>
public class PlayerBriefBean : Bean
    {
        public ulong  RoleId;
        public string AT;
        public ushort GateNodeId;
        /// <summary>
        /// Explicitly null until read assigns it a fresh array from the buffer.
        /// </summary>
        public byte[] AvatarData = null;
        
        public PlayerBriefBean()
        {
            
        }

        public override bool read(IBuffer buffer)
        {
            RoleId      = buffer.ReadUInt64();
            AT          = buffer.ReadString();
            // GateNodeId is a ushort but travels through ReadShort and WriteShort; the casts keep
            // the bit pattern, so in the default unchecked context 40000 is written as -25536 and
            // read back as 40000.
            GateNodeId  = (ushort)buffer.ReadShort();
            AvatarData  = buffer.ReadBinary();
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteUInt64(RoleId);
            buffer.WriteString(AT);
            buffer.WriteShort((short)GateNodeId);
            buffer.WriteBinary(AvatarData);
            return true;
        }
    }

    /// <summary>
    /// Match request: WorkNum, a start flag, Medal, AT, RoleId and an avatar blob, sent in that
    /// order.
    /// </summary>
    public class ReqQuickMatchMessage : CustomMessage
    {
        public const ushort OpCode = 10016;

        public long WorkNum;
        public bool ReqStart;
        public int Medal;
        public string AT            = "";
        public ulong RoleId;
        public byte[] AvatarData;
        
        public ReqQuickMatchMessage()
        {
            
        }

        public override ushort getId()
        {
            return OpCode;
        }

        public override bool read(IBuffer buffer)
        { 
            WorkNum     = buffer.ReadInt64();
            ReqStart    = buffer.ReadBool();
            Medal       = buffer.ReadInt();
            AT          = buffer.ReadString();
            RoleId      = buffer.ReadUInt64();
            // The avatar blob comes last, after all fixed-width and string fields.
            AvatarData  = buffer.ReadBinary();
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt64(WorkNum);
            buffer.WriteBool(ReqStart);
            buffer.WriteInt(Medal);
            buffer.WriteString(AT);
            buffer.WriteUInt64(RoleId);
            buffer.WriteBinary(AvatarData);
            return true;
        }
    }
    
    /// <summary>
    /// Reply with id 10017, one above the request's 10016.
    /// </summary>
    public class AckQuickMatchMessage : CustomMessage
    {
        public ulong RoleId;
        public long WorkNum;
        public bool ReqStart;
        public int  Err;
        public string AT       = "";

        public AckQuickMatchMessage()
        {
            
        }

        public override ushort getId()
        {
            return 10017;
        }

        public override bool read(IBuffer buffer)
        {
            // AT leads the wire layout here although it is declared last; only the order inside
            // read and write matters, and here the two agree.
            AT          = buffer.ReadString();
            RoleId      = buffer.ReadUInt64();
            WorkNum     = buffer.ReadInt64();
            ReqStart    = buffer.ReadBool();
            Err         = buffer.ReadInt();
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteString(AT);
            buffer.WriteUInt64(RoleId);
            buffer.WriteInt64(WorkNum);
            buffer.WriteBool(ReqStart);
            buffer.WriteInt(Err);
            return true;
        }
    }

    /// <summary>
    /// The only field is AT; its empty-string default means write has a value to send even if AT
    /// was never set.
    /// </summary>
    public class QuickMatchHeartbeatMessage : CustomMessage
    {
        public string AT = "";

        public QuickMatchHeartbeatMessage()
        {
            
        }

        public override ushort getId()
        {
            return 10133;
        }

        public override bool read(IBuffer buffer)
        {
            AT = buffer.ReadString();
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteString(AT);
            return true;
        }
    }

    /// <summary>
    /// The payload is only a RoleId.
    /// </summary>
    public class ReqLotteryDrawMessage : CustomMessage
    {
        public ulong RoleId;
        
        public ReqLotteryDrawMessage()
        {
            
        }

        public override ushort getId()
        {
            return 10158;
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
    /// Reply carrying an error code then a text key string; no RoleId is included.
    /// </summary>
    public class AckLotteryDrawMessage : CustomMessage
    {
        public int      Error;
        public string   ErrTextKey;
        
        public AckLotteryDrawMessage()
        {
            
        }

        public override ushort getId()
        {
            return 10159;
        }

        public override bool read(IBuffer buffer)
        {
            Error       = buffer.ReadInt();
            ErrTextKey  = buffer.ReadString();
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt(Error);
            buffer.WriteString(ErrTextKey);
            return true;
        }
    }

    /// <summary>
    /// 创建奖励赛局
    /// </summary>
    public class ReqCreateRewardRaceMessage : CustomMessage
    {
        /// <summary>
        /// Request for a new reward race: its settings, a short-counted list of reward strings, and
        /// RoleId last.
        /// </summary>
        public const ushort OpCode = 10194;
        public long WorkNum;
        public string RewardType;
        public int  PlayerCount;
        public long MaxRaceMS;
        public long BetMultiple;
        public long TargetScore;
        public List<string> RewardList = new List<string>();
        public ulong RoleId;

        public ReqCreateRewardRaceMessage()
        {

        }

        public override ushort getId()
        {
            return OpCode;
        }

        public override bool read(IBuffer buffer)
        {
            WorkNum = buffer.ReadInt64();
            RewardType = buffer.ReadString();
            PlayerCount = buffer.ReadInt();
            MaxRaceMS = buffer.ReadInt64();
            BetMultiple = buffer.ReadInt64();
            TargetScore = buffer.ReadInt64();
            // Cleared before filling so rewards from an earlier read are not kept.
            RewardList.Clear();
            // The reward count is a short; write casts RewardList.Count the same way, and a value
            // of zero or below reads no rewards.
            short num = buffer.ReadShort();
            for (short i = 0; i < num; ++i)
            {
                string Reward = buffer.ReadString();
                RewardList.Add(Reward);
            }
            // RoleId follows the list, so the count must match the strings actually sent or RoleId
            // would be read from the wrong position.
            RoleId = buffer.ReadUInt64();
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt64(WorkNum);
            buffer.WriteString(RewardType);
            buffer.WriteInt(PlayerCount);
            buffer.WriteInt64(MaxRaceMS);
            buffer.WriteInt64(BetMultiple);
            buffer.WriteInt64(TargetScore);
            buffer.WriteShort((short)RewardList.Count);
            for (int i = 0; i < RewardList.Count; ++i)
            {
                buffer.WriteString(RewardList[i]);
            }
            buffer.WriteUInt64(RoleId);
            return true;
        }
    }
    
    /// <summary>
    /// Reply with the id one above the create request; carries error info, the room number, the
    /// room status as a blob, and two trailing strings.
    /// </summary>
    public class AckCreateRewardRaceMessage : CustomMessage
    {
        public const ushort OpCode = 10195;
        public long WorkNum;
        public ulong RoleId;
        public int Err;
        public string ErrMsg = "";
        public int RRRoomNum;
        public byte[] RRRoomStatus;
        public string TextKey;
        public string ParamList;

        public AckCreateRewardRaceMessage()
        {

        }

        public override ushort getId()
        {
            return OpCode;
        }

        public override bool read(IBuffer buffer)
        {
            WorkNum         = buffer.ReadInt64();
            RoleId          = buffer.ReadUInt64();
            Err             = buffer.ReadInt();
            ErrMsg          = buffer.ReadString();
            RRRoomNum       = buffer.ReadInt();
            // The room status is kept as raw bytes; this class does not interpret it.
            RRRoomStatus    = buffer.ReadBinary();
            TextKey         = buffer.ReadString();
            ParamList       = buffer.ReadString();
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt64(WorkNum);
            buffer.WriteUInt64(RoleId);
            buffer.WriteInt(Err);
            buffer.WriteString(ErrMsg);
            buffer.WriteInt(RRRoomNum);
            buffer.WriteBinary(RRRoomStatus);
            buffer.WriteString(TextKey);
            buffer.WriteString(ParamList);
            return true;
        }
    }

    /// <summary>
    /// Join request naming a room by RoomNum, between WorkNum and RoleId.
    /// </summary>
    public class ReqJoinRewardRaceMessage : CustomMessage
    {
        public const ushort OpCode = 10196;
        public long WorkNum;
        public int  RoomNum;
        public ulong RoleId;
        
        public ReqJoinRewardRaceMessage()
        {

        }

        public override ushort getId()
        {
            return OpCode;
        }

        public override bool read(IBuffer buffer)
        {
            WorkNum     = buffer.ReadInt64();
            RoomNum     = buffer.ReadInt();
            RoleId      = buffer.ReadUInt64();
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt64(WorkNum);
            buffer.WriteInt(RoomNum);
            buffer.WriteUInt64(RoleId);
            return true;
        }
    }

    /// <summary>
    /// Similar to AckCreateRewardRaceMessage, but the room number sits between WorkNum and RoleId
    /// instead of after ErrMsg.
    /// </summary>
    public class AckJoinRewardRaceMessage : CustomMessage
    {
        public const ushort OpCode = 10197;
        public long WorkNum;
        public int  RoomNum;
        public ulong RoleId;
        public int Err;
        public string ErrMsg = "";
        public byte[] RRRoomStatus;
        public string   TextKey;
        public string   ParamList;

        public AckJoinRewardRaceMessage()
        {

        }

        public override ushort getId()
        {
            return OpCode;
        }

        public override bool read(IBuffer buffer)
        {
            WorkNum         = buffer.ReadInt64();
            RoomNum         = buffer.ReadInt();
            RoleId          = buffer.ReadUInt64();
            Err             = buffer.ReadInt();
            ErrMsg          = buffer.ReadString();
            RRRoomStatus    = buffer.ReadBinary();
            TextKey         = buffer.ReadString();
            ParamList       = buffer.ReadString();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt64(WorkNum);
            buffer.WriteInt(RoomNum);
            buffer.WriteUInt64(RoleId);
            buffer.WriteInt(Err);
            buffer.WriteString(ErrMsg);
            buffer.WriteBinary(RRRoomStatus);
            buffer.WriteString(TextKey);
            buffer.WriteString(ParamList);
            return true;
        }
    }

    /// <summary>
    /// 通知SS奖励赛局状态变化
    /// </summary>
    public class NotifyRewardRaceRoomeStateMessage : CustomMessage
    {
        /// <summary>
        /// Pushes a room number, its state and the room status blob.
        /// </summary>
        public const ushort OpCode = 10199;
        public int RRRoomNum;
        public EGameRoomStatus State;
        public byte[] RRRoomStatus;

        public NotifyRewardRaceRoomeStateMessage()
        {

        }

        public override ushort getId()
        {
            return OpCode;
        }

        public override bool read(IBuffer buffer)
        {
            RRRoomNum       = buffer.ReadInt();
            // State is read with ReadInt, narrowed to short and then cast to the enum, while write
            // widens the short back to int; the field uses an int slot on the wire, unlike the
            // short used for EGameRoomStatus elsewhere, and only values fitting in a short keep
            // their meaning.
            State           = (EGameRoomStatus)(short)buffer.ReadInt();
            RRRoomStatus    = buffer.ReadBinary();
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt(RRRoomNum);
            buffer.WriteInt((int)(short)State);
            buffer.WriteBinary(RRRoomStatus);
            return true;
        }
    }

    /// <summary>
    /// 奖励赛局：请求报名操作
    /// </summary>
    public class ReqRewardRaceRegOpMessage : CustomMessage
    {
        /// <summary>
        /// Role, room number and operation; Op travels as a short.
        /// </summary>
        public const ushort OpCode = 10204;
        public ulong                     RoleId;
        public int                       RoomNum;
        public ERewardRaceRegOp Op;

        public ReqRewardRaceRegOpMessage()
        {

        }

        public override ushort getId()
        {
            return OpCode;
        }

        public override bool read(IBuffer buffer)
        {
            RoleId      = buffer.ReadUInt64();
            RoomNum     = buffer.ReadInt();
            Op          = (ERewardRaceRegOp)(short)buffer.ReadShort();
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteUInt64(RoleId);
            buffer.WriteInt(RoomNum);
            buffer.WriteShort((short)Op);
            return true;
        }
    }

    /// <summary>
    /// 本服对奖励赛局报名的请求的回应
    /// </summary>
    public class AckRewardRaceRegOpMessage : CustomMessage
    {
        /// <summary>
        /// Sends RoleId, RoomNum and Op in the same order as the request, then appends Err and
        /// ErrMsg.
        /// </summary>
        public const ushort OpCode = 10205;
        public ulong RoleId;
        public int RoomNum;
        public ERewardRaceRegOp Op;
        public int Err;
        public string ErrMsg = "";

        public AckRewardRaceRegOpMessage()
        {

        }

        public override ushort getId()
        {
            return OpCode;
        }

        public override bool read(IBuffer buffer)
        {
            RoleId = buffer.ReadUInt64();
            RoomNum = buffer.ReadInt();
            Op = (ERewardRaceRegOp)(short)buffer.ReadShort();
            Err = buffer.ReadInt();
            ErrMsg = buffer.ReadString();
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteUInt64(RoleId);
            buffer.WriteInt(RoomNum);
            buffer.WriteShort((short)Op);
            buffer.WriteInt(Err);
            buffer.WriteString(ErrMsg);
            return true;
        }
    }

    /// <summary>
    /// The payload is only a RoleId.
    /// </summary>
    public class ReqRescueGoldMessage : CustomMessage
    {
        public ulong    RoleId;
        
        public ReqRescueGoldMessage()
        {
            
        }

        public override ushort getId()
        {
            return 10142;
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
    /// Result with the gold granted and two short counters after the error fields.
    /// </summary>
    public class AckRescueGoldMessage : CustomMessage
    {
        public ulong    RoleId;
        public int      Error;
        public string   ErrTextKey;
        public long     GotGold;
        public short    CurReqCount;
        public short    MaxReqCount;
        
        public AckRescueGoldMessage()
        {
            
        }

        public override ushort getId()
        {
            return 10143;
        }

        public override bool read(IBuffer buffer)
        {
            RoleId      = buffer.ReadUInt64();
            Error       = buffer.ReadInt();
            ErrTextKey  = buffer.ReadString();
            GotGold     = buffer.ReadInt64();
            // CurReqCount and MaxReqCount are read and written with the short calls to match their
            // declared type.
            CurReqCount = buffer.ReadShort();
            MaxReqCount = buffer.ReadShort();
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteUInt64(RoleId);
            buffer.WriteInt(Error);
            buffer.WriteString(ErrTextKey);
            buffer.WriteInt64(GotGold);
            buffer.WriteShort(CurReqCount);
            buffer.WriteShort(MaxReqCount);
            return true;
        }
    }

    /// <summary>
    /// Request whose wire order is ClientAfid, AT, RoleId, GSNodeId, RoomId, which differs from the
    /// order the fields are declared in.
    /// </summary>
    public class ReqReturnGameSceneMessage : CustomMessage
    {
        public long ClientAfid;
        public ulong RoleId;
        public ushort GSNodeId;
        public uint RoomId;
        public string AT            = "";

        public ReqReturnGameSceneMessage()
        {
            
        }

        public override ushort getId()
        {
            return 10136;
        }

        public override bool read(IBuffer buffer)
        {
            ClientAfid  = buffer.ReadInt64();
            AT          = buffer.ReadString();
            RoleId      = buffer.ReadUInt64();
            // GSNodeId uses ReadUShort and WriteUShort directly, unlike PlayerBriefBean's
            // GateNodeId, which passes through short.
            GSNodeId    = buffer.ReadUShort();
            RoomId      = buffer.ReadUint();
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt64(ClientAfid);
            buffer.WriteString(AT);
            buffer.WriteUInt64(RoleId);
            buffer.WriteUShort(GSNodeId);
            buffer.WriteUint(RoomId);
            return true;
        }
    }

    /// <summary>
    /// Fields start at 0 and an empty string, so an instance written before being filled sends
    /// defined values.
    /// </summary>
    public class AckReturnGameSceneMessage : CustomMessage
    {
        public long ClientAfid  = 0;
        public int Err          = 0;
        public string ErrMsg    = "";

        public AckReturnGameSceneMessage()
        {
            
        }

        public override ushort getId()
        {
            return 10137;
        }

        public override bool read(IBuffer buffer)
        {
            ClientAfid  = buffer.ReadInt64();
            Err         = buffer.ReadInt();
            ErrMsg      = buffer.ReadString();
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt64(ClientAfid);
            buffer.WriteInt(Err);
            buffer.WriteString(ErrMsg);
            return true;
        }
    }

    /// <summary>
    /// The payload is only a RoleId.
    /// </summary>
    public class ReqRouletteMessage : CustomMessage
    {
        public ulong    RoleId;
        
        public ReqRouletteMessage()
        {
            
        }

        public override ushort getId()
        {
            return 10240;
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
    /// Reply with the error fields first, then HitIndex and the GetItem string.
    /// </summary>
    public class AckRouletteMessage : CustomMessage
    {
        public int      Error;
        public string   ErrTextKey;
        public int      HitIndex;
        public string   GetItem;
        
        public AckRouletteMessage()
        {
            
        }

        public override ushort getId()
        {
            return 10241;
        }

        public override bool read(IBuffer buffer)
        {
            Error       = buffer.ReadInt();
            ErrTextKey  = buffer.ReadString();
            HitIndex    = buffer.ReadInt();
            GetItem     = buffer.ReadString();
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt(Error);
            buffer.WriteString(ErrTextKey);
            buffer.WriteInt(HitIndex);
            buffer.WriteString(GetItem);
            return true;
        }
    }

    /// <summary>
    /// Request pairing a RoleId with the wanted nickname.
    /// </summary>
    public class ReqSetNickMessage : CustomMessage
    {
        public ulong    RoleId;
        public string   NickName;
        
        public ReqSetNickMessage()
        {
            
        }

        public override ushort getId()
        {
            return 10244;
        }

        public override bool read(IBuffer buffer)
        {
            RoleId = buffer.ReadUInt64();
            NickName = buffer.ReadString();
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteUInt64(RoleId);
            buffer.WriteString(NickName);
            return true;
        }
    }

    /// <summary>
    /// Reply that sends the nickname first, then the error code and text key; no RoleId is
    /// included.
    /// </summary>
    public class AckSetNickMessage : CustomMessage
    {
        public string   NickName;
        public int      Error;
        public string   ErrTextKey;
        
        public AckSetNickMessage()
        {
            
        }

        public override ushort getId()
        {
            return 10245;
        }

        public override bool read(IBuffer buffer)
        {
            NickName    = buffer.ReadString();
            Error       = buffer.ReadInt();
            ErrTextKey  = buffer.ReadString();
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteString(NickName);
            buffer.WriteInt(Error);
            buffer.WriteString(ErrTextKey);
            return true;
        }
    }

    /// <summary>
    /// Request pairing a RoleId with a portrait value sent as a string.
    /// </summary>
    public class ReqSetPortraitMessage : CustomMessage
    {
        public ulong    RoleId;
        public string   Portrait;
        
        public ReqSetPortraitMessage()
        {
            
        }

        public override ushort getId()
        {
            return 10252;
        }

        public override bool read(IBuffer buffer)
        {
            RoleId      = buffer.ReadUInt64();
            Portrait    = buffer.ReadString();
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteUInt64(RoleId);
            buffer.WriteString(Portrait);
            return true;
        }
    }

    /// <summary>
    /// Reply that sends the portrait string first, then the error code and text key, the same shape
    /// as AckSetNickMessage.
    /// </summary>
    public class AckSetPortraitMessage : CustomMessage
    {
        public string   Portrait;
        public int      Error;
        public string   ErrTextKey;
        
        public AckSetPortraitMessage()
        {
            
        }

        public override ushort getId()
        {
            return 10253;
        }

        public override bool read(IBuffer buffer)
        {
            Portrait    = buffer.ReadString();
            Error       = buffer.ReadInt();
            ErrTextKey  = buffer.ReadString();
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteString(Portrait);
            buffer.WriteInt(Error);
            buffer.WriteString(ErrTextKey);
            return true;
        }
    }
}
