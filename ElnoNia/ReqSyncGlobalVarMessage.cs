/*
 * Two pairs of sync messages. The global-variable pair is keyed by an Int64 AffairId: the request
 * sends only that id, and the reply sends the id back with an opaque byte block. The property pair
 * works per role. Its request sends a role id, and its notification carries the role id, an Int16
 * cause and two separate byte blocks for avatar and in-room data. The global-variable classes
 * return their OpCode constant from getId, while the property classes cast the enum value
 * directly; both forms give the same number. Each read and write keeps one field order and returns
 * true.
 */
using System;

namespace ElnoNia
{
    public class ReqSyncGlobalVarMessage : CustomMessage
    {
        /// <summary>
        /// getId returns this constant, so changing it changes the id put on the wire.
        /// </summary>
        public const UInt16 OpCode = (UInt16)ENetMessageDefine.C2User_ReqGlobalVarSync;
        public Int64 AffairId;

        public ReqSyncGlobalVarMessage()
        {
        }

        public override ushort getId()
        {
            return OpCode;
        }

        public override bool read(IBuffer buffer)
        {
            AffairId = buffer.ReadInt64();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt64(AffairId);

            return true;
        }
    }

    public class AckSyncGlobalVarMessage : CustomMessage
    {
        public const UInt16 OpCode = (UInt16)ENetMessageDefine.User2C_AckGlobalVarSync;

        public Int64 AffairId;
        /// <summary>
        /// Null until read fills it or a caller assigns it.
        /// </summary>
        public byte[] DVData = null;

        public AckSyncGlobalVarMessage()
        {
        }

        public override ushort getId()
        {
            return OpCode;
        }

        public override bool read(IBuffer buffer)
        {
            // AffairId comes first, then the bytes, as in write.
            AffairId = buffer.ReadInt64();
            DVData = buffer.ReadBinary();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt64(AffairId);
            buffer.WriteBinary(DVData);

            return true;
        }


    }

    /// <summary>
    /// Its reply is NotifySyncPropertyMessage, which is listed below; no separate ack class is
    /// shown.
    /// </summary>
    public class ReqSyncPropertyMessage : CustomMessage
    {
        public UInt64 RoleId;

        public ReqSyncPropertyMessage()
        {
        }

        public override ushort getId()
        {
            return (ushort)ENetMessageDefine.C2User_ReqPropertySync;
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

    public class NotifySyncPropertyMessage : CustomMessage
    {
        public const UInt16 OpCode = (UInt16)ENetMessageDefine.User2C_NTFPropertySync;
        public UInt64 RoleId;
        /// <summary>
        /// Read and written as a two-byte short, so its values must fit in Int16.
        /// </summary>
        public Int16 Cause;
        public byte[] AvatarData;
        public byte[] InRoomData;

        public NotifySyncPropertyMessage()
        {
        }

        public override ushort getId()
        {
            return (ushort)ENetMessageDefine.User2C_NTFPropertySync;
        }

        public override bool read(IBuffer buffer)
        {
            RoleId = buffer.ReadUInt64();
            Cause = buffer.ReadShort();
            // Avatar bytes come before in-room bytes; write keeps this order, and each block is
            // read as its own length-delimited binary.
            AvatarData = buffer.ReadBinary();
            InRoomData = buffer.ReadBinary();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteUInt64(RoleId);
            buffer.WriteShort(Cause);
            buffer.WriteBinary(AvatarData);
            buffer.WriteBinary(InRoomData);

            return true;
        }
    }

}
