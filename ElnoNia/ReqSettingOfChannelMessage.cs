/*
 * Request and reply messages for a channel's settings. The request carries only the channel name.
 * The reply carries the channel back with an error code and a block of bytes. Every read and write
 * here walks its fields in one fixed order and returns true.
 */
namespace ElnoNia
{
    public class ReqSettingOfChannelMessage : CustomMessage
    {
        public string Channel;

        public ReqSettingOfChannelMessage()
        {
        }

        public override ushort getId()
        {
            return (ushort)ENetMessageDefine.C2User_ReqSettingOfChannel;
        }

        public override bool read(IBuffer buffer)
        {
            Channel = buffer.ReadString();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteString(Channel);

            return true;
        }
    }
    public class AckSettingOfChannelMessage : CustomMessage
    {
        public string Channel;
        public int Error;
        /// <summary>
        /// Opaque bytes moved as one binary block by ReadBinary and WriteBinary; nothing in this
        /// class interprets them.
        /// </summary>
        public byte[] CfgDVData;

        public AckSettingOfChannelMessage()
        {
        }

        public override ushort getId()
        {
            return (ushort)ENetMessageDefine.User2C_AckSettingOfChannel;
        }

        public override bool read(IBuffer buffer)
        {
            Channel = buffer.ReadString();
            // Channel, Error, then bytes; this order must stay in step with write.
            Error = buffer.ReadInt();
            CfgDVData = buffer.ReadBinary();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteString(Channel);
            buffer.WriteInt(Error);
            buffer.WriteBinary(CfgDVData);

            return true;
        }
    }
}
