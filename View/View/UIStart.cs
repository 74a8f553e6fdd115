/*
 * Start-screen panel whose lifecycle overrides and Start do nothing, so it adds no behaviour
 * beyond UIBase.
 */
using CyroZa;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace View
{
	/// <summary>
	/// 进入游戏点击开始登陆界面
	/// </summary>
	public class UIStart : UIBase
	{
        Button mBtnLogin;

        private void Start()
        {
            try
            {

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
	}
}
