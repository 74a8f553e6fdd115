/*
 * Fits a bubble-tip background to its text. SetText finds the children "Rect" and "TextHasShadow"
 * under this object, sets the text through the MultiTextMgr on "TextHasShadow", and forces the
 * ContentSizeFitter on its "Text" child to lay out at once. It then resizes "Rect" to the text
 * size plus padding on each side. The two child lookups are kept once found and retried on later
 * calls while they are still null. Start registers an empty press handler through
 * EventTriggerListener.
 */
using UnityEngine;
using UnityEngine.UI;
using CyroZa;

namespace View
{
    public class BubbleTipCtrl : MonoBehaviour
    {
        public const string RectPath = "Rect";
        public const string TextPath = "TextHasShadow";

        RectTransform mTsfRect = null;
        RectTransform mTsfTextMgr = null;
        RectTransform mTsfText = null;
        Text mCmpText = null;

        /// <summary>
        /// Padding added on every side. A 100x40 text gives a 132x72 background.
        /// </summary>
        const float expand_dis = 16f;

        void OnEnable()
        {
        }

        void OnDisable()
        {
        }

        void Start()
        {
            EventTriggerListener.Get(gameObject).onDown = OnDownImp;
        }

        void Update()
        {
        }

        /// <summary>
        /// Filled in the Inspector and applied through the TestSet context menu entry, which lets
        /// the sizing be tried in the editor.
        /// </summary>
        public string mTestSetString = string.Empty;   //用于在编辑器中模拟设置文字

        [ContextMenu("TestSet")]
        public void TestSet()
        {
            SetText(mTestSetString);
        }

        void OnDownImp(GameObject obj)
        {
        }

        public void SetText(string text_key)
        {
            if (null == mTsfRect)
            {
                mTsfRect = transform.Find(RectPath) as RectTransform;
            }

            if (null == mTsfTextMgr)
            {
                mTsfTextMgr = transform.Find(TextPath) as RectTransform;
            }

            if (null != mTsfTextMgr)
            {
                MultiTextMgr cMin = mTsfTextMgr.GetComponent<MultiTextMgr>();
                if (null != cMin)
                {
                    cMin.SetTextByKey(text_key);
                }

                // Unlike the other two transforms, this one is looked up again on every call.
                mTsfText = mTsfTextMgr.Find("Text") as RectTransform;
                ContentSizeFitter cCsF = mTsfText.GetComponent<ContentSizeFitter>();

                if (null != cCsF)
                {
                    // The layout is forced here so that rect.size already holds the new text's
                    // size when it is read below, rather than the size from the previous layout
                    // pass.
                    cCsF.SetLayoutHorizontal();
                    cCsF.SetLayoutVertical();
                }

                if (null != mTsfRect && null != mTsfText)
                {
                    var text_size = mTsfText.rect.size;
                    // SetSizeWithCurrentAnchors changes sizeDelta relative to the existing
                    // anchors, so the background grows about its pivot.
                    mTsfRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, text_size.x + expand_dis * 2);
                    mTsfRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, text_size.y + expand_dis * 2);

                    LogHelper.InfoFormat("After adjust rect bg : text size {0}. rect size {1}.", text_size, mTsfRect.rect.size);
                }
            }
        }
    }

}
