/*
 * Drives a 12-slot prize wheel with a scrolling broadcast strip. A spin click checks the daily
 * remaining count and sends ReqRoulette. The result index comes back through the static
 * LuckyDrawResultDele, and SetOneLucky starts a coroutine that turns the wheel along an animation
 * curve, swings the pointer, blinks the highlight frame and then opens the reward panel. Broadcast
 * texts arrive through AddLedTextDele into a capped list, and a repeating timer turns them into
 * items that scroll upward in a queue. bSpinning is set when a spin starts and cleared only after
 * the blink ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using View;
using CyroZa;
using ElnoNia;
using PWClientLogic;
using DG.Tweening;

public class ZhuanPanPanel : UIBase
{
    /// <summary>
    /// Both delegates are static, so their handler lists outlive any one panel; OnInitUI appends
    /// this panel's callbacks and OnClose removes them. Callers pass an int slot index in args[0]
    /// to LuckyDrawResultDele and a string in args[0] to AddLedTextDele.
    /// </summary>
    public static UserDelegate LuckyDrawResultDele = new UserDelegate();
    public static UserDelegate AddLedTextDele = new UserDelegate();

    [HideInInspector]
    public float fOneLuckyRunTime = 2; // 一次转盘,控制转盘转的时间
    [HideInInspector]
    public float fOneLuckyRunCycle = 5; // 一次转盘,控制转盘向左旋转的圈数
    [HideInInspector]
    public float fPointTimes = 16;  // 指针晃动次数
    [HideInInspector]
    public float fPointSwingAngle = -30;   // 指针晃动最大角度

    [HideInInspector]
    public float fTenLuckyRunCycle = 1;   // 十连抽，控制转盘向左旋转的圈数
    
    /// <summary>
    /// Only the length of this array is read here: 12 entries give 30 degrees per slot in OnInitUI.
    /// </summary>
    private int[] prizeScoreList = new int[] { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100, 110, 120 };
    private Queue<int> tenResultQueue = new Queue<int>();
    /// <summary>
    /// Holds the broadcast items now on screen, oldest first. After each scroll completes,
    /// BoardCastShowRepeat leaves three in the queue.
    /// </summary>
    private Queue<GameObject> boardCastQueue = new Queue<GameObject>();
    private GameObject[] ItemAwardObj = new GameObject[12];

    private float fUnitItemAngle;           // 一格格子占得角度
    private float fTenUnitItemTimer;        // 十连时 转盘跳动的格子时间
    private bool bSpinning;                 // 转盘是否正在滚动。

    private Button btnClose;
    private Button btnOne;
    private Button btnTen;

    private RectTransform imageZhuanPanTran;   // 转盘
    private RectTransform imagePoint;          // 指针

    private Image choseImg;                    // 奖励选框 停止旋转时出现的亮框
    private Text textChance;


    private RectTransform broadCastRoot;       // 霓虹广播界面
    private List<string> mTextList = new List<string>();
    private GameObject broadCastItem;
    /// <summary>
    /// This index is incremented before each read, so texts are shown starting from index 1 and
    /// wrap modulo the list size.
    /// </summary>
    private int mTextListVisitPos;

    private UICommonBind uiRewardPanelComBind;  // 奖励面板
    private Button rewardBtnBg;
    private GameObject rewardItem;
    private RectTransform rewardRootTran;

    // --------------------- 动画曲线控制  --------------------- 
    private UIBindAnimCurve bindAnimCurveArry;
    private AnimationCurve spinWheelAnimCure;

    /// <summary>
    /// Holds the slot index of the last result. SetOneLucky sets it, and PopRewardPanel reads it
    /// after the blink finishes.
    /// </summary>
    private int awardIndex;
    
    
    public override void OnInitUI()
    {
        // These values are computed before the null check, so they are set even without bindings.
        // With 12 slots, 360 / 12 gives exactly 30, and the integer division leaves no remainder.
        fUnitItemAngle = 360 / prizeScoreList.Length;
        fTenUnitItemTimer = fTenLuckyRunCycle / prizeScoreList.Length;

        if (null == uiCommonBind)
        {
            return;
        }

        btnClose = uiCommonBind.Get<Button>("btnClose");
        btnOne = uiCommonBind.Get<Button>("btn1");
        btnTen = uiCommonBind.Get<Button>("btn10");

        imageZhuanPanTran = uiCommonBind.Get<RectTransform>("imageZhuanPan");
        imagePoint = uiCommonBind.Get<RectTransform>("pointTran");
        choseImg = uiCommonBind.Get<Image>("choseImg");
        UtilTools.SetActiveSafe(choseImg.gameObject, false);

        textChance = uiCommonBind.Get<Text>("textChance");

        broadCastRoot = uiCommonBind.Get<RectTransform>("broadCastRoot");
        broadCastItem = uiCommonBind.Get<GameObject>("broadCastItem");
        UtilTools.SetActiveSafe(broadCastItem, false);

        bindAnimCurveArry = uiCommonBind.Get<UIBindAnimCurve>("bindAnimCurve");
        spinWheelAnimCure = bindAnimCurveArry.mAnimCurveArry[0];

        uiRewardPanelComBind = uiCommonBind.Get<UICommonBind>("uiRewardPanelComBind");
        // Without the reward panel binding, initialisation stops here, and the slot array, button
        // bindings, delegate callbacks and broadcast timer are all left unset.
        if (null == uiRewardPanelComBind)
        {
            return;
        }
        UtilTools.SetActiveSafe(uiRewardPanelComBind.gameObject, false);
        rewardBtnBg = uiRewardPanelComBind.Get<Button>("btnBg");
        rewardItem = uiRewardPanelComBind.Get<GameObject>("rewardItemObj");
        UtilTools.SetActiveSafe(rewardItem, false);
        rewardRootTran = uiRewardPanelComBind.Get<RectTransform>("rootTran");

        // The wheel's first 12 children are its prize slots, in order.
        for (int i = 0; i < ItemAwardObj.Length; i++)
        {
            ItemAwardObj[i] = imageZhuanPanTran.transform.GetChild(i).gameObject;
        }

        BindButton(btnClose, BtnCloseClick);
        BindButton(btnOne, BtnOneLuckyClick);
        BindButton(rewardBtnBg, ColseRwardPanelClick, UIBase.ButtonAniType.none);

        // 向奖池广播的接口
        LuckyDrawResultDele.AppendCalls(LuckyDrawResultCallBack);
        AddLedTextDele.AppendCalls(AddLedTextCallBack);

        // Repeats BoardCastShowRepeat with an interval argument of 1 under a named key, which
        // OnClose uses to destroy the timer.
        TimerManager.AddTimerRepeat("ZhuanPanPanel_BoardCast", 1, BoardCastShowRepeat);
    }

    public override void OnShow(params object[] args)
    {
        // Clears any spin flag left from a previous showing, then fills the slots from
        // ZhuanPanManager data and refreshes the remaining-count label.
        bSpinning = false;
        LoadItemList();
        CalculateRemainTimes(0);
    }

    public override void OnHide()
    {
    }

    public override void OnClose()
    {
        LuckyDrawResultDele.RemoveCalls(LuckyDrawResultCallBack);
        AddLedTextDele.RemoveCalls(AddLedTextCallBack);
        TimerManager.DestroyTimer("ZhuanPanPanel_PopRewardPanel");
        TimerManager.DestroyTimer("ZhuanPanPanel_BoardCast");
    }

    private void LuckyDrawResultCallBack(params object[] args)
    {
        if (args.Length <= 0)
        {
            return;
        }

        // args[0] must be a boxed int, because an unboxing cast from any other type throws.
        int index = (int)args[0];
        SetOneLucky(index);
    }

    // 加入抽奖广播
    private void AddLedTextCallBack(params object[] args)
    {
        if (args.Length <= 0)
        {
            return;
        }

        string broaderStr = (string)args[0];
        PushLedText(broaderStr);
    }

    private void LoadItemList()
    {
        List<ZhuanPanData> zhuanpanDataList = ZhuanPanManager.Instance.GetZhuanPanDataAll();
        // Each data entry fills the slot with the same index, so the data list must hold no more
        // than the 12 slots in ItemAwardObj.
        for (int i = 0; i < zhuanpanDataList.Count; i++)
        {
            Image icon = ItemAwardObj[i].transform.GetComponent<Image>();
            BindDynamicImage(icon, zhuanpanDataList[i].Icon);
            Text name = ItemAwardObj[i].transform.GetChild(0).GetComponent<Text>();
            string strText = MultiTextMgr.FormatStringByKey(zhuanpanDataList[i].CommodityName);
            string strText2 = StringUtilEx.DecodeEscapString(strText);
            if (LogicSingleton<DebugConfig>.Inst.RouletteLog)
            {
                LogHelper.InfoFormat("Zhuan pan : '{0}' >> '{1}'.", strText, strText2);
            }
            // The decoded text goes through FormatStringByKey a second time before display,
            // whereas PopRewardPanel shows the decoded text directly.
            name.text = MultiTextMgr.FormatStringByKey(strText2);
        }
    }

    private void BtnCloseClick(GameObject go)
    {
        UIMgr.Instance.CloseUI<ZhuanPanPanel>();
    }

    // 转盘一次
    private void BtnOneLuckyClick(GameObject go)
    {
        // 转的时候不能点击
        if (bSpinning)
        {
            return;
        }

        // This call only refreshes the remaining-count label; its return value is unused, and the
        // count check below decides whether a request is sent.
        CalculateRemainTimes(1);

        int nCanGetTimes = CyroZa.LogicSingleton<PWClientLogic.ClientLogicCore>.Inst.cmpPlayerData.GetRouletteCountInDayMax()
            - CyroZa.LogicSingleton<PWClientLogic.ClientLogicCore>.Inst.cmpPlayerData.GetRouletteCountInDay();
        if (nCanGetTimes > 0)
        {
            // This call only sends the request. The wheel starts turning when the result arrives
            // through LuckyDrawResultDele, and bSpinning stays false until then.
            CyroZa.LogicSingleton<PWClientLogic.ClientLogicCore>.Inst.ReqRoulette();
        }
        else
        {
            CyroZa.LogHelper.ErrorFormat("--------没有机会-------" + nCanGetTimes);
        }
    }

    // 设置选择框
    private void SetOneLucky(int index)
    {
        awardIndex = index;
        // 关闭奖励框选中框
        UtilTools.SetActiveSafe(choseImg.gameObject, false);

        // 等于 360 * 动画当前次数 + 当前旋转的角度
        float fResultAngle = 360 * fOneLuckyRunCycle + index * fUnitItemAngle;

        // 设置转盘之前的状态
        bSpinning = true;    // 正在旋转

        // Example: index 3 gives a target of 360 * 5 + 3 * 30 = 1890 degrees.
        StartCoroutine(OneLuckySpinTheWheel(fOneLuckyRunTime, fResultAngle));
    }

    private void ColseRwardPanelClick(GameObject go)
    {
        UtilTools.SetActiveSafe(uiRewardPanelComBind.gameObject, false);
    }

    // 弹出面板
    private void PopRewardPanel()
    {
        ZhuanPanData slotData = ZhuanPanManager.Instance.GetZhuanPanDataInfo(awardIndex);
        Image icon = rewardItem.transform.Find("IconImage").GetComponent<Image>();
        BindDynamicImage(icon, slotData.Icon);
        Text name = rewardItem.transform.Find("IconImage/Text").GetComponent<Text>();
        string strText = MultiTextMgr.FormatStringByKey(slotData.CommodityName);
        string strDeText = StringUtilEx.DecodeEscapString(strText);
        name.text = strDeText;
        UtilTools.SetActiveSafe(rewardItem.gameObject, true);
        UtilTools.SetActiveSafe(uiRewardPanelComBind.gameObject, true);

        SoundManager.Instance.Play("AudioClip/zhuanpan_tanchu");

        CalculateRemainTimes(0);
    }

    IEnumerator OneLuckySpinTheWheel(float fTime, float fResultAngle)
    {
        float timer = 0f;
        // eulerAngles.z reads back in the 0 to 360 range, and subtracting it makes the spin end on
        // index * 30 modulo 360 from any start. For a start of 90 and a target of 1890, the wheel
        // turns 1800 degrees, five full turns, and ends on 90, which is slot 3.
        float startAngle = imageZhuanPanTran.eulerAngles.z;
        float maxAngle = fResultAngle - startAngle;
        int nPointRunNum = -1;  // 指针晃动次数
        // With 16 swings, each swing covers 1 / 16 = 0.0625 of curve progress.
        float fPointUnit = 1.0f / fPointTimes; // 指针单位变化值

        // fTime 时间内 将选项选中
        while (timer < fTime)
        {
            // 在动画播放总时间进度下采样
            float fChangeValue = spinWheelAnimCure.Evaluate(timer / fTime);

            // 将采样结果进度并,映射到整个旋转角度的范围
            float angle = maxAngle * fChangeValue;
            imageZhuanPanTran.eulerAngles = new Vector3(0, 0, angle + startAngle);

            // -- 0 <= fChangeValue <= 1
            float fPointResult = fChangeValue % fPointUnit;
            // In the first half of each unit the pointer moves from 0 toward fPointSwingAngle, and
            // in the second half it moves back. Example: progress 0.078125 leaves 0.015625, which
            // is half of a half-unit, so the pointer sits at -15 degrees.
            if (fPointResult > fPointUnit / 2)
            {
                float fPointPercent = (fPointResult - fPointUnit / 2) / (fPointUnit / 2);
                imagePoint.eulerAngles = new Vector3(0, 0, fPointSwingAngle * (1 - fPointPercent));
            }
            else
            {
                float fPointPercent = fPointResult / (fPointUnit / 2);
                imagePoint.eulerAngles = new Vector3(0, 0, fPointSwingAngle * fPointPercent);
            }

            timer += Time.deltaTime;
            // nPointRunNum starts at -1, so the tick sound plays on the first frame and again each
            // time progress enters a new 0.0625 unit.
            int nNum = (int)(fChangeValue / fPointUnit);
            if (nNum > nPointRunNum)
            {
                nPointRunNum = nNum;
                SoundManager.Instance.Play("AudioClip/point");
            }
            yield return 0;
        }
        SoundManager.Instance.Play("AudioClip/point");
        // The loop ends on elapsed time, not on the curve value, so the wheel is snapped to the
        // exact target angle afterward.
        imageZhuanPanTran.eulerAngles = new Vector3(0, 0, maxAngle + startAngle);

        imagePoint.eulerAngles = new Vector3(0, 0, 0);
        // 奖励开奖框闪烁
        UtilTools.SetActiveSafe(choseImg.gameObject, true);
        choseImg.color = Color.white;
        // Starting from white, the frame waits 0.2, fades to transparent over 0.25 and restarts
        // once, so it blinks twice. Only when that finishes is the spin flag cleared and the
        // reward panel opened.
        Tweener tweener = choseImg.DOFade(0f, 0.25f)
            .SetDelay(0.2f)
            .SetLoops(2, LoopType.Restart)
            .SetEase(Ease.OutSine)
            .OnComplete(() =>
                        {
                            #region
                            UtilTools.SetActiveSafe(choseImg.gameObject, false);
                            bSpinning = false;  // 停下来

                            PopRewardPanel();
                            #endregion
                        });
    }

    private void PushLedText(string txt)
    {
        mTextList.Add(txt);

        // Dropping the oldest entry keeps at most 32 texts, and it also shifts which text the next
        // visit index lands on.
        if (mTextList.Count > 32)
        {
            mTextList.RemoveAt(0);
        }
    }

    // 广播ITEM刷新
    private void BoardCastShowRepeat(params object[] args)
    {
        // No item is shown until at least four texts are stored.
        if (mTextList.Count < 4)
        {
            return;
        }

        int nCopyDeltaHigh = 30;
        GameObject mask = AddBoardCastItem();
        if (mask)
        {
            Vector3 pose = mask.GetComponent<RectTransform>().localPosition;
            // Each new item goes 30 below the ones already queued. With 0, 1, 2 or 3 items in the
            // queue, the new one starts at y 30, 0, -30 or -60.
            pose.y = nCopyDeltaHigh - boardCastQueue.Count * nCopyDeltaHigh;
            mask.GetComponent<RectTransform>().localPosition = pose;

            Text deTailText = mask.transform.Find("Mask_Broadcast_01/Text_MaskBroadcast").GetComponent<Text>();
            mTextListVisitPos++;
            int nPos = mTextListVisitPos % mTextList.Count;
            deTailText.text = mTextList[nPos];
            boardCastQueue.Enqueue(mask);
        }

        // When a fourth item arrives, every item moves up 30, ending at 60, 30, 0 and -30. The
        // front item is then destroyed, which leaves three.
        if (boardCastQueue.Count > 3)
        {
            // All the closures below share this flag, so only the first tween to complete dequeues
            // and destroys the front item.
            bool bDestroy = false;
            foreach (GameObject obj in boardCastQueue.ToArray())
            {
                Vector3 pose = obj.GetComponent<RectTransform>().localPosition;
                pose.y += nCopyDeltaHigh;

                var tweener = obj.transform.DOLocalMove(pose, 0.5f);
                tweener.OnComplete(() =>
                                    {
                                        #region
                                        tweener.Kill();
                                        if (!bDestroy)
                                        {
                                            Object.Destroy(boardCastQueue.Dequeue());
                                            bDestroy = true;
                                        }
                                        #endregion
                                    });
            }
        }
    }

    private GameObject AddBoardCastItem()
    {
        GameObject obj = Instantiate(broadCastItem);
        if (obj)
        {
            // Setting transform.parent keeps the world transform, so the local scale is reset to
            // one under the root.
            obj.transform.parent = broadCastRoot;
            obj.transform.localScale = Vector3.one;
            UtilTools.SetActiveSafe(obj, true);
            return obj;
        }
        return null;
    }

    private bool CalculateRemainTimes(int nReduceTime)
    {
        int nCanGetTimes = CyroZa.LogicSingleton<PWClientLogic.ClientLogicCore>.Inst.cmpPlayerData.GetRouletteCountInDayMax() - CyroZa.LogicSingleton<PWClientLogic.ClientLogicCore>.Inst.cmpPlayerData.GetRouletteCountInDay();
        if (null != textChance)
        {
            string strText = TextManager.GetString("ZhuanPanPanel_01", nCanGetTimes);
            textChance.text = strText;
        }
        // Returns true when more uses remain than nReduceTime. Example: a maximum of 5 with 4 used
        // leaves 1, so a request of 1 returns false and a request of 0 returns true.
        if (nReduceTime < nCanGetTimes)
        {
            return true;
        }
        return false;
    }
}
