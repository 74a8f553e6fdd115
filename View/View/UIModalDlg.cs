/*
 * Modal dialog with a single OK button. A caller sets the message key and an optional callback
 * through SetUIModalDlg; OK runs the callback once, clears it and closes the dialog through UIMgr.
 * OnShow moves the dialog to the end of the UI canvas's children so it draws above the other
 * panels.
 */
using LitJson;
using System;
using UnityEngine;
using UnityEngine.UI;
using ElnoNia;
using CyroZa;

namespace View
{
    /// <summary>
    /// 需要强制用户选择牵制界面
    /// </summary>
    public class UIModalDlg : UIBase
    {
        Button mBtnOk;
        Action mOnBtnOk;

        private void Start()
        {
            try
            {
                mBtnOk = this.transform.Find("BtnOk").GetComponent<Button>();
                this.BindButton(mBtnOk, OnClick_BtnOk);
            }
            catch (Exception ex)
            {
                LogHelper.ErrorFormat("Exp " + ex.ToString());
            }
        }
        public override void OnInitUI()
		{
		}

		public override void OnShow(params System.Object[] args)
		{
            int _ChildCount = Launcher.Inst.mUICanvasTsf.childCount;
            // An index equal to childCount is past the last slot, so Unity places the dialog as
            // the last sibling.
            base.transform.SetSiblingIndex(_ChildCount);
        }


		public override void OnHide()
		{
            
		}

		public override void OnClose()
		{
            
		}


        void OnClick_BtnOk(GameObject go)
        {
            if (null != mOnBtnOk)
            {
                mOnBtnOk();
                // Clearing the callback keeps a later OK from running it again unless
                // SetUIModalDlg stores a new one.
                mOnBtnOk = null;
            }
            SingletonView<UIMgr>.Instance.CloseUI<UIModalDlg>(bUseAnim: true);
        }

        public void SetUIModalDlg(string text_key, Action on_btn)
        {
            // Throws if there is no "Text" child; a missing MultiTextMgr makes the next call fail.
            MultiTextMgr _Text = transform.Find("Text").GetComponent<MultiTextMgr>();
            _Text.SetTextByKey(text_key);
            mOnBtnOk = on_btn;
        }

        public static void CloseUIModalDlg()
        {
            SingletonView<UIMgr>.Instance.CloseUI<UIModalDlg>(bUseAnim: true);
        }
    }
}
