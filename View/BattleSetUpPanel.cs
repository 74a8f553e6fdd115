/*
 * Shows an in-battle settings overlay. OnInitUI looks up eight buttons from the UI bind, wires
 * their click handlers, caches the local game board and sets each on/off pair from stored
 * PlayerPrefs flags; OnShow then pauses the board. Each of the three settings is shown as a pair
 * of buttons with one active at a time. A click swaps the pair and writes 1 or 0 under the
 * matching key (MusicClose, SoundClose, ShakecCamera). Continue resumes the board and closes the
 * panel; the end-battle button closes the panel but leaves the board paused while a two-button
 * confirm box chooses between requesting the battle end and resuming.
 */
using UnityEngine;
using UnityEngine.UI;
using ElnoNia;
using PWClientLogic;
using View;

public class BattleSetUpPanel : UIBase
{
    /// <summary>
    /// Board of the local player, taken from the client game room in OnInitUI. OnShow, the continue
    /// button and the confirm box's cancel path all pause or resume it, so they need OnInitUI to
    /// have assigned it.
    /// </summary>
    private CmpGameBoardAirBattle mBoard;
    private Button Button_Sound_On;
    private Button Button_Sound_Off;
    private Button Button_Music_On;
    private Button Button_Music_Off;
    private Button Button_Shock_On;
    private Button Button_Shock_Off;
    private Button Button_Cancellation;
    private Button Button_Settlement;

    public override void OnInitUI()
    {
        // Without a bind nothing is looked up, wired or cached, and mBoard stays unassigned.
        if (null == uiCommonBind)
            return;

        Button_Sound_On = uiCommonBind.Get<Button>("btnSoundOn");
        Button_Sound_Off = uiCommonBind.Get<Button>("btnSoundOff");
        Button_Music_On = uiCommonBind.Get<Button>("btnMusicOn");
        Button_Music_Off = uiCommonBind.Get<Button>("btnMusicOff");
        Button_Shock_On = uiCommonBind.Get<Button>("btnShockOn");
        Button_Shock_Off = uiCommonBind.Get<Button>("btnShockOff");
        Button_Cancellation = uiCommonBind.Get<Button>("btnContinueGame");
        Button_Settlement = uiCommonBind.Get<Button>("btnGameOver");
       
        BindButton(Button_Music_On, OnClick_Music_On, ButtonAniType.none);
        BindButton(Button_Music_Off, OnClick_Music_Off, ButtonAniType.none);
        BindButton(Button_Sound_On, OnClick_Button_Sound_On, ButtonAniType.none);
        BindButton(Button_Sound_Off, OnClick_Button_Sound_Off, ButtonAniType.none);
        BindButton(Button_Shock_On, OnClick_Button_Shock_On, ButtonAniType.none);
        BindButton(Button_Shock_Off, OnClick_Button_Shock_Off, ButtonAniType.none);
        BindButton(Button_Cancellation, OnClick_Button_Cancellation, ButtonAniType.shake);
        BindButton(Button_Settlement, OnClick_Button_Settlement, ButtonAniType.shake);

        // Cached here rather than fetched on each click, so every pause and resume targets the
        // board that was local when the panel was initialized.
        mBoard = ClientLogicCore.Inst.clientGameRoom.gameRoom.GetLocalGameBoard();

        // Must come after the lookups above because it toggles the buttons' GameObjects.
        SetSoundMusicButStarte();
    }

    public override void OnShow(params object[] args)
    {
        // The pause set on each show is undone by ResumeGame in the continue handler or in the
        // confirm box's cancel path; the confirm path requests the battle end instead.
        mBoard.PauseGame();
    }

    public override void OnHide()
    {
    }

    public override void OnClose()
    {
    }

    /// <summary>
    /// The visible music-on button hides itself, shows the off button, silences audio through the
    /// launcher's AudioManager and records MusicClose as 1, which SetSoundMusicButStarte reads as
    /// closed on the next init.
    /// </summary>
    private void OnClick_Music_On(GameObject go)
    {
        UtilTools.SetActiveSafe(Button_Music_On.gameObject, false);
        UtilTools.SetActiveSafe(Button_Music_Off.gameObject, true);
        Launcher.Inst.mAudioSource.GetComponent<AudioManager>().SetOFfAudio();
        ClientEnv.Instance.PlayerPrefs_SetInt("MusicClose", 1);
    }

    private void OnClick_Music_Off(GameObject go)
    {
        UtilTools.SetActiveSafe(Button_Music_On.gameObject, true);
        UtilTools.SetActiveSafe(Button_Music_Off.gameObject, false);
        // Restarts background audio through AudioManager before the stored flag is cleared to 0,
        // so the on button and the stored value agree again.
        Launcher.Inst.mAudioSource.GetComponent<AudioManager>().SetBgAudio(2, true);
        ClientEnv.Instance.PlayerPrefs_SetInt("MusicClose",0);
    }

    /// <summary>
    /// Stores SoundClose as 1 and swaps the pair so the off button is the one shown; the stored
    /// value is what SetSoundMusicButStarte reads on the next init.
    /// </summary>
    private void OnClick_Button_Sound_On(GameObject go)
    {
        UtilTools.SetActiveSafe(Button_Sound_Off.gameObject, true);
        UtilTools.SetActiveSafe(Button_Sound_On.gameObject, false);
        ClientEnv.Instance.PlayerPrefs_SetInt("SoundClose", 1);
    }

    private void OnClick_Button_Sound_Off(GameObject go)
    {
        UtilTools.SetActiveSafe(Button_Sound_Off.gameObject, false);
        UtilTools.SetActiveSafe(Button_Sound_On.gameObject, true);
        ClientEnv.Instance.PlayerPrefs_SetInt("SoundClose", 0);
    }

    /// <summary>
    /// Same pattern for camera shake under the key ShakecCamera, which must match the key read in
    /// SetSoundMusicButStarte exactly for the choice to survive a reopen.
    /// </summary>
    private void OnClick_Button_Shock_On(GameObject go)
    {
        UtilTools.SetActiveSafe(Button_Shock_Off.gameObject, true);
        UtilTools.SetActiveSafe(Button_Shock_On.gameObject, false);
        ClientEnv.Instance.PlayerPrefs_SetInt("ShakecCamera", 1);
    }

    private void OnClick_Button_Shock_Off(GameObject go)
    {
        UtilTools.SetActiveSafe(Button_Shock_Off.gameObject, false);
        UtilTools.SetActiveSafe(Button_Shock_On.gameObject, true);
        ClientEnv.Instance.PlayerPrefs_SetInt("ShakecCamera", 0);
    }

    /// <summary>
    /// Rebuilds each pair from PlayerPrefs with a default of 0: a missing or 0 value shows the on
    /// button, and any other value shows the off button. Example: MusicClose stored as 1 hides
    /// btnMusicOn and shows btnMusicOff.
    /// </summary>
    private void SetSoundMusicButStarte()
    {
        //音效
        if (ClientEnv.Instance.PlayerPrefs_GetInt("SoundClose", 0) == 0)
        {
            UtilTools.SetActiveSafe(Button_Sound_Off.gameObject, false);
            UtilTools.SetActiveSafe(Button_Sound_On.gameObject, true);

        }
        else 
        {
            UtilTools.SetActiveSafe(Button_Sound_Off.gameObject, true);
            UtilTools.SetActiveSafe(Button_Sound_On.gameObject, false);
        }

        //音乐
        if (ClientEnv.Instance.PlayerPrefs_GetInt("MusicClose", 0) == 0)
        {
            UtilTools.SetActiveSafe(Button_Music_On.gameObject, true);
            UtilTools.SetActiveSafe(Button_Music_Off.gameObject, false);
        }
        else
        {
            UtilTools.SetActiveSafe(Button_Music_On.gameObject, false);
            UtilTools.SetActiveSafe(Button_Music_Off.gameObject, true);
        }

        //震动
        if (ClientEnv.Instance.PlayerPrefs_GetInt("ShakecCamera", 0) == 0)
        {
            UtilTools.SetActiveSafe(Button_Shock_On.gameObject, true);
            UtilTools.SetActiveSafe(Button_Shock_Off.gameObject, false);
        }
        else
        {
            UtilTools.SetActiveSafe(Button_Shock_On.gameObject, false);
            UtilTools.SetActiveSafe(Button_Shock_Off.gameObject, true);
        }
        ClientEnv.Instance.PlayerPrefs_GetInt("MusicClose", 0);
       
    }

    //setUp panel 继续游戏 按键回调
    private void OnClick_Button_Cancellation(GameObject go)
    {
        // Resumes before closing so the board is not left paused once the overlay is gone.
        mBoard.ResumeGame();
        UIMgr.Instance.CloseUI<BattleSetUpPanel>(true, false);
    }

    //setUp panel 战斗结束 按键回调
    private void OnClick_Button_Settlement(GameObject go)
    {
        // The panel closes right after the box is raised, so the box's callbacks, not this panel's
        // buttons, decide whether the paused board resumes or the battle ends.
        TipsManagerPanel.BoxTipText("CommonPanel_0001", "TipsManagerPanel_01",
              TipsManagerPanel.ButtonNumType.UseTwoButton, false,
              OnClick_Box_Ok, OnClick_Box_Cancel);
        UIMgr.Instance.CloseUI<BattleSetUpPanel>(true, false);
    }

    // box 取消回调
    private void OnClick_Box_Cancel(GameObject go)
    {
        mBoard.ResumeGame();

    }

    // box 确认回调
    private void OnClick_Box_Ok(GameObject go)
    {
        // Leaves the board paused and asks the client logic to end the battle, passing the source
        // tag string as given.
        ClientLogicCore.Inst.ReqEndBattle("OnButtonS3"); 
    }

}
