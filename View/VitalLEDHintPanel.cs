/*
 * Energy hint panel that shows a line of text given through SetTextShow. OnShow activates it, and
 * while it is active Update moves it to the end of the UI canvas's children every frame so it
 * stays drawn above panels opened later.
 */
using LitJson;
using System;
using UnityEngine;
using UnityEngine.UI;
using CyroZa;

/// <summary>
/// 类别：体力跑马灯
/// </summary>
public class VitalLEDHintPanel : View.UIBase
{
    public Text VitalText;

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (this.transform.gameObject.activeSelf)
        {
            int _ChildCount = View.Launcher.Inst.mUICanvasTsf.childCount;
            // An index equal to childCount puts the panel last among its siblings, so it draws
            // above them.
            this.gameObject.transform.SetSiblingIndex(_ChildCount);
        }
    }

    public override void OnInitUI()
    {

    }

    public override void OnShow(params System.Object[] args)
    {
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
           
        }
        catch (Exception ex)
        {
            LogHelper.ErrorFormat("Exp " + ex.ToString());
        }
    }

    /// <summary>
    /// desc:设置文字显示
    /// </summary>
    public void SetTextShow(string information)
    {
        // Replaces the whole text at once; nothing here scrolls or animates it.
        VitalText.text = information;
    }
}
