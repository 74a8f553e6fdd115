/*
 * Wraps Lidgren UDP peers as a channel service that runs either as a server, which listens on
 * host:port and accepts connections, or as a client, which opens one outgoing connection at a
 * time. GotMessage drains the peer's incoming queue. A Connected status becomes a UDPChannel,
 * which is registered by its remote endpoint string and completes a waiting accept or connect
 * task. Data messages are queued on the sender's channel, and a Disconnected status notifies and
 * removes that channel. Each UDPChannel frames outgoing payloads with a 16-bit length prefix and
 * hands queued incoming payloads to at most one pending Recv task. That task completes either at
 * once or in the UpdateChannel sweep that ends every GotMessage call.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using JALNEDOR.Base;
using Lidgren.Network;
using CyroZa;

namespace JALNEDOR.Unity
{
    /// <summary>
    /// One connection of a UDPChannelService: it frames and sends payloads and buffers received
    /// ones until Recv takes them.
    /// </summary>
    internal class UDPChannel : IChannel
    {
        /// <summary>
        /// The cast keeps the numeric value, so each PacketFlags member becomes the
        /// NetDeliveryMethod whose byte value it shares; the default ReliableOrdered maps correctly
        /// only while both enums use the same byte for it.
        /// </summary>
        internal static NetDeliveryMethod ToNetDeliveryMethod(PacketFlags flags)
        {
            return (NetDeliveryMethod) ((byte) flags);
        }

        UDPChannelService mService = null;
        NetConnection mConn = null;
        /// <summary>
        /// Built from the connection's peer and the service key in the constructor; Dispose clears
        /// it.
        /// </summary>
        NetXtea mEncrptionImp = null;

        public NetConnection conn
        {
            get { return mConn; }
        }

        public NetXtea encrptionImp
        {
            get { return mEncrptionImp; }
        }

        /// <summary>
        /// Filled by PushIncomeData from the service's GotMessage and drained one item at a time by
        /// UpdateChannel; access is locked on the queue itself.
        /// </summary>
        Queue<byte[]> mIncomeDataList = new Queue<byte[]>();
        /// <summary>
        /// The single pending receive; Recv throws while it is set, and it is cleared just before
        /// being completed or cancelled.
        /// </summary>
        TaskCompletionSource<byte[]> mRecvTCS = null;
        object mRecvOpLock = new object();
        
        /// <summary>
        /// conn must be non-null because its Peer is read at once to build the cipher object.
        /// </summary>
        public UDPChannel(UDPChannelService service, byte[] enk, NetConnection conn, ChannelType channelType)
            : base(service, channelType)
        {
            mService = service;

            mConn = conn;
            mEncrptionImp = new NetXtea(mConn.Peer, enk);
        }

        public override string ToString()
        {
            var s = base.ToString();
            return s;
        }

        /// <summary>
        /// Called by the service's RemoveChannel after the channel has left both lookup tables; it
        /// disconnects the peer connection, drops unread payloads and cancels any pending Recv.
        /// </summary>
        public override void Dispose()
        {
            mService = null;
            mConn.Disconnect("Bye~D");
            mEncrptionImp = null;
            mIncomeDataList.Clear();
            lock (mRecvOpLock)
            {
                if (mRecvTCS != null)
                {
                    // The awaiting caller sees a cancelled task rather than a null payload.
                    mRecvTCS.SetCanceled();
                    mRecvTCS = null;
                }
            }

            base.Dispose();
        }

        /// <summary>
        /// The returned endpoint string is the key the service uses in mChannelDic, so it must
        /// match msg.SenderConnection.RemoteEndPoint.ToString() for incoming messages to find this
        /// channel.
        /// </summary>
        public override string GetRemoteAddress()
        {
            if (conn == null)
                return "";

            return conn.RemoteEndPoint.ToString();
        }

        public override string GetDebugInfo()
        {
            if (mConn == null)
                return "Conn is null.";

            return string.Format("UDP CHANNEL : '{0}'.", mConn.ToString());
        }

        /// <summary>
        /// Sends the whole array; a null buffer throws at buffer.Length.
        /// </summary>
        public override void Send(byte[] buffer, byte channelID = 0, PacketFlags flags = PacketFlags.ReliableOrdered)
        {
            Send(buffer, 0, buffer.Length, channelID, flags);
        }
        /// <summary>
        /// Frame layout is a UInt16 length followed by the payload bytes, the same layout
        /// GotMessage reads back. A length above 65535 cannot fit the prefix, so it is logged and
        /// nothing is sent; for example, 70000 bytes are rejected while 65535 bytes go out with
        /// prefix 0xFFFF.
        /// </summary>
        public override void Send(byte[] buffer, int offset, int length, byte channelID = 0, PacketFlags flags = PacketFlags.ReliableOrdered)
        {
            if (mConn == null)
            {
                LogHelper.ErrorFormat("Exp38939208 Conn is null !");
                return;
            }

            var len = length;
            if (len > ushort.MaxValue)
            {
                LogHelper.ErrorFormat("Exp8339055 Message is too big !! Len {0}.", len);
                return;
            }

            // send merge
            var msg = mConn.Peer.CreateMessage();
            msg.Write((UInt16)len);
            msg.Write(buffer, offset, len);
            Encrypt(msg);
            // The caller's flags choose reliability and ordering, and channelID picks the Lidgren
            // sequence channel.
            mConn.SendMessage(msg, ToNetDeliveryMethod(flags), channelID);

            // Flushing here pushes the message out right away instead of waiting for the peer's
            // next send cycle.
            mConn.Peer.FlushSendQueue();
        }
        /// <summary>
        /// Merges several buffers into one message under a single prefix for their total, so the
        /// receiver gets them as one payload. For example, buffers of 10 and 20 bytes produce
        /// prefix 30 followed by 30 bytes. An empty list still sends a frame with prefix 0.
        /// </summary>
        public override void Send(List<byte[]> buffers, byte channelID = 0, PacketFlags flags = PacketFlags.ReliableOrdered)
        {
            if (mConn == null)
            {
                LogHelper.ErrorFormat("Exp38939208 Conn is null !");
                return;
            }
            int len = 0;
            for (int i = 0; i < buffers.Count; ++i)
                len += buffers[i].Length;

            // send merge
            if (len > ushort.MaxValue)
            {
                // The limit applies to the summed length, not to each buffer.
                LogHelper.ErrorFormat("Exp8339057 Message is too big !! Len {0}.", len);
                return;
            }

            var msg = mConn.Peer.CreateMessage();
            msg.Write((UInt16)len);
            for (int i = 0; i < buffers.Count; ++i) 
            {
                var buffer = buffers[i];
                msg.Write(buffer);
            }
            Encrypt(msg);
            mConn.SendMessage(msg, ToNetDeliveryMethod(flags), channelID);
            mConn.Peer.FlushSendQueue();
        }
        /// <summary>
        /// Registers the pending receive under the lock, then calls UpdateChannel so a payload
        /// already queued completes the task immediately. Otherwise the task stays pending until a
        /// later GotMessage sweep delivers data, or until Dispose cancels it.
        /// </summary>
        public override Task<byte[]> Recv()
        {
            Task<byte[]> t = null;
            lock (mRecvOpLock)
            {
                if (mRecvTCS != null)
                {
                    throw new System.Exception("Invalid recv tcs status !!!");
                }

                mRecvTCS = new TaskCompletionSource<byte[]>();
                t = mRecvTCS.Task;
            }
            UpdateChannel();
            return t;
        }

        /// <summary>
        /// Hands at most one queued payload to the pending Recv per call, and does nothing when no
        /// Recv is waiting. Both Recv and the end of every GotMessage drain call it.
        /// </summary>
        public override void UpdateChannel()
        {
            if (mRecvTCS == null)
            {
                return;
            }

            
            var data = PopIncomeData();
            if (data != null)
            {
                lock (mRecvOpLock)
                {
                    // The field is cleared before SetResult, so a continuation that runs inline
                    // and calls Recv again finds no pending receive and does not hit the
                    // exception.
                    var tcs = mRecvTCS;
                    mRecvTCS = null;
                    tcs.SetResult(data);
                }
            }


        }

        /// <summary>
        /// Hex text of the buffer's bytes from index 0 up to LengthBytes, ignoring spare capacity
        /// in Data.
        /// </summary>
        public static string NetBufferToString(NetBuffer nb)
        {
            return StringUtil.BytesToHexString(nb.Data, 0, nb.LengthBytes);
        }

        void Encrypt(NetOutgoingMessage m)
        {
        }

        public void Decrypt(NetIncomingMessage m)
        {
        }

        /// <summary>
        /// Called by the service for each Data message whose sender matches this channel.
        /// </summary>
        public void PushIncomeData(byte[] data)
        {
            lock (mIncomeDataList)
            {
                mIncomeDataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Returns null when the queue is empty, which leaves a pending Recv waiting.
        /// </summary>
        public byte[] PopIncomeData()
        {
            byte[] data = null;
            lock (mIncomeDataList)
            {
                if (mIncomeDataList.Count == 0)
                    return null;
                data = mIncomeDataList.Dequeue();
            }
            return data;
        }

        /// <summary>
        /// Lets the service raise the base error event for this channel; GotMessage passes
        /// SocketError.Disconnecting before it removes the channel.
        /// </summary>
        public void OnErrorImp(SocketError se)
        {
            OnError(this, se);
        }
    }

    /// <summary>
    /// Which constructor is used decides the role: the server one sets mNetServer and the client
    /// one sets mNetClient, and GetMyPeer and GotMessage branch on whichever is non-null.
    /// </summary>
    internal class UDPChannelService : IChannelService
    {
        private Network mNetwork = null;

        /// <summary>
        /// False when no Network is attached.
        /// </summary>
        public bool DebugMe
        {
            get
            {
                if (mNetwork == null)
                    return false;
                return mNetwork.DebugMe;
            }
        }

        /// <summary>
        /// Actions queued through Add run when Update is called; Dispose sets it to null and uses
        /// that as its already-disposed marker.
        /// </summary>
        Poller poller = new Poller();

        public string localAddress
        {
            get { return mLocalAddress; }
        }

        /// <summary>
        /// local address string.
        /// </summary>
        string mLocalAddress = "";

        NetClient mNetClient = null;
        NetServer mNetServer = null;
        /// <summary>
        /// Maps channel Id to remote endpoint string; kept in step with mChannelDic by AddChannel
        /// and RemoveChannel.
        /// </summary>
        Dictionary<long, string> mChannelId2RemoteAddDic = new Dictionary<long, string>();
        /// <summary>
        /// Maps remote endpoint string to channel, so only one channel can exist per endpoint.
        /// </summary>
        Dictionary<string, UDPChannel> mChannelDic = new Dictionary<string, UDPChannel>();
        int mLastErr = 0;
        /// <summary>
        /// Filled from the constructor's key with CopyTo, which throws if the key is longer than 16
        /// bytes; every channel gets this array.
        /// </summary>
        byte[] mEnKey = new byte[16];
        public int lastErr
        {
            get { return mLastErr; }
        }

        public string lastErrMsg
        {
            get { return mLastErrMsg; }
        }

        /// <summary>
        /// The one outstanding AcceptChannel task; GotMessage completes it with the next accepted
        /// channel.
        /// </summary>
        TaskCompletionSource<IChannel> mAcceptTCS = null;
        // Connections accepted while no AcceptChannel call waits; the next calls take them in order.
        Queue<UDPChannel> mAcceptedList = new Queue<UDPChannel>();
        object mAcceptOpLock = new object();
        /// <summary>
        /// The one outstanding ConnectChannel task; it completes with the channel on Connected, or
        /// with null on disconnect, CancelConnect or Dispose.
        /// </summary>
        TaskCompletionSource<IChannel> mConnectTCS = null;
        object mConnectLock = new object();
        /// <summary>
        /// Server role. host must be an IP literal because IPAddress.Parse throws on names. Buffer
        /// sizes scale with max_connections; with the default 900 the send buffer is 1024*350*900 =
        /// 322,560,000 bytes and the receive buffer is 1024*150*900 = 138,240,000 bytes.
        /// </summary>
        public UDPChannelService(Network network, string net_work_inst_id, byte[] enk, string host, int port, int max_connections = 900)
        {
            mNetwork = network;
            mLocalAddress = host + ":" + port;
            enk.CopyTo(mEnKey, 0);
            var config = new NetPeerConfiguration(net_work_inst_id);
            config.AutoFlushSendQueue = true;
            config.LocalAddress = IPAddress.Parse(host);
            config.Port = port;
            config.MaximumConnections = max_connections;
            config.ConnectionTimeout = Context.DebugConfig.NetConnectionTimeoutSec;
            config.SendBufferSize = 1024 * 350 * max_connections;
            config.ReceiveBufferSize = 1024 * 150 * max_connections;
            if(Context.DebugConfig.OpenNetLog)
                Log.InfoFormat("UDP channel service - server : lg app id '{0}'. local add '{1}'. tot sec {2}. dc-inst {3}. tot-sec {4}.  S   S   S   S   S   S   S   S   S   S",
                    net_work_inst_id, host, Context.DebugConfig.NetConnectionTimeoutSec, Context.DebugConfig.GetHashCode(), config.ConnectionTimeout);
            mNetServer = new NetServer(config);
            // server
            mNetServer.RegisterReceivedCallback(GotMessage);
            // Start binds the socket; from then on GotMessage is invoked as messages arrive.
            mNetServer.Start();
        }

        /// <summary>
        /// Client role, with no local address or port set, so the bind is left to Lidgren and
        /// mLocalAddress stays empty.
        /// </summary>
        public UDPChannelService(Network network, string net_work_inst_id, byte[] enk)
        {
            mNetwork = network;
            // client
            var config = new NetPeerConfiguration(net_work_inst_id);
            config.AutoFlushSendQueue = true;
            config.ConnectionTimeout = Context.DebugConfig.NetConnectionTimeoutSec;
            if (Context.DebugConfig.OpenNetLog)
                Log.InfoFormat("UDP channel service - client : lg app id '{0}'. local add '{1}'. tot sec {2}. dc-inst {3}. tot-sec {4}.   C   C   C   C   C   C   C   C   C   C",
                    net_work_inst_id, "", Context.DebugConfig.NetConnectionTimeoutSec, Context.DebugConfig.GetHashCode(), config.ConnectionTimeout);

            mNetClient = new NetClient(config);
            mNetClient.RegisterReceivedCallback(GotMessage);
            mNetClient.Start();
        }

        public override string GetListenAddress()
        {
            return mLocalAddress;
        }

        /// <summary>
        /// Pending accept and connect tasks are completed with null rather than cancelled. Then the
        /// outgoing connection is dropped and each channel is removed, which also disposes it and
        /// cancels its pending Recv, before both peers shut down. A second call returns early
        /// because poller is already null.
        /// </summary>
        public override void Dispose()
        {
            if (poller == null)
            {
                return;
            }

            lock (mAcceptOpLock)
            {
                if (mAcceptTCS != null)
                {
                    mAcceptTCS.SetResult(null);
                    mAcceptTCS = null;
                }
            }
            lock (mConnectLock)
            {
                if (mConnectTCS != null)
                {
                    mConnectTCS.SetResult(null);
                    mConnectTCS = null;
                }
            }
            if (mLastOutConn != null)
                mLastOutConn.Disconnect("Cancel-Connect");
            mLastOutConn = null;
            // The keys are copied first because RemoveChannel deletes entries from mChannelDic
            // while the loop runs.
            var keys = new List<string>(mChannelDic.Keys);
            for (int i = 0; i < keys.Count; i++)
            {
                RemoveChannel(keys[i]);
            }
            mChannelDic.Clear();
            if(mNetServer != null)
                mNetServer.Shutdown("Dispose");
            if (mNetClient != null)
                mNetClient.Shutdown("Dispose");
            poller = null;
            mLocalAddress = "";
            mNetClient = null;
            mNetServer = null;
        }

        string mLastErrMsg = "";
        public override int GetLastErr()
        {
            return mLastErr;
        }
        public override string GetLastErrMsg()
        {
            return mLastErrMsg;
        }
        void ResetLastErr()
        {
            mLastErr = 0;
            mLastErrMsg = "";
        }

        public override void Add(Action action)
        {
            poller.Add(action);
        }

        /// <summary>
        /// Two lookups: id to address, then address to channel; null if either step misses.
        /// </summary>
        public override IChannel GetChannel(long id)
        {
            string remote_add = "";
            if (!mChannelId2RemoteAddDic.TryGetValue(id, out remote_add))
                return null;

            UDPChannel chn = null;
            mChannelDic.TryGetValue(remote_add, out chn);
            return chn;
        }

        /// <summary>
        /// Returns a channel accepted earlier at once if one is queued; otherwise it returns a task
        /// that the next Connected status completes. Throws on a client instance or while another
        /// accept is still pending.
        /// </summary>
        public override Task<IChannel> AcceptChannel()
        {
            lock (mAcceptOpLock)
            {
                if (mNetServer == null)
                {
                    throw new System.Exception("Net server is null !");
                }
                if (mAcceptTCS != null)
                {
                    throw new System.Exception("Accept TCS is not null !");
                }
                if (mAcceptedList.Count > 0)
                    return Task.FromResult<IChannel>(mAcceptedList.Dequeue());
                mAcceptTCS = new TaskCompletionSource<IChannel>();
                return mAcceptTCS.Task;
            }
        }

        NetConnection mLastOutConn = null;
        /// <summary>
        /// Lidgren's Connect only starts the handshake; the returned task finishes later in
        /// GotMessage. Throws on a server instance or while another connect is pending.
        /// </summary>
        public override Task<IChannel> ConnectChannel(string host, int port)
        {
            lock (mConnectLock)
            {
                if (mNetClient == null)
                {
                    throw new System.Exception("Net client is null !");
                }
                if (mConnectTCS != null)
                {
                    throw new System.Exception("Connect TCS is not null !");
                }
                mLastOutConn = mNetClient.Connect(host, port);
                mConnectTCS = new TaskCompletionSource<IChannel>();
                return mConnectTCS.Task;
            }
        }

        /// <summary>
        /// Resolves the id to its address and removes by address; an unknown id is ignored.
        /// </summary>
        public override void RemoveChannel(long id)
        {
            var remote_add = "";
            if (!mChannelId2RemoteAddDic.TryGetValue(id, out remote_add))
                return;

            RemoveChannel(remote_add);
        }

        /// <summary>
        /// Runs the actions queued through Add.
        /// </summary>
        public override void Update()
        {
            poller.Update();
        }

        public override string GetDebugInfo()
        {
            return string.Format("TCP-Service : Channel x {0}.", mChannelDic.Count);
        }

        /// <summary>
        /// One line per channel from its ToString, which adds nothing to the base class text.
        /// </summary>
        public string GetStatisticOfAllChannels()
        {
            string s_all = "Statistic of all channels : \n";
            foreach (var kv in mChannelDic)
            {
                var chn = kv.Value;
                s_all += chn.ToString();
                s_all += "\n";
            }
            return s_all;
        }

        public IChannel GetChannelByRemoteAddress(string remote_add)
        {
            UDPChannel chn = null;
            mChannelDic.TryGetValue(remote_add, out chn);
            return chn;
        }

        /// <summary>
        /// Does nothing if no connection was ever started; otherwise it disconnects that connection
        /// and resolves a pending connect with null.
        /// </summary>
        public void CancelConnect()
        {
            if (mLastOutConn == null)
                return;
            mLastOutConn.Disconnect("Cancel-Connect");
            
            lock (mConnectLock)
            {
                if (mConnectTCS != null)
                {
                    mConnectTCS.SetResult(null);
                    mConnectTCS = null;
                }
            }
        }

        /// <summary>
        /// Prefers the client peer; returns null after Dispose has cleared both.
        /// </summary>
        NetPeer GetMyPeer()
        {
            if (mNetClient != null)
                return mNetClient;
            else if (mNetServer != null)
                return mNetServer;
            else
                return null;
        }

        /// <summary>
        /// Received-message callback for the peer. It reads until the queue is empty and recycles
        /// each message. Data messages are matched to a channel by sender endpoint before the
        /// switch so the Data case can push into it. After the drain every channel runs
        /// UpdateChannel so waiting Recv calls can complete.
        /// </summary>
        public void GotMessage(Object p)
        {
            NetPeer nPeer = GetMyPeer() as NetPeer;
            NetIncomingMessage msg;
            while ((msg = nPeer.ReadMessage()) != null)
            {
                UDPChannel oriChnl = null; // 处理信息用

                if (msg.MessageType == NetIncomingMessageType.Data)
                {
                    var remote_add = msg.SenderConnection.RemoteEndPoint.ToString();
                    oriChnl = GetChannelByRemoteAddress(remote_add) as UDPChannel;
                    if (oriChnl != null)
                    {
                        oriChnl.Decrypt(msg);
                    }
                }

                switch (msg.MessageType)
                {
                    case NetIncomingMessageType.Error:
                        string errMsg = msg.ReadString();
                        Log.ErrorFormat(errMsg);
                        break;
                    case NetIncomingMessageType.Alert:
                    case NetIncomingMessageType.Warning:
                    case NetIncomingMessageType.Debug:
                        string dbgMsg = msg.ReadString();
                        Log.InfoFormat(dbgMsg);
                        break;
                    case NetIncomingMessageType.StatusChanged:
                        // A StatusChanged payload holds a status byte followed by a reason string,
                        // read in that order.
                        NetConnectionStatus status = (NetConnectionStatus)msg.ReadByte();
                        string reason = msg.ReadString();
                        Log.Info(NetUtility.ToHexString(msg.SenderConnection.RemoteUniqueIdentifier) + " ~~~~~ " + status + ": " + reason);

                        var remote_add = msg.SenderConnection.RemoteEndPoint.ToString();
                        if (status == NetConnectionStatus.Connected)
                        {
                            if (Context.DebugConfig.OpenNetLog)
                                Log.InfoFormat("Udp Connected : Network inst '{0}'. remote add '{1}'. $ $ $ $ $ $ $ $ $ $ $ $ $ $ $ $ $ $ $ $ $", 
                                mNetwork.instName, remote_add);

                            // On the server every new connection becomes an Accept channel; it
                            // goes to a waiting AcceptChannel task or is queued for the next call.
                            if (mNetServer != null)  // server
                            {
                                if (Context.DebugConfig.OpenNetLog)
                                    Log.InfoFormat("This is udp server : Network inst '{0}'. Has accept tcs {1}.", mNetwork.instName, mAcceptTCS != null);

                                lock (mAcceptOpLock)
                                {
                                    var new_chnl = new UDPChannel(this, mEnKey, msg.SenderConnection, ChannelType.Accept);
                                    AddChannel(new_chnl);
                                    if (mAcceptTCS != null)
                                    {
                                        var tcs = mAcceptTCS;
                                        mAcceptTCS = null;
                                        tcs.SetResult(new_chnl);
                                    }
                                    else
                                        mAcceptedList.Enqueue(new_chnl);
                                }

                            }
                            else if (mNetClient != null)  // client
                            {
                                // On the client a channel is created only while a connect is
                                // pending; a Connected status with no waiting ConnectChannel
                                // registers nothing.
                                lock (mConnectLock)
                                {
                                    if (Context.DebugConfig.OpenNetLog)
                                        Log.InfoFormat("This is udp client : Network inst '{0}'. Has connect tcs {1}.", mNetwork.instName, mConnectTCS != null);
                                    if (mConnectTCS != null)
                                    {
                                        var new_chnl = new UDPChannel(this, mEnKey, msg.SenderConnection, ChannelType.Connect);
                                        AddChannel(new_chnl);
                                        var tcs = mConnectTCS;
                                        mConnectTCS = null;
                                        tcs.SetResult(new_chnl);
                                    }
                                }
                            }
                        }
                        else if(status == NetConnectionStatus.Disconnecting)
                        {
                            if (Context.DebugConfig.OpenNetLog)
                                Log.InfoFormat("One conn is disconnecting : Network inst '{0}'. remote add '{1}'.  $$~~  $$~~  $$~~  $$~~  $$~~  $$~~  $$~~", 
                                    mNetwork.instName, remote_add);
                        }
                        else if (status == NetConnectionStatus.Disconnected)
                        {
                            if (Context.DebugConfig.OpenNetLog)
                                Log.InfoFormat("One conn disconnected : Network inst '{0}'. remote add '{1}'.  $~  $~  $~  $~  $~  $~  $~  $~  $~  $~  $~  $~  $~",
                                    mNetwork.instName, remote_add);
                            if (Context.DebugConfig.OpenNetLog)
                                Log.Info(GetStatisticOfAllChannels());
                            // A disconnect before the handshake finished resolves the pending
                            // connect with null.
                            if (mNetClient != null) // client
                            {
                                lock (mConnectLock)
                                {
                                    if (mConnectTCS != null)
                                    {
                                        var tcs = mConnectTCS;
                                        mConnectTCS = null;
                                        tcs.SetResult(null);
                                    }
                                }

                            }

                            oriChnl = GetChannelByRemoteAddress(remote_add) as UDPChannel;
                            if (oriChnl == null)
                            {
                                if (Context.DebugConfig.OpenNetLog)
                                    Log.InfoFormat("Info3890442 Get channel failed ! Network inst '{0}'. Remote address '{1}'. ",
                                        mNetwork.instName, remote_add);
                            }
                            else
                            {
                                // Owners are notified first, and RemoveChannel then unregisters
                                // and disposes the channel.
                                oriChnl.OnErrorImp(SocketError.Disconnecting);
                                RemoveChannel(msg.SenderConnection.RemoteEndPoint.ToString());
                            }

                        }
                        break;
                    case NetIncomingMessageType.Data:
                        // Reads the length prefix written by Send and copies that many bytes; a
                        // prefix of 0 gives an empty payload.
                        UInt16 pkg_len = msg.ReadUInt16();
                        var data = new byte[pkg_len];
                        msg.ReadBytes(data, 0, pkg_len);
                        // oriChnl is null when no channel is registered for the sender, and the
                        // payload is dropped.
                        if (oriChnl != null)
                        {
                            oriChnl.PushIncomeData(data);
                        }
                        break;
                    default:
                        Log.Error("Unhandled type: " + msg.MessageType + " " + msg.LengthBytes + " bytes " + msg.DeliveryMethod + "|" + msg.SequenceChannel);
                        break;
                }
                // Returns the message to Lidgren's pool, so it must not be used after this call.
                nPeer.Recycle(msg);
            }
            // A snapshot is taken because completing Recv tasks can run continuations that add or
            // remove channels; the reused field avoids a new list on each call.
            mTempChannelList.Clear();
            mTempChannelList.AddRange(mChannelDic.Values);
            for (int i = 0; i < mTempChannelList.Count; ++i)
            {
                var chn = mTempChannelList[i];
                chn.UpdateChannel();
            }
        }

        List<UDPChannel> mTempChannelList = new List<UDPChannel>();

        /// <summary>
        /// A channel already registered for the same address is removed and disposed first, so the
        /// new one replaces it. Adding to the id map throws if the same Id is already present.
        /// Returns 0.
        /// </summary>
        public int AddChannel(UDPChannel channel)
        {
            var remote_add = channel.GetRemoteAddress();
            if (mChannelDic.ContainsKey(remote_add))
            {
                Log.ErrorFormat("Exp393090 Channel reg duplicated ! Remote add '{0}'.", remote_add);
                RemoveChannel(remote_add);
            }

            mChannelId2RemoteAddDic.Add(channel.Id, remote_add);
            mChannelDic.Add(remote_add, channel);
            if (Context.DebugConfig.OpenNetLog)
            {
                Log.InfoFormat("Add channel : {0}, local '{1}', remote '{2}'. channel {3}.  ++c  ++c  ++c  ++c  ++c  ++c",
                    mNetwork.instName, localAddress, channel.GetRemoteAddress(), channel.Id);
            }
            return 0;
        }

        /// <summary>
        /// Removes the channel from both maps before disposing it; an unknown address is a no-op.
        /// Returns 0 in both cases.
        /// </summary>
        public int RemoveChannel(string remote_add)
        {
            UDPChannel chan = null;
            mChannelDic.TryGetValue(remote_add, out chan);
            if (chan != null)
            {
                if (Context.DebugConfig.OpenNetLog)
                {
                    Log.InfoFormat("Remove channel : {0}, local '{1}', remote '{2}'. channel {3}.  --c  --c  --c  --c  --c  --c", mNetwork.instName, localAddress, chan.GetRemoteAddress(), chan.Id);
                }
                mChannelId2RemoteAddDic.Remove(chan.Id);
                mChannelDic.Remove(remote_add);
                chan.Dispose();
            }
            return 0;
        }
    }
}
