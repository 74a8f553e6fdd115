/*
 * On click, plays a short scale pulse and, if mBubbleTextKey is set, asks UIMgr to show a bubble
 * tip above this element. A countdown drives the pulse in Update. A new pulse cannot start until
 * the current countdown reaches zero.
 */
using UnityEngine;
using CyroZa;

namespace View
{

    public class UICommonAnim : MonoBehaviour
    {
        public const float ZoomAnimIntervalSec = 0.3f;
        public const float ZoomAnimIntervalSecHalf = ZoomAnimIntervalSec/2.0f;
        public const float TopIncScale = 0.2f;
        float mZoomAnimCDSec = 0;

        public string mBubbleTextKey = string.Empty;

        void Start()
        {
        }

        void Update()
        {
            if (mZoomAnimCDSec <= 0)
            {
                return;
            }

            mZoomAnimCDSec -= Time.deltaTime;
            // The countdown is clamped at zero, so the last frame sets the scale to exactly 1 and
            // later Updates return early.
            if (mZoomAnimCDSec < 0)
            {
                mZoomAnimCDSec = 0;
            }

            float incV_fc = (ZoomAnimIntervalSecHalf);
            float newScale = 1f;
            // The scale forms a triangle that peaks at the midpoint. Countdown 0.3 gives 1.0, 0.15
            // gives 1.2, and 0.075 gives 1.1.
            if (mZoomAnimCDSec <= incV_fc)
            {
                newScale = 1f + TopIncScale * mZoomAnimCDSec / incV_fc;
            }
            else
            {
                newScale = 1f + TopIncScale * (ZoomAnimIntervalSec-mZoomAnimCDSec) / incV_fc;
            }

            this.transform.localScale = new Vector3(newScale, newScale, newScale);
        }

        public void OnClick()
        {
            this.StartZoomAnim();
            this.ShowBubbleTip();
        }

        public void StartZoomAnim()
        {
            if (mZoomAnimCDSec > 0)
            {
                return;
            }

            mZoomAnimCDSec = ZoomAnimIntervalSec;
        }

        public void ShowBubbleTip()
        {
            if (mBubbleTextKey.Length > 0)
            {
                RectTransform cRectTsf = this.transform as RectTransform;
                SingletonView<UIMgr>.Instance.ShowBubbleTip(EBubbleTipDir.Up, cRectTsf, Vector3.zero, mBubbleTextKey);
            }
        }
    }

}
