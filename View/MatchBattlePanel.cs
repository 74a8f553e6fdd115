/*
 * Runs the in-match battle HUD. When the panel is shown, it moves itself to the top of the UI
 * canvas and wires every button. It hides all player and reward rows, then hands the reward-race
 * room state to MatchManager. It also matches the auto-fire, sound and music controls to the
 * player's shooting component and to stored preferences. After that, clicks only switch paired
 * GameObjects on and off, save the sound and music choices under SoundClose and MusicClose, toggle
 * auto fire, or change to the Lobby stage. OnShow reaches OnStart on every show; OnInitUI, OnHide
 * and OnClose do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using GarteVik;
using CyroZa;
using View;
using System;
using PWClientLogic;
using ElnoNia;
using JALNEDOR;

/// <summary>
/// Nothing in this class assigns the public references, so they must be set before the panel is
/// shown. PlayerInfoGrid, RewardInfoGrid and the four sound and music buttons are used directly.
/// The button lookups run after the try in OnStart, so a missing one there throws out of OnStart.
/// </summary>
public class MatchBattlePanel : View.UIBase
{
    //击杀记分
    public Text Text_Score_Down;
    //头像
    public Image PlayerIcon;
    //设置按钮
    public Button Button_SetUp;
    //设置界面
    public GameObject BattleSetUpPanel;
    //开启音效
    public Button Button_Sound_On;
    //关闭音效
    public Button Button_Sound_Off;
    //开启音乐
    public Button Button_Music_On;
    //关闭音乐
    public Button Button_Music_Off;
    //关闭设置
    public Button Button_Cancellation;
    //帮助按钮
    public Button Button_Help;
    //帮助界面
    public GameObject HelpPanel;
    //点击其他地方关闭帮助
    public Button Background_Black;
    //开启的上方群组
    public GameObject UpGroupPanel_Open;
    //关闭按钮
    public Button ButtonClose;
    //玩家信息72grid
    public GameObject PlayerInfoGrid;
    //目标战果
    public Text Text_TargetScore_1;
    //目标时间
    public Text Text_TargetTime_1;
    //关闭的上方群组
    public GameObject UpGroupPanel_Close;
    //开启按钮
    public Button ButtonOpen;
    //目标战果
    public Text Text_TargetScore_2;
    //目标时间
     public Text Text_TargetTime_2;
    //调整开火
    public Button Button_Fire;

    /// <summary>
    /// Auto-fire effect, shown with ImageTips_open while auto fire is on. When it is null, the
    /// whole auto-fire step is skipped, including the call to SwitchAutoFire.
    /// </summary>
    public GameObject effobj;
    
    //自动开火关闭图标
    public GameObject ImageTips_close;
    //自动开火开启图标
    public GameObject ImageTips_open;
    //结算界面
    public GameObject SettlementPanel;
    //奖励信息GroupGrid
    public GameObject RewardInfoGrid;
    //确定
    public Button Button_Ok;

    /// <summary>
    /// 游戏类型图标
    /// </summary>
    public Sprite[] gameTypeIcon = new Sprite[0x2];

    public override void OnInitUI()
    {

    }

    public override void OnShow(params object[] args)
    {

        // An inactive panel is activated first, and OnStart runs in both branches. So every show
        // rebinds the buttons, hides the rows again and re-syncs the toggles.
        if (this.gameObject.activeSelf)
        {
            OnStart();
        }
        else 
        {
            this.gameObject.SetActive(true);
            OnStart();      
        }
    }
    public override void OnHide()
    {
        
    }

    public override void OnClose()
    {
        
    }
    //启动
    private void OnStart()
    {
        // Only the steps up to the auto-fire sync are inside the try. If the binding, the grid
        // loops or the board and unit lookup throws, the exception is logged and the three calls
        // after the catch still run.
        try
        {
            // The index requested is one past the last child of the UI canvas. When the panel is
            // one of those children, this places it after its siblings so it draws above them.
            int uiCount = Launcher.Inst.mUICanvasTsf.childCount;
            base.gameObject.transform.SetSiblingIndex(uiCount);

            BindButton(Button_SetUp, OnClick_Button_SetUp, ButtonAniType.none);
            BindButton(Button_Cancellation, OnClick_Button_Cancellation, ButtonAniType.none);
            BindButton(Button_Help, OnClick_Button_Help, ButtonAniType.none);
            BindButton(Background_Black, OnClick_Background_Black, ButtonAniType.none);
            BindButton(Button_Music_On, OnClick_Music_On, ButtonAniType.none);
            BindButton(Button_Music_Off, OnClick_Music_Off, ButtonAniType.none);
            BindButton(Button_Sound_On, OnClick_Button_Sound_On, ButtonAniType.none);
            BindButton(Button_Sound_Off, OnClick_Button_Sound_Off, ButtonAniType.none);
            BindButton(Button_Fire, OnClick_Button_Fire, ButtonAniType.none);
            BindButton(ButtonClose, OnClick_ButtonClose, ButtonAniType.none);
            BindButton(ButtonOpen, OnClick_ButtonOpen, ButtonAniType.none);
            BindButton(Button_Ok, OnClick_Button_Ok, ButtonAniType.none);

            // Both grids start fully hidden on each show. SetPlayerInfo then passes the room state
            // to MatchManager.
            for (int i = 0; i < PlayerInfoGrid.transform.childCount; i++)
            {
                GameObject PlayerInfo = PlayerInfoGrid.transform.GetChild(i).gameObject;
                GameDefine.SetActiveSafe(PlayerInfo, false);
            }

            for (int i = 0; i < RewardInfoGrid.transform.childCount; i++)
            {
                GameObject PlayerInfo = RewardInfoGrid.transform.GetChild(i).gameObject;
                GameDefine.SetActiveSafe(PlayerInfo, false);
            }

            //自动开火
            CmpGameBoardAirBattle clientGameBoardSafeGame = LogicSingleton<ClientLogicCore>.Inst.clientGameRoom.gameRoom.GetLocalGameBoard();
            CmpUnitBase unitOfPlayer = clientGameBoardSafeGame.unitOfPlayer;
            CmpUnitShoot boardShoot = unitOfPlayer.Obj.GetCmp<CmpUnitShoot>();

            bool value = false;
            if (null != effobj)
            {

                // The return value of SwitchAutoFire is taken as the resulting auto-fire state.
                // True shows effobj and the open tip; false shows the close tip. So the icons
                // follow whatever the shooting component reports.
                value = boardShoot.SwitchAutoFire();
                if (value == true)
                {
                    GameDefine.SetActiveSafe(effobj, true);
                    GameDefine.SetActiveSafe(ImageTips_open, true);
                    GameDefine.SetActiveSafe(ImageTips_close, false);

                }
                else
                {
                    GameDefine.SetActiveSafe(effobj, false);
                    GameDefine.SetActiveSafe(ImageTips_open, false);
                    GameDefine.SetActiveSafe(ImageTips_close, true);
                }
            }
        }
        catch (Exception ex)
        {
            LogHelper.ErrorFormat("Exp " + ex.ToString());
        }
        // These calls sit after the catch, so they run even when the room lookup or the binding
        // failed. SettlementPanel is hidden last on every show.
        SetPlayerInfo();
        SetSoundMusicButStarte();
        GameDefine.SetActiveSafe(SettlementPanel, false);
    }

    private void OnClick_Button_Ok(GameObject go)
    {
        // OK leaves the match by changing the client stage to "Lobby".
        LogicSingleton<ClientLogicCore>.Inst.StageMgr.ChangeState("Lobby");
    }
    //点击帮助
    private void OnClick_Button_Help(GameObject go)
    {
        // The help overlay is opened here and closed by a click on Background_Black.
        GameDefine.SetActiveSafe(HelpPanel, true);
    }

    private void OnClick_Background_Black(GameObject go)
    {
        GameDefine.SetActiveSafe(HelpPanel, false);
    }
    //点击设置
    private void OnClick_Button_SetUp(GameObject go)
    {
        // The settings panel is opened here and closed by Button_Cancellation.
        GameDefine.SetActiveSafe(BattleSetUpPanel, true);
    }

    private void OnClick_Button_Cancellation(GameObject go)
    {
        GameDefine.SetActiveSafe(BattleSetUpPanel, false);
    }

    private void OnClick_ButtonClose(GameObject go)
    {
        // Collapsing the top group shows the closed version and hides the open one; ButtonOpen
        // swaps them back.
        GameDefine.SetActiveSafe(UpGroupPanel_Close, true);
        GameDefine.SetActiveSafe(UpGroupPanel_Open, false); 
    }

    private void OnClick_ButtonOpen(GameObject go)
    {
        GameDefine.SetActiveSafe(UpGroupPanel_Close, false);
        GameDefine.SetActiveSafe(UpGroupPanel_Open, true);
    }

    //音乐
    private void OnClick_Music_On(GameObject go)
    {
        // Clicking the visible On button swaps it for the Off button. It then calls SetBgAudio(2,
        // true) on the launcher's AudioManager and stores MusicClose as 1. Any nonzero MusicClose
        // later shows the Off button, so the buttons stay in step across shows.
        GameDefine.SetActiveSafe(Button_Music_On.gameObject, false);
        GameDefine.SetActiveSafe(Button_Music_Off.gameObject, true);
        Launcher.Inst.mAudioSource.GetComponent<AudioManager>().SetBgAudio(2, true);
        Singleton<ClientEnv>.Instance.PlayerPrefs_SetInt("MusicClose", 1);
    }

    private void OnClick_Music_Off(GameObject go)
    {
        // This is the inverse of OnClick_Music_On: it calls SetOFfAudio and stores MusicClose as
        // 0, so the next show displays the On button.
        GameDefine.SetActiveSafe(Button_Music_On.gameObject, true);
        GameDefine.SetActiveSafe(Button_Music_Off.gameObject, false);
        Launcher.Inst.mAudioSource.GetComponent<AudioManager>().SetOFfAudio();
        Singleton<ClientEnv>.Instance.PlayerPrefs_SetInt("MusicClose", 0);
    }
    //音效
    private void OnClick_Button_Sound_On(GameObject go)
    {
        // The sound buttons only swap visibility and store SoundClose as 1 or 0. No audio call is
        // made here.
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
    //设置开启声音和音乐
    private void SetSoundMusicButStarte()
    {
        // Sound is read straight from Unity PlayerPrefs, which returns 0 for a missing key. Music
        // is read through ClientEnv with an explicit default of 0. With neither key stored, the
        // Sound_On and Music_On buttons are the visible ones.
        if (UnityEngine.PlayerPrefs.GetInt("SoundClose") == 0)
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
        // When the SoundLog debug flag is set, both stored values are logged.
        if (LogicSingleton<ElnoNia.DebugConfig>.Inst.SoundLog)
        {
            LogHelper.InfoFormat("'SoundClose----{0}'. 'MusicClose----{1}'.. ", UnityEngine.PlayerPrefs.GetInt("SoundClose"),
                Singleton<ClientEnv>.Instance.PlayerPrefs_GetInt("MusicClose", 0));
        }

    }
    //调整开火
    private void OnClick_Button_Fire(GameObject go)
    {
        try
        {
            // This repeats the auto-fire step of OnStart. The board, the player unit and its
            // CmpUnitShoot are looked up fresh on each click. A failure anywhere in that chain is
            // logged instead of being thrown.
            CmpGameBoardAirBattle clientGameBoardSafeGame = LogicSingleton<ClientLogicCore>.Inst.clientGameRoom.gameRoom.GetLocalGameBoard();
            CmpUnitBase unitOfPlayer = clientGameBoardSafeGame.unitOfPlayer;
            CmpUnitShoot boardShoot = unitOfPlayer.Obj.GetCmp<CmpUnitShoot>();

            if (null != effobj)
            {
                bool value = boardShoot.SwitchAutoFire();
                if (value == true)
                {
                    GameDefine.SetActiveSafe(effobj, true);
                    GameDefine.SetActiveSafe(ImageTips_open, true);
                    GameDefine.SetActiveSafe(ImageTips_close, false);

                }
                else
                {
                    GameDefine.SetActiveSafe(effobj, false);
                    GameDefine.SetActiveSafe(ImageTips_open, false);
                    GameDefine.SetActiveSafe(ImageTips_close, true);

                }
            }
        }
        catch (Exception ex)
        {
            LogHelper.Error("Exp9303828 " + ex.ToString());
        }

    }
    //设置玩家信息和排名
    public void SetPlayerInfo()
    {

        // Reads the reward-race room state from ClientLogicCore and passes it to MatchManager,
        // first to GetMatchBattlePanel and then to SetMatchBattlePanel.
        DataVessel rewardRaceRoomState = LogicSingleton<ClientLogicCore>.Inst.rewardRaceRoomState;
        MatchManager.Instance.GetMatchBattlePanel(rewardRaceRoomState);
        MatchManager.Instance.SetMatchBattlePanel(rewardRaceRoomState);
    }
}
