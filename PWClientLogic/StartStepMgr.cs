/*
 * Drives the startup sequence as a small state machine stepped by Update. Each case acts only on
 * the first Update after its state changes, which it detects by comparing against mLastState;
 * mLastState is saved at the end of every Update. A_DownloadRemoteAppConfig moves straight to
 * D_LoginUI. D_LoginUI raises logic event 52 with "UILogin" and moves to E_Done, which logs once.
 * PingResultBrief holds a gate address with its delay and player count.
 */
using JALNEDOR;
using JALNEDOR.Base;
using JALNEDOR.Unity;
using PWClientLogic;
using ElnoNia;
using CyroZa;
using System;

namespace PWClientLogic
{
    public class PingResultBrief
    {
        public String GateAddress = "";
        public Int64 DelayMS = 0;
        public int PlayerCount = 0;

        public PingResultBrief(String address)
        {
            GateAddress = address;
        }
    }
	public class StartStepMgr
	{
        StartStepMgr.EState mLastState = EState.Null;

        public enum EState
        {
            Null = 0,

            A_DownloadRemoteAppConfig = 1,
            A1_SdkAccountVerify = 2,
            B_UpdateGuide = 3,
            D_LoginUI = 6,
            E_Done = 7

        }
		EState mState = EState.Null;
        public EState state
        {
            get { return mState; }
            // Every assignment through the property is logged when DebugConfig.VitalLog is on.
            set {
                mState = value;
                if (LogicSingleton<DebugConfig>.Inst.VitalLog)
                    LogHelper.InfoFormat("Set state to {0}.", value);
            }
        }


        ListEx<PingResultBrief> mPingResultList = new ListEx<PingResultBrief>();


		public StartStepMgr() { 
		}

		/// <summary>
		/// Returns both states to Null, after which Update does nothing until a state is set.
		/// </summary>
		public void Reset()
		{
			mLastState = EState.Null;
			mState = EState.Null;
			mPingResultList.Clear();
		}

		String mSelGateAddress = "";
        public String selGateAddress { get { return mSelGateAddress; } }

		/// <summary>
		/// Trace: after state is set to A, Update 1 sees the last state Null and moves to D. Update
		/// 2 sees last A, raises event 52 and moves to E. Update 3 logs "done", and later updates
		/// are idle. Null, B_UpdateGuide and A1_SdkAccountVerify do nothing.
		/// </summary>
		public void Update(long elapse_ms)
		{
            EState now_state = state;
            switch (state)
			{
                case EState.A_DownloadRemoteAppConfig:
                {
                    if (mLastState != now_state)
                    {
                        state = EState.D_LoginUI;
                    }
                    break;
                }
                case EState.A1_SdkAccountVerify:
                {
                    break;
                }
                case EState.D_LoginUI:
                {
                    if (mLastState != now_state)
                    {
                        LogicSingleton<ClientLogicCore>.Inst.Environment.OnLogicEvent(52, "UILogin");
                        state = EState.E_Done;
                    }
                    break;
                }
                case EState.E_Done:
                {
                    if (mLastState != now_state)
                    {
                        LogHelper.InfoFormat("Start step mgr : done !");
                    }
                    break;
                }
			}
			mLastState = now_state;
		}

        void OnGetRemoveAppConfig()
        {
        }
        void OnSdkAccountVerifyDone()
        {
        }



    }

}
