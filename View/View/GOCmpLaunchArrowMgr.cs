/*
 * Lays out a vertical column of pooled arrow images between two points and animates a bright spot
 * running along them. RefreshLaunchArrow returns the old arrows to BlockGOPool, pops new ones,
 * stacks them along the local y axis and builds a bright-to-dark color gradient. Update then moves
 * the head index every AnimIntervalSec, and RefreshArrowColor repaints every arrow starting from
 * that head. Clear, which Dispose also calls, hands all arrows back to the pool.
 */
#pragma warning restore CA1416
using CyroZa;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace View
{
    public class GOCmpLaunchArrowMgr : MonoBehaviour, IDisposable
    {
        #region 常量

        public const float AnimIntervalSec = 0.13f;
        public const float DefaultArrowMoveSpeed = 650.0f;

        private const float UnitH = 70.0f;
        #endregion 常量

        #region field

        public List<RectTransform> mArrowList = new List<RectTransform>();
        private Vector2 mStartPos;
        private Vector2 mEndPos;

        private float mMoveSpeed;

        public float mStartYOffset;
        public float mUnitYOffset;

        public int mCurHeadIndex;
        /// <summary>
        /// Gradient with one entry per arrow; index 0 is LightCorlor.
        /// </summary>
        public Color[] mColorArray = new Color[1];
        public float mAnimCDSec;

        public static Color LightCorlor = new Color(1.0f, 0.2f, 0.2f);
        public static Color DarkColor = new Color(0.15f, 0.0f, 0.0f);

        #endregion

        #region life cycle

        public void Dispose()
        {
            Clear();
        }

        void OnEnable() { }

        void OnDisable() { }

        void Start() { }

        // Update is called once per frame
        void Update()
        {
            if (mArrowList.Count == 0) return;

            mAnimCDSec -= Time.deltaTime;
            if (mAnimCDSec <= 0.0f)
            {
                mAnimCDSec = AnimIntervalSec;
                // Wraps past the last arrow back to 0, so the highlight loops along the column.
                mCurHeadIndex = (mCurHeadIndex + 1) % mArrowList.Count;

                RefreshArrowColor(mCurHeadIndex);
            }
        }


        [ContextMenu("Test")]
        public void Test()
        {
            var rt = GetComponent<RectTransform>();
            var end = new Vector2(rt.anchoredPosition.x, rt.anchoredPosition.y + 350);
            RefreshLaunchArrow(rt.anchoredPosition, end, DefaultArrowMoveSpeed);
        }
        #endregion life cycle

        #region 公开

        public void Clear()
        {
            for (int i = 0; i < mArrowList.Count; i++)
            {
                BlockGOPool.PushGO(EPoolType.LaunchArrow, mArrowList[i].gameObject);
            }
            mArrowList.Clear();
        }

        /// <summary>
        /// Example: start y 0 and end y 350 give dis 350 and num 5; with dir (0,1), the arrows sit
        /// at y 78, 148, 218, 288 and 358. Only dir.y is used, so a slanted line packs the arrows
        /// closer together while x stays 0.
        /// </summary>
        public void RefreshLaunchArrow(Vector2 start_pos, Vector2 end_pos, float move_speed = DefaultArrowMoveSpeed)
        {
            Clear();

            mStartPos = start_pos;
            mEndPos = end_pos;
            mMoveSpeed = move_speed;

            var start_y_offset = 78.0f;
            
            var dis = System.Math.Abs(start_pos.y - end_pos.y);
            var num = (int)(dis / UnitH);
            // At least one arrow is made, so the gradient and head index 0 stay valid.
            if (num < 1) num = 1;

            
            var dir = (end_pos - start_pos);
            dir.Normalize();
            mUnitYOffset = dir.y * UnitH;
            mStartYOffset = dir.y * start_y_offset;
            for (int i = 0; i < num; i++)
            {
                var go = BlockGOPool.PopGO(EPoolType.LaunchArrow);
                var rt = go.GetComponent<RectTransform>();
                rt.transform.SetParent(this.transform);
                rt.transform.localScale = Vector3.one;
                rt.anchoredPosition = new Vector2(0, mStartYOffset + i * mUnitYOffset);
                mArrowList.Add(rt);
            }
            
            mColorArray = new Color[num];
            
            // Step per arrow. With num 5, the last color is LightCorlor plus four fifths of the
            // way to DarkColor, never DarkColor itself.
            Color d = (DarkColor - LightCorlor) / num;
            for (int i = 0; i < num; ++i)
            {
                mColorArray[i] = LightCorlor + i * d;
            }

            mCurHeadIndex = 0;
            mAnimCDSec = AnimIntervalSec;
            
            RefreshArrowColor(mCurHeadIndex);
        }
        
        
        /// <summary>
        /// Gives the head arrow color 0 and walks backwards through the list, assigning darker
        /// colors. Example: with 5 arrows and head 2, arrows 2, 1, 0, 4 and 3 get colors 0 to 4.
        /// </summary>
        private void RefreshArrowColor(int head_index, bool print = true)
        {
            int ct = mArrowList.Count;
            if (head_index < 0 || head_index >= ct) return;

            for (int i = 0; i < ct; i++)
            {
                int list_index = (head_index- i + ct) % ct;
                int color_list_index = (i) % ct;
                var c = mColorArray[color_list_index];
                var rt = mArrowList[list_index];
                var rrt = rt.transform as RectTransform;
                var image = rt.GetComponent<Image>();
                image.color = c;
            }
        }

        #endregion 公开
    }
}
