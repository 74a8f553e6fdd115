/*
 * Boots the client. Awake keeps the screen awake and the app running in the background. Start
 * clears editor-placed UI, loads the first available app config and starts the update procedure,
 * whose completion callback StartTheApp initializes Core and arms a one-time Init state. Update
 * then moves a state machine from Init through FirstLoading to Running, where client logic and UI
 * tick each frame; an exception while running leads to FatalError, which quits. Inst exposes the
 * enabled instance for other managers to host coroutines on, and OnDestroy stops the save loop and
 * shuts subsystems down.
 */
using System.Collections;
using System.Collections.Generic;
using CyroZa;
using JALNEDOR;
using UnityEngine;
using PWClientLogic;
using ElnoNia;
namespace View
{
    public class Launcher : MonoBehaviour
    {
		new public Vector3 mSpriteScale = Vector3.one;

		/// <summary>
		/// Static and only ever raised from 0 to 1, so across all Launcher instances in the process
		/// the Init state is entered at most once.
		/// </summary>
		private static volatile int sInitCount = 0;

		/// <summary>
		/// Starts at the default LauncherState value; StartTheApp moves it to Init only while it
		/// still holds that default.
		/// </summary>
		private LauncherState mState;
        public static Launcher Inst
        {
            get { return mInstance; }
        }

        void SetState(LauncherState v)
        {
            mState = v;
        }

        /// <summary>
        /// Returns the assigned transform if set; otherwise looks up the object named "UICanvas"
        /// and caches its RectTransform, retrying on the next access if none is found.
        /// </summary>
        public RectTransform uiCanvasTsf
        {
            get
            {
                if (null == mUICanvasTsf)
                {
                    var cv = GameObject.Find("UICanvas");
                    if (null != cv)
                    {
                        this.mUICanvasTsf = cv.transform as RectTransform;
                    }
                }
                return mUICanvasTsf;
            }
        }

        void OnEnable()
        {
            // Assigned on every enable, so the most recently enabled Launcher is the one returned
            // by Inst.
            mInstance = this;
            Singleton<LogHelper>.Instance.SetLogger(Singleton<ClientEnv>.Instance.Logger);
        }

        void Awake()
        {
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			Application.runInBackground = true;
		}

        void Start()
        {
            InitUIError();
			// If this throws, the rest of Start is skipped and the update procedure never begins.
			ReadAppConfig();
			StartCoroutine(this.CoDownLoadStartConfig());
		}

        /// <summary>
        /// Keeps the listed config names whose text asset loads and parses only the first in list
        /// order; if the list names A, B, C and only B and C exist, B is used. A parse error or no
        /// existing file throws.
        /// </summary>
        void ReadAppConfig()
        {
            TextAsset cfgName = Singleton<ResourceManager>.Instance.LoadText("AppConfigNameList", ResourceConfig.Path_ConfigDynamic);
			int errorFormat = LogicSingleton<ElnoNia.AppConfigNameList>.Inst.ReadCfgFile(cfgName.text);
			if (errorFormat != 0)
			{
				throw new System.Exception("Exp39390003 Read config failed!");
			}

			List<string> existCfgList = new List<string>();
			for (int i = 0; i < LogicSingleton<ElnoNia.AppConfigNameList>.Inst.appConfigNameList.Count; i++)
			{
                TextAsset textAsset = Singleton<ResourceManager>.Instance.LoadText(LogicSingleton<ElnoNia.AppConfigNameList>.Inst.appConfigNameList[i], ResourceConfig.Path_ConfigDynamic);
                if (null != textAsset)
                {
					existCfgList.Add(LogicSingleton<ElnoNia.AppConfigNameList>.Inst.appConfigNameList[i]);
				}
			}

			if (existCfgList.Count > 0)
			{
				LogHelper.InfoFormat("Exist config file cont {0}.", existCfgList.Count);
				string selectCfgName = existCfgList[0];
				TextAsset textAsset = Singleton<ResourceManager>.Instance.LoadText(selectCfgName, ResourceConfig.Path_ConfigDynamic);
				Debug.Log(string.Format("Get text of '{0}', text '{1}'.", selectCfgName, textAsset.text));
				int errorCode = LogicSingleton<ElnoNia.AppConfig>.Inst.ReadAppCfgFile(textAsset.text);
                if (errorCode != 0)
                {
                    throw new System.Exception("Exp39390004 Read config failed!");
                }
			}
			else
			{
				throw new System.Exception(string.Format("Exp939031 Invalid app-config count ! {0}.", existCfgList.Count));
			}
		}

        /// <summary>
        /// Tries each abUrlList entry in order and stops at the first response that parses with
        /// code 0; "abc" and "abc/" both become "abc/StreamingAssets/StartConfig.xml". On success
        /// the first login address, if any, becomes the client's login address and the login UI
        /// refreshes its version. Nothing is fetched when IgnoreWebCfg is set.
        /// </summary>
        public IEnumerator CoDownLoadStartConfigImp()
		{
			if (!LogicSingleton<ElnoNia.AppConfig>.Inst.IgnoreWebCfg)
			{
				LogHelper.InfoFormat("Launcher : Pre down load start-cfg.   .   .   .   .   .   .   .   .   .   .   .   .");
				bool done = false;
				for (int i = 0; i < LogicSingleton<ElnoNia.AppConfig>.Inst.abUrlList.Count; i++)
				{
					string web_url = LogicSingleton<ElnoNia.AppConfig>.Inst.abUrlList[i];
					if (web_url[web_url.Length - 1] != '/')
						web_url = UtilTools.StringBuilder(web_url, "/");
					web_url = UtilTools.StringBuilder(web_url, "StreamingAssets/StartConfig.xml");
					Debug.LogFormat("Pre down starg-confgi from web. '{0}'.", web_url);
					WWW http = new WWW(web_url);
					yield return http;
					if (http.error != null)
					{
						Debug.LogErrorFormat("Down file failed ! Err '{0}'.", http.error);
					}
					else
					{
						string http_text = http.text;
						int errorCode = LogicSingleton<ElnoNia.AppConfig>.Inst.ReadStartConfigFromWeb(http_text);
						if (errorCode == 0)
						{
							if (LogicSingleton<ElnoNia.AppConfig>.Inst.loginAddressList.Count > 0)
							{
								LogicSingleton<ClientLogicCore>.Inst.SetMyLoginAddress(LogicSingleton<ElnoNia.AppConfig>.Inst.loginAddressList[0]);
								UILogin login = SingletonView<UIMgr>.Instance.Get<UILogin>() as UILogin;
								if (null != login)
								{
									login.RefreshVersionOnUI();
								}
							}
							done = true;
						}
						http.Dispose();
					}
					if (!done)
					{
						// A zero-second wait still yields one frame before the next URL is tried.
						yield return new WaitForSeconds(0f);
					}
					else
					{
						break;
					}
				}
			}
		}

		IEnumerator CoDownLoadStartConfig()
		{
			LogHelper.InfoFormat(@"Application.dataPath : '{0}'------------------------------------------------------------.", Application.dataPath);
			LogHelper.InfoFormat("Application.streamingAssetsPath : '{0}'.", Application.streamingAssetsPath);
			LogHelper.InfoFormat("Application.persistentDataPath : '{0}'.", Application.persistentDataPath);
			LogHelper.InfoFormat("Application.temporaryCachePath : '{0}'.", Application.temporaryCachePath);
			// Yields one frame before disabling asset-bundle updates and passing StartTheApp as
			// the update procedure's completion callback.
			yield return new WaitForSeconds(0);

            Debug.Log("Launcher   :   Pre start update procedure  =  =  =  =  =  =  =  =  =  =  =  =  =  =  =");
            SingletonMonoBehaviour<AssetBundleUpdateManager>.GetInstance().enableUpdate = false;
            SingletonMonoBehaviour<AppStartManager>.GetInstance().StartUpdateProcedure(StartTheApp);
		}
		
        /// <summary>
        /// The mLoopWorkCo check makes repeat calls return early, so Core.Init, the image
        /// downloader and the save loop start once per instance.
        /// </summary>
        public void StartTheApp()
        {
            LogHelper.InfoFormat("Launcher  : AB update done ! Start Really  #  #  #  #  #  #  #  #  #  #  #  #  #");
            if (mLoopWorkCo != null)
            {
                return;
            }
            Core.Init("", "");
            if (mState == default(LauncherState) && sInitCount == 0)
            {
                ++sInitCount;
                SetState(LauncherState.Init);
            }

            ImageDownMgr.Instance.StartRun();
            mLoopWorkCo = StartCoroutine(LoopWork());
        }
        /// <summary>
        /// Saves cached player prefs once per second until OnDestroy stops the coroutine.
        /// </summary>
        IEnumerator LoopWork()
        {
            while (true)
            {
                Singleton<ClientEnv>.Instance.PlayersPrefsCache_Save();
                yield return new WaitForSeconds(1.0f);
            }
        }
        void OnDisable()
        {
        }

        void Update()
        {
            // Core is ticked every frame whatever the state, including before Init and after a
            // fatal error.
            Core.Run();
			
			switch (mState)
			{
                case LauncherState.Init:
                    {
                        Singleton<LogHelper>.Inst.SetLogger(Singleton<ClientEnv>.Instance.Logger);

						BlockGOPool.Init();
                        Singleton<ClientEnv>.Instance.StageMgr.Init();

                        LogicSingleton<ClientLogicCore>.Inst.Init(Singleton<ClientEnv>.Instance.Logger, Singleton<ClientEnv>.Instance, true);
                        LogHelper.InfoFormat("After client logic core init : {0}. ", LogicSingleton<ElnoNia.DebugConfig>.Inst.LogToConsoleOnClient);
                        // FirstLoading turns into Running on the next frame, so logic and UI
                        // updates begin two frames after Init runs.
                        SetState(LauncherState.FirstLoading);
                    }
                    break;

                case LauncherState.FirstLoading:
                    SetState(LauncherState.Running);
                    break;

                case LauncherState.Running:
				
					// Any exception from the logic or UI update is logged and sets FatalError, so
					// the next Update calls Application.Quit.
					try
					{
                        LogicSingleton<ClientLogicCore>.Inst.UpdateClientLogic(Time.deltaTime);
                        SingletonView<UIMgr>.Instance.UpdateUIMgr();
					}
					catch (System.Exception e)
					{
						LogHelper.ErrorFormat("Fatal Error : " + e, new object[0]);
						SetState(LauncherState.FatalError);
					}
                    break;
                case LauncherState.Pause:
                    break;
				case LauncherState.FatalError:
                    Application.Quit();
                    break;

                default:
                    break;
			}
        }

        void LateUpdate()
        {
            try
            {
            }
            catch(System.Exception ex)
            {
            }
        }

        void OnDestroy()
        {
			if (mLoopWorkCo != null)
			{
				StopCoroutine(mLoopWorkCo);
				mLoopWorkCo = null;
			}
			ImageDownMgr.Instance.StopRun();
            Core.ShutDown();
            TimerManager.ClearAllTimer();
            SingletonView<UIMgr>.Instance.CloseAll();
        }

        void OnApplicationQuit()
        {
            LogHelper.InfoFormat("Launcher : On application quit  QQ  QQ  QQ  QQ  QQ  QQ  QQ  QQ  QQ  QQ  QQ  QQ  QQ  QQ  QQ  QQ  QQ  QQ  QQ  QQ  QQ  QQ");

        }


        /// <summary>
        /// In the Windows editor only, destroys every GameObject under "Canvas" carrying a UIBase
        /// component; returns early if no "Canvas" exists.
        /// </summary>
        void InitUIError()
        {
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                var canvas = GameObject.Find("Canvas");
                if (null == canvas)
                {
                    return;
                }
                var ms = canvas.GetComponentsInChildren<UIBase>();
                if (null != ms && ms.Length > 0)
                {
                    for (int i = 0; i < ms.Length; ++i)
                    {
                        GameObject.Destroy(ms[i].gameObject);
                    }
                }
            }
        }
        public Transform m3DSpriteTsf;
        public RectTransform mUICanvasTsf;
        public Transform m3DSpriteTopTsf;
        public Transform mPointGizmo;
        public Camera mCamera;
        public AudioSource mAudioSource;
        public RectTransform mUIAnimEle;


        private Coroutine mLoopWorkCo;


        private static Launcher mInstance = null;
    }
}
