/*
 * Scrolls queued text messages right to left across a UI Text, one at a time, and switches a
 * background Animator between its "dissolve" and "forithm" bools depending on whether a message is
 * scrolling. AddMessage enqueues a message and starts the Scrolling coroutine only when one isn't
 * already running. The coroutine then drains the queue and clears isScrolling once the queue is
 * empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class BattlePanelLEDController : LED_Singleton<BattlePanelLEDController>
{
    [SerializeField] private Text m_TxtMsg;
    [SerializeField] private Animator amr_TxtBg;

    private Queue<string> m_MsgQueue;
    public bool isScrolling = false;
    public float duration = 10f;
    public float speed = 100f;

    void Start()
    {
        Init();
    }

    void Update()
    {
        // Each frame copies isScrolling into the two Animator bools as opposites.
        if (isScrolling)
        {
            amr_TxtBg.SetBool("dissolve", true);
            amr_TxtBg.SetBool("forithm", false);
        }
        else
        {
            amr_TxtBg.SetBool("dissolve", false);
            amr_TxtBg.SetBool("forithm", true);
        }
    }

    public void Init()
    {
        m_MsgQueue = new Queue<string>();
    }

    public void AddMessage(string msg, int NotifyType)
    {
        GameDefine.SetActiveSafe(amr_TxtBg.gameObject, true);
        // Reactivating rebuilds the queue and resets isScrolling, because deactivating the object
        // stops any running coroutine and would leave the flag stuck.
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            Init();
            isScrolling = false;
        }

        m_MsgQueue.Enqueue(msg);

        if (isScrolling)
            return;

        isScrolling = true;
        StartCoroutine(Scrolling());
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
            // The text travels from x = txtWidth to -txtWidth, but its time is based on half the
            // width; e.g. a 1400-wide message at speed 100 moves 2800 units in 7 s, and anything
            // narrower is treated as 1000 wide (5 s).
            float distance = txtWidth / 2;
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
