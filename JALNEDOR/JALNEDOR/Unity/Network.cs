/*
 * Keeps the live sessions of this endpoint indexed four ways: by session id, by channel, by the
 * address they were dialled at, and in connect order for outgoing ones. AddSession fills the id
 * and channel maps, Connect adds the address and order entries, and RemoveSession clears all four
 * before disposing the session. Connects that are in flight are shared through mConnecting, so
 * parallel GetSession calls for one address make a single connect. A channel error is the only
 * path that both raises OnDisconnected and removes a session. Dispose stops the update, removes
 * every session and then disposes both services.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using JALNEDOR.Base;

namespace JALNEDOR.Unity
{
    /// <summary>
    /// The sessions of one endpoint over one protocol: TCP goes through TCPChannelService, UDP and
    /// KCP (reliable, ordered) through UDPChannelService with the key handed on. GetSession connects
    /// to an "ip:port" on demand; Listen accepts sessions on one. Connects, accepts and drops raise
    /// OnConnected, OnConnectFailed and OnDisconnected, and messages go to MessageHandle by opcode.
    /// All of it runs on the thread that calls Update, which Core.Run does each frame; the UDP
    /// services need a SynchronizationContext on that thread (Core.Init sets one).
    /// </summary>
    public sealed class Network : IDisposable
    {
        public delegate void SessionConnectedHandler(Network network, ISession session);
        public delegate void SessionConnectFailedHandler(Network network, string address, int err, string errMsg);
        public delegate void SessionDisconnectedHandler(Network network, ISession session);

        // Keys of the login and gate connections: placeholders, handed to the UDP channels' NetXtea.
        public static readonly byte[] LEnKey = Encoding.ASCII.GetBytes("LoginPeer-Key-01");
        public static readonly byte[] GateEnKey = Encoding.ASCII.GetBytes("GateForC--Key-01");

        public event SessionConnectedHandler OnConnected;
        public event SessionConnectFailedHandler OnConnectFailed;
        public event SessionDisconnectedHandler OnDisconnected;

        readonly NetworkProtocol mProtocol;
        readonly byte[] mKey;
        IChannelService mOutService;
        IChannelService mListenService;
        bool mDisposed;
        /// <summary>
        /// mChannelSessions maps a failing channel back to its session. mAddressSessions uses the
        /// exact string passed to GetSession, so two spellings of one endpoint are separate keys.
        /// </summary>
        readonly Dictionary<long, Session> mSessions = new Dictionary<long, Session>();
        readonly Dictionary<IChannel, Session> mChannelSessions = new Dictionary<IChannel, Session>();
        /// <summary>
        /// Outgoing sessions in connect order. Removal shifts the later ones down, which changes
        /// the index GetOutSession uses for them.
        /// </summary>
        readonly List<Session> mOutSessions = new List<Session>();
        readonly Dictionary<string, Session> mAddressSessions = new Dictionary<string, Session>();
        /// <summary>
        /// Tasks of connects still in progress. Connect removes its own entry once the attempt has
        /// finished.
        /// </summary>
        readonly Dictionary<string, Task<Session>> mConnecting = new Dictionary<string, Task<Session>>();

        public string instName { get; }
        public bool DebugMe { get; set; }
        public bool IsValid { get { return !mDisposed; } }
        public IMessageHandle MessageHandle { get; }
        internal TimerManager TimerManager { get; } = new TimerManager();

        public Network(string name, NetworkProtocol protocol, byte[] key)
        {
            instName = name;
            mProtocol = protocol;
            mKey = key;
            MessageHandle = new DefaultMessageHandler(name);
            // Registers Update with Core. Dispose unregisters it.
            Core.AddUpdate(Update);
        }

        /// <summary>Runs the services' completions and the timers; Core.Run calls it each frame.</summary>
        public void Update()
        {
            if (mDisposed)
                return;
            // The services run first, then the timers.
            mOutService?.Update();
            mListenService?.Update();
            TimerManager.Update();
        }

        /// <summary>
        /// Accepts sessions on "ip:port" (port 0: a free one) until Dispose, each raising OnConnected.
        /// Returns the address listened on.
        /// </summary>
        public string Listen(string address)
        {
            string host;
            int port;
            if (!ParseAddress(address, out host, out port))
                throw new ArgumentException("Invalid listen address '" + address + "'.");
            if (mProtocol == NetworkProtocol.TCP)
                mListenService = new TCPChannelService(this, instName, host, port);
            else
            {
                // For UDP port 0, a throwaway socket binds to a free port and closes. That port
                // number is then handed to the UDP service.
                if (port == 0)
                {
                    using (var probe = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                    {
                        probe.Bind(new IPEndPoint(IPAddress.Parse(host), 0));
                        port = ((IPEndPoint)probe.LocalEndPoint).Port;
                    }
                }
                mListenService = new UDPChannelService(this, instName, mKey, host, port);
            }
            // AcceptLoop is async void, so it returns at its first await and Listen continues at
            // once.
            AcceptLoop(mListenService);
            return mListenService.GetListenAddress();
        }

        async void AcceptLoop(IChannelService service)
        {
            while (!mDisposed)
            {
                IChannel channel;
                try
                {
                    channel = await service.AcceptChannel();
                }
                catch (Exception e)
                {
                    // An accept exception ends the loop for good. No further sessions are accepted
                    // on this service.
                    Log.ErrorFormat("Network '{0}' : accept failed '{1}'.", instName, e.ToString());
                    return;
                }
                // A channel accepted after Dispose is not made into a session.
                if (channel == null || mDisposed)
                    continue;
                var session = AddSession(channel);
                OnConnected?.Invoke(this, session);
            }
        }

        /// <summary>The session to "ip:port", connecting first when there is none; null when the connect fails.</summary>
        public Task<Session> GetSession(string address)
        {
            address = address ?? "";
            Session session;
            // A stored session is reused only while its Id is nonzero. Otherwise a new connect
            // starts.
            if (mAddressSessions.TryGetValue(address, out session) && session.Id != 0)
                return Task.FromResult(session);
            Task<Session> connecting;
            if (!mConnecting.TryGetValue(address, out connecting))
            {
                connecting = Connect(address);
                // A connect that fails before its first await (disposed network or bad address)
                // has already run its mConnecting.Remove. Storing its finished task here would
                // leave an entry that is never removed.
                if (!connecting.IsCompleted)
                    mConnecting[address] = connecting;
            }
            return connecting;
        }

        async Task<Session> Connect(string address)
        {
            string host;
            int port;
            IChannel channel = null;
            // Returns null without raising OnConnectFailed.
            if (mDisposed)
                return null;
            if (mOutService == null)
                mOutService = mProtocol == NetworkProtocol.TCP ? (IChannelService)new TCPChannelService(this, instName) : new UDPChannelService(this, instName, mKey);
            string errMsg = "Invalid address";
            if (ParseAddress(address, out host, out port))
            {
                try
                {
                    channel = await mOutService.ConnectChannel(host, port);
                    // Read right after the connect. It is used only when the channel came back
                    // null.
                    errMsg = mOutService.GetLastErrMsg();
                }
                catch (Exception e)
                {
                    errMsg = e.Message;
                }
            }
            // Removed before the events fire, so a handler that calls GetSession for the same
            // address starts a fresh connect.
            mConnecting.Remove(address);
            if (channel == null || mDisposed)
            {
                if (DebugMe)
                    Log.InfoFormat("Network '{0}' : connect to '{1}' failed, '{2}'.", instName, address, errMsg);
                // The error code comes from the service, even when the address failed to parse and
                // no connect was tried.
                OnConnectFailed?.Invoke(this, address, mOutService.GetLastErr(), errMsg);
                return null;
            }
            var session = AddSession(channel);
            mAddressSessions[address] = session;
            mOutSessions.Add(session);
            OnConnected?.Invoke(this, session);
            return session;
        }

        Session AddSession(IChannel channel)
        {
            // Routes channel failures to OnChannelError, which finds the session through
            // mChannelSessions.
            channel.ErrorCallback += OnChannelError;
            var session = new Session(this, channel);
            mSessions[session.Id] = session;
            mChannelSessions[channel] = session;
            return session;
        }

        void OnChannelError(IChannel channel, SocketError error)
        {
            Session session;
            if (!mChannelSessions.TryGetValue(channel, out session))
                return;
            if (DebugMe)
                Log.InfoFormat("Network '{0}' : session {1} to '{2}' dropped, {3}.", instName, session.Id, session.RemoteAddress, error);
            // Raised before removal, so handlers still see the session in the maps and not yet
            // disposed.
            OnDisconnected?.Invoke(this, session);
            RemoveSession(session.Id);
        }

        /// <summary>The index-th session that this network connected (0: the first still open), or null.</summary>
        public Session GetOutSession(int index)
        {
            // A negative index is passed to the list and throws ArgumentOutOfRangeException.
            return index < mOutSessions.Count ? mOutSessions[index] : null;
        }

        public void RemoveSession(long id)
        {
            Session session;
            if (!mSessions.TryGetValue(id, out session))
                return;
            mSessions.Remove(id);
            mOutSessions.Remove(session);
            // Iterates a copy, since removing from a dictionary while enumerating it throws.
            foreach (var kv in new List<KeyValuePair<IChannel, Session>>(mChannelSessions))
                if (kv.Value == session)
                    mChannelSessions.Remove(kv.Key);
            foreach (var kv in new List<KeyValuePair<string, Session>>(mAddressSessions))
                if (kv.Value == session)
                    mAddressSessions.Remove(kv.Key);
            // Disposed only after it is gone from every map. OnDisconnected is not raised on this
            // path.
            session.Dispose();
        }

        public void RemoveAllSession()
        {
            // Copies the keys because RemoveSession changes mSessions.
            foreach (var id in new List<long>(mSessions.Keys))
                RemoveSession(id);
        }

        public string GetDebugInfo()
        {
            return string.Format("Network '{0}' : {1}, session x {2}. {3} {4}", instName, mProtocol, mSessions.Count,
                mOutService != null ? mOutService.GetDebugInfo() : "", mListenService != null ? mListenService.GetDebugInfo() : "");
        }

        public void Dispose()
        {
            if (mDisposed)
                return;
            // Set first, so Update, AcceptLoop and Connect stop taking new work. Sessions are
            // removed before the services that carry them are disposed.
            mDisposed = true;
            Core.RemoveUpdate(Update);
            RemoveAllSession();
            mOutService?.Dispose();
            mListenService?.Dispose();
        }

        static bool ParseAddress(string address, out string host, out int port)
        {
            host = "";
            port = 0;
            int idx = address == null ? -1 : address.LastIndexOf(':');
            if (idx <= 0 || !int.TryParse(address.Substring(idx + 1), out port))
                return false;
            host = address.Substring(0, idx);
            return true;
        }
    }
}
