/*
 * Lays out a row of bottom-bar buttons. The selected button is wider, has a larger raised icon,
 * and holds a shared decoration object. Init stores the callback, loads the decoration, takes over
 * the buttons in mBtnList and focuses the middle one. A click finds the clicked button's index and
 * goes through ChangeSelFocus, which reports a change to the callback and recomputes every
 * button's size and position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR;

namespace View
{
    /// <summary>
    /// 封装底部按钮条，按钮分左中右排列，是否做成工程组件？应该不是
    /// </summary>
    public class LobbyBottomBar : MonoBehaviour
    {
        #region Const
        public const int BtnCount = 5;
        private const string NameBtnOnBar = "BtnOnBar";
        private const string NameBtnOnBarDecorate = "BtnOnBarDecorate";
        #endregion //~Const

        private const string BtnOnBarGoName = "BtnOnBar";

        public delegate void OnSel(EBottonButton btn_index);
        private OnSel mOnSel = null;

        private RectTransform mDecorate = null;
        public List<RectTransform> mBtnList = new List<RectTransform>();

        /// <summary>
        /// Starts at 2, the middle of five buttons, so with five buttons the first ChangeSelFocus
        /// call from Init does not invoke the callback.
        /// </summary>
        private int mSelIndex = 2;

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// mBtnList must be filled before this call. Any exception, including a failed decoration
        /// load, is caught and ignored, and the steps after it are skipped.
        /// </summary>
        public void Init(OnSel on_sel)
        {
            mOnSel = on_sel;

            try
            {
                RectTransform rt = this.transform as RectTransform;

                //加载装饰物
                if (null == mDecorate)
                {
                    var res = Singleton<ResourceManager>.Instance.Load(NameBtnOnBarDecorate, rootPath: "Prefab/UIPart/");
                    // The decoration is created once and reused; it moves under whichever button
                    // is selected.
                    mDecorate = (Instantiate(res) as GameObject).transform as RectTransform;
                }

                if (mBtnList.Count == 0)
                {
                    CyroZa.LogHelper.ErrorFormat("Exp3839209 Invalid btn list count.");
                }

                //实例所有按钮
                for (int i = 0; i < mBtnList.Count; ++i)
                {
                    RectTransform btn_rt = mBtnList[i];
                    btn_rt.parent = this.transform;
                    btn_rt.localScale = Vector3.one;
                    btn_rt.position = Vector3.zero;

                    var tmp_button = btn_rt.GetComponent<Button>();
                    if (null != tmp_button)
                    {
                        // The handler is assigned, not added, so calling Init again does not stack
                        // handlers.
                        EventTriggerListener.Get(tmp_button.gameObject).onClick = OnClick_BtnOnBar;
                    }
                }

                int max = mBtnList.Count;
                // Integer division picks the middle: both 5 and 4 buttons give index 2.
                int sel_index = max / 2;
                ChangeSelFocus(sel_index);
            }
            catch (Exception)
            {
            }
        }

        private void OnClick_BtnOnBar(GameObject go)
        {
            // A GameObject that is not in mBtnList leaves index at -1, which ChangeSelFocus
            // rejects with an error log.
            int index = -1;
            for (int i = 0; i < mBtnList.Count; ++i)
            {
                if (go == mBtnList[i].gameObject)
                {
                    index = i;
                    break;
                }
            }

            this.ChangeSelFocus(index);
        }

        public void ChangeSelFocus(int index)
        {
            if (index < 0 || index >= mBtnList.Count)
            {
                CyroZa.LogHelper.ErrorFormat("Exp38900325 Invalid index {0}.", index);
                return;
            }

            CyroZa.LogHelper.InfoFormat("Lobby Bottom Bar : Change sel focus , index {0}.", index);

            RectTransform sel_rt = mBtnList[index];
            RectTransform container_rt = this.transform as RectTransform;
            int lastSelIndex = this.mSelIndex;
            this.mSelIndex = index;

            // The callback runs only when the index changes, and before the layout pass. Selecting
            // the same button again still redoes the layout and fires the animation triggers.
            if (lastSelIndex != this.mSelIndex && null != mOnSel)
            {
                mOnSel((EBottonButton)index);
            }

            string key_val = string.Empty;
            // 装饰物特殊处理
            if (null != mDecorate)
            {
                {
                    // The decoration's text uses the selected button's GOCmpTextHolder key, or an
                    // empty key if the button has no holder.
                    var targetTextHolder = sel_rt.GetComponent<GOCmpTextHolder>();
                    if (null != targetTextHolder)
                    {
                        key_val = targetTextHolder.TextKey;
                    }

                    var decorate_mtm = mDecorate.GetComponent<MultiTextMgr>();
                    if (null != decorate_mtm)
                    {
                        decorate_mtm.SetTextByKey(key_val);
                    }
                }
            }

            // 计算位置
            int max = mBtnList.Count;
            float w_con = container_rt.rect.width;
            float h_con = container_rt.rect.height;
            // Normal buttons get width w and the selected one gets 1.6w, so (max-1)·w + 1.6w =
            // (max+0.6)·w fills the container width exactly. With width 1000 and 5 buttons, w ≈
            // 178.6 and the selected width ≈ 285.7.
            float w = w_con / (max + 1.6f - 1f);
            float h = h_con * 0.9f;
            // Buttons are placed left to right by their centres, starting from -w_con/2. With the
            // numbers above, button 0 is centred at -500 + 89.3 = -410.7, and startX then moves on
            // by its width.
            float startX = -w_con * 0.5f;
            for (int i = 0; i < mBtnList.Count; ++i)
            {
                var btn_rt = mBtnList[i];
                var icon_rt = btn_rt.Find("Icon") as RectTransform;
                Vector3 scale = Vector3.one;
                Vector3 pos = Vector3.zero;
                float curr_w = w;
                if (mSelIndex == i)
                {
                    curr_w = w * 1.6f;

                    if (null != mDecorate)
                    {
                        mDecorate.parent = btn_rt as Transform;
                        mDecorate.localScale = Vector3.one;
                        mDecorate.anchoredPosition3D = Vector3.zero;

                        var animator = mDecorate.GetComponent<Animator>();
                        if (null != animator)
                        {
                            animator.SetTrigger("TriggerFocusChange");
                        }
                    }

                    scale = new Vector3(1.15f, 1.15f, 1f);
                    // The selected icon is scaled by 1.15 and raised by 15% of the button height;
                    // every other icon goes back to unit scale with no offset.
                    pos = new Vector3(0f, h * 0.15f, 0f);
                }

                if (null != icon_rt)
                {
                    //围绕它们的轴心绽放
                    icon_rt.localScale = scale;
                    icon_rt.anchoredPosition3D = pos;
                }

                btn_rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, curr_w);
                btn_rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, h);

                Vector3 btnOldPos = (Vector3)btn_rt.anchoredPosition;
                float x = startX + curr_w * 0.5f;
                btn_rt.anchoredPosition3D = new Vector3(x, 0, 0);
                startX += curr_w;

                //触发点击动效
                if (mSelIndex == i)
                {
                    var animator = btn_rt.GetComponent<Animator>();
                    if (null != animator)
                    {
                        animator.SetTrigger("TriggerOnClick");
                    }
                }
            }
        }
    }
}
