/*
 * Scrolls queued text messages right to left across a UI Text, one at a time. AddMessage enqueues
 * each message and starts the Scrolling coroutine when none is running and a Text is assigned. The
 * coroutine drains the queue and then clears isScrolling.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class MainPanelLEDController : LED_Singleton<MainPanelLEDController>
{
    [SerializeField] private Text m_TxtMsg;

    private Queue<string> m_MsgQueue;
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

    public void AddMessage(string msg, int NotifyType)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            Init();
            // Deactivation stops the coroutine, so reactivation rebuilds the queue and clears the
            // flag; otherwise scrolling could never restart.
            isScrolling = false;
        }

        m_MsgQueue.Enqueue(msg);

        if (isScrolling)
            return;

        // Without an assigned Text, messages only pile up in the queue and nothing scrolls.
        if(null != m_TxtMsg)
        {
            isScrolling = true;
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
            yield return new WaitForSeconds(0.1f);
            m_TxtMsg.text = msg;
            float txtWidth = m_TxtMsg.preferredWidth;
            if (txtWidth < beginX)
            {
                txtWidth = beginX;
            }

            Vector3 pos = m_TxtMsg.rectTransform.localPosition;
            float distance = txtWidth / 2;
            // Half the floored width over speed; e.g. preferredWidth 2400 at speed 100 gives 12 s
            // to travel from 2400 to -2400, and a 300-wide text counts as 1000 (5 s).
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
