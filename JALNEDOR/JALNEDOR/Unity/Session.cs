/*
 * Wraps one channel as a message session. Each frame is a 2-byte opcode, a 4-byte flag word and a
 * JSON body that may be compressed and XOR-masked. The constructor starts an async receive loop
 * that reads frames, unmasks and decompresses them, and routes them. A frame with bit 30 set
 * completes a pending Call, matched by rpc id. Any other frame goes to MessageHandle. On the send
 * side, messages are serialized, compressed when that helps, masked and written as three parts.
 * Dispose fails outstanding calls, disposes the channel and removes the session from its Network.
 */
using CyroZa;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
namespace JALNEDOR.Unity
{
    public sealed class Session : JALNEDOR.ISession, IDisposable
    {
        public long Id { get; set; }

        /// <summary>
        /// Bit 28 of the flag word marks a masked body; OnReceived strips it from the rpc id.
        /// </summary>
        private const uint MaskEncrypt = (uint)1 << 28;

        /// <summary>
        /// One counter shared by every session, so rpc ids come from a single sequence that starts
        /// at 1.
        /// </summary>
        private static volatile uint sLastRpcId;

        private bool isValid = false;
        public bool IsValid { get { return this.isValid; } }


        public string RemoteAddress => this.mChannel.GetRemoteAddress();
        public ChannelType ChannelType => this.mChannel.ChannelType;
        /// <summary>
        /// Pending Call continuations keyed by rpc id. An entry is removed when its reply arrives
        /// or its call is cancelled, and all entries are removed in Dispose.
        /// </summary>
        private readonly Dictionary<uint, Action<byte[], int, int>> requestCallback = new Dictionary<uint, Action<byte[], int, int>>();

        /// <summary>
        /// Set when a Call reply is delivered; the receive loop then awaits a zero-delay timer once
        /// before its next Recv.
        /// </summary>
        private bool isRpc;

        private readonly Network mNetwork;
        private readonly IChannel mChannel;

        private static uint MakeRpcId()
        {
            ++sLastRpcId;

            return sLastRpcId;
        }

        private long mReceiveBytesSum = 0;
        public long ReceiveBytesSum { get { return mReceiveBytesSum; } }

        private long mSendBytesSum = 0;
        public long SendBytesSum { get { return mSendBytesSum; } }

        private IMessageHandle _MessageHandle = null;
        /// <summary>
        /// Falls back to the network's handler until a handler is set for this session.
        /// </summary>
        public IMessageHandle MessageHandle
        {
            get
            {
                if (_MessageHandle == null)
                    return mNetwork.MessageHandle;
                return _MessageHandle;
            }
            set
            {
                _MessageHandle = value;
            }
        }

        /// <summary>
        /// Reused for every frame: cleared and refilled with the header and body parts on each
        /// send.
        /// </summary>
        private List<byte[]> ByteList=new List<byte[]>();

        public Session(Network network, IChannel channel)
        {
            this.Id = IdGenerater.GenerateId();

            this.mNetwork = network;
            
            this.mChannel = channel;

            // Starts the receive loop before the session is marked valid; the loop keeps running
            // until Id becomes 0.
            this.SessionStartRecv();

            this.isValid = true;
        }
        public string GetDebugInfo()
        {
            return $"SS id {this.Id}, channel '{this.mChannel.GetDebugInfo()}'.";
        }
        public long GetId()
        {
            return this.Id;
        }
        public void Dispose()
        {
            if(mNetwork.DebugMe)
                JALNEDOR.Base.Context.Info($"Session - Dispose : {RemoteAddress} ss-id {Id} channel-id {mChannel.Id} .");

            // Id 0 means the session is already disposed, so later calls stop here after the debug
            // log.
            if (this.Id == 0)
            {
                return;
            }
            long id = this.Id;
            this.Id = 0;

            this.isValid = false;

            // Copied before clearing, so each pending Call runs with a null buffer. Its callback
            // then completes the task with either a result or an exception, so no caller is left
            // waiting.
            var pending = new List<Action<byte[], int, int>>(this.requestCallback.Values);
            this.requestCallback.Clear();
            foreach (var pendingAction in pending)
            {
                pendingAction(null, 0, 0);
            }

            // Channel disposal also removes the channel from its service.
            this.mChannel.Dispose();

            this.mNetwork.RemoveSession(id);
        }
        
        /// <summary>
        /// async void: exceptions from Recv are caught inside the loop and end the session instead
        /// of reaching a caller.
        /// </summary>
        private async void SessionStartRecv()
        {
            var timerComponent = mNetwork.TimerManager;
            while (true)
            {
                if (this.Id == 0)
                {
                    return;
                }
                byte[] messageBytes;
                try
                {
                    if (this.isRpc)
                    {
                        this.isRpc = false;
                        await timerComponent.WaitAsync(0);
                    }
                    messageBytes = await this.mChannel.Recv();
                }
                catch (Exception)
                {
                    // Any receive failure disposes the session, which zeroes Id, so the next check
                    // breaks out of the loop.
                    if (this.Id != 0)
                    {
                        this.Dispose();
                    }
                    if (this.Id == 0)
                    {
                        break;
                    }
                    continue;
                }
                OnMessageReceived(messageBytes, 0, messageBytes.Length);
            }
        }

        private void OnMessageReceived(byte[] buffer, int offset, int length)
        {
            // A frame needs at least the 6 header bytes: 2 for the opcode and 4 for the flag word.
            if (length < 6)
            {
                LogHelper.ErrorFormat("Exp38909892 Invalid message data len {0}. channel '{1}'.", new object[] { length, this.mChannel.GetType() });
                return;
            }

            try
            {
                byte[] uda = buffer;

                ushort opcode = System.BitConverter.ToUInt16(buffer, offset);

                uint flag = System.BitConverter.ToUInt32(buffer, offset + 2);

                // Unmasking is done in place, before decompression, the reverse of the send side,
                // which compresses first and masks last. The key is the 4 bytes of the int opcode
                // + 299, so it depends only on the opcode.
                if ((flag & MaskEncrypt) != 0)
                {
                    // 解密
                    byte[] ks = BitConverter.GetBytes(opcode + 299);
                    SimpleDecrypt(uda, offset + 6, length - 6, ks);
                }

                // Bit 31 marks a compressed body; the decompressed array replaces the buffer for
                // the rest of this frame.
                bool isZip = ((flag & (1u << 31))!=0);
                if (isZip)
                {
                    // 解压处理
                    uda = ZipHelper.Decompress(buffer, offset + 6, length - 6);

                    offset = offset;
                    length = uda.Length;
                }
                else
                {
                    // A plain body stays in the original buffer, so the range only skips the 6
                    // header bytes.
                    offset += 6;
                    length -= 6;
                }

                // The whole flag word is passed as rpcId; OnReceived masks the flag bits off.
                this.OnReceived(flag, opcode, uda, offset, length);
            }
            catch (Exception e)
            {
                Log.Error("_OnMessageRecevied exception\n" + e.ToString());
            }
        }
        public void OnReceived(uint rpcId, ushort opcode, byte[] messageBytes, int offset, int length)
        {
            mReceiveBytesSum += length;

            // Senders set bit 30 when isCall is false, which marks replies. Example: flag
            // 0x50000005 gives a nonzero is_call, and rpcId becomes 0x50000005 & 0x3FFFFFFF &
            // ~0x10000000 = 5, so the frame completes pending Call 5.
            uint is_call = (rpcId & 0x040000000);
            rpcId = (rpcId & 0x03FFFFFFF & ~MaskEncrypt);
            // Frames over 0x20000 (131072) bytes are only logged; they are then handled as usual.
            if (length > 0x00020000)
            {
                JALNEDOR.Base.Context.InfoFormat("Recv big msg : Op code {0}, rpc {1}, len {2}.  BIG  BIG  BIG  BIG  BIG  BIG  BIG  BIG", opcode, rpcId, length);
            }
            if (is_call == 0)
            {
                // The rpc id is passed along so the handler can answer with Reply.
                this.MessageHandle.Handle(this, rpcId, opcode, messageBytes, offset, length);
            }
            else
            {
                Action<byte[], int, int> action;
                if (!this.requestCallback.TryGetValue(rpcId, out action))
                {
                    // Replies with no pending entry, such as cancelled calls or calls cleared by
                    // Dispose, are dropped.
                    return;
                }
                // Removed before invoking, so each callback runs at most once per id.
                this.requestCallback.Remove(rpcId);
                action(messageBytes, offset, length);
            }
        }

        /// <summary>
        /// Sends the request under a fresh rpc id and returns a task that completes when the
        /// matching reply arrives. The reply is parsed as Resp. If that throws, it is parsed as
        /// Response instead, and a non-OK Status becomes an RpcException.
        /// </summary>
        public Task<Resp> Call<Req, Resp>(Req request, CancellationToken cancellationToken = default(CancellationToken))
        {
            uint rpc_id = Session.MakeRpcId();

            this.SendRpcMessage(rpc_id, request);

            var tcs = new TaskCompletionSource<Resp>();

            this.requestCallback[rpc_id] = (byte[] bytes, int offset, int count) =>
            {
                try
                {
                    Resp rsp = default(Resp);

                    Response error_resp = null;
                    try
                    {
                        rsp = JsonExtends.ToObject<Resp>(bytes, offset, count);
                    }
                    catch (Exception)
                    {
                        error_resp = JsonExtends.ToObject<Response>(bytes, offset, count);
                    }

                    // A Response with OK status after a failed Resp parse falls through, so the
                    // task completes with default(Resp).
                    if (error_resp != null && error_resp.Status != RespStatus.OK)
                    {
                        tcs.SetException(new RpcException((int)error_resp.Status, error_resp.Message));
                        return;
                    }

                    this.isRpc = true;

                    tcs.SetResult(rsp);
                }
                catch (Exception e)
                {
                    tcs.SetException(new Exception($"Rpc Error: {typeof(Response).FullName}", e));
                }
            };

            // Cancellation drops the pending entry, so a late reply is ignored, and cancels the
            // task if it has not already completed.
            cancellationToken.Register(() => { this.requestCallback.Remove(rpc_id); tcs.TrySetCanceled(); });

            return tcs.Task;
        }

        public void Send<T>(T message) where T : IMessage
        {
            // Sends with rpc id 0, taking the opcode from MessageHandle; throws once the session
            // is disposed.
            if(Id==0)
            {
                throw new Exception("session已经被Dispose了");
            }
            this.SendMessage(message, true);
        }

        /// <summary>
        /// Answers a received call. isCall false sets bit 30, so the peer routes the reply to its
        /// pending Call.
        /// </summary>
        public void Reply<Resp>(uint rpcId,Resp message) where Resp : Response
        {
            if (Id == 0)
            {
                throw new Exception("session已经被Dispose了");
            }
            SendRpcMessage(rpcId, message, false);
        }

        public void SendRpcMessageWithOpcode(uint rpcId, ushort opcode, object message, bool isCall = true)
        {
            // A zero opcode is logged and the message is not sent.
            if (opcode==0)
            {
                LogHelper.ErrorFormat("Exp389028 Invalid opcode, type '{0}'.", new object[] { message.GetType().ToString() });
                return;
            }

            // 消息头 2字节为操作码
            byte[] opBytes = BitConverter.GetBytes(opcode);

            if (!isCall)
            {
                // Bit 30 marks the frame as a reply.
                rpcId |= (UInt32)(1 << 30);
            }

            // 消息体
            byte[] content = JsonExtends.ToBytes(message);

            // Bodies over 120000 bytes are only logged, with the first two serialized bytes read
            // as a second opcode; they are still sent.
            if (content.Length > 120000)
            {
                IBuffer buff = new DynamicBuffer(1024, 81920);
                buff.reset();
                buff.write(content, 0, content.Length);
                // 读取内部真正的操作码
                ushort op = buff.ReadUShort();

                LogHelper.ErrorFormat("Exp3894092 Too many bytes to send ! op {0}. l2_op {1}. len {2}.", new object[] { opcode, op, content.Length });
            }

            // Bodies over 2048 bytes are compressed. The compressed form, with bit 31 set, is kept
            // only if it is smaller.
            if (content.Length > 2048)
            {
                byte[] sb = ZipHelper.Compress(content);
                if (sb.Length < content.Length)
                {
                    content = sb;
                    rpcId |= (1u << 31);
                }
            }

            // Always true, so every frame built here is masked and carries bit 28.
            bool isNeedEncrypt = true;
            if (isNeedEncrypt)
            {
                byte[] ks = BitConverter.GetBytes(opcode + 299);
                SimpleEncrypt(content, 0, content.Length, ks);
                rpcId |= MaskEncrypt;
            }

            // Wire order is opcode (2 bytes), flag word (4 bytes), then body; BitConverter writes
            // both header fields in the machine's byte order.
            byte[] rpcHeadBytes = BitConverter.GetBytes(rpcId);
            ByteList.Clear();
            ByteList.Add(opBytes);
            ByteList.Add(rpcHeadBytes);
            ByteList.Add(content);
            this.mChannel.Send(ByteList);
            // Counts body bytes after compression; the 6 header bytes are not included.
            mSendBytesSum += content.Length;
        }

        /// <summary>
        /// Sends an already-serialized body unchanged. It is neither compressed nor masked, and
        /// bits 28 and 31 are not added, so the receiver reads it as plain unless the caller set
        /// them in rpcId.
        /// </summary>
        public void SendBytes(uint rpcId, ushort opcode,byte[] messageBytes, bool isCall = true)
        {
            // 消息头 2字节为操作码
            byte[] opBytes = BitConverter.GetBytes(opcode);

            if (!isCall)
                rpcId |= (UInt32)(1 << 30);
            byte[] rpcHeadBytes = BitConverter.GetBytes(rpcId);
            ByteList.Clear();
            ByteList.Add(opBytes);
            ByteList.Add(rpcHeadBytes);
            ByteList.Add(messageBytes);
            this.mChannel.Send(ByteList);
            mSendBytesSum += messageBytes.Length;
        }

        public void SendMessage(Object message, bool call=true)
        {
            ushort opcode = this.MessageHandle.GetOpcode(message);

            this.SendRpcMessageWithOpcode(0, opcode, message, call);
        }

        public void SendMessageWithOpcode(ushort opcode,Object message, bool call=true)
        {
            this.SendRpcMessageWithOpcode(0, opcode, message, call);
        }

        public void SendRpcMessage(uint rpcId,Object message, bool call=true)
        {
            ushort opcode = this.MessageHandle.GetOpcode(message);

            this.SendRpcMessageWithOpcode(rpcId, opcode, message, call);
        }

        /// <summary>
        /// 加密处理
        /// </summary>
        /// <param name="d">数据</param>
        /// <param name="offset">开始</param>
        /// <param name="length">长度</param>
        /// <param name="ks">密钥</param>
        public static void SimpleEncrypt(byte[] d, int offset, int length, byte[] ks)
        {
            // XOR with a repeating key is its own inverse, so encryption and decryption share one
            // routine.
            XOR_Imp(d, offset, length, ks);
        }

        /// <summary>
        /// 解密
        /// </summary>
        public static void SimpleDecrypt(byte[] d, int offset, int length, byte[] ks)
        {
            XOR_Imp(d, offset, length, ks);
        }

        /// <summary>
        ///     字节流异或运算
        /// </summary>
        /// <param name="data">数据</param>
        /// <param name="offset">开始</param>
        /// <param name="length">长度</param>
        /// <param name="ks">密钥</param>
        private static void XOR_Imp(byte[] data, int offset, int length, byte[] ks)
        {
            // The key index starts at 0 at offset, not at the array start. Example: with a 4-byte
            // key, data[offset + 5] is XORed with ks[1].
            var ks_idx = 0;
            for (int i = offset; i < (offset + length); i++)
            {
                // Stops at the array end if offset + length runs past it.
                if (!(i < data.Length))
                    break;

                var d = data[i];

                var ks_byte = ks[ks_idx % ks.Length];
                ks_idx++;

                data[i] = (Byte)(d ^ ks_byte);
            }
        }
    }
}
