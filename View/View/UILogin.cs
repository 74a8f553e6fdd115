/*
 * Login screen that dispatches a login attempt according to the configured channel. OnInitUI finds
 * the controls by child path, sets whether the test input area is visible and binds both buttons.
 * The main button disables itself and then branches on AppConfig.channel, while the internal
 * button always logs in with the typed credentials on the "internal" channel. OnShow re-enables
 * the login button and rebuilds the version and diagnostic texts. A non-zero TryLogin result is
 * reported by raising the TryLoginFailed logic event.
 */
using CyroZa;
using System;
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR;

namespace View
{
	/// <summary>
	/// 登陆界面
	/// </summary>
	public class UILogin : UIBase
	{	
		public Text mTipText;
		private Button mBtnLogin;

		private RectTransform mRTAreaForInput;
		private InputField mIntpuAccount;
		private InputField mIntputPassword;
		private Button mBtnInternalLogin;
		
		private Text mVersion;

        private int indexenter;

        /// <summary>
        /// Read-only access to the account and password fields for other code.
        /// </summary>
        public UnityEngine.UI.InputField inputAccount { get { return mIntpuAccount; } }
        public UnityEngine.UI.InputField inputPassword { get { return mIntputPassword; } }

        /// <summary>
        /// NoNetwork hides the account/password area whatever the channel; otherwise it is shown
        /// only when the channel is "internal". If the area was not found, nothing changes.
        /// </summary>
        void OpenOfCloseTestUI()
        {
            if (null != mRTAreaForInput)
            {
                if (LogicSingleton<ElnoNia.DebugConfig>.Inst.NoNetwork)
                {
                    mRTAreaForInput.gameObject.SetActive(false);
                }
                else
                {
                    bool bNeedShow1 = "internal" == LogicSingleton<ElnoNia.AppConfig>.Inst.channel;
                    if (bNeedShow1)
                    {
                        mRTAreaForInput.gameObject.SetActive(true);
                    }
                    else
                    {
                        mRTAreaForInput.gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// The null check lets this run even when the button lookup in OnInitUI failed.
        /// </summary>
        public void EnableLoginButton(bool enable)
        {
            if (null == mBtnLogin)
            {
                return;
            }
            mBtnLogin.interactable = enable;
        }

        /// <summary>
        /// The button is disabled before dispatch and is not re-enabled here; only OnShow turns it
        /// back on, so branches that only log, such as ios or an unknown channel, leave it
        /// disabled.
        /// </summary>
        void OnClick_BtnLogin(GameObject go)
        {
            EnableLoginButton(false);

            string _SDKUserId= mIntpuAccount.text;
            string _Password = mIntputPassword.text;
            string _Channel = LogicSingleton<ElnoNia.AppConfig>.Inst.channel;
            if (_Channel == "internal")
            {
                // Zero means the attempt was accepted; any other code raises TryLoginFailed so
                // failure handling happens through the logic event.
                int _code = LogicSingleton<PWClientLogic.ClientLogicCore>.Inst.TryLogin(_SDKUserId, _Password, _Channel, "{}");
                if (_code != 0)
                {
                    LogicSingleton<PWClientLogic.ClientLogicCore>.Inst.Environment.OnLogicEvent((int)ElnoNia.EClientLogicEvent.TryLoginFailed);
                }
            }
            else if (_Channel == "qualero")
            {
                LogHelper.InfoFormat("QualeRo : Login.");
            }
            else if (_Channel == "visitor")
            {
                // The visitor channel ignores the typed account, using the device id as the user
                // id and an empty password.
                _SDKUserId = DevicetUtil.GetDeviceId();


                int _code = LogicSingleton<PWClientLogic.ClientLogicCore>.Inst.TryLogin(_SDKUserId, string.Empty, _Channel, "{}");
                if (_code != 0)
                {
                    LogicSingleton<PWClientLogic.ClientLogicCore>.Inst.Environment.OnLogicEvent((int)ElnoNia.EClientLogicEvent.TryLoginFailed);
                }

                LogHelper.InfoFormat("Login by device id. Just for test." + _SDKUserId + _Channel);
            }
            else if (_Channel == "wechat")
            {
                // The WeChat flow is handed to a TheMobChannel component looked up on the main
                // camera.
                TheMobChannel _mobChannel = Camera.main.transform.GetComponent<TheMobChannel>();
                _mobChannel.WeiXinButtonHandle();

                Debug.Log("ChannelName.WeChat --------- " + _Channel);

            }
            else if (_Channel == "the4398")
            {
                Singleton<The4398Channel>.Instance.Login4398();

            }
            else if (_Channel == "qingfeng")
            {
                // The DummyLogin debug flag chooses between a dummy login and the real one for
                // this channel.
                if (LogicSingleton<ElnoNia.DebugConfig>.Inst.DummyLogin == true)
                {
                    Singleton<TheQFDYChannel>.Instance.DummyLogin();
                }
                else
                {
                    Singleton<TheQFDYChannel>.Instance.LoginQFDY();
                }

            }          
            else if (_Channel == "ios")
            {
                LogHelper.ErrorFormat("IOS : Login. No implement !!!");
            }
            else
            {
                LogHelper.ErrorFormat("Invalid channel : '{0}' !!!!", _Channel);
            }            
		}

        /// <summary>
        /// Skips the channel lookup and always uses "internal" with the typed account and password.
        /// </summary>
        void OnClick_BtnInternalLogin(GameObject go)
        {
            EnableLoginButton(false);

            string _SDKUserId = mIntpuAccount.text;
            string _Password = mIntputPassword.text;
            
            int _code = LogicSingleton<PWClientLogic.ClientLogicCore>.Inst.TryLogin(_SDKUserId, _Password, "internal", "{}");
            if (_code != 0)
            {
                LogicSingleton<PWClientLogic.ClientLogicCore>.Inst.Environment.OnLogicEvent((int)ElnoNia.EClientLogicEvent.TryLoginFailed);
            }
        }
        void CallbackAfterIOSLocalAuth(bool succeed)
        {
        }
        void StartLoginOfWeChat()
        {
        }
        void StartLoginOfQuickSDK4398()
        {
         
        }

		public override void OnInitUI()
		{
            // A missing child path throws here; the catch only logs, so fields after the failing
            // lookup stay null and the later bindings are skipped.
            try
            {
                indexenter = 0;
                mBtnLogin = this.transform.Find("BtnLogin").GetComponent<Button>();
                mRTAreaForInput = this.transform.Find("AreaForInput") as RectTransform;
                mIntpuAccount = this.transform.Find("AreaForInput/IntpuAccount").GetComponent<InputField>();
                mIntputPassword = this.transform.Find("AreaForInput/IntputPassword").GetComponent<InputField>();
                mBtnInternalLogin = this.transform.Find("AreaForInput/BtnInternalLogin").GetComponent<Button>();
                mVersion = this.transform.Find("Version").GetComponent<Text>();

                // Visibility is set here and set again on every OnShow.
                OpenOfCloseTestUI();

                BindButton(mBtnLogin, OnClick_BtnLogin, ButtonAniType.shake);
                BindButton(mBtnInternalLogin, OnClick_BtnInternalLogin);

            }
            catch (Exception ex)
            {
                LogHelper.ErrorFormat("Exp " + ex.ToString());
            }
        }

        public override void OnShow(params object[] args)
        {
            LogHelper.Info("UILogin : Show   S++S++S++S++S++S++S++S++");
            OpenOfCloseTestUI();

            // The version label is the app version, three spaces, "#" and the main version; with
            // LoginLog on, the login address follows after "Des:".
            string _Version = LogicSingleton<ElnoNia.AppConfig>.Inst.version + "   #" + LogicSingleton<PWClientLogic.ClientLogicCore>.Inst.versionConfig.MainVersion;
            if (LogicSingleton<ElnoNia.DebugConfig>.Inst.LoginLog)
            {
                _Version += string.Format("Des:{0}", LogicSingleton<PWClientLogic.ClientLogicCore>.Inst.myLoginAddress);
            }
            mVersion.text = _Version;

            EnableLoginButton(true);

            if (null != mTipText)
            {
                // Diagnostic line showing the NoNetwork and IgnoreWebCfg flags and the literal 16
                // as SrvVer.
                string _StrInfo = string.Format(
                    "No network {0}. Ignore web cfg {1}. SrvVer {2}.",
                    LogicSingleton<ElnoNia.DebugConfig>.Inst.NoNetwork,
                    LogicSingleton<ElnoNia.AppConfig>.Inst.IgnoreWebCfg,
                    16);

                mTipText.text = _StrInfo;
                LogHelper.InfoFormat("UI Login : '{0}'.", _StrInfo);
            }
        }
        public override void OnHide()
		{
            
		}

		public override void OnClose()
		{
            
		}

        /// <summary>
        /// Rebuilds the same version label as OnShow, but with a space before "Des:", and does
        /// nothing if the version text was not found.
        /// </summary>
        public void RefreshVersionOnUI()
        {
            if (null != mVersion)
            {
                 string _Version = LogicSingleton<ElnoNia.AppConfig>.Inst.version + "   #" + LogicSingleton<PWClientLogic.ClientLogicCore>.Inst.versionConfig.MainVersion;
                if (LogicSingleton<ElnoNia.DebugConfig>.Inst.LoginLog)
                {
                    _Version += string.Format(" Des:{0}", LogicSingleton<PWClientLogic.ClientLogicCore>.Inst.myLoginAddress);
                }
                mVersion.text = _Version;
            }
        }
    }
}
