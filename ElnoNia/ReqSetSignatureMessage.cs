/*
 * Defines the request and reply pair for setting a role's signature text. Each is a CustomMessage
 * that reports its id from ENetMessageDefine and moves its fields through an IBuffer. In each
 * class, read and write walk the fields in the same order, and that order is the wire layout the
 * other side must match. Both methods return true without checking what the buffer did.
 */
using System;

namespace ElnoNia
{
    public class ReqSetSignatureMessage : CustomMessage
    {
        public UInt64 RoleId;
        public string Signature;

        public ReqSetSignatureMessage()
        {
        }

        public override ushort getId()
        {
            return (ushort)ENetMessageDefine.C2G_ReqSetSignature;
        }

        public override bool read(IBuffer buffer)
        {
            // Role id comes first and the signature second, mirroring write.
            RoleId = buffer.ReadUInt64();
            Signature = buffer.ReadString();
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteUInt64(RoleId);
            buffer.WriteString(Signature);
            return true;
        }
    }
    public class AckSetSignatureMessage : CustomMessage
    {
        public string Signature;
        public int Error;
        public string ErrTextKey;

        public AckSetSignatureMessage()
        {
        }

        public override ushort getId()
        {
            return (ushort)ENetMessageDefine.G2C_AckSetSignature;
        }

        public override bool read(IBuffer buffer)
        {
            Signature = buffer.ReadString();
            // Error sits between the two strings, so reordering it here without also changing
            // write breaks the round trip.
            Error = buffer.ReadInt();
            ErrTextKey = buffer.ReadString();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteString(Signature);
            buffer.WriteInt(Error);
            buffer.WriteString(ErrTextKey);

            return true;
        }
    }
}
