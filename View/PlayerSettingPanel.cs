/*
 * Shows the player's settings screen: the role id, nickname, signature and portrait, plus toggles
 * for sound, music and camera shake, buttons that open the signature, nickname and portrait
 * editors, and a logout button. OnInitUI runs first and does most of the setup: it looks up
 * widgets, wires the buttons, registers UpdateAutoGraphCallBack and UpdateNickNameCallBack on the
 * two static delegates, and starts a repeating timer. OnShow then matches the toggle buttons to
 * stored prefs and fills in the id. OnClose removes the registrations and the timer. Each toggle
 * is kept in an integer pref where 0 means enabled and 1 means switched off.
 */
using PWClientLogic;
using ElnoNia;
using CyroZa;
using UnityEngine;
using UnityEngine.UI;
using View;
using JALNEDOR;

public class PlayerSettingPanel : UIBase
{
    private Button mBtnClose;
    /// <summary>
    /// Each on/off pair shows only one button at a time. The visible one reflects the current
    /// state, and clicking it switches to the other.
    /// </summary>
    private Button Button_Sound_On;
    private Button Button_Sound_Off;
    private Button Button_Music_On;
    private Button Button_Music_Off;
    private Button Button_Shock_On;
    private Button Button_Shock_Off;
    private Button Button_Edit;
    private Button Button_Cancellation;

    private Image HeadIcon;
    private Text txtPlayerID;
    private Text txtPlayerNickName;
    private Text txtAutograph;

    private Button btnModifyNickName;
    private Button btnModifyHeadIcon;
    /// <summary>
    /// Hint next to the portrait. It is shown only on the channels where portrait editing is
    /// allowed.
    /// </summary>
    private GameObject changeHeadTip;
    

    /// <summary>
    /// 修改个性标签事件
    /// </summary>
	public static UserDelegate DeleChangeAutoGraphHandle = new UserDelegate();

    /// <summary>
    /// 修改昵称事件
    /// </summary>
	public static UserDelegate DeleChangeNickName = new UserDelegate();

    public PlayerSettingPanel() { }

    public override void OnInitUI()
    {
        // Without the binding component no widget can be looked up. All fields then stay null, and
        // nothing is wired, registered or timed.
        if (null == uiCommonBind)
        {
            return;
        }
        mBtnClose = uiCommonBind.Get<Button>("btnClose");
        Button_Sound_On = uiCommonBind.Get<Button>("btnSoundOn");
        Button_Sound_Off = uiCommonBind.Get<Button>("btnSoundOff");
        Button_Music_On = uiCommonBind.Get<Button>("btnMusicOn");
        Button_Music_Off = uiCommonBind.Get<Button>("btnMusicOff");
        Button_Shock_On = uiCommonBind.Get<Button>("btnShockOn");
        Button_Shock_Off = uiCommonBind.Get<Button>("btnShockOff");
        Button_Edit = uiCommonBind.Get<Button>("btnEdit");
        Button_Cancellation = uiCommonBind.Get<Button>("btnLogout");

        HeadIcon = uiCommonBind.Get<Image>("imgPlayerIcon");
        txtPlayerNickName = uiCommonBind.Get<Text>("txtPlayerName");
        txtPlayerID = uiCommonBind.Get<Text>("txtPlayerId");
        txtAutograph = uiCommonBind.Get<Text>("txtAutograph");

        btnModifyNickName = uiCommonBind.Get<Button>("btnModifyNickName");

        btnModifyHeadIcon = uiCommonBind.Get<Button>("btnModifyHeadIcon");

        changeHeadTip = uiCommonBind.Get<GameObject>("changeHeadTip");
        UtilTools.SetActiveSafe(changeHeadTip, false);


        BindButton(mBtnClose, OnClick_BtnClose, ButtonAniType.shake);
        BindButton(Button_Music_On, OnClick_Music_On, ButtonAniType.none);
        BindButton(Button_Music_Off, OnClick_Music_Off, ButtonAniType.none);
        BindButton(Button_Sound_On, OnClick_Button_Sound_On, ButtonAniType.none);
        BindButton(Button_Sound_Off, OnClick_Button_Sound_Off, ButtonAniType.none);
        BindButton(Button_Shock_On, OnClick_Button_Shock_On, ButtonAniType.none);
        BindButton(Button_Shock_Off, OnClick_Button_Shock_Off, ButtonAniType.none);
        BindButton(Button_Edit, OnClick_Button_Edit, ButtonAniType.shake);
        BindButton(Button_Cancellation, OnClick_Button_Cancellation, ButtonAniType.shake);
        BindButton(btnModifyNickName, OnClick_ModifyNickName, ButtonAniType.shake);
        // By default nickname editing is hidden and the portrait button does not respond. The
        // channel check below turns both on, together with the tip, only for the "qingfeng" and
        // "visitor" channels.
        UtilTools.SetActiveSafe(btnModifyNickName.gameObject, false);
        BindButton(btnModifyHeadIcon, OnClick_ModifyHeadIcon, ButtonAniType.shake);
        btnModifyHeadIcon.enabled = false;

        string strChannel = LogicSingleton<AppConfig>.Inst.channel;
        if (strChannel == "qingfeng" || strChannel == "visitor")
        {
            btnModifyHeadIcon.enabled = true;
            UtilTools.SetActiveSafe(changeHeadTip, true);
            UtilTools.SetActiveSafe(btnModifyNickName.gameObject, true);
        }

        // Registered here and removed in OnClose, so changes raised elsewhere update these labels
        // only while this panel exists.
        PlayerSettingPanel.DeleChangeAutoGraphHandle.AppendCalls(new UserDelegate.OnCallBack(UpdateAutoGraphCallBack));
        PlayerSettingPanel.DeleChangeNickName.AppendCalls(new UserDelegate.OnCallBack(UpdateNickNameCallBack));

        //个性签名
        string autograph = LogicSingleton<ClientLogicCore>.Inst.cmpPlayerData.roleData.TableFieldGetStr("role", 0, "Signature");
        // The callbacks are called directly once, so the labels show the current role data before
        // any change event arrives.
        this.UpdateAutoGraphCallBack(autograph);

        //昵称
        string nickName = LogicSingleton<ClientLogicCore>.Inst.curNick;
        this.UpdateNickNameCallBack(nickName);
        
        // The name check keeps a single timer if OnInitUI runs again before OnClose. The direct
        // call afterwards fills the portrait without waiting the first second.
        if (!TimerManager.IsHaveTimer("PlayerSettingPanel_RepeatTimer"))
        {
            TimerManager.AddTimerRepeat("PlayerSettingPanel_RepeatTimer", 1f, RepetTimeCallBack);
        }
        RepetTimeCallBack();
    }

    public override void OnShow(params object[] args)
    {
        //关闭主菜单
        SingletonView<UIMgr>.Instance.CloseUI<MainPanel>();
        //设置音乐效果开关状态
        this.SetSaveSoundMusicButState();
        //设置玩家面板信息
        this.SetWeChatPlayerInfo();
    }

    public override void OnHide()
    {
        
    }

    public override void OnClose()
    {
        PlayerSettingPanel.DeleChangeAutoGraphHandle.RemoveCalls(new UserDelegate.OnCallBack(UpdateAutoGraphCallBack));
        PlayerSettingPanel.DeleChangeNickName.RemoveCalls(new UserDelegate.OnCallBack(UpdateNickNameCallBack));
        TimerManager.DestroyTimer("PlayerSettingPanel_RepeatTimer");
    }

    /// <summary>
    /// Runs once per second because the portrait sprite may not be available yet. Until GetSprite
    /// returns a sprite, the image keeps what it showed before.
    /// </summary>
    private void RepetTimeCallBack(params object[] args)
    {
        string icon = LogicSingleton<ClientLogicCore>.Inst.curPortrait;
        if (Singleton<ImageDownMgr>.Instance.GetSprite(icon) != null)
        {
            HeadIcon.sprite = Singleton<ImageDownMgr>.Instance.GetSprite(icon);
        }
    }

    /// <summary>
    /// ///设置音乐效果开关状态
    /// </summary>
    private void SetSaveSoundMusicButState()
    {
        // A stored 0, which is also the default when the key is missing, means the feature is
        // enabled, so the On button is shown. Any other value shows the Off button. For example,
        // SoundClose = 1 hides Button_Sound_On and shows Button_Sound_Off.
        if (Singleton<ClientEnv>.Instance.PlayerPrefs_GetInt("SoundClose", 0) == 0)
        {
            GameDefine.SetActiveSafe(Button_Sound_Off.gameObject, false);
            GameDefine.SetActiveSafe(Button_Sound_On.gameObject, true);
        }
        else
        {
            GameDefine.SetActiveSafe(Button_Sound_Off.gameObject, true);
            GameDefine.SetActiveSafe(Button_Sound_On.gameObject, false);
        }

        if (Singleton<ClientEnv>.Instance.PlayerPrefs_GetInt("MusicClose", 0) == 0)
        {
            GameDefine.SetActiveSafe(Button_Music_On.gameObject, true);
            GameDefine.SetActiveSafe(Button_Music_Off.gameObject, false);
        }
        else
        {
            GameDefine.SetActiveSafe(Button_Music_On.gameObject, false);
            GameDefine.SetActiveSafe(Button_Music_Off.gameObject, true);
        }

        if (Singleton<ClientEnv>.Instance.PlayerPrefs_GetInt("ShakecCamera", 0) == 0)
        {
            GameDefine.SetActiveSafe(Button_Shock_On.gameObject, true);
            GameDefine.SetActiveSafe(Button_Shock_Off.gameObject, false);
        }
        else
        {
            GameDefine.SetActiveSafe(Button_Shock_On.gameObject, false);
            GameDefine.SetActiveSafe(Button_Shock_Off.gameObject, true); 
        }

        // Debug output only: it writes the three stored flags through the error log when SoundLog
        // is set.
        if (LogicSingleton<DebugConfig>.Inst.SoundLog)
            LogHelper.ErrorFormat("'SoundClose----{0}'. 'MusicClose----{1}'. 'ShakecCamera----{2}'", Singleton<ClientEnv>.Instance.PlayerPrefs_GetInt("SoundClose", 0), Singleton<ClientEnv>.Instance.PlayerPrefs_GetInt("MusicClose", 0), Singleton<ClientEnv>.Instance.PlayerPrefs_GetInt("ShakecCamera", 0));
    }
    

    /// <summary>
    /// 设置玩家面板信息,id
    /// </summary>
    private void SetWeChatPlayerInfo()
    {
        //判断
        ViewStageLobby curStage = Singleton<ClientEnv>.Instance.StageMgr.GetStage("Lobby") as ViewStageLobby;
        // The id label is written only while the Lobby stage is a ViewStageLobby. Otherwise the
        // label keeps its previous text.
        if (null == curStage)
        {
            return;
        }
        ulong iD = LogicSingleton<ClientLogicCore>.Inst.curRoleId;
        txtPlayerID.text = iD.ToString();
    }


    /// <summary>
    /// 修改个性标签回调
    /// </summary>
    /// <param name="args"></param>
    private void UpdateAutoGraphCallBack(params object[] args)
    {
        // With no argument the label is left unchanged. args[0] is cast to string, so it must be a
        // string or null. A null or empty signature shows a placeholder instead of blank text.
        if (args.Length <= 0)
        {
            return;
        }
        string strSignature = (string)args[0];
        if (string.IsNullOrEmpty(strSignature))
        {
            txtAutograph.text = "暂无签名";
        }
        else
        {
            txtAutograph.text = strSignature;
        }
    }

    /// <summary>
    /// 修改昵称回调
    /// </summary>
    /// <param name="args"></param>
    private void UpdateNickNameCallBack(params object[] args)
    {
        // Same rules as the signature callback: no argument is ignored, and a null or empty
        // nickname shows a placeholder.
        if (args.Length <= 0)
        {
            return;
        }

        string strNickName = (string)args[0];

        if (string.IsNullOrEmpty(strNickName))
        {
            txtPlayerNickName.text = "暂无昵称";
        }
        else
        {
            txtPlayerNickName.text = strNickName;
        }

    }


    #region 点击事件
    private void OnClick_BtnClose(GameObject go)
    {
        // OnShow closes MainPanel, so closing this panel recreates it to bring it back.
        SingletonView<UIMgr>.Instance.CloseUI<PlayerSettingPanel>();
        SingletonView<UIMgr>.Instance.CreateUI<MainPanel>(true);
    }

    private void OnClick_Music_On(GameObject go)
    {
        // Clicking the visible On button switches music off. The buttons swap, background audio is
        // turned off, and MusicClose becomes 1, so SetSaveSoundMusicButState restores this state
        // on the next show.
        GameDefine.SetActiveSafe(Button_Music_On.gameObject, false);
        GameDefine.SetActiveSafe(Button_Music_Off.gameObject, true);
        Launcher.Inst.mAudioSource.GetComponent<AudioManager>().SetOFfAudio();
        Singleton<ClientEnv>.Instance.PlayerPrefs_SetInt("MusicClose", 1);
    }

    private void OnClick_Music_Off(GameObject go)
    {
        GameDefine.SetActiveSafe(Button_Music_On.gameObject, true);
        GameDefine.SetActiveSafe(Button_Music_Off.gameObject, false);
        // Turning music back on calls SetBgAudio to resume background audio and stores 0 in
        // MusicClose.
        Launcher.Inst.mAudioSource.GetComponent<AudioManager>().SetBgAudio(1, true);
        Singleton<ClientEnv>.Instance.PlayerPrefs_SetInt("MusicClose", 0);
    }

    private void OnClick_Button_Sound_On(GameObject go)
    {
        // The sound and shake toggles only swap buttons and store their flag. No audio or camera
        // object is touched here.
        GameDefine.SetActiveSafe(Button_Sound_Off.gameObject, true);
        GameDefine.SetActiveSafe(Button_Sound_On.gameObject, false);
        Singleton<ClientEnv>.Instance.PlayerPrefs_SetInt("SoundClose", 1);
    }

    private void OnClick_Button_Sound_Off(GameObject go)
    {
        GameDefine.SetActiveSafe(Button_Sound_Off.gameObject, false);
        GameDefine.SetActiveSafe(Button_Sound_On.gameObject, true);
        Singleton<ClientEnv>.Instance.PlayerPrefs_SetInt("SoundClose", 0);
    }

    private void OnClick_Button_Shock_On(GameObject go)
    {
        GameDefine.SetActiveSafe(Button_Shock_Off.gameObject, true);
        GameDefine.SetActiveSafe(Button_Shock_On.gameObject, false);
        Singleton<ClientEnv>.Instance.PlayerPrefs_SetInt("ShakecCamera", 1);
    }

    private void OnClick_Button_Shock_Off(GameObject go)
    {
        GameDefine.SetActiveSafe(Button_Shock_Off.gameObject, false);
        GameDefine.SetActiveSafe(Button_Shock_On.gameObject, true);
        Singleton<ClientEnv>.Instance.PlayerPrefs_SetInt("ShakecCamera", 0);
    }

    /// <summary>
    /// 点击编辑事件
    /// </summary>
    /// <param name="go"></param>
    private void OnClick_Button_Edit(GameObject go)
    {
        // The edit and nickname buttons open the same WriteSignaturePanel. They differ only in the
        // string argument passed: "ModifySignature" or "ModifyNick".
        SingletonView<UIMgr>.Instance.CreateUI<WriteSignaturePanel>(true, "ModifySignature");
    }

    /// <summary>
    /// 点击切换身份的事件
    /// </summary>
    /// <param name="go"></param>
    private void OnClick_Button_Cancellation(GameObject go)
    {
        // Only Android calls the SDK logout, through the HUBSDKManager on the main camera. Every
        // platform then goes through LogoutAndToStageStart.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            HUBSDKManager sdk_clientScript = Camera.main.transform.GetComponent<HUBSDKManager>();
            sdk_clientScript.SetLogoutSDK();
        }
        LogicSingleton<ClientLogicCore>.Inst.LogoutAndToStageStart();
    }

    /// <summary>
    /// 点击修改昵称事件
    /// </summary>
    /// <param name="go"></param>
    private void OnClick_ModifyNickName(GameObject go)
    {
        SingletonView<UIMgr>.Instance.CreateUI<WriteSignaturePanel>(true, "ModifyNick");
    }

    private void OnClick_ModifyHeadIcon(GameObject go)
    {
        // Reachable only where the channel check in OnInitUI enabled this button.
        SingletonView<UIMgr>.Instance.CreateUI<CustomPlayerIconPanel>(true);
    }
    #endregion
}
