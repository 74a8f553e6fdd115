/*
 * Connects the QFDY channel login to the client login logic, and offers a test login that needs no
 * SDK. LoginQFDY asks the HUBSDKManager on the main camera to start the SDK login and returns
 * success at once. The outcome arrives through LoginQFDYCallback, which Main4398WXCamera calls
 * when the configured channel is "qingfeng". The callback and DummyLogin both fill mQingFeng_ST
 * and then call TryLogin with its UserID as text, the channel app id and the channel name. Each
 * raises the login result event only on failure.
 */
using UnityEngine;
using CyroZa;
using ElnoNia;
using PWClientLogic;
using System;
using LitJson;
using JALNEDOR;

namespace View
{
    public class TheQFDYChannel :Singleton<TheQFDYChannel>
    {



        public QingFeng_ST mQingFeng_ST = new QingFeng_ST();

        #region Singleton Interface
        protected override void OnCreate()
        {
        }

        protected override void OnDispose()
        {
        }
        #endregion

        /// <summary>
        /// QFDY login.
        /// </summary>
        public int LoginQFDY()
        {
            LogHelper.InfoFormat("QFDY : Login , my device '{0}'.   QW  QW  QW  QW  QW  QW  QW  QW  QW  QW  QW  QW  QW  QW", DevicetUtil.GetDeviceId());

            HUBSDKManager scp = Camera.main.transform.GetComponent<HUBSDKManager>();
            scp.SetloginSDK();
            // Success only means the login request was sent.
            return (int)ErrorCode.ECODE_SUCCESS;
        }

        public void LoginQFDYCallback(string res_json)
        {
            LogHelper.ErrorFormat("QFDY : Login callback : '{0}'.", res_json);
            Debug.Log("QFDY login LoginCallback --------- "+res_json.ToString());
            JsonData jd = JsonMapper.ToObject(res_json);
            // mQingFeng_ST is replaced by the parsed record, so later reads see the latest login.
            mQingFeng_ST=QingFeng_ST.CreateFromJson(res_json);

            string appid = LogicSingleton<AppConfig>.Inst.channelAppID;
            // UserID is a ulong and is sent as its decimal string, together with the full callback
            // JSON.
            int retcode = LogicSingleton<ClientLogicCore>.Inst.TryLogin(mQingFeng_ST.UserID.ToString(), appid, LogicSingleton<AppConfig>.Inst.channel, res_json);

            if (retcode != (int)ErrorCode.ECODE_SUCCESS)
            {
                LogHelper.Info(string.Format("Try login failed. QFDY uid '{0}', json '{1}'. Err {2}.",mQingFeng_ST.UserID, res_json, retcode));
                Debug.Log(string.Format("Try login failed. QFDY uid---------- '{0}', json '{1}'. Err {2}.",mQingFeng_ST.UserID, res_json, retcode));
                LogicSingleton<ClientLogicCore>.Inst.Environment.OnLogicEvent(PWLogicEvent.Event_Login_Result);
            }
        }

        //for test
        public void DummyLogin()
        {

            // A fresh record is built so that no field from an earlier login carries over.
            mQingFeng_ST = new QingFeng_ST();
            mQingFeng_ST.Extension = string.Empty;
            mQingFeng_ST.SdkUserID = string.Empty;
            mQingFeng_ST.SdkUsername = string.Empty;
            mQingFeng_ST.Token = "DummyToken";
            // Ticks are non-negative, so the remainder gives an id from 0 to 9999. For example,
            // ticks ending in 1234 give UserID 1234 and Username "Nick1234".
            mQingFeng_ST.UserID = (ulong)(System.DateTime.Now.Ticks % 10000);
            mQingFeng_ST.Username = "Nick" + mQingFeng_ST.UserID;
            mQingFeng_ST.isSuc = "true";
            mQingFeng_ST.toString = string.Empty;

            // The record is serialized so that TryLogin gets a JSON string, just as in
            // LoginQFDYCallback.
            string res_json=mQingFeng_ST.ToJson();

            string appid = LogicSingleton<AppConfig>.Inst.channelAppID;
            int retcode = LogicSingleton<ClientLogicCore>.Inst.TryLogin(mQingFeng_ST.UserID.ToString(), appid, LogicSingleton<AppConfig>.Inst.channel, res_json);

            if (retcode != (int)ErrorCode.ECODE_SUCCESS)
            {
                LogHelper.Info(string.Format("Try login failed. QFDY uid '{0}', json '{1}'. Err {2}.", mQingFeng_ST.UserID, res_json, retcode));
                Debug.Log(string.Format("Try login failed. QFDY uid---------- '{0}', json '{1}'. Err {2}.", mQingFeng_ST.UserID, res_json, retcode));
                LogicSingleton<ClientLogicCore>.Inst.Environment.OnLogicEvent(PWLogicEvent.Event_Login_Result);
            }
        }

        /// <summary>
        /// QFDY logout.
        /// </summary>
        public int Logout()
        {

            return (int)ErrorCode.ECODE_SUCCESS;
        }

        private void LogoutCallback()
        {
        }

        /// <summary>
        /// QFDY pay item.
        /// </summary>
        public int PayItem(string game_role_id, string cp_order_id, float money, string commodity_id, int server_id)
        {

            // Returns success without contacting the SDK, and the payment arguments are not read.
            return (int)ErrorCode.ECODE_SUCCESS;
        }

        private void PayItemCallback()
        {
        }
    }
}
