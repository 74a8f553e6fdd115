/*
 * Request and reply for a star player list. Both carry a ClientAfid as their first field. The
 * reply adds an error code and an opaque byte block holding the list. Each class also exposes its
 * id as an OpCode constant equal to what getId returns. read and write in each class use the same
 * field order.
 */
using System;

namespace ElnoNia
{
    public class ReqStarPlayerListMessage : CustomMessage
    {
        /// <summary>
        /// Compile-time copy of the id getId returns, usable without creating an instance.
        /// </summary>
        public const UInt16 OpCode = (UInt16)ENetMessageDefine.C2User_ReqStarPlayerList;

        public Int64 ClientAfid;
        public UInt64 RoleId;

        public ReqStarPlayerListMessage()
        {
        }

        public override ushort getId()
        {
            return (ushort)ENetMessageDefine.C2User_ReqStarPlayerList;
        }

        public override bool read(IBuffer buffer)
        {
            ClientAfid = buffer.ReadInt64();
            RoleId = buffer.ReadUInt64();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt64(ClientAfid);
            buffer.WriteUInt64(RoleId);

            return true;
        }
    }

    public class AckStarPlayerListMessage : CustomMessage
    {
        public const UInt16 OpCode = (UInt16)ENetMessageDefine.User2C_AckStarPlayerList;

        public Int64 ClientAfid;
        public int Err;
        /// <summary>
        /// Opaque list bytes, read and written as one binary block; no decoding happens in this
        /// class.
        /// </summary>
        public byte[] StarPlayers_DVData;

        public AckStarPlayerListMessage()
        {
        }

        public override ushort getId()
        {
            return (ushort)ENetMessageDefine.User2C_AckStarPlayerList;
        }

        public override bool read(IBuffer buffer)
        {
            // ClientAfid, Err, then the bytes; this mirrors write exactly.
            ClientAfid = buffer.ReadInt64();
            Err = buffer.ReadInt();
            StarPlayers_DVData = buffer.ReadBinary();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt64(ClientAfid);
            buffer.WriteInt(Err);
            buffer.WriteBinary(StarPlayers_DVData);

            return true;
        }
    }
}
