/*
 * Messages for verifying a Game Center client login on a server. GameCenterClientAuthenticData
 * holds seven strings, and its own read and write handle them in one fixed order. The request and
 * the reply each own a private instance created with the message and delegate to it. The reply
 * writes an error code and message in front of the same seven-string block, so its layout is the
 * request's with two leading fields. The boolean results of the nested read and write calls are
 * not checked.
 */
namespace ElnoNia
{

    /// <summary>
    /// Plain container whose field order in read and write defines the auth block layout used by
    /// both messages below.
    /// </summary>
    public class GameCenterClientAuthenticData
    {
        public string data;
        public string puk;
        public string sig;
        public string player_id;
        public string bundle_id;
        public string salt;
        public string timestamp;
        /// <summary>
        /// The wire order is data, puk, sig, player_id, bundle_id, salt, timestamp; write uses the
        /// same sequence.
        /// </summary>
        public bool read(IBuffer buffer)
        {
            data = buffer.ReadString();
            puk = buffer.ReadString();
            sig = buffer.ReadString();
            player_id = buffer.ReadString();
            bundle_id = buffer.ReadString();
            salt = buffer.ReadString();
            timestamp = buffer.ReadString();

            return true;
        }
        public bool write(IBuffer buffer)
        {
            buffer.WriteString(data);
            buffer.WriteString(puk);
            buffer.WriteString(sig);
            buffer.WriteString(player_id);
            buffer.WriteString(bundle_id);
            buffer.WriteString(salt);
            buffer.WriteString(timestamp);
            return true;
        }
    }
    public class ReqVerifyOn3rdServerMessage : CustomMessage
    {
        /// <summary>
        /// Created once per message and reused, so each read overwrites all seven strings in place.
        /// </summary>
        GameCenterClientAuthenticData mAuthData = new GameCenterClientAuthenticData();
        public ReqVerifyOn3rdServerMessage()
        {
        }

        public override ushort getId()
        {
            return (ushort)ENetMessageDefine.C2A_ReqVerifyOn3rdServer;
        }

        public override bool read(IBuffer buffer)
        {
            mAuthData.read(buffer);
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            mAuthData.write(buffer);
            return true;
        }
    }
    public class AckVerifyOn3rdServerMessage : CustomMessage
    {
        /// <summary>
        /// Private fields set to 0 and an empty string until read overwrites them.
        /// </summary>
        int Err = 0;
        string ErrMsg = "";
        GameCenterClientAuthenticData mAuthData = new GameCenterClientAuthenticData();
        public AckVerifyOn3rdServerMessage()
        {
        }

        public override ushort getId()
        {
            return (ushort)ENetMessageDefine.A2C_AckVerifyOn3rdServer;
        }

        public override bool read(IBuffer buffer)
        {
            // Err and ErrMsg come before the auth block, matching the order in write.
            Err= buffer.ReadInt();
            ErrMsg = buffer.ReadString();
            mAuthData.read(buffer);
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt(Err);
            buffer.WriteString(ErrMsg);
            mAuthData.write(buffer);
            return true;
        }
    }
    
}
