/*
 * Screen shown while searching for an opponent. Start finds the "BtnCancel" child and binds it so
 * that a click asks ClientLogicCore to cancel quick matching.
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
    /// 搜索对手界面，可取消匹配
    /// </summary>
    public class UISearchOppo : UIBase
    {
        /// <summary>
        /// Identifier string for this panel's UI configuration.
        /// </summary>
        public const string UICfgId = "UISearchOppo";
        Button mBtnCancelMatch;

        private void Start()
        {
            try
            {
                mBtnCancelMatch = this.transform.Find("BtnCancel").GetComponent<Button>();
                this.BindButton(mBtnCancelMatch, OnClick_mBtnCancelMatch);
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
		}


		public override void OnHide()
		{
            
		}

		public override void OnClose()
		{
            
		}

        void OnClick_mBtnCancelMatch(GameObject go)
        {
            // Only sends the cancel request; this panel does not close itself here.
            LogicSingleton<PWClientLogic.ClientLogicCore>.Inst.ReqCancelQuickMatch();
        }
    }
}
