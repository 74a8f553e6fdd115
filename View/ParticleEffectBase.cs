/*
 * Tracks the time elapsed since Start by adding deltaTime each frame. Each TimeEvents entry is
 * reported once through m_timeEvent when the elapsed time passes its timepoint. m_onFinish is
 * called once when the elapsed time passes a positive Duration. Nothing in this class clears an
 * event's triggered flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ParticleEffectBase : MonoBehaviour
{
    [Serializable]
    public class PaticalEffectTimeEvent
    {
        public string eventname;
        public float timepoint;
        protected bool triggered;

        public bool beTriggered()
        {
            return triggered;
        }

        public void setTriggered(bool val)
        {
            triggered = val;
        }
    }

    /// <summary>
    /// Any value of 0 or below, not only a negative one, means m_onFinish is never called.
    /// </summary>
    public float Duration; //每次特效播放持续时间, 负值表示永远持续

    protected float m_startTime;
    protected float m_elapseTime;
    protected bool m_bFinished;

    /// <summary>
    /// Entries are checked in list order every frame. A null list simply skips event handling.
    /// </summary>
    public List<PaticalEffectTimeEvent> TimeEvents;
    public onTimeEvent m_timeEvent;

    public delegate void onTimeEvent(string eventName);
    public delegate void onFinishiEffect();
    public onFinishiEffect m_onFinish;

    // Use this for initialization
    void Start()
    {
        m_startTime = Time.time;
        m_elapseTime = 0;
    }

    // Update is called once per frame
    void Update()
    {
        m_elapseTime += Time.deltaTime;

        //trigger events of time point.
        if (TimeEvents != null)
        {
            int count = TimeEvents.Count;
            PaticalEffectTimeEvent evt = null;
            for (int i = 0; i < count; i++)
            {
                evt = TimeEvents[i];
                // The comparison is strict, so an event at timepoint 0 fires on the first Update
                // with a positive deltaTime. Several overdue events all fire within the same
                // frame.
                if (!evt.beTriggered() && m_elapseTime > evt.timepoint)
                {
                    // The flag is set even when no callback is attached, so the event is consumed
                    // without any notification.
                    evt.setTriggered(true);
                    if (m_timeEvent != null)
                    {
                        m_timeEvent(evt.eventname);
                    }
                }
            }
        }

        // m_bFinished keeps m_onFinish to a single call even though the elapsed time keeps
        // growing.
        if (Duration > 0 && m_elapseTime > Duration && !m_bFinished)
        {
            m_bFinished = true;
            if (m_onFinish != null)
            {
                m_onFinish();
            }
        }
    }
}
