/*
 * Plays interface sounds for its GameObject: the start sound each time it is enabled, a
 * rate-limited click sound through an EventTriggerListener click handler, and a trigger sound on
 * request. When mPrintLog is set, it also logs on enable, start and disable.
 */
using System;
using UnityEngine;
using CyroZa;
using ElnoNia;

namespace View
{
    public class GOCmpOperationSound : MonoBehaviour
    {
        public AudioClip mStartSound;
        public AudioClip mClickSound;
        public AudioClip mTriggerSound;
        
        public bool mPrintLog;
        public double mClickSoundMinIntervalSec = 1.1;

        #region private

        /// <summary>
        /// MinValue makes the first click always pass the interval check.
        /// </summary>
        private DateTime mLastClickTime = DateTime.MinValue;
        #endregion private

        #region life cycle

        // Use this for initialization
        void OnEnable()
        {
            if (mPrintLog)
            {
                LogHelper.InfoFormat("Op Sound - enable : '{0}', start sound '{1}'.  P  P  P  P  P  P  P  P  P  P  P  P  P  P  P  P", gameObject.name, null != mStartSound ? mStartSound.name : "null");

            }

            if (null != mStartSound)
            {
                SingletonView<SoundManager>.Instance.Play(mStartSound);
            }
        }
        
        // Use this for initialization
        void Start () {
		    if (mPrintLog)
		    {
		        LogHelper.InfoFormat("Op Sound - Start : '{0}', start sound '{1}'.  P  P  P  P  P  P  P  P  P  P  P  P  P  P  P  P  P", gameObject.name, null != mStartSound ? mStartSound.name : "null");
		    }

            // 不是通过 Button 组件进行的绑定
            if (null != mClickSound)
            {
                // Start runs once per object, so the handler is added only once; a click sound
                // assigned after Start has no listener.
                EventTriggerListener.Get(gameObject).onClick += OnClick;
            }
        }
	
        void OnDisable()
        {
            if (mPrintLog)
            {
                LogHelper.InfoFormat("Op Sound - disable : '{0}', start sound '{1}'.  P  P  P  P  P  P  P  P  P  P  P  P  P  P  P  P", gameObject.name, null != mStartSound ? mStartSound.name : "null");
            }
        }

        private void OnClick(GameObject go)
        {
            if (null != mClickSound)
            {
                DateTime now_time = DateTime.UtcNow;
                // The interval is measured on the UTC wall clock, so Time.timeScale has no effect.
                // Example with 1.1 s: of clicks at 0, 0.8 and 1.2 s, the ones at 0 and 1.2 play,
                // because an ignored click does not reset the timer.
                if ((now_time - mLastClickTime).TotalSeconds < mClickSoundMinIntervalSec)
                {
                    return;
                }

                mLastClickTime = now_time;
                SingletonView<SoundManager>.Instance.Play(mClickSound);
            }
        }


        public void PlayTriggerSound()
        {
            if (null != mTriggerSound)
            {
                SingletonView<SoundManager>.Instance.Play(mTriggerSound);
            }
        }


        #endregion life cycle
    }
}
