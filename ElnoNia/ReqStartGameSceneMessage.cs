/*
 * Request and reply for starting a game scene. The request sends ClientAfid, a string AT and a
 * role id. The reply returns an error code, the ClientAfid and an int SrcTailTick. The two
 * messages place ClientAfid differently on the wire, so each must be kept in step with its own
 * peer, not with the other message. Both classes expose an OpCode constant matching getId.
 */
using System;

namespace ElnoNia
{
    public class ReqStartGameSceneMessage : CustomMessage
    {
        public const UInt16 OpCode = (UInt16)ENetMessageDefine.C2User_ReqStartGameScene;

        public Int64 ClientAfid;
        public UInt64 RoleId;
        /// <summary>
        /// Starts as an empty string, so a request written without setting AT sends an empty
        /// string.
        /// </summary>
        public string AT = "";

        public ReqStartGameSceneMessage()
        {
        }

        public override ushort getId()
        {
            return (ushort)ENetMessageDefine.C2User_ReqStartGameScene;
        }

        public override bool read(IBuffer buffer)
        {
            ClientAfid = buffer.ReadInt64();
            // The wire order is ClientAfid, AT, then RoleId, which is not the declaration order;
            // write follows the same sequence.
            AT = buffer.ReadString();
            RoleId = buffer.ReadUInt64();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt64(ClientAfid);
            buffer.WriteString(AT);
            buffer.WriteUInt64(RoleId);
            return true;
        }
    }

    public class AckStartGameSceneMessage : CustomMessage
    {
        public const UInt16 OpCode = (UInt16)ENetMessageDefine.User2C_AckStartGameScene;

        public int Err;
        public Int64 ClientAfid;
        public int SrcTailTick;

        public AckStartGameSceneMessage()
        {
        }

        public override ushort getId()
        {
            return (ushort)ENetMessageDefine.User2C_AckStartGameScene;
        }

        public override bool read(IBuffer buffer)
        {
            // Unlike the request, the reply puts Err before ClientAfid.
            Err = buffer.ReadInt();
            ClientAfid = buffer.ReadInt64();
            SrcTailTick = buffer.ReadInt();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt(Err);
            buffer.WriteInt64(ClientAfid);
            buffer.WriteInt(SrcTailTick);

            return true;
        }

    }

}
