using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Scrolls queued text messages right to left across a UI Text, one at a time. AddMessage handles
/// the message according to NotifyType. The Scrolling coroutine drains the queue and clears
/// isScrolling when it finishes. OnDisable also clears isScrolling, so a later AddMessage can start
/// scrolling again.
/// </summary>
public class ExchangePanelLEDController : LED_Singleton<ExchangePanelLEDController>
{
    [SerializeField] private Text m_TxtMsg;

    private Queue<string> m_MsgQueue;
    /// <summary>
    /// Set as soon as the Scrolling coroutine starts. It guards against starting a second coroutine.
    /// </summary>
    private bool isScrolling = false;
    public float duration = 10f;
    public float speed = 100f;

    void Start()
    {
        Init();
    }

    public void Init()
    {
        m_MsgQueue = new Queue<string>();
    }

    void OnDisable()
    {
        // Disabling stops the coroutine before it reaches its own reset, so the flag is cleared
        // here instead.
        isScrolling = false;
    }

    public void AddMessage(string msg, int NotifyType)
    {
        // Reactivating rebuilds the queue, so messages that were pending before deactivation are
        // discarded.
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            Init();
        }

        // NotifyType 0 is ignored and 1 appends to the queue. 2 drops pending messages and queues
        // only this one, while a message already on screen finishes its pass.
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
        // Set before the first yield; because StartCoroutine runs the coroutine up to that yield
        // right away, a second AddMessage in the same frame only enqueues.
        isScrolling = true;
        float beginX = 1000f;
        while (m_MsgQueue.Count > 0)
        {
            int loop = 1;
            string msg = m_MsgQueue.Dequeue();
            m_TxtMsg.text = msg;
            yield return new WaitForSeconds(0.1f);
            float txtWidth = m_TxtMsg.preferredWidth;
            if (txtWidth < beginX)
            {
                txtWidth = beginX;
            }

            Vector3 pos = m_TxtMsg.rectTransform.localPosition;
            float distance = txtWidth / 2;
            // Width is floored at 1000 and duration is half the width over speed; e.g. a 600-wide
            // message counts as 1000, so it moves from 1000 to -1000 in 5 s.
            duration = distance / speed;
            isScrolling = true;
            while (loop-- > 0)
            {
                m_TxtMsg.rectTransform.localPosition = new Vector3(txtWidth, pos.y, pos.z);
                m_TxtMsg.rectTransform.DOLocalMoveX(-txtWidth, duration).SetEase(Ease.Linear);
                yield return new WaitForSeconds(duration);
            }

            yield return null;
        }
        isScrolling = false;
        yield break;
    }
}
