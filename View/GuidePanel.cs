/*
 * Runs a step-by-step tutorial overlay from GuideCfg.guideDic. SetGuildeStart picks the step list
 * for a guide index and may wait a configured delay; SetGuideStep then shows one step at a time. A
 * dialogue step shows btnFrame with localized text. A button step copies the real target button
 * from another open panel onto btnClickRoot, directly over the original, with the finger effect.
 * Tapping the frame or the copy advances nCurrStep, either at once or after the step's next-delay
 * timer, and a step may switch the player's auto-fire when it starts and when it is clicked.
 * Running past the last step closes the panel and stores the guide index in PlayerPrefs under the
 * guide name.
 */
using UnityEngine;
using UnityEngine.UI;
using ElnoNia;
using PWClientLogic;
using View;
using System.Collections.Generic;

public class GuidePanel : UIBase
{
    private GameObject objBg;
    private GameObject btnClickRoot;
    private GameObject objEffectFinger;     // 手指特效  针对点击按钮场景使用
    private Button btnFrame;
    private Text textDesc;                  // 文本描述

    /// <summary>
    /// Index into guideItemList. It is -1 until a guide starts, set to 0 by SetGuildeStart, and
    /// advanced by the click and delay handlers.
    /// </summary>
    private int nCurrStep = -1;    // 当前步骤
    /// <summary>
    /// Seconds to wait after the current step is clicked before moving on. A value of 0 or below
    /// advances immediately, and an unparsable config string ends up as 0.
    /// </summary>
    private float fNeedDelayTime = -1;  // 该步骤后需要等待时间
    /// <summary>
    /// Written to PlayerPrefs as the key, with nGuideIndex as the value, when the last step
    /// finishes.
    /// </summary>
    private string strSaveGuideName = string.Empty;

    private List<GuideItem> guideItemList = null;
    private GuideItem currGuideItem = null;
    private Button delegateBtn = null;      // 代理按钮 针对找到按钮组下的button对象 此时无法根据路径查找 位置由挂节点决定
    private bool bDisableClick = false;     // 屏蔽点击
    private int nGuideIndex = -1;           // 新手指引存档保存索引

    /// <summary>
    /// Copy of the target button placed over the original for a button step; it is destroyed before
    /// the next button step creates another.
    /// </summary>
    private GameObject tempButtonObj = null;    // 临时挂载的按钮 必须销毁

    public override void OnInitUI()
    {
        if (null != uiCommonBind)
        {
            objBg = uiCommonBind.Get<GameObject>("objBg");
            btnClickRoot = uiCommonBind.Get<GameObject>("btnClickRoot");
            objEffectFinger = uiCommonBind.Get<GameObject>("objEffectFinger");
            btnFrame = uiCommonBind.Get<Button>("btnFrame");
            textDesc = uiCommonBind.Get<Text>("textDesc");

            BindButton(btnFrame, OnClick_Dialogue, ButtonAniType.none);
        }
    }

    /// <summary>
    /// Starts with only the background shown; the click root, finger and dialogue frame stay hidden
    /// until SetGuideStep chooses which ones a step needs.
    /// </summary>
    public override void OnShow(params object[] args)
    {
        UtilTools.SetActiveSafe(gameObject, true);
        UtilTools.SetActiveSafe(objBg, true);
        UtilTools.SetActiveSafe(btnClickRoot, false);
        UtilTools.SetActiveSafe(objEffectFinger, false);
        UtilTools.SetActiveSafe(btnFrame.gameObject, false);
    }

    public override void OnHide()
    {
        // Cancels the pending step-advance and click-unlock timers by name so they cannot advance
        // a guide on a hidden panel.
        TimerManager.DestroyTimer("GuidePanel_NeedDelayTime");
        TimerManager.DestroyTimer("GuidePanel_DisableTime");
    }

    public override void OnClose()
    {
        OnHide();
    }

    /// <summary>
    /// Entry point once the panel is shown. An index below 0, an empty name, a missing dictionary
    /// or index, or an empty list leaves the guide unstarted.
    /// </summary>
    public void SetGuildeStart(int guideIndex, string strGuideName)
    {
        if (guideIndex < 0 || string.IsNullOrEmpty(strGuideName))
            return;

        Dictionary<int, List<GuideItem>> dic = GuideCfg.guideDic;
        if (null == dic || false == dic.ContainsKey(guideIndex))
            return;

        nCurrStep = 0;
        guideItemList = null;
        nGuideIndex = guideIndex;
        strSaveGuideName = strGuideName;

        dic.TryGetValue(guideIndex, out guideItemList);
        if (null == guideItemList || guideItemList.Count <= 0)
            return;

        // 第一步延迟处理
        float firstDelayTime = -1.0f;
        // Only the first item's strFirstDelayTime is used. float.TryParse sets the out value to 0
        // on failure, so an empty or bad string starts at once, while "1.5" defers step 0 by 1.5
        // through a timer that passes nCurrStep back as args[0].
        float.TryParse(guideItemList[0].strFirstDelayTime, out firstDelayTime);
        if (firstDelayTime > 0)
        {
            TimerManager.AddDelayTimer("GuidePanel_FirstDelayTime", firstDelayTime, FirstGuideStart, nCurrStep);
        }
        else
        {
            SetGuideStep(nCurrStep);
        }
        
    }

    /// <summary>
    /// Timer callback that recovers the step number boxed into the timer arguments; an empty
    /// argument array leaves the guide waiting.
    /// </summary>
    private void FirstGuideStart(params object[] args)
    {
        if (args.Length <= 0)
            return;

        int nStep = (int)args[0];
        SetGuideStep(nStep);
    }

    private void SetGuideStep(int nStep)
    {
        // Past the end, the overlay closes and nGuideIndex is saved under strSaveGuideName.
        // Example: a three-item list finishes when the third click advances nCurrStep to 3.
        if (nStep >= guideItemList.Count)
        {
            // 最后一步
            SingletonView<UIMgr>.Instance.CloseUI<GuidePanel>();
            ClientEnv.Instance.PlayerPrefs_SetInt(strSaveGuideName, nGuideIndex);
            return;
        }

        currGuideItem = null;
        currGuideItem = guideItemList[nStep];

        // 战斗场景下 暂时控制开火
        if (currGuideItem.nOpenCtrlFireState > 0)
        {
            SetBattleFireState(currGuideItem.nOpenCtrlFireState);
        }

        delegateBtn = null;

        // 禁止点击处理
        float disableTime = -1;
        // A positive disable time makes the frame and copy ignore clicks until the timer clears
        // bDisableClick; otherwise clicks are allowed at once.
        float.TryParse(currGuideItem.strDisableTime, out disableTime);
        if (disableTime > 0)
        {
            bDisableClick = true;
            TimerManager.AddDelayTimer("GuidePanel_DisableTime", disableTime, (a) => {
                bDisableClick = false;
            });
        }
        else
        {
            bDisableClick = false;
        }

        // 需要延迟时间
        fNeedDelayTime = -1;
        // Read now and used later by the click handlers to choose between a timer and an immediate
        // next step.
        float.TryParse(currGuideItem.strNextDelayTime, out fNeedDelayTime);

        if (currGuideItem.nGuideType == (int)GuideTypeEnum.Ggt_ButtonClick)     // 按钮点击
        {
            // Removes the previous step's copy before a new target is looked up, so at most one
            // copy sits on the overlay.
            if (null != tempButtonObj)
            {
                GameObject.Destroy(tempButtonObj);
            }

            string strPanelName = currGuideItem.strPanelName;
            // Missing panel name or UI canvas leaves the overlay as it was with no way forward; a
            // panel not found under the UI canvas closes the guide instead.
            if (string.IsNullOrEmpty(strPanelName))
                return;

            Transform objCanvas = Launcher.Inst.uiCanvasTsf;
            if (null == objCanvas)
                return;

            // A panel may sit under the canvas with its plain name or with Unity's "(Clone)"
            // suffix from instantiation, so both names are tried.
            Transform ts = objCanvas.transform.Find(strPanelName);
            if (null == ts)
            {
                ts = objCanvas.transform.Find(strPanelName + "(Clone)");
            }
            if (null == ts)
            {
                SingletonView<UIMgr>.Instance.CloseUI<GuidePanel>();
                return;
            }

            UtilTools.SetActiveSafe(btnClickRoot, true);
            UtilTools.SetActiveSafe(objEffectFinger, true);
            UtilTools.SetActiveSafe(btnFrame.gameObject, false);

            UICommonBind uiCommonBind = ts.gameObject.GetComponent<UICommonBind>();
            if (null != uiCommonBind)
            {
                string strUiBindName = currGuideItem.strUIComBindName;
                Button btn = null;

                // A bind name takes priority, and the relative path is tried only when the bind
                // name is empty; this covers buttons not registered in the target panel's bind.
                if (!string.IsNullOrEmpty(strUiBindName))   // 使用绑定组件
                {
					btn = uiCommonBind.Get<Button>(strUiBindName);
                }
                else
                {
                    string path = currGuideItem.strFindPath;
                    if (!string.IsNullOrEmpty(path))        // 使用路径查找
                    {
						Transform go = ts.Find(path);
                        if (null != go)
                        {
                            btn = go.gameObject.GetComponent<Button>();
                        }
                    }
                }
                
                // A step whose button cannot be resolved closes the guide rather than waiting on a
                // tap that cannot happen.
                if (null == btn)
                {
                    SingletonView<UIMgr>.Instance.CloseUI<GuidePanel>();
                    return;
                }

                if (null != btn)    // 触发该按钮事件
                {
                    delegateBtn = btn;

                    // The copy is made under the real button's parent and then moved under
                    // btnClickRoot. Its click goes to OnClick_Finger, which forwards it to
                    // delegateBtn.
                    tempButtonObj = GameDefine.Instantice(btn.gameObject, btn.transform.parent.gameObject, "NewButton", 0);

                    if (null != tempButtonObj)
                    {
                        // 挂节点并重置位置
                        tempButtonObj.transform.parent = btnClickRoot.transform;
                        // The root and the finger move to the real button's world position, and
                        // the copy is zeroed locally, so the copy sits directly over the original.
                        btnClickRoot.transform.position = btn.transform.position;
                        objEffectFinger.transform.position = btn.transform.position;
                        tempButtonObj.GetComponent<RectTransform>().localPosition = Vector3.zero;

                        BindButton(tempButtonObj.GetComponent<Button>(), OnClick_Finger, ButtonAniType.none);
                    }
                }
            }

        }
        else if (currGuideItem.nGuideType == (int)GuideTypeEnum.Ggt_Dialogue)   // 对话
        {
            UtilTools.SetActiveSafe(btnClickRoot, false);
            UtilTools.SetActiveSafe(objEffectFinger, false);
            UtilTools.SetActiveSafe(btnFrame.gameObject, true);
            
            // strContextDesc is a text key resolved through TextManager.
            textDesc.text = TextManager.GetString(currGuideItem.strContextDesc);

        }
    }

    // 点击对话框
    private void OnClick_Dialogue(GameObject go)
    {
        // Clicks during a disable window are dropped, not queued, so the user must click again
        // once it ends.
        if (bDisableClick)
            return;

        UtilTools.SetActiveSafe(btnFrame.gameObject, false);

        // 战斗场景下 打开开火
        if (null != currGuideItem && currGuideItem.nCloseCtrlState > 0)
        {
            SetBattleFireState(currGuideItem.nCloseCtrlState);
        }

        if (fNeedDelayTime > 0)
        {
            // The timer is named so OnHide can cancel it; when it fires, DelaySecondsExcute
            // advances one step.
            TimerManager.AddDelayTimer("GuidePanel_NeedDelayTime", fNeedDelayTime, DelaySecondsExcute);
        }
        else
        {
            nCurrStep++;
            SetGuideStep(nCurrStep);
        }
    }

    // 点击按钮 点击小手 出发委托按钮
    private void OnClick_Finger(GameObject go)
    {
        if (bDisableClick)
            return;

        // Forwards the tap to the real button by calling its PointerClickListener onClick, or the
        // EventTriggerListener onClick when the first is absent, so the original panel runs its
        // own handler. Without a delegate button the tap does nothing and the step does not
        // advance.
        if (null != delegateBtn)
        {
            PointerClickListener pointerClickListener = delegateBtn.gameObject.GetComponent<PointerClickListener>();
            if (null == pointerClickListener)
            {
                EventTriggerListener eventTriggerListener = delegateBtn.gameObject.GetComponent<EventTriggerListener>();
                if (null != eventTriggerListener)
                {
                    eventTriggerListener.onClick(delegateBtn.gameObject);
                }
            }
            else
            {
                pointerClickListener.onClick(delegateBtn.gameObject);
            }

            // Hidden before advancing; the next button step shows them again at the new target.
            UtilTools.SetActiveSafe(btnClickRoot, false);
            UtilTools.SetActiveSafe(objEffectFinger, false);

            // 战斗场景下 打开开火
            if (null != currGuideItem && currGuideItem.nCloseCtrlState > 0)
            {
                SetBattleFireState(currGuideItem.nCloseCtrlState);
            }

            if (fNeedDelayTime > 0)
            {
                TimerManager.AddDelayTimer("GuidePanel_NeedDelayTime", fNeedDelayTime, DelaySecondsExcute);
            }
            else
            {
                nCurrStep++;
                SetGuideStep(nCurrStep);
            }
        }
    }

    private void DelaySecondsExcute(params object[] args)
    {
        nCurrStep++;
        SetGuideStep(nCurrStep);
    }

    /// <summary>
    /// Maps the configured state to the wanted auto-fire flag: Ggfse_False means auto-fire on,
    /// Ggfse_True means off, and any other value is ignored. SwitchAutoFire is called only when the
    /// current flag differs. For example, Ggfse_False switches once when autoFire is false and does
    /// nothing when it is true.
    /// </summary>
    private void SetBattleFireState(int nFireState)
    {
        if (nFireState != (int)GuideFireStateEnum.Ggfse_True && nFireState != (int)GuideFireStateEnum.Ggfse_False)
            return;

        bool bAutoFire = false;
        if (nFireState == (int)GuideFireStateEnum.Ggfse_False)   // 需要关闭开火
        {
            bAutoFire = true;
        }

        //设置是否可操作开火图标 信息在登陆的时候已经发送记录
        CmpGameBoardAirBattle clientGameBoard = ClientLogicCore.Inst.clientGameRoom.gameRoom.GetLocalGameBoard();
        CmpUnitBase unit = clientGameBoard.unitOfPlayer;

        CmpUnitShoot shoot = unit.Obj.GetCmp<CmpUnitShoot>();
        bool autoMode = shoot.autoFire;
        if (autoMode != bAutoFire)
        {
            shoot.SwitchAutoFire();
        }
    }
}
