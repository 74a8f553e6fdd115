/*
 * Runs the login stage. Enter creates an AffairClientLogin on the shared affair manager, and login
 * acks are then routed to it. The affair id is 9000, or 999999000 when DebugConfig reports no
 * network. The id is kept in mAffiarId so that the three ack handlers can look the affair up
 * again.
 */
using JALNEDOR;
using JALNEDOR.Base;
using JALNEDOR.Unity;
using ElnoNia;
using CyroZa;

namespace PWClientLogic {
    public class LogicStageLogin : FSMState
    {
        public const string StateId = "Login";

        public long loginAffairId { get { return mAffiarId; } }
        long mAffiarId = 0;

        public LogicStageLogin(FSMMachine control)
            : base(StateId, control, null)
        {
        }

        public override void Enter()
        {
            ClientLogicCore logic = LogicSingleton<ClientLogicCore>.Inst;
            CFMultiStepAffairMgr mss_mgr = LogicSingleton<ClientLogicCore>.Inst.affairMgr;

            //new Affair
            long af_id = 9000;
            if (LogicSingleton<DebugConfig>.Inst.NoNetwork)// Debug
                af_id = 999999000;
            AffairClientLogin af_obj = new AffairClientLogin(mss_mgr, af_id);
            // The affair is registered under its own AffairId, which is also the id stored for the
            // handlers below.
            mss_mgr.Add(af_obj.AffairId, af_obj);
            mAffiarId = af_obj.AffairId;
        }

        public override void Exit()
        {
        }

        public override void Tick(long elapse_ms)
        {
        }

        /// <summary>
        /// When the affair is gone, this only logs an error; the ack is dropped.
        /// </summary>
        public void MyHandAckLogin2(AckLogin2Message ack)
        {
            ClientLogicCore logic = LogicSingleton<ClientLogicCore>.Inst;
            LogHelper.InfoFormat("Handle  AckLogin2 Message : err {0}.", ack.Err);

            CFMultiStepAffair af_obj = logic.affairMgr.Get(mAffiarId);
            if (af_obj != null)
                af_obj.HandleMessageFromNode(null, ack);
            else
                LogHelper.ErrorFormat("Exp38239203 Find affair failed ! afid {0}.", mAffiarId);
        }

        /// <summary>
        /// Returns the affair's result, or -1 when no affair has the stored id.
        /// </summary>
        public int MyHandleAckEnterGame(AckEnterGameMessage ack)
        {
            ClientLogicCore logic = LogicSingleton<ClientLogicCore>.Inst;
            CFMultiStepAffair af_obj = logic.affairMgr.Get(mAffiarId);
            if (af_obj != null)
                return af_obj.HandleMessageFromNode(null, ack);
            return -1;
        }

        public int MyHandleAckClientReady(AckClientReadyMessage ack)
        {
            ClientLogicCore logic = LogicSingleton<ClientLogicCore>.Inst;
            LogHelper.InfoFormat("Ack client ready : err {0}.", ack.Err);
            // The cast means an affair of another type under this id also yields -1.
            AffairClientLogin af_obj = logic.affairMgr.Get(mAffiarId) as AffairClientLogin;
            if (af_obj != null)
                return af_obj.HandleMessageFromNode(null, ack);
            return -1;
        }
    }
}
