/*
 * Holds per-connection client state and drives the client's link to a gate. SessionContext is a
 * mutable holder for a string "at", a session and a role id; they are set together by the
 * constructor or Set and cleared by Reset. GatewayFront owns a Network for the gate, caches the
 * gate session and tracks whether a handshake has completed. Messages go either to the gate or,
 * wrapped in a ClientToSSShellMessage, down the GS path. Both paths look the session up by
 * GateAdress when none is cached, and the GS path also needs SetHandshaked(true) first.
 */
using System.Collections.Generic;
using System;
using JALNEDOR.Base;
using JALNEDOR.Unity;
using CyroZa;

namespace JALNEDOR
{
    public class SessionContext
    {
        string mAT = "";
        ISession mSession = null;
        ulong mRoleId = 0;

        public SessionContext(string at, ISession ss, ulong player_id)
        {
            mAT = at;
            mSession = ss;
            mRoleId = player_id;
        }

        public void Set(string at, ISession ss, ulong player_id)
        {
            mAT = at;
            mSession = ss;
            mRoleId = player_id;
        }

        public void Reset()
        {
            // Reset restores the starting values, so at becomes "" rather than null.
            mAT = "";
            mSession = null;
            mRoleId = 0;
        }

        public string at { get => mAT; }
        public ISession session { get => mSession; }
        public ulong roleId { get => mRoleId; }

        public void SetAT(string v)
        {
            mAT = v;
        }

        public void SetSession(ISession ss)
        {
            mSession = ss;
        }

        public void SetRoleId(ulong v)
        {
            mRoleId = v;
        }

        /// <summary>
        /// The ssid and remote address are left empty after Reset or with a null session.
        /// </summary>
        public override string ToString()
        {
            return string.Format("at '{0}', role {1}, ssid {2}, remote add '{3}'.", mAT, mRoleId, mSession?.GetId(), mSession?.RemoteAddress);
        }
    }

    public class GatewayFront
    {
        private Network mNetwork;
        public Network network { get => mNetwork; }

        /// <summary>
        /// Gates SendMsgToGSImp. It is set from outside through SetHandshaked and cleared on every
        /// disconnect.
        /// </summary>
        private bool mHandshaked = false;
        /// <summary>
        /// The cached gate session, fetched lazily by the send methods and dropped on disconnect.
        /// </summary>
        private Session mGateSession = null;

        Network.SessionConnectedHandler CustomOnConnected = null;
        Network.SessionConnectFailedHandler CustomOnConnectFailed = null;
        Network.SessionDisconnectedHandler CustomOnDisconnected = null;


        List<byte[]> ByteList = new List<byte[]>();

        private static uint RpcId { get; set; }

        public string GetDebugInfo()
        {
            if (mNetwork == null)
                return "N/A";
            return mNetwork.GetDebugInfo();
        }

        //Conn to gate, it's address
        public string GateAdress { get; private set; }

        public void SetHandshaked(bool v)
        {
            mHandshaked = v;
        }

        public void SetGateAdress(string gateAdress)
        {
            GateAdress = gateAdress;
        }

        /// <summary>
        /// on_disconnect is wired directly. on_connected and on_connect_fail are stored in the
        /// Custom* fields and subscribed through the checks below.
        /// </summary>
        public GatewayFront(NetworkProtocol protocol, byte[] gate_enk,
            Network.SessionConnectedHandler on_connected = null, Network.SessionConnectFailedHandler on_connect_fail = null, Network.SessionDisconnectedHandler on_disconnect = null,
            bool debug_me = false)
        {
            this.mNetwork = new Network("GateForC", protocol, gate_enk);
            mNetwork.DebugMe = debug_me;
            CustomOnConnected = on_connected;
            CustomOnConnectFailed = on_connect_fail;

            // Handlers on a multicast event run in subscription order. The caller's on_disconnect
            // therefore runs before Handle_OnDisconnect clears the handshake and the session.
            if (on_disconnect != null)
                mNetwork.OnDisconnected += on_disconnect;

            mNetwork.OnDisconnected += this.Handle_OnDisconnect;

            if (null != CustomOnConnected)
                mNetwork.OnConnected += CustomOnConnected;
            if (null != CustomOnConnectFailed)
                mNetwork.OnConnectFailed += CustomOnConnectFailed;
            if (null != CustomOnDisconnected)
                mNetwork.OnDisconnected += CustomOnDisconnected;
        }

        /// <summary>
        /// Removes the cached gate session from the network, if there is one, before disposing the
        /// network. The mGateSession field still holds the session afterwards.
        /// </summary>
        public void Dispose()
        {
            if (mGateSession != null)
            {
                mNetwork.RemoveSession(mGateSession.GetId());
            }

            mNetwork.Dispose();
        }

        public void Handle_OnDisconnect(Network network, ISession session)
        {
            OnDisconnectWithGate();
        }

        public void OnDisconnectWithGate()
        {
            Context.InfoFormat("Gateway Front {0}: Dis connected. Set hand-shake to fale. address '{1}'.   --  --  --  --  --  --  --  --  --  --  --  --  --  --", this.GetHashCode(), this.GateAdress);
            // Clearing the flag makes SendMsgToGSImp refuse to send until SetHandshaked(true) is
            // called again. Dropping the session makes the next send look it up again by
            // GateAdress.
            mHandshaked = false;
            if (mGateSession != null)
            {
                mNetwork.RemoveSession(mGateSession.GetId());
                mGateSession = null;
            }
        }

        public long GetId()
        {
            // Returns the id of the network's out-session at index 0. It returns 0 when there is
            // no network or no such session.
            if (mNetwork != null && mNetwork.GetOutSession(0) != null)
                return mNetwork.GetOutSession(0).GetId();
            return 0;
        }

        public bool IsValid { get {
                if (mNetwork == null)
                    return false;
                return mNetwork.IsValid;
            }
        }

        public string RemoteAddress => GateAdress;

        internal event Action<NotifyError> OnNotifyError;

        /// <summary>
        /// Logs the error, then forwards it to any OnNotifyError subscribers.
        /// </summary>
        private void OnError(ISession session, NotifyError error)
        {
            Log.Error(error.ToString());
            if (this.OnNotifyError != null)
            {
                this.OnNotifyError(error);
            }
        }

        internal Session GetGateSession()
        {
            return mGateSession;
        }


        /// <summary>
        /// The opcode comes from the message and the bytes from JsonExtends.ToBytes, with rpc id 0.
        /// SendMsgToGSImp is async void, so this call returns once that method first awaits, and
        /// the send may finish later.
        /// </summary>
        public void SendMsgToGS(IMessage msg)
        {
            ushort opcode = msg.GetOpCode();

            var message_bytes = JsonExtends.ToBytes(msg);
            this.SendMsgToGSImp(0, opcode, message_bytes);
        }

        public async void SendMsgToGSImp(uint rpcId, ushort l2_opcode, byte[] messageBytes)
        {
            // Sending to GS is refused, with an error logged, until the handshake flag is set.
            if (!mHandshaked)
            {
                Log.Error("client is not handshake now!!  Gate session is null : " + (mGateSession == null));
                return;
            }

            // An Id of 0 is treated like having no session. A new session is requested from the
            // network for GateAdress and cached.
            if (mGateSession == null || mGateSession.Id == 0)
            {
                this.mGateSession = await this.mNetwork.GetSession(GateAdress);
            }

            if (mGateSession != null)
            {
                // The layer-2 opcode and bytes travel inside the shell message. rpcId is not
                // passed on along this path.
                mGateSession.SendMessage(new ClientToSSShellMessage { L2Opcode = l2_opcode, L2MsgBytes = messageBytes }, true);
            }
            else
            {
                Context.ErrorFormat("Gateway Front : Send 2 gs failed , gate session is null ! ");
            }
        }

        public void SendMsgToGate(IMessage msg, bool add_shell = true)
        {
            ushort opcode = msg.GetOpCode();

            var message_bytes = JsonExtends.ToBytes(msg);
            this.SendMsgToGateImp(0, opcode, message_bytes, add_shell);
        }

        /// <summary>
        /// Unlike the GS path, this does not check mHandshaked, so it can send before
        /// SetHandshaked(true). With add_shell, the message is wrapped in a
        /// ClientToGateShellMessage. Without it, the raw bytes go out with the given rpcId and
        /// opcode.
        /// </summary>
        public async void SendMsgToGateImp(uint rpcId, ushort opcode, byte[] messageBytes, bool add_shell = true)
        {
            if (mGateSession == null || mGateSession.Id == 0)
            {
                mGateSession = await this.mNetwork.GetSession(this.GateAdress);
            }

            if (mGateSession != null)
            {
                if (network.DebugMe)
                    LogHelper.InfoFormat("Send shell msg client to gate : {0}, bl {1}.  Add shell {2}.",
                        opcode, messageBytes.Length, add_shell);

                if (add_shell)
                {
                    mGateSession.SendMessage(new ClientToGateShellMessage { L2Opcode = opcode, L2MsgBytes = messageBytes }, true);
                }
                else
                {
                    mGateSession.SendBytes(rpcId, opcode, messageBytes, true);
                }
            }
            else
            {
                Context.ErrorFormat("Gateway Front : Send 2 gate failed , gate session is null ! ");
            }
        }
    }
}
