/*
 * A defeat panel that, each time it is shown, finds its animator and its back, defeat and continue
 * buttons under the PanelAnim child and binds each button's click handler through
 * UIBase.BindButton.
 */
using UnityEngine;
using View;
using CyroZa;
public class LoserPanel : UIBase
{
    /// <summary>
    /// UI的名字，用于打开UI界面
    /// </summary>
    public const string UIPanelScript = "LoserPanel";
    UnityEngine.UI.Button Button_Back;//返回按钮
    UnityEngine.UI.Button Button_Defeat;//放弃出战
    UnityEngine.UI.Button Button_Continue;//继续战斗
    Animator PanelAnim;

    //重载函数的初始化接口
    public override void OnInitUI()
    {
    }
    //重载函数的打开接口
    public override void OnShow(params object[] args)
    {
        // The object is activated before OnStart, so the lookups and bindings below run on every
        // show, not just the first.
        transform.gameObject.SetActive(true);
        if (transform.gameObject.activeSelf)
        {
            OnStart();
        }
        else
        {
            transform.gameObject.SetActive(true);
            OnStart();
        }
    }

    //重载函数的隐藏接口
    public override void OnHide()
    {
       
    }
    //重载函数的关闭接口
    public override void OnClose()
    {
      
    }
    //初始化
    private void OnStart()
    {
        // All lookups share one try block: a missing child makes Find return null and GetComponent
        // throw, which is logged and leaves the remaining buttons unbound.
        try
        {
            PanelAnim = transform.Find("PanelAnim").GetComponent<Animator>();

            Button_Back = transform.Find("PanelAnim/Button_Back").GetComponent<UnityEngine.UI.Button>();
            BindButton(Button_Back, OnClick_Button_Back, ButtonAniType.none);

            Button_Defeat = transform.Find("PanelAnim/Button_Defeat").GetComponent<UnityEngine.UI.Button>();
            BindButton(Button_Defeat, OnClick_Button_Defeat, ButtonAniType.none, null);

            Button_Continue = transform.Find("PanelAnim/Button_Continue").GetComponent<UnityEngine.UI.Button>();
            BindButton(Button_Continue , OnClick_Button_Button_Continue, ButtonAniType.none, null);

        }
        catch (System.Exception e)
        {
            LogHelper.ErrorFormat("Exp " + e.ToString());
        }
    }
    //返回按钮
    private void OnClick_Button_Back(GameObject go)
    {
    }
    private void OnClick_Button_Defeat(GameObject go)
    {
    }
    private void OnClick_Button_Button_Continue(GameObject go)
    {
    
    }
}
