/*
 * Shows the recent tail of the logger's history in a text box and lets typed lines be echoed into
 * it. OnShow copies the history, clears the output and appends the last 30 entries through
 * OutputLine, which trims older lines so the text stays bounded.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CyroZa;
using JALNEDOR;

namespace View
{
    /// <summary>
    /// 类别：Log显示界面
    /// </summary>
    public class UILog : UIBase
    {
        public Button mBtnClose;
        public Text mOutput;
        public InputField mInput;

        /// <summary>
        /// Reused buffer for the history snapshot; it is cleared before each fill.
        /// </summary>
        private List<string> mLogCopy = new List<string>();

        private void Start()
        {
            BindButton(mBtnClose, OnBtnClose);
        }

        public override void OnInitUI()
        {
            
        }

        public override void OnShow(params object[] args)
        {
            mLogCopy.Clear();
            Singleton<U3dLogger>.Instance.GetLogHistory(mLogCopy);
            LogHelper.InfoFormat("UI Log : Show. Log his Count {0}.", mLogCopy.Count);

            ClearOutput();
            // Only the newest 30 entries are shown: with 50 entries output starts at index 20, and
            // with 10 it starts at 0.
            int _iBegin = mLogCopy.Count - 30;
            if (_iBegin < 0)
            {
                _iBegin = 0;
            }
            for (int i = _iBegin; i < mLogCopy.Count; ++i)
            {
                OutputLine(mLogCopy[i]);
            }
        }

        public override void OnHide()
        {
        }

        public override void OnClose()
        {

        }


        public void HandleInputEnter()
        {
            // The typed text only goes into the output box; nothing here sends it elsewhere.
            OutputLine(mInput.text);
            mInput.text = string.Empty;
        }

        public void ClearOutput()
        {
            mOutput.text = string.Empty;
        }

        public void OutputLine(string line)
        {
            string sText = mOutput.text;
            int iNewLineCount = 0;
            // Counts newlines from the end; when the 36th is found, everything before it is
            // dropped, so the box holds only the newest few dozen lines.
            for (int i = sText.Length - 1; i >= 0; i--)
            {
                if (sText[i] == '\n')
                {
                    iNewLineCount++;
                    if (iNewLineCount > 35)
                    {
                        sText = sText.Substring(i, sText.Length - i);
                        break;
                    }
                }
            }

            // Each line is prefixed with a newline, so output built from an empty box begins with
            // a blank line.
            sText = sText + "\n" + line;
            mOutput.text = sText;
        }

        public void OnBtnClose(GameObject go)
        {
            SingletonView<UIMgr>.Instance.CloseUI<UILog>(bUseAnim: true);
        }
    }
}
