/*
 * Shows a simple panel whose two buttons, found under PanelAnim, both hide it again. OnShow
 * activates the object and then runs OnStart, which finds the buttons and the animator and binds
 * the handlers. A lookup that throws because a child is missing is caught and logged, so the panel
 * still shows. Every show binds the buttons again.
 */
using UnityEngine;
using UnityEngine.UI;

public class TipsPanel : View.UIBase
{
    Button Button_Back;
    Button Button_Begin;

    Animator PanelAnim;

    public override void OnInitUI()
    {
    }

    public override void OnShow(params object[] args)
    {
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

    public override void OnHide()
    {
        //用于需要逻辑干预关闭窗口的时候
    }

    public override void OnClose()
    {
        //如果OnShow被多次调用，就会有内存引用问题
    }

    void OnStart()
    {
        try
        {
            Button_Back = transform.Find("PanelAnim/Button_Back").GetComponent<Button>();
            BindButton(Button_Back, OnClick_Button_Back, ButtonAniType.none);

            Button_Back = transform.Find("PanelAnim/Button_Begin").GetComponent<Button>();
            BindButton(Button_Back, OnClick_Button_Back, ButtonAniType.none);
            
            PanelAnim = transform.Find("PanelAnim").GetComponent<Animator>();
        }
        catch (System.Exception ex)
        {
            CyroZa.LogHelper.ErrorFormat("Exp " + ex.ToString());
        }
    }

    void OnClick_Button_Back(GameObject go)
    {
        // This only deactivates the object and does not go through the UI manager's close path.
        transform.gameObject.SetActive(false);
    }
}
