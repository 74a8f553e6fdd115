/*
 * Runs the client's login as a multi-step affair. The affair manager calls OnUpdate each tick and
 * passes server replies to HandleMessageFromNode, and the two share one step value that moves
 * through login, gate choice, entering the game, view setup and client-ready. Replies either set
 * the next step or record an error code. OnUpdate runs each step's one-time action on the first
 * tick it sees that step, or reports failure and ends the affair. Each step change is mirrored to
 * ClientLogicCore.LoginPercent. The gate ping helpers fill a lock-guarded table of round-trip
 * times from asynchronous Ping callbacks and pick the fastest gate.
 */
using JALNEDOR;
using ElnoNia;
using CyroZa;
using System;
using System.Net;
using System.Net.NetworkInformation;
using GarteVik;

namespace PWClientLogic
{
    public class AffairClientLogin : CFMultiStepAffair
    {
        /// <summary>
        /// Nine seconds, in milliseconds; the timeout this affair actually runs with is the tot_ms
        /// passed to the constructor.
        /// </summary>
        public const long TimeOutMS = 1000 * 9;

        /// <summary>
        /// Becomes nonzero once a server reply carries an error, or once every gate ping fails; the
        /// next OnUpdate then raises LoginFailed and ends the affair.
        /// </summary>
        int mLastErr = 0;
        
        public AffairClientLogin(CFMultiStepAffairMgr mgr, long tot_ms)
            : base(mgr, tot_ms)
        {
            this.mEncAlgo = new DESEncrypt("<DES_KEY_PLACEHOLDER>");

            // This goes through the step setter, which sets LoginPercent to 20; the assignment
            // below then overwrites it.
            this.step = EStep.VerifyAuthorize;

            // Cleared here so that only AckEnterGameMessage sets it; a zero at client-ready means
            // going to the lobby instead of returning to a game scene.
            LogicSingleton<ClientLogicCore>.Inst.mGSNodeIdWhileLogin = 0;
            // Because this runs after the step setter, progress starts at 5 rather than 20, until
            // the next step change replaces it.
            LogicSingleton<ClientLogicCore>.Inst.LoginPercent = 5;
        }

        private EStep step
        {
            get { return this.mStep; }
            set 
            {
                if(LogicSingleton<DebugConfig>.Inst.VitalLog)
                    LogHelper.InfoFormat("Set step from {0} to {1}.  >>  >>  >>  >>  >>  >>  >>  >>  >>  >>  >>  >>  >>  >>  >>  >>", this.mStep, value);
                this.mStep = value;

                // Progress is the step value times ten, so the enum values double as percentages:
                // PingGates (3) gives 30, EnterGame (4) gives 40 and Done (10) gives 100.
                LogicSingleton<ClientLogicCore>.Inst.LoginPercent = (int)this.mStep * 10;
            }
        }

        /// <summary>
        /// Holds the step seen on the previous OnUpdate; comparing it with the current step tells a
        /// step's first tick apart from later ones.
        /// </summary>
        private EStep mLastStep = EStep.Null;
        private EStep mStep = EStep.Null;

        /// <summary>
        /// Localisation key sent with LoginFailed; it falls back to the generic key when the server
        /// sends none.
        /// </summary>
        private string mLastErrTextKey = "LoginFailed";

        override public CFMultiStepAffairStatus OnUpdate(long elapse_ms)
        {
            // Checked before Done, so a failed enter-game reply, which also sets Done, still
            // reports LoginFailed.
            if (0 != this.mLastErr)
            {
                LogHelper.InfoFormat("Affair client login : Error {0}. text key '{1}'.", this.mLastErr, mLastErrTextKey);
                LogicSingleton<ClientLogicCore>.Inst.Environment.OnLogicEvent(EClientLogicEvent.LoginFailed, mLastErrTextKey);
                return CFMultiStepAffairStatus.Ended;
            }

            // Done is also reported as Ended, so the affair manager ends it either way.
            if (EStep.Done == this.step)
            {
                LogHelper.InfoFormat("Affair client login : It's done.  !");
                return CFMultiStepAffairStatus.Ended;
            }

            // Captured before the switch and stored in mLastStep at the end, so a step changed
            // inside a case still counts as new on the next tick.
            EStep last_step = step;
            switch (this.step)
            {
                case EStep.VerifyAuthorize:
                    {
                        // Runs once, on the first tick of this step; the AckLogin2Message reply
                        // then moves the step on.
                        if (mLastStep != last_step)
                        {
                            LogicSingleton<ClientLogicCore>.Inst.ReqLogin();
                            LogicSingleton<ClientLogicCore>.Inst.Environment.OnLogicEvent(EClientLogicEvent.LoginSuccessed);
                        }
                    }
                    break;

                case EStep.PingGates:
                    {
                        // The first tick in this step does nothing; on the second tick gate 0 is
                        // chosen and EnterGame begins, without reading the ping table.
                        if (mLastStep == last_step)
                        {
                            this.mSelGateIndex = 0;
                            step = EStep.EnterGame;
                        }
                    }
                    break;

                case EStep.EnterGame:
                    {
                        if (mLastStep != last_step)
                        {
                            ClientLogicCore logic_core = LogicSingleton<ClientLogicCore>.Inst;
                            // Uses the gate list stored from AckLogin2Message; AckEnterGameMessage
                            // moves the step on afterwards.
                            logic_core.TryEnterGame(logic_core.gateAddressList[this.mSelGateIndex]);
                        }
                    }
                    break;

                case EStep.InitViewAfterEnterGame:
                    {
                        // The first tick raises EnterGameSuccessed; later ticks poll the view's
                        // init progress until it reaches 1, then go to ReqClientReady.
                        if (mLastStep != last_step)
                        {
                            InitViewAfterEnterGame_Start();
                        }
                        else
                        {
                            InitViewAfterEnterGame_OnUpdate();
                        }
                    }
                    break;

                case EStep.ReqClientReady:
                    {
                        // Sent once; AckClientReadyMessage then either finishes the login or asks
                        // to return to a game scene.
                        if (mLastStep != last_step)
                        {
                            LogHelper.InfoFormat("Pre req client ready . . . ");
                            ClientLogicCore logic_core = LogicSingleton<ClientLogicCore>.Inst;
                            logic_core.SendReqClientReady();
                        }
                    }
                    break;
            }

            mLastStep = last_step;
            return CFMultiStepAffairStatus.Running;
        }

        override public CFMultiStepAffairStatus OnTimeout()
        {
            if (LogicSingleton<DebugConfig>.Inst.VitalLog)
                LogHelper.ErrorFormat("Affair tot. '{0}'. gs node {1}. cur step {2}.", this.GetType(), LogicSingleton<ClientLogicCore>.Inst.mGSNodeIdWhileLogin, this.mStep);

            // LoginFailed is raised only while the stage machine is still in the Login stage; the
            // affair ends either way.
            if ("Login" == LogicSingleton<ClientLogicCore>.Inst.GetCurrentStateID())
            {
                LogicSingleton<ClientLogicCore>.Inst.Environment.OnLogicEvent(EClientLogicEvent.LoginFailed, "LoginFailed");
            }

            return CFMultiStepAffairStatus.Ended;
        }

        override public int HandleMessageFromNode(object session, object msg_obj)
        {
            ClientLogicCore logic = LogicSingleton<ClientLogicCore>.Inst;

            if (msg_obj is AckLogin2Message)
            {
                AckLogin2Message ack_login = msg_obj as AckLogin2Message;

                if (LogicSingleton<DebugConfig>.Inst.VitalLog)
                    LogHelper.InfoFormat("Ack Login 1 : err {0}, err msg '{1}'. gate key {2}, list '{3}'. tn-data '{4}'. text key '{5}'.", ack_login.Err, ack_login.Message, ack_login.GateKey, ack_login.GateAddressList, ack_login.TNData, ack_login.TextKey);

                // On error the step is left as it is; OnUpdate sees mLastErr on its next tick and
                // fails the login. The code is also returned to the caller.
                if (ack_login.Err != 0)
                {
                    this.mLastErr = ack_login.Err;
                    this.mLastErrTextKey = ack_login.TextKey;

                    if (string.IsNullOrEmpty(mLastErrTextKey))
                    {
                        mLastErrTextKey = "LoginFailed";
                    }

                    return this.mLastErr;
                }

                logic.SetGateInfo(ack_login.GateKey, ack_login.GateAddressList);

                // Makes one slot per gate, each 0 meaning no ping reply yet; ping callbacks fill
                // the slots by gate index.
                mGatePingResult.Clear();
                for (int i = 0; i < logic.gateAddressList.Count; i++)
                {
                    mGatePingResult.Add(0);
                }

                mAckLoginMessage = ack_login;
                step = EStep.PingGates;
            }
            else if (msg_obj is AckEnterGameMessage)
            {
                AckEnterGameMessage ack_enter_game = msg_obj as AckEnterGameMessage;
                LogHelper.InfoFormat("Ack enter game : gs node {0}, err {1}, err msg '{2}'.", ack_enter_game.GSNodeId, ack_enter_game.Err, ack_enter_game.Message);
                if (ack_enter_game.Err != 0)
                {
                    this.mLastErr = ack_enter_game.Err;
                    // Here the reply's message becomes the LoginFailed text, and an empty message
                    // is not replaced by the default key.
                    this.mLastErrTextKey = ack_enter_game.Message;
                    step = EStep.Done;
                    return this.mLastErr;
                }

                mAckEnterGameMessage = ack_enter_game;

                // A nonzero node id makes the client-ready reply ask to return to that game scene
                // instead of going to the lobby.
                LogicSingleton<ClientLogicCore>.Inst.mGSNodeIdWhileLogin = ack_enter_game.GSNodeId;

                logic.InitPlayerData(ack_enter_game.AvatarDatta);

                step = EStep.InitViewAfterEnterGame;
            }
            else if (msg_obj is AckClientReadyMessage)
            {
                AckClientReadyMessage ack_client_ready = msg_obj as AckClientReadyMessage;

                if (LogicSingleton<DebugConfig>.Inst.VitalLog)
                    LogHelper.InfoFormat("Ack client ready : locus gs node {0}, err {1}, err msg '{2}'.", LogicSingleton<ClientLogicCore>.Inst.mGSNodeIdWhileLogin, ack_client_ready.Err, ack_client_ready.Message);
                if (ack_client_ready.Err != 0)
                {
                    // Client status is reset to 0 and the step is not changed; OnUpdate fails the
                    // login on its next tick.
                    logic.client.SetClientStatus(0);
                    mLastErr = ack_client_ready.Err;
                    return this.mLastErr;
                }

                // A zero node id means there is no game scene to return to, so the client switches
                // to the lobby and the login is done.
                if (LogicSingleton<ClientLogicCore>.Inst.mGSNodeIdWhileLogin == 0)
                {
                    LogicSingleton<ClientLogicCore>.Inst.StageMgr.ChangeState(LogicStageLobby.StateId);
                    step = EStep.Done;
                }
                else
                {
                    if (LogicSingleton<DebugConfig>.Inst.VitalLog)
                        LogHelper.InfoFormat("Pre send Req ReturnGameScene : locus gs node {0}, err {1}, err msg '{2}'.", LogicSingleton<ClientLogicCore>.Inst.mGSNodeIdWhileLogin, ack_client_ready.Err, ack_client_ready.Message);

                    ReqReturnGameSceneMessage req_ret = new ReqReturnGameSceneMessage();
                    req_ret.ClientAfid = AffairId;                    
                    logic.client.SendCustomMsgToGate(req_ret);
                    
                    step = EStep.ReqReturnGameScene;
                }

                // This runs only on the return-game-scene path, after the branch has already
                // set its step.
                if (step == EStep.ReqReturnGameScene)
                    logic.client.SetClientStatus(EClientStatus.ReqReturnGameScene);

                // Reached on both success paths and requests order forms over a fixed, very wide
                // date range.
                LogicSingleton<ClientLogicCore>.Inst.ReqGetOrderForm("2000-1-1 0:0:0", "2999-1-1 0:0:0");
            }
            else if (msg_obj is AckReturnGameSceneMessage)
            {
                AckReturnGameSceneMessage ack_rgs = msg_obj as AckReturnGameSceneMessage;

                // A failed return falls back to the lobby; in both cases the login then ends as
                // Done.
                if(ack_rgs.Err != 0)
                {
                    LogicSingleton<ClientLogicCore>.Inst.StageMgr.ChangeState(LogicStageLobby.StateId);
                }

                step = EStep.Done;
            }

            return 0;
        }

        override public void PreDispose()
        {
        }

        private DESEncrypt mEncAlgo;
        private AckLogin2Message mAckLoginMessage = null;
        private AckEnterGameMessage mAckEnterGameMessage = null;

        /// <summary>
        /// The values follow login order and are multiplied by ten to give LoginPercent.
        /// </summary>
        public enum EStep
        {
            Null = 0,
            VerifyAuthorize = 2,
            PingGates = 3,
            EnterGame = 4,
            InitViewAfterEnterGame = 5,
            ReqClientReady = 6,
            ReqReturnGameScene = 7,
            Done = 10,
        }

        /// <summary>
        /// Stored for a gate whose ping fails. It is also the starting best delay in
        /// PingGates_OnUpdate, and the selection there needs a strictly smaller delay, so a failed
        /// gate is never picked.
        /// </summary>
        public const long BadPingDelayMS = 9990000;

        /// <summary>
        /// Guards mGatePingResult and mLastPingIndex, which ping completion handlers write while
        /// the update reads them.
        /// </summary>
        private object mGatePingResultLock = new object();
        private ListEx<long> mGatePingResult = new ListEx<long>();
        private int mLastPingIndex = -1;
        public int lastPingIndex { get { return this.mLastPingIndex; } }
        private int mSelGateIndex = -1;
        byte[] mPingData = new byte[8];

        /// <summary>
        /// Starts one asynchronous ping per slot in mGatePingResult, so the table must already be
        /// sized by AckLogin2Message.
        /// </summary>
        private void PingGates_SendReq()
        {
            ClientLogicCore logic = LogicSingleton<ClientLogicCore>.Inst;
            lock (mGatePingResultLock)
            {
                mLastPingIndex = -1;
                for (int i = 0; i < this.mGatePingResult.Count; ++i)
                {   
                    // mLastPingIndex starts at -1 and goes up by one on each pass, so cur_id
                    // always equals i, starting with gate 0.
                    int cur_id = mLastPingIndex + 1;
                    try
                    {
                        string addr = logic.gateAddressList[cur_id];

                        Ping p = new Ping();
                        p.PingCompleted += new PingCompletedEventHandler(HandlePingCompleted);
                        PingOptions options = new PingOptions();
                        PingContext ping_context = new PingContext() { Affiar = this, GateIndex = cur_id };

                        // Only the text before the first ':' of a "host:port" entry is pinged. A
                        // host name fails TryParse and is logged, and its slot stays 0.
                        string[] addr_and_port = addr.Split(':');
                        string ip_with_port = addr_and_port[0];
                        IPAddress ip_addr;
                        if (IPAddress.TryParse(ip_with_port, out ip_addr))
                        {
                            if (LogicSingleton<DebugConfig>.Inst.VitalLog)
                                LogHelper.InfoFormat("Ping gate : {0}, add '{1}'.", cur_id, ip_with_port);

                            p.SendAsync(ip_addr, ping_context);
                        }
                        else
                        {
                            LogHelper.ErrorFormat("Ping Gate : {0}, Parse address failed '{1}'.", cur_id, addr);
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception for one gate is logged, and the loop goes on to the next
                        // gate.
                        LogHelper.Error("Exp : " + e.ToString());
                    }

                    mLastPingIndex = cur_id;
                }
            }
        }

        /// <summary>
        /// Waits until every slot holds a reply, then picks the smallest delay below
        /// BadPingDelayMS, keeping the lower index on ties. For example, results [120, 9990000, 45]
        /// select gate 2. If every gate failed, no index is found and error 1005 is recorded.
        /// </summary>
        private void PingGates_OnUpdate()
        {
            lock (mGatePingResultLock)
            {
                ClientLogicCore logic = LogicSingleton<ClientLogicCore>.Inst;
                bool all_echo = true;
                int best_ping_result_index = -1;
                long best_delay = AffairClientLogin.BadPingDelayMS;
                for (int i = 0; i < this.mGatePingResult.Count; ++i)
                {
                    long delay = mGatePingResult[i];
                    // A value of 0 means no reply has arrived for this gate yet, so the selection
                    // waits for a later call.
                    if (delay <= 0)
                    {
                        all_echo = false;
                        continue;
                    }

                    if (delay < best_delay)
                    {
                        best_delay = delay;
                        best_ping_result_index = i;
                    }
                }

                if (all_echo)
                {
                    mSelGateIndex = best_ping_result_index;
                    if (mSelGateIndex < 0)
                    {
                        mLastErr = 1005;
                    }
                    else
                    {
                        step = EStep.EnterGame;
                    }
                }
            }
        }

        /// <summary>
        /// Passed to the ping as its user state, so the completion handler knows which slot to
        /// fill.
        /// </summary>
        public class PingContext
        {
            public AffairClientLogin Affiar;

            public int GateIndex = -1;
        }

        /// <summary>
        /// Runs when a ping finishes and writes its result into the slot named by the context's
        /// GateIndex.
        /// </summary>
        private void HandlePingCompleted(object sender, PingCompletedEventArgs e)
        {
            lock (mGatePingResultLock)
            {
                try
                {
                    PingContext context = e.UserState as PingContext;
                    if (context == null)
                    {
                        return;
                    }

                    // Any status other than Success stores the bad delay.
                    long ping_result = AffairClientLogin.BadPingDelayMS;
                    if (e.Reply.Status == IPStatus.Success)
                    {
                        ping_result = e.Reply.RoundtripTime;
                    }

                    mGatePingResult[context.GateIndex] = ping_result;
                }
                catch (Exception ex)
                {
                    LogHelper.Error("Exp3839002 exp : " + ex);
                }
            }
        }

        private void InitViewAfterEnterGame_Start()
        {
            LogHelper.InfoFormat("Init view after enter game, start : ");

            ClientLogicCore logic = LogicSingleton<ClientLogicCore>.Inst;

            logic.Environment.OnLogicEvent(EClientLogicEvent.EnterGameSuccessed);
        }

        private void InitViewAfterEnterGame_OnUpdate()
        {
            ClientLogicCore logic = LogicSingleton<ClientLogicCore>.Inst;
            LogHelper.InfoFormat("Init view after enter game,  update  . . . ");
            if (logic.Environment.GetClientViewInitProgress() >= 1)
            {
                step = EStep.ReqClientReady;
            }
        }
    }
}
