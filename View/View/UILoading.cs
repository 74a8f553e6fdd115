/*
 * Shows loading progress as a scrollbar fill plus a percentage label. OnInitUI takes both controls
 * from uiCommonBind, SetProgressPercent updates them, and reaching 100 percent makes the panel
 * close itself through UIMgr.
 */
using JALNEDOR;
using LitJson;
using UnityEngine;
using UnityEngine.UI;


namespace View
{
    /// <summary>
    /// 类别：加载指示界面
    /// </summary>
    public class UILoading : UIBase  
    {
        private Text textPercent;
        private Scrollbar loadScrollBar;

        public override void OnInitUI()
        {
            // Without a bind object both fields stay null, and SetProgressPercent then skips them.
            if (null == uiCommonBind)
            {
                return;  
            }

            textPercent = uiCommonBind.Get<Text>("textPercent");
            loadScrollBar = uiCommonBind.Get<Scrollbar>("loadScrollBar");
        }

        public override void OnShow(params object[] args)
        {

        }

        public override void OnHide()
        {

        }

        public override void OnClose()
        {
            textPercent = null;
            loadScrollBar = null;
        }

        public void SetProgressPercent(int nPercent = 0)
        {
            // Input is clamped to 0..100, so -5 shows 0% and 150 shows 100% and closes the panel.
            if (nPercent < 0)
            {
                nPercent = 0;
            }
            if (nPercent > 100)
            {
                nPercent = 100;
            }
            // For example, 45 sets the scrollbar size to 0.45.
            float fPercent = nPercent/100f;

            if (null != loadScrollBar)
            {
                loadScrollBar.size = fPercent;
            }

            if (null != textPercent)
            {
                textPercent.text = UtilTools.StringBuilder(nPercent, "%");
            }

            if (nPercent >= 100)
            {
                SingletonView<UIMgr>.Instance.CloseUI<UILoading>(bUseAnim: true);
            }
        }
    }
}
