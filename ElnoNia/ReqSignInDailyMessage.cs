/*
 * Daily sign-in messages. The request carries a role id. The reply carries an error code, an error
 * text key and up to five Int64 bonus values. On the wire the bonuses come as a UShort count
 * followed by that many values; write always sends a count of 5, and read accepts any count up to
 * the array length.
 */
using System;

namespace ElnoNia
{
    public class ReqSignInDailyMessage : CustomMessage
    {
        public UInt64 RoleId;

        public ReqSignInDailyMessage()
        {
        }

        public override ushort getId()
        {
            return (ushort)ENetMessageDefine.C2G_ReqSignInDaily;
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

    public class AckSignInDailyMessage : CustomMessage
    {
        public int Error;
        public string ErrTextKey;
        /// <summary>
        /// Always five slots, and write indexes all five, so a shorter array assigned here would
        /// make write throw.
        /// </summary>
        public Int64[] Bonus = new Int64[5];

        public AckSignInDailyMessage()
        {
        }

        public override ushort getId()
        {
            return (ushort)ENetMessageDefine.G2C_AckSignInDaily;
        }

        public override bool read(IBuffer buffer)
        {
            Error = buffer.ReadInt();
            ErrTextKey = buffer.ReadString();
            UInt16 len = buffer.ReadUShort();
            // A count above 5 fails the read after Error and ErrTextKey have already been
            // consumed, leaving the values unread in the buffer.
            if (len > Bonus.Length)
            {
                return false;
            }
            // A smaller count fills only the leading slots: with len 3, Bonus[3] and Bonus[4] keep
            // their previous values, which are zero on a new instance.
            for(UInt16 i = 0; i < len; ++i)
            {
                Bonus[i] = buffer.ReadInt64();
            }

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt(Error);
            buffer.WriteString(ErrTextKey);
            buffer.WriteUShort((UInt16)5);
            for (UInt16 i = 0; i < 5; ++i)
            {
                buffer.WriteInt64(Bonus[i]);
            }

            return true;
        }
    }

}
