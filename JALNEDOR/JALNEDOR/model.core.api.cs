/*
 * Defines the wire messages for login, gate entry, shell wrapping and ping, plus a few JSON-only
 * shapes and helpers. Each Bean message pairs a fixed OpCode with write and read methods that put
 * its fields into and take them out of an IBuffer in one fixed order, so read must mirror write
 * field by field. Shell messages wrap an inner opcode and its already encoded bytes, so one
 * message can carry another. Login runs in two phases (5000/5001, then 5004/5005); after that
 * comes game entry with 200/201 and readiness with 204/205.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using JALNEDOR;

namespace JALNEDOR
{
    #region 登录时的客户端信息
    public class ClientInfo
    {
        /// <summary>
        /// 账号
        /// </summary>
        public string Account { get;  set; }

        /// <summary>
        /// 建议先根据channel和account确认用户是否存在, uid可以在token认证通过后, 再全局获得.
        /// </summary>
        public string UID { get;  set; }

        /// <summary>
        /// 渠道
        /// </summary>
        public int ChannelId { get;  set; }

        /// <summary>
        /// 服务器验证token 用
        /// </summary>
        public string Token { get;  set; }

        /// <summary>
        /// 是否为gm ?  一般为0，权限从1到100， 权限越高数值越大
        /// </summary>
        public int GMLevel { get;  set; }

        /// <summary>
        /// 连接IP
        /// </summary>
        public string Ip { get;  set; }

        public string DeviceId { get;  set; }
        public string OS { get;  set; }
        public string CountryISOCode { get;  set; }

        /// <summary>
        /// Fills ten format slots in order. The seventh slot is an empty local string, so nothing
        /// appears between the country code and "channel".
        /// </summary>
        public override string ToString()
        {
            string get_cur_state_client_info = "";
            return String.Format("'{0}', uid '{1}', token '{2}', ip '{3}', device-id '{4}', os '{5}', cc os '{6}', {7} channel {8}. gm lvl {9}.",
                Account, UID, Token, Ip, DeviceId, OS, CountryISOCode,  get_cur_state_client_info, ChannelId, GMLevel);
        }
    }  // class ClientInfo

    /// <summary>
    /// Unlike the Bean messages below, this class has no OpCode and no write/read pair.
    /// </summary>
    public class GetTokenResp
    {
        /// <summary>
        /// 客户端传来的 request msg id
        /// </summary>
        public Int64 ReqId = 0;
        /// <summary>
        ///成功 "ok", 失败 "fail" 
        /// </summary>
        public string State = "";
        /// <summary>
        /// 若成功, json_string
        /// 若失败, error message
        /// </summary>
        public string Data = "";
    }
    #endregion

    #region For Json Sewilaize
    /// <summary>
    /// The JSON name is shortened to one letter, so a serialized handshake looks like {"T":
    /// "&lt;token&gt;"}.
    /// </summary>
    public class HandshakeGate
    {
        [JsonProperty(PropertyName = "T")]
        public string Token { get; set; }
    }
    /// <summary>
    /// Adds no members to Response. The separate type is all it contributes.
    /// </summary>
    public class GateError : Response {
    }
    /// <summary>
    /// Same single-field shape as HandshakeGate under key T, but kept as its own type.
    /// </summary>
    public class FrontDisconnect
    {
        [JsonProperty(PropertyName = "T")]
        // 用于客户端主动断开
        public string Token { get; set; }
    }
    #endregion For Json Seriliaze



    /// <summary>
    /// Wraps an inner message (opcode plus encoded bytes) for the client-to-gate direction. The
    /// inner opcode is written as a signed 16-bit value and cast back to ushort on read, which
    /// restores values above 32767: 40000 is written as -25536 and read back as 40000.
    /// </summary>
    public class ClientToGateShellMessage : Bean, IMessage
    {
        public const UInt16 OpCode = 20;
        public UInt16 GetOpCode() { return OpCode; }

        [JsonProperty(PropertyName = "O")]
        public UInt16 L2Opcode { get; set; }
        [JsonProperty(PropertyName = "B")]
        public byte[] L2MsgBytes { get; set; }  // byteField16 ByteArray

        public override bool write(IBuffer buffer)
        {
            buffer.WriteShort((Int16)L2Opcode);
            buffer.WriteBinary(L2MsgBytes);
            return true;
        }

        public override bool read(IBuffer buffer)
        {
            // Unlike the gate-to-client wrapper, this read does not count a null payload as a
            // failure.
            L2Opcode = (ushort)buffer.ReadShort();
            L2MsgBytes = buffer.ReadBinary();
            return true;

        }
    }

    /// <summary>
    /// Gate-to-client counterpart of ClientToGateShellMessage, with the same two-field layout and
    /// opcode round trip.
    /// </summary>
    public class GateToClientShellMessage : Bean, IMessage
    {
        public const UInt16 OpCode = 21;
        public UInt16 GetOpCode() { return OpCode; }

        [JsonProperty(PropertyName = "O")]
        public UInt16 L2Opcode { get; set; }
        [JsonProperty(PropertyName = "B")]
        public byte[] L2MsgBytes { get;set; }  // byteField16 ByteArray

       
        public override bool write(IBuffer buffer)
        {
            buffer.WriteShort((Int16)L2Opcode);
            buffer.WriteBinary(L2MsgBytes);
            return true;
        }

        public override bool read(IBuffer buffer)
        {
            L2Opcode = (ushort)buffer.ReadShort();
            L2MsgBytes =  buffer.ReadBinary();
            // A null payload from ReadBinary makes the read return false.
            if (L2MsgBytes == null) return false;
            return true;
        }

    }

    /// <summary>
    /// Same opcode-plus-bytes layout as the gate wrappers. Equals treats two messages as equal only
    /// when their payloads match byte for byte and their inner opcodes match.
    /// </summary>
    public class ClientToSSShellMessage : Bean, IMessage
    {
        public const UInt16 OpCode = 16;
        public UInt16 GetOpCode() { return OpCode; }

        [JsonProperty(PropertyName = "O")]
        public UInt16 L2Opcode { get; set; }
        [JsonProperty(PropertyName = "B")]
        public byte[] L2MsgBytes { get; set; }  // byteField16 ByteArray

        public override bool Equals(object obj)
        {
            ClientToSSShellMessage other_msg = obj as ClientToSSShellMessage;
            if (other_msg == null) return false;

            // Lengths are compared first, so the byte loop never indexes past the end of the
            // shorter array.
            if (this.L2MsgBytes.Length != other_msg.L2MsgBytes.Length) return false;
            for (var i=0; i< this.L2MsgBytes.Length; ++i)
            {
                if (this.L2MsgBytes[i] != other_msg.L2MsgBytes[i])
                    return false;
            }

            if (this.L2Opcode == other_msg.L2Opcode)
                return true;

            return false;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteShort((Int16)L2Opcode);
            buffer.WriteBinary(L2MsgBytes);
            return true;
        }

        public override bool read(IBuffer buffer)
        {
            L2Opcode = (ushort)buffer.ReadShort();
            L2MsgBytes = buffer.ReadBinary();
            if (L2MsgBytes == null) return false;
            return true;

        }
    }

    /// <summary>
    /// Envelope that adds a list of target uids and an rpc id around an inner opcode and payload.
    /// The constructor starts Uids as an empty list, so by default write emits a zero count instead
    /// of taking the null branch.
    /// </summary>
    public class SSToClientShellMessage : Bean, IMessage
    {
        public const UInt16 OpCode = 17;
        public UInt16 GetOpCode() { return OpCode; }


        public SSToClientShellMessage()
        {
            Uids = new List<string>();
        }

        [JsonProperty(PropertyName = "O")]
            public UInt16 opcode { get; set; }
        [JsonProperty(PropertyName = "U")]
        public IList<string> Uids { get; set; }

        [JsonProperty(PropertyName = "R")]
            public UInt32 rpcId  { get; set; }
        [JsonProperty(PropertyName = "M")]
            public byte[] message { get; set; }  // byteField16 ByteArray


        public override bool Equals(object obj)
        {
            SSToClientShellMessage other_msg = obj as SSToClientShellMessage;
            if (other_msg == null) return false;

            // The uid lists must match in order as well as content. String != compares values, not
            // references.
            if (this.Uids.Count != other_msg.Uids.Count) return false;
            for (var i=0; i< this.Uids.Count; ++i)
            {
                if (this.Uids[i] != other_msg.Uids[i])
                    return false;
            }

            if (this.message.Length != other_msg.message.Length) return false;
            for (var i=0; i< this.message.Length; ++i)
            {
                if (this.message[i] != other_msg.message[i])
                    return false;
            }

            if (this.opcode == other_msg.opcode &&
                this.rpcId == other_msg.rpcId)
                return true;

            return false;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteShort((short)opcode);
            if (Uids != null)
            {
                int nCount = Uids.Count;
                // The count is written as a 16-bit short, so it is capped at 30000 to stay below
                // 32767. With 30005 uids, only the first 30000 are written and the other five are
                // not sent.
                if (nCount > 30000) nCount = 30000;
                buffer.WriteShort((short)nCount);
                for (Int32 i = 0; i < nCount; i++)
                    buffer.WriteString(Uids[i]);
            }
            else
            {
                // A null list is written as count 0, which read turns into an empty list.
                buffer.WriteShort(0);
            }
            buffer.WriteUint(rpcId);
            buffer.WriteBinary(message);
            return true;
        }

        public override bool read(IBuffer buffer)
        {
            opcode = (ushort)buffer.ReadShort();
            Uids = new List<string>();
            // A negative count makes the loop run zero times. Any uid that reads back null or
            // empty fails the whole read.
            Int16 cnt = buffer.ReadShort();
            for (Int32 i = 0; i < cnt; i++)
            {
                string tmp = buffer.ReadString();
                if (String.IsNullOrEmpty(tmp))
                {
                    return false;
                }
                Uids.Add(tmp);
            }
            rpcId = buffer.ReadUint();
            message = buffer.ReadBinary();
            if (message == null)
            {
                return false;
            }
            return true;
        }

    }


    /// <summary>
    /// General shell with the same inner opcode and bytes layout as the other wrappers, but with
    /// its bytes under JSON key M. Its read does not reject a null payload.
    /// </summary>
    public class ShellMsg : Bean, IMessage
    {
        public const UInt16 OpCode = 1009;
        public UInt16 GetOpCode() { return OpCode; }

        [JsonProperty(PropertyName = "O")]
        public UInt16 L2Opcode { get; set; }
        [JsonProperty(PropertyName = "M")]
        public byte[] L2MsgBytes { get; set; }  // byteField16 ByteArray

        public override bool Equals(object obj)
        {
            ShellMsg msgshell = obj as ShellMsg;
            if (msgshell == null) return false;

            if (this.L2MsgBytes.Length != msgshell.L2MsgBytes.Length) return false;
            for (var i=0; i< this.L2MsgBytes.Length; ++i)
            {
                if (this.L2MsgBytes[i] != msgshell.L2MsgBytes[i])
                    return false;
            }

            if (this.L2Opcode == msgshell.L2Opcode)
                return true;

            return false;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteShort((Int16)L2Opcode);
            buffer.WriteBinary(L2MsgBytes);
            return true;
        }

        public override bool read(IBuffer buffer)
        {
            L2Opcode = (ushort)buffer.ReadShort();
            L2MsgBytes = buffer.ReadBinary();
            return true;
        }
    }


    // 一些协议
    public class ReqPing : Bean, IMessage
    {
        public const UInt16 OpCode = 180;
        public UInt16 GetOpCode() { return OpCode; }

        //Ping
        [JsonProperty(PropertyName = "W")]
        public int WorkNum;

        /// <summary>
        /// WorkNum goes through Bean's int helpers in both directions, with a cast back to int on
        /// read.
        /// </summary>
        public override bool write(IBuffer buf)
        {
            base.writeInt(buf, WorkNum);
            return true;
        }

        public override bool read(IBuffer buf)
        {
            WorkNum = (int)base.readInt(buf);
            return true;
        }

    }


    /// <summary>
    /// Ping reply. The three fields travel in the order WorkNum, PlayerCount, ServerLocalTimeBin,
    /// and read must take them in that same order.
    /// </summary>
    public class AckPing : Bean, IMessage
    {
        public const UInt16 OpCode = 181;
        public UInt16 GetOpCode() { return OpCode; }
        //Pong
        public int WorkNum;
        public int PlayerCount;
        public long ServerLocalTimeBin;

        public override bool write(IBuffer buf)
        {
            base.writeInt(buf, WorkNum);
            base.writeInt(buf, PlayerCount);
            base.writeInt64(buf, ServerLocalTimeBin);
            return true;
        }

        public override bool read(IBuffer buf)
        {
            WorkNum = (int)base.readInt(buf);
            PlayerCount = (int)base.readInt(buf);
            ServerLocalTimeBin = base.readInt64(buf);
            return true;
        }


    }

    /// <summary>
    /// JSON-only shape that carries a single time value under key N.
    /// </summary>
    public class Pong
    {
        [JsonProperty(PropertyName = "N")]
        public DateTime Now { get; set; }
    }

    public class LoginMsgUtil
    {

        /// <summary>
        /// Lowercases the whole joined string, so ("Ch", "Bob") gives "ch:bob".
        /// </summary>
        public static string MakeAccountToken(string channel_name, string account)
        {
            return (channel_name + ":" + account).ToLower();
        }

        // return error_code
        public static int SplitAccountToken(string at, out string channel, out string account)
        {
            // With fewer than two parts (no ':' at all), both outputs are empty and 573 is
            // returned. Parts beyond the second are ignored, so "ch:a:b" gives channel "ch" and
            // account "a". Text built by MakeAccountToken comes back lowercased.
            var ss = at.Split(':');

            if (ss.Length < 2)
            {
                channel = "";
                account = "";
                return 573;
            }
            else
            {
                channel = ss[0];
                account = ss[1];
                return 0;
            }

        }
    }

    // phase 1
    public class ReqLogin1Msg : Bean, IMessage
    {
        // 最简单的安全,规定 6秒钟登陆一次,即使这次登陆失败,需要重新输入帐号,密码
        public const long MINI_LOGIN_INTERVAL_MS = 6000;

        public string Account = "";
        public string Pw = ""; // 如果没有帐号就是第一次登陆如果有就是SESSION_KEY

        public string deviceId = "";
        public string os = "";
        /// <summary>
        /// 手机设备的系统型号（如果有），不能在此添加任何字符，可供渠道验证服侍器使用
        /// </summary>
        public string deviceInfo = "";
        public const UInt16 OpCode = 5000;
        public UInt16 GetOpCode() { return OpCode; }
        public string channelName = "";
        public string channelST = "";

        /// <summary>
        /// Writes seven strings in declaration order, and read takes them in the same order.
        /// ReqLogin2Msg repeats this seven-string prefix before its own fields.
        /// </summary>
        public override bool write(IBuffer buffer)
        {
            buffer.WriteString(Account);
            buffer.WriteString(Pw);
            buffer.WriteString(deviceId);
            buffer.WriteString(os);
            buffer.WriteString(deviceInfo);
            buffer.WriteString(channelName);
            buffer.WriteString(channelST);
            return true;
        }

        public override bool read(IBuffer buffer)
        {
            Account = buffer.ReadString();
            Pw = buffer.ReadString();
            deviceId = buffer.ReadString();
            os = buffer.ReadString();
            deviceInfo = buffer.ReadString();
            channelName = buffer.ReadString();
            channelST = buffer.ReadString();

            return true;
        }


    }
    /// <summary>
    /// Phase-1 reply. Wire order is Err, Message, GateKey, GateAddressList, TNData, and Err
    /// defaults to 0.
    /// </summary>
    public class AckLogin1Message : Bean, IMessage
    {
        public const UInt16 OpCode = 5001;
        public UInt16 GetOpCode() { return OpCode; }

        public int Err = 0;
        public string Message = "";
        public UInt64 GateKey = 0; // “成功登陆时”发出去的一个UINT64的KEY，通过这个KEY换取GATE的IP和端口，除此外，任何时候都不需要这个KEY了。
        public string GateAddressList = "";
        public string TNData = "";

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt(Err);
            buffer.WriteString(Message);
            buffer.WriteUInt64(GateKey);
            buffer.WriteString(GateAddressList);
            buffer.WriteString(TNData);
            return true;
        }

        public override bool read(IBuffer buffer)
        {
            Err = buffer.ReadInt();
            Message = buffer.ReadString();
            GateKey = buffer.ReadUInt64();
            GateAddressList = buffer.ReadString();
            TNData = buffer.ReadString();
            return true;
        }
    }

    // phase 2
    public class ReqLogin2Msg : Bean, IMessage
    {
        // 最简单的安全,规定 6秒钟登陆一次,即使这次登陆失败,需要重新输入帐号,密码
        public const long MINI_LOGIN_INTERVAL_MS = 6000; // 6秒钟(确保GATE持久化DATABASE)

        public string Account = "";
        public string Pw = ""; // 如果没有帐号就是第一次登陆如果有就是SESSION_KEY

        public string deviceId = "";
        public string os = "";
        /// <summary>
        /// 手机设备的系统型号（如果有），不能在此添加任何字符，可供渠道验证服侍器使用
        /// </summary>
        public string deviceInfo = "";
        public const UInt16 OpCode = 5004;
        public UInt16 GetOpCode() { return OpCode; }
        public string channelName = "";
        public string channelST = "";

        /// <summary>
        /// Writes the same seven strings as phase 1, then ClientMainVersion, Str1 and Str2. Those
        /// three are declared after the methods and have no initializer, so Str1 and Str2 start as
        /// null.
        /// </summary>
        public override bool write(IBuffer buffer)
        {
            buffer.WriteString(Account);
            buffer.WriteString(Pw);
            buffer.WriteString(deviceId);
            buffer.WriteString(os);
            buffer.WriteString(deviceInfo);
            buffer.WriteString(channelName);
            buffer.WriteString(channelST);
            buffer.WriteInt(ClientMainVersion);
            buffer.WriteString(Str1);
            buffer.WriteString(Str2);
            return true;
        }

        public override bool read(IBuffer buffer)
        {
            Account = buffer.ReadString();
            Pw = buffer.ReadString();
            deviceId = buffer.ReadString();
            os = buffer.ReadString();
            deviceInfo = buffer.ReadString();
            channelName = buffer.ReadString();
            channelST = buffer.ReadString();
            ClientMainVersion = buffer.ReadInt();
            Str1 = buffer.ReadString();
            Str2 = buffer.ReadString();

            return true;
        }

        public int ClientMainVersion;
        public string Str1;
        public string Str2;
    }
    /// <summary>
    /// Phase-2 reply. It uses the phase-1 reply layout followed by TextKey, SrvMainVersion, Str1
    /// and Str2.
    /// </summary>
    public class AckLogin2Message : Bean, IMessage
    {
        public const UInt16 OpCode = 5005;
        public UInt16 GetOpCode() { return OpCode; }

        public int Err = 0;
        public string Message = "";
        public UInt64 GateKey = 0; // “成功登陆时”发出去的一个UINT64的KEY，通过这个KEY换取GATE的IP和端口，除此外，任何时候都不需要这个KEY了。
        public string GateAddressList = "";
        public string TNData = "";
        public string TextKey;

        public int SrvMainVersion;

        public string Str1;
        public string Str2;

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt(Err);
            buffer.WriteString(Message);
            buffer.WriteUInt64(GateKey);
            buffer.WriteString(GateAddressList);
            buffer.WriteString(TNData);

            buffer.WriteString(TextKey);
            buffer.WriteInt(SrvMainVersion);
            buffer.WriteString(Str1);
            buffer.WriteString(Str2);

            return true;
        }

        public override bool read(IBuffer buffer)
        {
            Err = buffer.ReadInt();
            Message = buffer.ReadString();
            GateKey = buffer.ReadUInt64();
            GateAddressList = buffer.ReadString();
            TNData = buffer.ReadString();

            TextKey = buffer.ReadString();
            SrvMainVersion = buffer.ReadInt();
            Str1 = buffer.ReadString();
            Str2 = buffer.ReadString();
            return true;
        }
    }

    public class ReqEnterGameMessage : Bean, IMessage
    {
        public const UInt16 OpCode = 200;
        public UInt16 GetOpCode() { return OpCode; }

        //(登陆成功获得GateKey后)将Gatekey换取Gateip gateport att 
        public string AT;
        public UInt64 GateKey = 0;
        /// <summary>
        /// The AT string goes first, then the 64-bit gate key.
        /// </summary>
        public override bool write(IBuffer buffer)
        {
            buffer.WriteString(AT);
            buffer.WriteUInt64(GateKey);
            return true;
        }

        public override bool read(IBuffer buffer)
        {
            AT = buffer.ReadString();
            GateKey = buffer.ReadUInt64();
            return true;
        }
    }
    /// <summary>
    /// Reply to opcode 200: error code, message, node id as an unsigned 16-bit value, then the role
    /// data bytes.
    /// </summary>
    public class AckEnterGameMessage : Bean, IMessage
    {
        public const UInt16 OpCode = 201;
        public UInt16 GetOpCode() { return OpCode; }

        public int Err = 0;
        public string Message = "";
        public UInt16 GSNodeId = 0;
        public byte[] AvatarDatta = null; // 当前角色的人物数据,用来形成客户端游戏界面

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt(Err);
            buffer.WriteString(Message);
            buffer.WriteUShort(GSNodeId);
            buffer.WriteBinary(AvatarDatta);
            return true;
        }

        public override bool read(IBuffer buffer)
        {
            Err = buffer.ReadInt();
            Message = buffer.ReadString();
            GSNodeId = buffer.ReadUShort();
            AvatarDatta = buffer.ReadBinary();
            return true;
        }
    }

    /// <summary>
    ///协议流程:
    /// 1：客户端发送EnterGameMessage协议（Opcode=200）
    /// 2：服务端发送EnterGameMessage回应（Opcode=201）
    /// 3：客户端加载场景完毕，并发送该协议（Opcode=204）
    /// 4：服务端回应（Opcode=205）
    /// </summary>
    public class ReqClientReadyMessage : Bean, IMessage
    {
        public const UInt16 OpCode = 204;
        public UInt16 GetOpCode() { return OpCode; }

        /// <summary>
        /// The message has no body. The opcode alone carries its meaning, so write and read touch
        /// nothing.
        /// </summary>
        public override bool write(IBuffer buffer)
        {
            return true;
        }

        public override bool read(IBuffer buffer)
        {
            return true;
        }
    }
    /// <summary>
    /// Reply to 204, carrying only an error code and a message.
    /// </summary>
    public class AckClientReadyMessage : Bean, IMessage
    {
        public const UInt16 OpCode = 205;
        public UInt16 GetOpCode() { return OpCode; }

        public int Err = 0;
        public string Message = "";
        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt(Err);
            buffer.WriteString(Message);
            return true;
        }

        public override bool read(IBuffer buffer)
        {
            Err = buffer.ReadInt();
            Message = buffer.ReadString();
            return true;
        }
    }


    public static class NetHelper
    {
        /// <summary>
        /// Resolves this host's own name and keeps only addresses whose family name is
        /// "InterNetwork" (IPv4); "InterNetworkV6" fails the string match. Returns an empty array
        /// when there is no IPv4 address.
        /// </summary>
        public static string[] GetAddressIPs()
        {
            List<string> iplist = new List<string>();
            var ips = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName());
            foreach (var ip in ips.AddressList)
            {
                if (ip.AddressFamily.ToString() == "InterNetwork")
                {
                    iplist.Add(ip.ToString());
                }
            }
            return iplist.ToArray();
        }
    }
}
