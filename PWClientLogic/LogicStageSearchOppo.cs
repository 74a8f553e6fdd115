/*
 * Keeps a quick-match request alive while the client waits for an opponent. Tick subtracts the
 * elapsed time from a countdown. When the countdown reaches zero or below, Tick sends a
 * ReqQuickMatchMessage with ReqStart true and rearms it for 1666 ms. Exit sends the same message
 * with ReqStart false. Both messages carry mWorkNum, which callers set beforehand.
 */
using JALNEDOR;
using JALNEDOR.Base;
using ElnoNia;
using CyroZa;
using System;

namespace PWClientLogic {
    public class LogicStageSearchOppo : FSMState
    {
        public const string StateId = "SearchOppo";

        public long mWorkNum;
        public string mQuitDesStage = "";
        DateTime mEnterTime;
        private long mSendHBCDMS = 0;

        public LogicStageSearchOppo(FSMMachine control)
            : base(StateId, control, null)
        {
        }

        public override void Enter()
        {
            // Zeroing the countdown makes the first Tick send a heartbeat at once.
            mEnterTime = DateTime.Now;
            mSendHBCDMS = 0;
        }

        public override void Exit()
        {
            Client client = LogicSingleton<ClientLogicCore>.Inst.client;

            ReqQuickMatchMessage req_msg = new ReqQuickMatchMessage();
            req_msg.WorkNum = mWorkNum;
            req_msg.ReqStart = false;
            req_msg.AvatarData = null;
			client.SendCustomMsgToGate(req_msg);
        }

        public override void Tick(long elapse_ms)
        {
            mSendHBCDMS -= elapse_ms;
            if (mSendHBCDMS > 0)
                return;
            // With 500 ms ticks, the countdown goes -500 (send) to 1166, then 666, 166 and -334
            // (send), so heartbeats go out 2000 ms apart.
            mSendHBCDMS = 1666;

            SendQuickMatchHeartbeat();
        }
        void SendQuickMatchHeartbeat()
        {
            Client client = LogicSingleton<ClientLogicCore>.Inst.client;
            ReqQuickMatchMessage req_msg = new ReqQuickMatchMessage();
            req_msg.WorkNum = mWorkNum;
            req_msg.ReqStart = true;
            req_msg.AvatarData = null;
            client.SendCustomMsgToGate(req_msg);
        }
    }
}
