/*
 * Scrolls global notices right to left across a UI Text, one at a time, and is placed last among
 * its siblings on Start. AddMessage queues or replaces messages depending on NotifyType and starts
 * the Scrolling coroutine when none is running. The coroutine clears isScrolling once the queue is
 * empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using View;

/// <summary>
/// 全局滚动通知的提示控制器（挂靠在LED Prefab上）
/// </summary>
public class VitalLEDHintContorller : LED_Singleton<VitalLEDHintContorller>
{
    [SerializeField] private Text m_TxtMsg;

    private Queue<string> m_MsgQueue;
    private bool isScrolling = false;
    public float duration = 10f;
    public float speed = 100f;

    

    void Start()
    {
        // The canvas child count is used as the sibling index; an index at or past the end moves
        // the object to the last position, where UI draws on top.
        int count = Launcher.Inst.mUICanvasTsf.childCount;
        gameObject.transform.SetSiblingIndex(count);

        Init();
    }

    public void Init()
    {
        m_MsgQueue = new Queue<string>();
    }

    public void AddMessage(string msg, int NotifyType)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            Init();
            // Deactivation stops the coroutine, so the queue and flag are reset here to let
            // scrolling start again.
            isScrolling = false;
        }

        // NotifyType 0 is ignored and 1 appends. 2 drops pending messages and queues only this
        // one, while a message already on screen keeps scrolling.
        if (NotifyType == 0)
        { }
        else if (NotifyType == 1)
        {
            m_MsgQueue.Enqueue(msg);

            if (isScrolling)
                return;

            StartCoroutine(Scrolling());
        }
        else if (NotifyType == 2)
        {
            m_MsgQueue.Clear();
            m_MsgQueue.Enqueue(msg);

            if (isScrolling)
                return;

            StartCoroutine(Scrolling());
        }
    }

    public IEnumerator Scrolling()
    {
        float beginX = 1000f;
        while (m_MsgQueue.Count > 0)
        {
            int loop = 1;
            string msg = m_MsgQueue.Dequeue();
            m_TxtMsg.text = msg;
            // The text is measured in the same frame it is set, with no wait before reading
            // preferredWidth.
            float txtWidth = m_TxtMsg.preferredWidth;
            if (txtWidth < beginX)
            {
                txtWidth = beginX;
            }

            Vector3 pos = m_TxtMsg.rectTransform.localPosition;
            float distance = txtWidth / 2;
            duration = distance / speed;
            // Runs before the first yield, so when StartCoroutine returns, a second AddMessage in
            // the same frame only enqueues.
            isScrolling = true;
            while (loop-- > 0)
            {
                m_TxtMsg.rectTransform.localPosition = new Vector3(txtWidth, pos.y, pos.z);
                // e.g. preferredWidth 1600 at speed 100 counts half the width, 800, giving 8 s to
                // move from 1600 to -1600.
                m_TxtMsg.rectTransform.DOLocalMoveX(-txtWidth, duration).SetEase(Ease.Linear);
                yield return new WaitForSeconds(duration);
            }

            yield return null;
        }
        isScrolling = false;
        yield break;
    }


    
}
