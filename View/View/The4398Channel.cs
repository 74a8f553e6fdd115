/*
 * Connects the 4398 channel's SDK login to the client login logic. Login4398 only asks the
 * HUBSDKManager on the main camera to start the SDK login and reports success at once. The real
 * outcome arrives later as a JSON string through Login4398Callback, which parses it into
 * mThe4398_ST and attempts the game login with its uid. Logout and PayItem report success without
 * doing more.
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
    public class The4398Channel : Singleton<The4398Channel>
    {

        public The4398_ST mThe4398_ST = new The4398_ST();

        #region Singleton Interface

        protected override void OnCreate()
        {
        }

        protected override void OnDispose()
        {
        }

        #endregion

        public int Login4398()
        {
            LogHelper.InfoFormat("The4398 : Login , my device '{0}'.   QW  QW  QW  QW  QW  QW  QW  QW  QW  QW  QW  QW  QW  QW", DevicetUtil.GetDeviceId());

            HUBSDKManager scp = Camera.main.transform.GetComponent<HUBSDKManager>();
    		scp.SetloginSDK();
            // Success here means the SDK login was requested, not that the user is logged in.
            return (int)ErrorCode.ECODE_SUCCESS;
        }

        public void Login4398Callback(string res_json)
        {
            LogHelper.ErrorFormat("The4398 : Login callback : '{0}'.",res_json);
            Debug.Log ("4398 login LoginCallback --------- "+res_json.ToString());
            JsonData jd = JsonMapper.ToObject(res_json);
            mThe4398_ST=The4398_ST.CreateFromJson(res_json);
            // This path passes an empty app id, while the QFDY path sends channelAppID.
            int retcode = LogicSingleton<ClientLogicCore>.Inst.TryLogin(mThe4398_ST.uid, string.Empty, LogicSingleton<AppConfig>.Inst.channel, res_json);

            if (retcode != (int)ErrorCode.ECODE_SUCCESS)
            {
                LogHelper.Info(string.Format("Try login failed. 4398 uid '{0}', json '{1}'. Err {2}.",mThe4398_ST.uid,res_json, retcode));
                Debug.Log(string.Format("Try login failed. 4398 uid---------- '{0}', json '{1}'. Err {2}.",mThe4398_ST.uid, res_json, retcode));
                // Only the failure path raises Event_Login_Result here.
                LogicSingleton<ClientLogicCore>.Inst.Environment.OnLogicEvent(PWLogicEvent.Event_Login_Result);
            }
        }


        public int Logout()
        {
       
            return (int)ErrorCode.ECODE_SUCCESS;
        }

        private void LogoutCallback()
        {
        }
            
        public int PayItem(string game_role_id, string cp_order_id, float money, string commodity_id, int server_id)
        {
            return (int)ErrorCode.ECODE_SUCCESS;
        }

        private void PayItemCallback()
        {
        }
    }
}
