// Replacement for Lidgren.Network (not served by any registry): NetPeer, NetClient, NetServer,
// NetConnection and NetPeerConfiguration, as far as the game's UDP channel service calls them, over
// real UDP sockets. Each peer owns one socket and one thread, which runs the handshake (connect,
// accept, answer), acknowledges and resends data until acknowledged, releases it in order (large
// messages go in fragments), sends heartbeats, times connections out and tells of a goodbye.
// Received data and status changes are queued for ReadMessage, and the registered callback is
// posted to the SynchronizationContext it was registered on, so it runs on that thread.
// A local Disconnect sends the goodbye and drops the connection without a status message.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Lidgren.Network
{
    public sealed class NetPeerConfiguration
    {
        internal readonly string AppIdentifier;

        public NetPeerConfiguration(string appIdentifier)
        {
            AppIdentifier = appIdentifier;
        }

        /// <summary>
        /// This setting has no effect in this stub, where messages go out as SendMessage is called.
        /// With this set to false, Lidgren holds outgoing messages until FlushSendQueue is called.
        /// </summary>
        public bool AutoFlushSendQueue { get; set; } = true;
        public IPAddress LocalAddress { get; set; } = IPAddress.Any;
        public int Port { get; set; }
        public int MaximumConnections { get; set; } = 32;
        public float ConnectionTimeout { get; set; } = 25;
        public int SendBufferSize { get; set; } = 131071;
        public int ReceiveBufferSize { get; set; } = 131071;
    }

    public sealed class NetConnection
    {
        internal NetConnectionStatus Status = NetConnectionStatus.InitiatedConnect;
        internal readonly int Token;
        internal long LastHeard, LastSent;
        internal int HandshakeCount;
        internal uint SendNext, RecvNext;
        internal readonly Dictionary<uint, byte[]> Unacked = new Dictionary<uint, byte[]>();
        internal readonly Dictionary<uint, long> SentAt = new Dictionary<uint, long>();
        internal readonly Dictionary<uint, byte[]> Early = new Dictionary<uint, byte[]>();
        internal readonly NetBuffer Assembly = new NetBuffer();

        internal NetConnection(NetPeer peer, IPEndPoint remote, int token)
        {
            Peer = peer;
            RemoteEndPoint = remote;
            Token = token;
            LastHeard = LastSent = peer.Now;
        }

        public NetPeer Peer { get; }
        public IPEndPoint RemoteEndPoint { get; }
        public long RemoteUniqueIdentifier { get; internal set; }

        /// <summary>
        /// This stub ignores the delivery method and the sequence channel, and returns nothing. A
        /// message sent on a connection that is not yet connected, or no longer connected, is
        /// silently dropped. Lidgren honours both arguments and returns a NetSendResult that
        /// reports such a failure.
        /// </summary>
        public void SendMessage(NetOutgoingMessage msg, NetDeliveryMethod method, int sequenceChannel)
        {
            Peer.SendData(this, msg);
        }

        public void Disconnect(string byeMessage)
        {
            Peer.Disconnect(this, byeMessage);
        }

        public override string ToString()
        {
            return "[NetConnection to " + RemoteEndPoint + " " + Status + "]";
        }
    }

    public class NetPeer
    {
        const byte PktConnect = 1, PktConnectAck = 2, PktData = 3, PktAck = 4, PktPing = 5, PktBye = 6;
        const int FragmentSize = 1200;
        const int ResendMs = 100, PingMs = 1000, HandshakeMs = 1000, HandshakeTries = 5;

        internal readonly NetPeerConfiguration Configuration;
        readonly object mSync = new object();
        readonly Dictionary<IPEndPoint, NetConnection> mConnections = new Dictionary<IPEndPoint, NetConnection>();
        readonly Queue<NetIncomingMessage> mIncoming = new Queue<NetIncomingMessage>();
        readonly Stopwatch mClock = Stopwatch.StartNew();
        readonly Random mRandom = new Random();
        readonly long mUniqueId;
        Socket mSocket;
        IPEndPoint mConnectedTo;
        volatile bool mRunning;
        SendOrPostCallback mCallback;
        SynchronizationContext mContext;

        protected NetPeer(NetPeerConfiguration config)
        {
            Configuration = config;
            mUniqueId = ((long)mRandom.Next() << 32) | (uint)mRandom.Next();
        }

        internal long Now { get { return mClock.ElapsedMilliseconds; } }

        public void Start()
        {
            mSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            try
            {
                mSocket.SendBufferSize = Configuration.SendBufferSize;
                mSocket.ReceiveBufferSize = Configuration.ReceiveBufferSize;
            }
            catch (SocketException)
            {
                // The system keeps its own limit.
            }
            mSocket.Bind(new IPEndPoint(Configuration.LocalAddress, Configuration.Port));
            mRunning = true;
            new Thread(Run) { IsBackground = true, Name = "UDP peer " + Configuration.AppIdentifier }.Start();
        }

        public void Shutdown(string bye)
        {
            lock (mSync)
            {
                foreach (var c in new List<NetConnection>(mConnections.Values))
                    Disconnect(c, bye);
                mRunning = false;
            }
            mSocket?.Close();
        }

        public void RegisterReceivedCallback(SendOrPostCallback callback, SynchronizationContext syncContext = null)
        {
            mContext = syncContext ?? SynchronizationContext.Current;
            if (mContext == null)
                throw new InvalidOperationException("A SynchronizationContext is needed to run the received callback on the right thread");
            mCallback = callback;
        }

        public NetOutgoingMessage CreateMessage()
        {
            return new NetOutgoingMessage();
        }

        public NetIncomingMessage ReadMessage()
        {
            lock (mSync)
                return mIncoming.Count > 0 ? mIncoming.Dequeue() : null;
        }

        /// <summary>
        /// This body is empty, so the message is only left to the garbage collector; Lidgren takes
        /// it back into its message pool for reuse.
        /// </summary>
        public void Recycle(NetIncomingMessage msg)
        {
        }

        // Messages leave as they are sent.
        public void FlushSendQueue()
        {
        }

        internal NetConnection Open(IPEndPoint remote)
        {
            lock (mSync)
            {
                NetConnection old;
                if (mConnections.TryGetValue(remote, out old))
                    Disconnect(old, "Reconnecting");
                // A client talks to one server: the connected socket hears of a refused port.
                mSocket.Connect(remote);
                mConnectedTo = remote;
                var c = new NetConnection(this, remote, mRandom.Next());
                mConnections[remote] = c;
                SendConnect(c);
                return c;
            }
        }

        internal void SendData(NetConnection c, NetBuffer msg)
        {
            lock (mSync)
            {
                if (c.Status != NetConnectionStatus.Connected)
                    return;
                int offset = 0;
                do
                {
                    int n = Math.Min(FragmentSize, msg.LengthBytes - offset);
                    var p = new NetBuffer();
                    p.Write(PktData);
                    p.Write(c.SendNext);
                    p.Write((byte)(offset + n == msg.LengthBytes ? 1 : 0));
                    p.Write(msg.Data, offset, n);
                    var datagram = Bytes(p);
                    c.Unacked[c.SendNext] = datagram;
                    c.SentAt[c.SendNext] = Now;
                    c.SendNext++;
                    Send(c, datagram);
                    offset += n;
                } while (offset < msg.LengthBytes);
            }
        }

        internal void Disconnect(NetConnection c, string bye)
        {
            lock (mSync)
            {
                if (c.Status == NetConnectionStatus.Disconnected)
                    return;
                var p = new NetBuffer();
                p.Write(PktBye);
                p.Write(bye);
                Send(c, Bytes(p));
                c.Status = NetConnectionStatus.Disconnected;
                mConnections.Remove(c.RemoteEndPoint);
            }
        }

        void Run()
        {
            var buffer = new byte[65536];
            while (mRunning)
            {
                try
                {
                    if (mSocket.Poll(5000, SelectMode.SelectRead) || mSocket.Poll(0, SelectMode.SelectError))
                    {
                        EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                        int n = mSocket.ReceiveFrom(buffer, ref from);
                        lock (mSync)
                            Receive((IPEndPoint)from, buffer, n);
                    }
                }
                catch (SocketException e)
                {
                    // A refused port (reported to a client's connected socket) ends that connection.
                    NetConnection c;
                    lock (mSync)
                        if (mConnectedTo != null && mConnections.TryGetValue(mConnectedTo, out c))
                            Drop(c, "Remote refused: " + e.SocketErrorCode);
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (Exception e)
                {
                    // A malformed datagram is dropped.
                    Post(Text(NetIncomingMessageType.Warning, null, "Bad datagram: " + e.Message));
                }
                lock (mSync)
                    Tick();
            }
        }

        void Receive(IPEndPoint from, byte[] buffer, int n)
        {
            if (n < 1 || !mRunning)
                return;
            var r = new NetBuffer();
            r.Write(buffer, 0, n);
            byte type = r.ReadByte();
            NetConnection c;
            mConnections.TryGetValue(from, out c);
            if (type == PktConnect && this is NetServer)
            {
                string app = r.ReadString();
                long remoteId = r.ReadInt64();
                int token = (int)r.ReadUInt32();
                if (c != null && c.Token != token)
                {
                    Drop(c, "Reconnected");
                    c = null;
                }
                if (c == null)
                {
                    string refusal = app != Configuration.AppIdentifier ? "Wrong application identifier!"
                        : mConnections.Count >= Configuration.MaximumConnections ? "Server full" : null;
                    if (refusal != null)
                    {
                        var bye = new NetBuffer();
                        bye.Write(PktBye);
                        bye.Write(refusal);
                        mSocket.SendTo(Bytes(bye), from);
                        return;
                    }
                    c = new NetConnection(this, from, token) { RemoteUniqueIdentifier = remoteId, Status = NetConnectionStatus.Connected };
                    mConnections[from] = c;
                    PostStatus(c, "Connected");
                }
                var ack = new NetBuffer();
                ack.Write(PktConnectAck);
                ack.Write(mUniqueId);
                Send(c, Bytes(ack));
            }
            if (c == null)
                return;
            c.LastHeard = Now;
            switch (type)
            {
                case PktConnectAck:
                    if (c.Status == NetConnectionStatus.InitiatedConnect)
                    {
                        c.RemoteUniqueIdentifier = r.ReadInt64();
                        c.Status = NetConnectionStatus.Connected;
                        PostStatus(c, "Connected");
                    }
                    break;
                case PktData:
                    if (c.Status == NetConnectionStatus.Connected)
                        ReceiveData(c, r);
                    break;
                case PktAck:
                    uint acked = r.ReadUInt32();
                    c.Unacked.Remove(acked);
                    c.SentAt.Remove(acked);
                    break;
                case PktBye:
                    Drop(c, r.ReadString());
                    break;
            }
        }

        void ReceiveData(NetConnection c, NetBuffer r)
        {
            uint seq = r.ReadUInt32();
            var ack = new NetBuffer();
            ack.Write(PktAck);
            ack.Write(seq);
            Send(c, Bytes(ack));
            if (seq < c.RecvNext || c.Early.ContainsKey(seq))
                return;
            var fragment = new byte[r.LengthBytes - r.Position];
            r.ReadBytes(fragment, 0, fragment.Length);
            c.Early[seq] = fragment;
            // Fragments are released in sequence; the one flagged last completes a message.
            while (c.Early.TryGetValue(c.RecvNext, out fragment))
            {
                c.Early.Remove(c.RecvNext);
                c.RecvNext++;
                c.Assembly.Write(fragment, 1, fragment.Length - 1);
                if (fragment[0] == 1)
                {
                    var msg = new NetIncomingMessage(NetIncomingMessageType.Data, c);
                    msg.Write(c.Assembly.Data, 0, c.Assembly.LengthBytes);
                    Post(msg);
                    c.Assembly.Clear();
                }
            }
        }

        void Tick()
        {
            long now = Now;
            foreach (var c in new List<NetConnection>(mConnections.Values))
            {
                if (c.Status == NetConnectionStatus.InitiatedConnect)
                {
                    if (now - c.LastSent < HandshakeMs)
                        continue;
                    if (c.HandshakeCount >= HandshakeTries)
                        Drop(c, "Failed to establish connection - no response from remote host");
                    else
                        SendConnect(c);
                    continue;
                }
                if (now - c.LastHeard > Configuration.ConnectionTimeout * 1000)
                {
                    Drop(c, "Connection timed out");
                    continue;
                }
                foreach (var kv in new List<KeyValuePair<uint, long>>(c.SentAt))
                {
                    if (now - kv.Value < ResendMs)
                        continue;
                    c.SentAt[kv.Key] = now;
                    Send(c, c.Unacked[kv.Key]);
                }
                if (now - c.LastSent >= PingMs)
                    Send(c, new[] { PktPing });
            }
        }

        void SendConnect(NetConnection c)
        {
            var p = new NetBuffer();
            p.Write(PktConnect);
            p.Write(Configuration.AppIdentifier);
            p.Write(mUniqueId);
            p.Write((uint)c.Token);
            c.HandshakeCount++;
            Send(c, Bytes(p));
        }

        void Send(NetConnection c, byte[] datagram)
        {
            c.LastSent = Now;
            try
            {
                if (c.RemoteEndPoint.Equals(mConnectedTo))
                    mSocket.Send(datagram);
                else
                    mSocket.SendTo(datagram, c.RemoteEndPoint);
            }
            catch (SocketException)
            {
                // Lost like any datagram: resend or the timeout takes care of it.
            }
            catch (ObjectDisposedException)
            {
            }
        }

        void Drop(NetConnection c, string reason)
        {
            if (c.Status == NetConnectionStatus.Disconnected)
                return;
            c.Status = NetConnectionStatus.Disconnected;
            mConnections.Remove(c.RemoteEndPoint);
            PostStatus(c, reason);
        }

        void PostStatus(NetConnection c, string reason)
        {
            var msg = Text(NetIncomingMessageType.StatusChanged, c, null);
            msg.Write((byte)c.Status);
            msg.Write(reason);
            Post(msg);
        }

        static NetIncomingMessage Text(NetIncomingMessageType type, NetConnection c, string text)
        {
            var msg = new NetIncomingMessage(type, c);
            if (text != null)
                msg.Write(text);
            return msg;
        }

        void Post(NetIncomingMessage msg)
        {
            lock (mSync)
                mIncoming.Enqueue(msg);
            var callback = mCallback;
            if (callback != null)
                mContext.Post(state => { if (mRunning) callback(state); }, this);
        }

        static byte[] Bytes(NetBuffer b)
        {
            var bytes = new byte[b.LengthBytes];
            Buffer.BlockCopy(b.Data, 0, bytes, 0, bytes.Length);
            return bytes;
        }
    }

    public sealed class NetServer : NetPeer
    {
        public NetServer(NetPeerConfiguration config) : base(config)
        {
        }
    }

    public sealed class NetClient : NetPeer
    {
        public NetClient(NetPeerConfiguration config) : base(config)
        {
        }

        public NetConnection Connect(string host, int port)
        {
            IPAddress ip;
            if (!IPAddress.TryParse(host, out ip))
                ip = Array.Find(Dns.GetHostAddresses(host), a => a.AddressFamily == AddressFamily.InterNetwork);
            return Open(new IPEndPoint(ip, port));
        }
    }
}
