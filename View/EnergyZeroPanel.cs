/*
 * Shows a panel when the player's energy has run out. OnShow activates the object and calls
 * OnStart, which looks up the animator, the countdown text and the continue button by child path
 * and binds the button so that a click deactivates the panel. While the panel is active, Update
 * rewrites the countdown every frame from the energy count and last-increment time kept in player
 * prefs.
 */
using LitJson;
using System;
using UnityEngine;
using UnityEngine.UI;
using View;
using CyroZa;
using ElnoNia;
using PWClientLogic;
using JALNEDOR;

//体力为0的界面
public class EnergyZeroPanel : UIBase
{

    public Button Button_Continue;
    public Animator PanelAnim;
 

    public Text StaminaTime;
   

   
    public override void OnInitUI()
    {
    }

    public override void OnShow(params System.Object[] args)
    {
        this.transform.gameObject.SetActive(true);
        if (this.transform.gameObject.activeSelf)
        {
            OnStart();
        }
        else
        {
            this.transform.gameObject.SetActive(true);
            OnStart();
        }
    }

    public override void OnHide()
    {
    }

    public override void OnClose()
    {

    }

    private void OnStart()
    {
        try
        {
            // These lookups and the binding are repeated on every show, and all of them must
            // succeed; a missing path throws and is logged, leaving later fields as they were.
            PanelAnim = this.transform.Find("PanelAnim").GetComponent<Animator>();

            StaminaTime = this.transform.Find("PanelAnim/Image/Text_Countdown").GetComponent<Text>();
           
            Button_Continue = this.transform.Find("PanelAnim/Button_Continue").GetComponent<Button>();

            BindButton(Button_Continue, OnClick_Button_Button_Continue);
        }
        catch (Exception ex)
        {
            LogHelper.ErrorFormat("Exp " + ex.ToString());
        }
    }

    void OnClick_Button_Button_Continue(GameObject go)
    {
        this.transform.gameObject.SetActive(false);
       
    }

    void Update()
    {
        SetMainStaminaTime();
    }

    /// <summary>
    /// 设置界面 体力倒计时
    /// </summary>
    public void SetMainStaminaTime()
    {

        int _StaminaMax = LogicSingleton<DebugConfig>.Instance.EnergyMax;

        int _Energy = Singleton<ClientEnv>.Instance.PlayerPrefs_GetInt("Energy", 0);
        // Above the maximum, neither branch runs and the text keeps its last value.
        if (_Energy < _StaminaMax)
        {
            System.DateTime _LastIncTime = JALNEDOR.TimeUtil.DBStringToDateTime(Singleton<ClientEnv>.Instance.PlayerPrefs_GetString("LastIncEnergyTime", string.Empty));  
            System.DateTime _Now = DateTime.UtcNow;
            // Remaining seconds are the refill interval minus the whole seconds since the last
            // increment. With EnergyIncSec 300 and 120 seconds elapsed, 180 is formatted; once
            // elapsed passes the interval, a negative number is passed.
            StaminaTime.text = GameDefine.ConvertSecsToTime(LogicSingleton<DebugConfig>.Instance.EnergyIncSec - (int)((_Now - _LastIncTime).TotalSeconds));
        }
        else if (_Energy == _StaminaMax)
        {
            // At exactly the maximum, the countdown is replaced by the fixed full-energy label.
            StaminaTime.text = "全满";
        }
    }
}
