/*
 * Shows three kinds of message on one panel: short floating tips, a warning box, and a dialog box
 * with up to two buttons. The static entry points look up the TipsManagerPanel through UIMgr and
 * call CreateUI when Get returns nothing. Floating tips are not shown directly. ShowNormalTipText
 * pushes the text onto the static tipsQueue, and a repeating 0.2-second timer started in OnShow
 * takes one text per tick, spawns a copy of the tip template and floats it upward along a curve
 * before destroying it. The warning and dialog boxes are filled in at once and are opened and
 * closed through the scale_open and scale_close animator flags.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

// 通用的提示框类
public class TipsManagerPanel : View.UIBase
{
    //--------------通用tips提示框--------------
    private RectTransform tipRoot;
    /// <summary>
    /// This is the template cloned for each floating tip; the template itself stays hidden.
    /// </summary>
    private GameObject tipsBaseItem;
    //刷新时间间隔
    [HideInInspector]
    public float fItemRunTime = 1.0f;
    //统一的Y移动距离值
    [HideInInspector]
    public float fMoveYDistance = 90.0f;
    //模拟提示队列集
    private static Queue<string> tipsQueue = new Queue<string>();

    //--------------警示tips提示框--------------
    private GameObject waringTipGroup;
    private Animator waringTipGroupAnim;
    private Text waringTipGroupText;

    //--------------盒子tips提示框--------------
    private GameObject boxTipGroup;
    private Animator boxTipGroupAnim;
    private Text boxTipTitle;
    private Text boxTipContent;
    private Button boxTipBtnOne;
    private Button boxTipBtnOk;
    private Button boxTipBtnCancle;
    private Button boxTipBtnClose;
    //--------------tips提示框动画曲线集--------------
    private UIBindAnimCurve bindAnimCurveArry;
    /// <summary>
    /// The tip curve is sampled over 0 to 1 of a tip's run and its value is scaled by
    /// fMoveYDistance, so a value of 0.5 places a tip 45 units above tipRoot with the default
    /// distance of 90.
    /// </summary>
    private AnimationCurve   tipsAnimCurve;

    //初始化
    public override void OnInitUI()
    {
        // Without the binding every reference below stays unset, and the show methods rely on
        // those references.
        if (null == uiCommonBind)
        {// 未获取到相应的绑定脚本
            return;
        }
        //--------通用tips提示框------------
        tipRoot     = uiCommonBind.Get<RectTransform>("tipRoot");
        tipsBaseItem    = uiCommonBind.Get<GameObject>("tipBaseItem");
        // Hidden at start so that only its clones appear.
        UtilTools.SetActiveSafe(tipsBaseItem, false);
        //--------警示tips提示框------------
        waringTipGroup = uiCommonBind.Get<GameObject>("waringTipGroup");
        UtilTools.SetActiveSafe(waringTipGroup, false);
        waringTipGroupAnim  = waringTipGroup.GetComponent<Animator>();
        // The warning text is the Text on the child named context, found by path rather than
        // through the binding.
        waringTipGroupText  = waringTipGroup.transform.Find("context").GetComponent<Text>();

        //--------盒子tips提示框------------
        boxTipGroup = uiCommonBind.Get<GameObject>("boxTipGroup");
        UtilTools.SetActiveSafe(boxTipGroup, false);
        boxTipGroupAnim = boxTipGroup.GetComponent<Animator>();
        boxTipTitle     = uiCommonBind.Get<Text>("boxTipTitle");
        boxTipContent   = uiCommonBind.Get<Text>("boxTipContent");
        boxTipBtnOne    = uiCommonBind.Get<Button>("boxTipBtnOne");
        boxTipBtnOk     = uiCommonBind.Get<Button>("boxTipBtnOk");
        boxTipBtnCancle = uiCommonBind.Get<Button>("boxTipBtnCancle");
        boxTipBtnClose  = uiCommonBind.Get<Button>("boxTipBtnClose");
        //动画曲线集
        bindAnimCurveArry   = uiCommonBind.Get<UIBindAnimCurve>("bindAnimCurve");
        // Only the first curve in the array is used, and only for the floating tips.
        tipsAnimCurve       = bindAnimCurveArry.mAnimCurveArry[0];
        //绑定事件
        BindButton(boxTipBtnClose, BoxCloseClick, ButtonAniType.shake);
    }

    public override void OnShow(params object[] args)
    {
        // 队列移动动画启动
        if (TimerManager.IsHaveTimer("TipsManagerPanel_TipTextQueue") == false)
        {
            // The IsHaveTimer check stops repeated OnShow calls from adding a second queue timer
            // under the same name.
            TimerManager.AddTimerRepeat("TipsManagerPanel_TipTextQueue", 0.2f, ShowTipsQueueInfo);
        }
    }

    public override void OnHide()
    {
        //用于需要逻辑干预关闭窗口的时候
    }

    public override void OnClose()
    {
        // Stopping the timer leaves any queued texts in the static queue; they appear once the
        // panel is shown again and the timer restarts.
        TimerManager.DestroyTimer("TipsManagerPanel_TipTextQueue");
    }

    //普通模式的提示框
    public static void ShowNormalTipText(string strKey, params object[] argParam)
    {
        // An empty or missing lookup result shows nothing.
        string strOutput = TextManager.GetString(strKey);
        if (string.IsNullOrEmpty(strOutput))
        {
            return;
        }

        //创建tipsmanagerPanel
        TipsManagerPanel tempTipsBasePanel = null;
        // The panel reference is not used further in this method; the text goes to the static
        // queue, which the panel's timer drains.
        var tempBasePanel = SingletonView<View.UIMgr>.Instance.Get<TipsManagerPanel>();
        if (null == tempBasePanel)
        {
            tempTipsBasePanel = SingletonView<View.UIMgr>.Instance.CreateUI<TipsManagerPanel>(true) as TipsManagerPanel;
        }
        else
        {
            tempTipsBasePanel = tempBasePanel as TipsManagerPanel;
        }
        if (null != argParam && argParam.Length > 0)
        {
            // Formatting happens only when arguments are given, so a text with braces and no
            // arguments is shown unchanged.
            strOutput = string.Format(strOutput, argParam);
        }
        //提示信息进入队列排队然后依次显示
        tipsQueue.Enqueue(strOutput);
    }

    // 逻辑队列处理函数
    void ShowTipsQueueInfo(params object[] args)
    {
        // At most one tip starts per 0.2-second tick, so five queued texts appear one after
        // another 0.2 s apart rather than all at once.
        if (null == tipsQueue || tipsQueue.Count <= 0)
        {
            return;
        }

        // The clone is reparented under tipRoot and reset to its origin and unit scale before a
        // text is dequeued into it.
        GameObject iTem  = Instantiate<GameObject>(tipsBaseItem);
        if (null == iTem)
        {
            return;
        }

        iTem.transform.SetParent(tipRoot);
        iTem.GetComponent<RectTransform>().localPosition    = Vector3.zero;
        iTem.transform.localScale                           = Vector3.one;
        iTem.SetActive(true);
        //获取文本信息内容
        iTem.GetComponentInChildren<Text>().text = tipsQueue.Dequeue();

        //动画内容
        float currTime  = 0.0f;
        // Tweens currTime from 0 to fItemRunTime over fItemRunTime seconds; each update maps the
        // elapsed fraction through the curve to a height, so with the defaults the curve is
        // evaluated at 0.5 after 0.5 s.
        DOTween.To(()=> currTime, x=> currTime = x, fItemRunTime, fItemRunTime).OnUpdate(() =>
        {
            float fTempVal = tipsAnimCurve.Evaluate(currTime / fItemRunTime);
            iTem.GetComponent<RectTransform>().localPosition = new Vector3(0.0f, fTempVal * fMoveYDistance, 0.0f);
        }).OnComplete(() =>
        {
            // The end pose is set to the full distance just before the clone is destroyed.
            iTem.GetComponent<RectTransform>().localPosition = new Vector3(0.0f, fMoveYDistance, 0.0f);
            Destroy(iTem);
        });
    }

    // 警示模式的提示框
    public static void ShowWarningTipText(string strKey, params object[] argParam)
    {
        string strOutput = TextManager.GetString(strKey);
        if (string.IsNullOrEmpty(strOutput))
        {
            return;
        }

        //创建tipsmanagerPanel
        TipsManagerPanel tempTipsBasePanel = null;
        var tempBasePanel = SingletonView<View.UIMgr>.Instance.Get<TipsManagerPanel>();
        if (null == tempBasePanel)
        {
            tempTipsBasePanel = SingletonView<View.UIMgr>.Instance.CreateUI<TipsManagerPanel>(true) as TipsManagerPanel;
        }
        else
        {
            tempTipsBasePanel = tempBasePanel as TipsManagerPanel;
        }
        if (null != argParam && argParam.Length > 0)
        {
            strOutput = string.Format(strOutput, argParam);
        }

        // The open flag is set and the close flag cleared together, the same pairing BoxTipText
        // and BoxCloseClick use; a repeated warning overwrites the text in the same box.
        UtilTools.SetActiveSafe(tempTipsBasePanel.waringTipGroup, true);
        tempTipsBasePanel.waringTipGroupAnim.SetBool("scale_open",     true);
        tempTipsBasePanel.waringTipGroupAnim.SetBool("scale_close",    false);
        tempTipsBasePanel.waringTipGroupText.text = strOutput;
    }

    //普通消息框
    public enum ButtonNumType
    {
        /// <summary>
        /// Each value matches the number of dialog buttons shown; Null shows none.
        /// </summary>
        Null            = 0,
        UseOneButton    = 1,
        UseTwoButton    = 2,
    }

    /*
     * titleKey     ：标题
     * contentKey   ：提示的文本内容
     * buttonNumType：该提示对话框需要的按钮数量（0、1、2个按钮）
     * bUseCloseBtn ：该提示对话框是否需要关闭按钮
     * btnOkDele    ：1个按钮时的按钮点击回调或者2个按钮时ok按钮的点击回调
     * btnCancelDele：只用2个按钮时的按钮点击回调
     * strBtnOkValueKey：只用1个按钮时的确定按钮的显示文本
     */
    public static void BoxTipText(string titleKey, string contentKey, ButtonNumType buttonNumType, bool bUseCloseBtn = false, 
        PointerClickListener.VoidDelegate btnOkDele = null,
        PointerClickListener.VoidDelegate btnCancelDele = null,
        string strBtnOkValueKey = "")
    {
        //创建tipsmanagerPanel
        TipsManagerPanel tempTipsBasePanel = null;
        // This method has no empty-text check, unlike the tip methods, so the box opens with
        // whatever TextManager returns for the keys.
        var tempBasePanel = SingletonView<View.UIMgr>.Instance.Get<TipsManagerPanel>();
        if (null == tempBasePanel)
        {
            tempTipsBasePanel = SingletonView<View.UIMgr>.Instance.CreateUI<TipsManagerPanel>(true) as TipsManagerPanel;
        }
        else
        {
            tempTipsBasePanel = tempBasePanel as TipsManagerPanel;
        }

        UtilTools.SetActiveSafe(tempTipsBasePanel.boxTipGroup, true);
        tempTipsBasePanel.boxTipGroupAnim.SetBool("scale_open",     true);
        tempTipsBasePanel.boxTipGroupAnim.SetBool("scale_close",    false);
        //填充文本信息
        string strTitleCont     = TextManager.GetString(titleKey);
        string strContentCont   = TextManager.GetString(contentKey);
        tempTipsBasePanel.boxTipTitle.text      = strTitleCont;
        tempTipsBasePanel.boxTipContent.text    = strContentCont;

        // The single button and the Ok/Cancel pair are separate buttons; each case shows one set
        // and hides the other.
        if (ButtonNumType.Null == buttonNumType)
        {
            UtilTools.SetActiveSafe(tempTipsBasePanel.boxTipBtnOne.gameObject,      false);
            UtilTools.SetActiveSafe(tempTipsBasePanel.boxTipBtnOk.gameObject,       false);
            UtilTools.SetActiveSafe(tempTipsBasePanel.boxTipBtnCancle.gameObject,   false);
        }
        else if (ButtonNumType.UseOneButton == buttonNumType)
        {
            UtilTools.SetActiveSafe(tempTipsBasePanel.boxTipBtnOne.gameObject,      true);
            UtilTools.SetActiveSafe(tempTipsBasePanel.boxTipBtnOk.gameObject,       false);
            UtilTools.SetActiveSafe(tempTipsBasePanel.boxTipBtnCancle.gameObject,   false);
            //显示文本内容
            if (!string.IsNullOrEmpty(strBtnOkValueKey))
            {
                // A given label key replaces the single button's text; otherwise the built-in
                // default text is set.
                tempTipsBasePanel.boxTipBtnOne.GetComponentInChildren<Text>().text  = TextManager.GetString(strBtnOkValueKey);
            }
            else
            {
                // 没有设置的话，就用默认
                tempTipsBasePanel.boxTipBtnOne.GetComponentInChildren<Text>().text = "确定";
            }
            //绑定按钮事件
            if (null == btnOkDele)
            {
                // Without a callback the button only plays the close animation; with one, the
                // callback is bound together with an extra closing action.
                tempTipsBasePanel.BindButton(tempTipsBasePanel.boxTipBtnOne, tempTipsBasePanel.BoxCloseClick, ButtonAniType.shake);
            }
            else
            {
                tempTipsBasePanel.BindButton(tempTipsBasePanel.boxTipBtnOne, btnOkDele, ButtonAniType.shake, () => 
                {
                    //可能首先绑定往往会被事件执行之后再执行关闭的事件，导致事件未顺序执行
                    tempTipsBasePanel.BoxCloseClick(null);
                });
            }
        }
        else if (ButtonNumType.UseTwoButton == buttonNumType)
        {
            UtilTools.SetActiveSafe(tempTipsBasePanel.boxTipBtnOne.gameObject,      false);
            UtilTools.SetActiveSafe(tempTipsBasePanel.boxTipBtnOk.gameObject,       true);
            UtilTools.SetActiveSafe(tempTipsBasePanel.boxTipBtnCancle.gameObject,   true);
            //绑定按钮事件
            if (null == btnOkDele)
            {
                tempTipsBasePanel.BindButton(tempTipsBasePanel.boxTipBtnOk, tempTipsBasePanel.BoxCloseClick, ButtonAniType.shake);
            }
            else
            {
                tempTipsBasePanel.BindButton(tempTipsBasePanel.boxTipBtnOk, btnOkDele, ButtonAniType.shake, () =>
                {
                    //可能首先绑定往往会被事件执行之后再执行关闭的事件，导致事件未顺序执行
                    tempTipsBasePanel.BoxCloseClick(null);
                });
            }
            //绑定按钮事件
            if (null == btnCancelDele)
            {
                // Cancel follows the same rule as Ok: close alone, or the callback plus the
                // closing action.
                tempTipsBasePanel.BindButton(tempTipsBasePanel.boxTipBtnCancle, tempTipsBasePanel.BoxCloseClick, ButtonAniType.shake);
            }
            else
            {
                tempTipsBasePanel.BindButton(tempTipsBasePanel.boxTipBtnCancle, btnCancelDele, ButtonAniType.shake, () =>
                {
                    //可能首先绑定往往会被事件执行之后再执行关闭的事件，导致事件未顺序执行
                    tempTipsBasePanel.BoxCloseClick(null);
                });
            }
        }
        
        //是否需要关闭按钮
        UtilTools.SetActiveSafe(tempTipsBasePanel.boxTipBtnClose.gameObject,    bUseCloseBtn);
    }

    //关闭弹出框
    private void BoxCloseClick(GameObject obj)
    {
        // This only switches the animator flags to the close state and does not deactivate the
        // group; the next BoxTipText reactivates it and sets the flags back.
        boxTipGroupAnim.SetBool("scale_open", false);
        boxTipGroupAnim.SetBool("scale_close", true);
    }
}
