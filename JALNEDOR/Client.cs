/*
 * Drives a game client's connection sequence over two links: a Network to the login server, and a
 * GatewayFront to the gate, which also relays traffic to and from game servers. The intended order
 * is ReqLogin2, whose ack stores the gate key and gate address list, then ReqEnterGame, which
 * refuses to run without that key, then ReqClientReady. Each request keeps a one-shot handler that
 * the matching ack handler calls and then clears. Shell messages arriving from the gate or a game
 * server are unwrapped into custom messages and dispatched through RunCustomMsgCallback. The
 * SendCustomMsg helpers are blocked while the client is disabled.
 */
using System.Threading.Tasks;

using CyroZa;
using JALNEDOR;
using JALNEDOR.Base;
using JALNEDOR.Unity;

public class Client : ClientCustomMessageHandlerMgr, System.IDisposable
{
    #region 连接server 的相关数据
    /// <summary>
    /// Set by ReqLogin2 and read back through loginAddress.
    /// </summary>
    private string LoginAddress; //ip:port
    private string AppId;
    private string AppKey;
    private string AppChanel;
    private string DeviceId;
    private string DeviceInfo;
    private string OS;
    #endregion

    /// <summary>
    /// SendCustomMsgToGate, SendCustomMsgToGS and SendReqPing check this flag and return without
    /// sending while it is false.
    /// </summary>
    private bool mEnable = true;

    private GatewayFront mGateFront;
    private Network mNetwork2Login;
    private EClientStatus mClientStatus = EClientStatus.Null;
    /// <summary>
    /// Zero means no usable login. ReqLogin2 resets it to 0 after sending, Handle_AckLogin2Message
    /// sets it only when Err is 0, and ReqEnterGame refuses while it is 0.
    /// </summary>
    private ulong mGateKey = 0;
    /// <summary>
    /// Cleared and refilled in place by each login ack. Callers that hold the list from
    /// gateAddressList therefore see later replacements.
    /// </summary>
    private System.Collections.Generic.List<string> mGateAddressList = new System.Collections.Generic.List<string>();

    private System.DateTime mServerLocalTime;


    private bool Disposed = false;

    public bool mEnableAutoPing = false;
    private EPingTarget mPingTarget = EPingTarget.Gate;
    private ReqPing mPingMessage = new ReqPing();

    private System.DateTime mLastPingTimeUtc;
    private EPingTarget mLastPingTarget = EPingTarget.Null;
    /// <summary>
    /// OnAckPing accepts an ack only when its WorkNum equals this value and this value is positive.
    /// While it stays at its initial 0, every ack is ignored.
    /// </summary>
    private int mLastPingWorkNum = 0;
    private int mLastAckWorkNum = 0;
    private long mLastPingDelay = 0; // 最后一次ping的缓冲时间，

    public bool DebugMe = false;

    private HandleAckLogin2 mHandleAckLogin2;
    private HandleAckEnterGameMessage mHandleAckEnterGameMessage;
    private HandleAckClientReady mHandleAckClientReady;
    

    public delegate void DelegateOnAckPing(AckPing ack, EPingTarget ping_target, long delay_ms);
    public DelegateOnAckPing onAckPing { get; set; }

    public bool enable       { get { return mEnable; } }
    public void SetEnable(bool v)
    {
        mEnable = v;
    }

    public string loginAddress { get { return LoginAddress; } }

    public GatewayFront gateFront { get { return mGateFront; } }

    public System.Collections.Generic.List<string> gateAddressList { get { return mGateAddressList; } }

    public void SetPingTarget(EPingTarget target)
    {
        mPingTarget = target;
    }
    public EPingTarget pingTarget { get { return mPingTarget; } }
    public EPingTarget lastPingTarget { get { return mLastPingTarget; } }

    public ulong gateKey { get { return mGateKey; } }
    public EClientStatus clientStatus { get { return mClientStatus; } }

    /// <summary>
    /// A reset to Null is logged at error level, so resets stand out in the log.
    /// </summary>
    public void SetClientStatus(EClientStatus s)
    {
        mClientStatus = s;
        if (s == EClientStatus.Null)
            LogHelper.ErrorFormat("Reset client status to '{0}'.", mClientStatus);
    }

    public System.DateTime GetServerLocalTime()
    {
        return mServerLocalTime;
    }
    public void SetServerLocalTime(System.DateTime v)
    {
        mServerLocalTime = v;
    }

    public Client(NetworkProtocol login_protocal, byte[] login_enk,
        NetworkProtocol gate_protocal, byte[] gate_enk,
        Network.SessionConnectedHandler on_connected = null,
        Network.SessionConnectFailedHandler on_connect_fail = null,
        Network.SessionDisconnectedHandler on_disconnect = null,
        bool debug_me = false
        )
    {
        Context.Info("Client () ");

        mGateFront = new GatewayFront(gate_protocal, gate_enk, on_connected,
            on_connect_fail,
            on_disconnect, debug_me);

        mGateFront.OnNotifyError += OnNotifyErrorImp;

        mNetwork2Login= new Network("LoginPeer", login_protocal, login_enk);
        mNetwork2Login.OnConnected += on_connected;
        mNetwork2Login.OnConnectFailed += on_connect_fail;
        mNetwork2Login.OnDisconnected += on_disconnect;

        mNetwork2Login.MessageHandle.Add<AckLogin2Message>((ushort)ECSMessage.AckLogin2, Handle_AckLogin2Message);
        mGateFront.network.MessageHandle.Add<SSToClientShellMessage>((ushort)ECSMessage.SSToClientShell, OnShellMsgGSToClient);
        mGateFront.network.MessageHandle.Add<GateToClientShellMessage>((ushort)ECSMessage.GateToClientShell, OnShellMsgGateToClient);

        mGateFront.network.MessageHandle.Add<AckEnterGameMessage>((ushort)ECSMessage.AckEnterGame, Handle_AckEnterGameMessage);
        mGateFront.network.MessageHandle.Add<AckClientReadyMessage>((ushort)ECSMessage.AckClientReady, Handle_AckClientReady);

        // The first tick comes after 5 s, then one every 2 s, on Core's time wheel, which Core.Run
        // advances.
        Core.ScheduleFixedRate(5f, 2f, TimerCallbackSlow, null);
    }
    
    public void TimerCallbackSlow(int i, float f, object content)
    {
        // Auto-ping forces the target to GS on each tick, overriding any earlier SetPingTarget
        // choice.
        if (mEnableAutoPing)
        {
            SetPingTarget(EPingTarget.GS);
            SendReqPing();
        }
    }
    
    public void SendReqPing()
    {
        if (!mEnable)
        {
            return;
        }
    }

    public void OnAckPing(ISession session, AckPing resp)
    {
        // Drops acks whose WorkNum differs from the last numbered ping, and all acks while no ping
        // has been numbered.
        if( mLastPingWorkNum == resp.WorkNum
            && mLastPingWorkNum > 0)
        {// 有效响应报文
            // The server time is decoded with FromBinary, which restores the DateTimeKind carried
            // in the value as well as the ticks.
            System.DateTime st = System.DateTime.FromBinary(resp.ServerLocalTimeBin);
            SetServerLocalTime( st );

            long delay_ms = (long)((System.DateTime.Now - mLastPingTimeUtc).TotalMilliseconds);
            mLastAckWorkNum = resp.WorkNum;

            // Weighted average that keeps 9/10 of the old value. For example, an old 100 ms and a
            // new 200 ms sample give (900 + 200) / 10 = 110. Integer division truncates, and
            // starting from 0 the first sample contributes only a tenth.
            mLastPingDelay = (mLastPingDelay * 9 + delay_ms) / 10;

            // Listeners receive the smoothed delay, not this sample's delay_ms.
            if (onAckPing != null)
                onAckPing(resp, mLastPingTarget, mLastPingDelay);
        }
    }

    //******************************************
    void OnCSMessageResult(ISession session, Response resp)
    {
        if (resp.Status != RespStatus.OK)
        {
            Log.Error(resp.Message);
        }
        else
        {
            Log.Info(resp.ToString());
        }
    }

    /// <returns>0  -  成功。501 - base-network-gate无效，502 - gate无效.  </returns>
    public int GetMessageBytesSum(out long send_sum, out long recv_sum)
    {
        // Out values are zeroed first, so callers read 0 when either error code is returned.
        send_sum = 0;
        recv_sum = 0;

        if (mGateFront == null)
        {
            return 501;
        }

        Session sess_gate = mGateFront.GetGateSession();

        if (sess_gate == null)
        {
            return 502;
        }

        send_sum = sess_gate.SendBytesSum;
        recv_sum = sess_gate.ReceiveBytesSum;

        return (int)0;
    }


    //*******************************************
    public void InitClient(string appId, string appKey, string appChannel,
        string deviceId ,string os, string deviceInfo)
    {
        if (DebugMe)
            LogHelper.InfoFormat("Init Client : {0} appid '{1}', channel '{2}'.",
                "", appId, appChannel);

        AppId = appId;
        AppKey = appKey;
        AppChanel = appChannel;
        DeviceId = deviceId;
        DeviceInfo = deviceInfo;
        OS = os;
    }

    public async Task<string> GetSdkToken_Beldatix(string url, string req_data, System.Action<string> CB)
    {
        // Awaits the POST and returns the raw response body as a string.
        string resp = await HttpClient.HttpPostAsync(url, req_data, "Windows NT 6.1", "application/json", "application/json");

        return resp;
    }


    /// <summary>
    /// 每个client都有唯一的结果
    /// </summary>
    /// <returns>获取id</returns>
    public long GenID()
    {
        return UIDGen.GetId();
    }

    public void DisconnectWithServer()
    {
        // The gate link is torn down first, then every login session. The logged debug info
        // describes the gate front after its disconnect.
        mGateFront.OnDisconnectWithGate();

        if (Context.DebugConfig.OpenNetLog)
            Context.InfoFormat("After gate-front dispose. Network info '{0}'.", mGateFront.GetDebugInfo());

        mNetwork2Login.RemoveAllSession();
    }

    private void OnNotifyErrorImp(NotifyError error)
    {
    }

    public void SendCustomMsgToGate(CustomMessage msg)
    {
        // The opcode comes from getId and is cast to ushort, so an id above 65535 wraps around.
        if (!mEnable) return;

        var bytes = msg.ToBytes();
        var opcode = msg.getId();
        mGateFront.SendMsgToGateImp(0, (ushort)opcode, bytes, true);
    }

    public void SendCustomMsgToGate<T>(T msg) where T : CustomMessage
    {
        // Same send path as the non-generic overload. The cast only reaches getId through the base
        // type.
        if (!mEnable) return;

        var bytes = msg.ToBytes();
        var opcode = (msg as CustomMessage).getId();
        mGateFront.SendMsgToGateImp(0, (ushort)opcode, bytes, true);
    }
    public void SendCustomMsgToGS(CustomMessage msg)
    {
        // Goes through SendMsgToGSImp instead of SendMsgToGateImp, with the same opcode handling
        // as the gate variant.
        if (!mEnable) return;

        var bytes = msg.ToBytes();
        var opcode = msg.getId();
        mGateFront.SendMsgToGSImp(0, (ushort)opcode, bytes);
    }

    public void SendCustomMsgToGS<T>(T msg) where T : CustomMessage
    {
        if (!mEnable) return;

        var bytes = msg.ToBytes();
        var opcode = (msg as CustomMessage).getId();
        mGateFront.SendMsgToGSImp(0, (ushort)opcode, bytes);
    }

    void OnShellMsgGSToClient(ISession session, SSToClientShellMessage msg)
    {
        // Unwraps a game-server relay and forwards the inner opcode and the whole payload (offset
        // 0, full length).
        OnShellMsg(session, msg.opcode, msg.message, 0, msg.message.Length);
    }

    void OnShellMsgGateToClient(ISession session, GateToClientShellMessage msg)
    {
        // Gate-originated shell messages take the same dispatch path as game-server ones.
        OnShellMsg(session, msg.L2Opcode, msg.L2MsgBytes, 0, msg.L2MsgBytes.Length);
    }

    void OnShellMsg(ISession session, ushort L2Opcode, byte[] L2MsgBytes, int BuffOffset, int BuffLen)
    {
        // A null payload is logged with its opcode and dropped, so no callback runs.
        if (L2MsgBytes == null)
        {
            Context.Error("Message bytes is null ! Opcode " + L2Opcode);
        }
        else
        {
            // Decodes the byte range with FxMessageExtends, the same helper whose message
            // factories Core's type scan registers.
            var msg = FxMessageExtends.ToMessage(L2Opcode, L2MsgBytes, BuffOffset, BuffLen);

            RunCustomMsgCallback(msg);
        }
    }

    public void Dispose()
    {
        // Repeat calls return here, so only the first call disposes the gate front.
        if (Disposed)
            return;

        if (Context.DebugConfig.OpenNetLog)
            Context.ErrorFormat("Exp5410552 Client - Dispose, inst hash {0}.", GetHashCode());

        Disposed = true;

        mGateFront.Dispose();
    }

    /// <summary>
    /// 通过 login-server 验证登录 。
    /// </summary>
    /// <param name="ack_hander">ack handler</param>
    /// <returns>session to login-server, null if unavailable</returns>
    public async Task<ISession> ReqLogin2(string login_address, string account, string pwd,
        string channel_name, string channel_st,
        int client_main_ver, HandleAckLogin2 ack_hander )
    {
        // The handler is stored before connecting. If no session is obtained, null is returned,
        // the status is unchanged and the handler stays pending.
        LoginAddress = login_address;
        mHandleAckLogin2 = ack_hander;

        ISession ss_to_loing = await mNetwork2Login.GetSession( login_address);
        
        if ( ss_to_loing != null)
        {
            // Status becomes Authorize only once a login session exists.
            SetClientStatus(EClientStatus.Authorize);

            ReqLogin2Msg req = new ReqLogin2Msg();
            req.Account = account;
            req.Pw = pwd;
            req.deviceId = "";
            req.os = "";
            req.deviceInfo = "";
            req.channelName = channel_name;
            req.channelST = channel_st;
            req.ClientMainVersion = client_main_ver;
            req.Str1 = "";
            req.Str2 = "";

            ss_to_loing.SendMessage(req, true);
            // The gate key is cleared after the request goes out. ReqEnterGame stays blocked until
            // this login's ack arrives with Err 0.
            mGateKey = 0;
        }
        return ss_to_loing;
    }

    public void Handle_AckLogin2Message(ISession ss, AckLogin2Message ack)
    {
        CyroZa.LogHelper.InfoFormat("Handle ack login2 : err {0}, msg '{1}', gate key {2}.",
            ack.Err, ack.Message, ack.GateKey
            );

        // The gate key changes only on success. On failure it keeps its value, which is 0 right
        // after ReqLogin2.
        if (ack.Err == 0)
        {
            mGateKey = ack.GateKey;
        }

        // The address list is rebuilt even when Err is non-zero. An empty GateAddressList yields
        // one empty entry, because Split returns the whole string.
        mGateAddressList.Clear();
        var address_arr = ack.GateAddressList.Split(',');
        for (int i = 0; i < address_arr.Length; i++)
        {
            mGateAddressList.Add(address_arr[i]);
        }
        
        // One-shot: the handler runs once and is cleared, so a second ack finds nothing to call.
        if (mHandleAckLogin2 != null)
        {
            mHandleAckLogin2(ack);
            mHandleAckLogin2 = null;
        }
    }

    public int ReqEnterGame(string gate_address,
        string account, string channel_name, string channel_st, HandleAckEnterGameMessage handler )
    {
        // Returns 571001 while no gate key is held. In that case the status is left unchanged and
        // nothing is sent.
        if( mGateKey == 0)
        {
            CyroZa.LogHelper.ErrorFormat("Exp39902921 Invalid gatekey !");
            return 571001;// 没有login的gate_key
        }

        // The status switches to EnterGame before the request is sent.
        SetClientStatus( EClientStatus.EnterGame);
        
        var at = LoginMsgUtil.MakeAccountToken( channel_name, account);

        ReqEnterGameMessage req = new ReqEnterGameMessage();
        req.AT = at;
        req.GateKey = mGateKey;

        CyroZa.LogHelper.InfoFormat("Pre send req-enter-game to gate : at '{0}', gate key {1}.",
            req.AT, req.GateKey);

        mGateFront.SendMsgToGate(req, false);
        // The handler is stored after sending and replaces any earlier pending one.
        // Handle_AckEnterGameMessage ignores its int result.
        mHandleAckEnterGameMessage = handler;
        return 0;
    }

    public void Handle_AckEnterGameMessage(ISession ss, AckEnterGameMessage ack)
    {
        CyroZa.LogHelper.InfoFormat("Handle ack enter-game : err {0}, msg '{1}'.",
            ack.Err, ack.Message);

        // Only a successful ack marks the gate front handshaked, but the handler runs for failed
        // acks too.
        if(ack.Err == 0)
        {
            mGateFront.SetHandshaked(true);
        }
        
        if (mHandleAckEnterGameMessage != null)
        {
            mHandleAckEnterGameMessage(ack);
            mHandleAckEnterGameMessage = null;
        }
    }

    public void ReqClientReady(HandleAckClientReady handler)
    {
        // No gate-key or handshake check is made here. The status moves to ClientReady before any
        // ack arrives.
        SetClientStatus(EClientStatus.ClientReady);
        ReqClientReadyMessage req = new ReqClientReadyMessage();
        mGateFront.SendMsgToGate(req, false);
        mHandleAckClientReady = handler;
    }

    public void Handle_AckClientReady(ISession ss, AckClientReadyMessage ack)
    {
        if( mHandleAckClientReady != null)
        {
            mHandleAckClientReady(ack);
            mHandleAckClientReady = null;
        }
    }

    #region auto create role
    /// <summary>
    /// The JSON uses short keys: R for the role info and A for the auto flag.
    /// </summary>
    class RoleCreateReq
    {
        [Newtonsoft.Json.JsonProperty("R")]
        public RoleBriefInfo RoleInfo { get; set; }

        [Newtonsoft.Json.JsonProperty("A")]
        public bool Auto { get; set; }
    }
    #endregion

    public delegate void HandleAckLogin2(AckLogin2Message ack);
    /// <summary>
    /// The int returned by handlers of this type and of HandleAckClientReady is discarded by the
    /// ack handlers that call them.
    /// </summary>
    public delegate int HandleAckEnterGameMessage(AckEnterGameMessage ack);
    public delegate int HandleAckClientReady(AckClientReadyMessage ack);
}
