/*
 * Collects a name, a phone number typed twice and the inputDress field. The panel closes itself
 * only when ValidationInputInfo accepts them; otherwise each failed check shows a warning tip by
 * text key.
 */
using UnityEngine;
using UnityEngine.UI;

using View;

using PWClientLogic;
using CyroZa;

public class ZhuanPanPanelTipsPanel : UIBase
{
    public const string UIPanelScript = "ZhuanPanPanelTipsPanel";

    private Button btnOK;
    private InputField inputName;
    private InputField inputPhone1;
    private InputField inputPhone2;
    private InputField inputDress;

    public override void OnInitUI()
    {
        if (null == uiCommonBind)
        {
            return;
        }

        btnOK = uiCommonBind.Get<Button>("btnOK");
        inputName = uiCommonBind.Get<InputField>("inputName");
        inputPhone1 = uiCommonBind.Get<InputField>("inputPhone1");
        inputPhone2 = uiCommonBind.Get<InputField>("inputPhone2");
        inputDress = uiCommonBind.Get<InputField>("inputDress");

        BindButton(btnOK, ButtonOkClick);
    }

    public override void OnShow(params object[] args)
    {

    }

    public override void OnHide()
    {

    }

    public override void OnClose()
    {

    }

    private void ButtonOkClick(GameObject go)
    {
        bool bFinsh = ValidationInputInfo();
        if (bFinsh)
        {
            UIMgr.Instance.CloseUI<ZhuanPanPanelTipsPanel>();
        }
    }

    /// <summary>
    /// The checks run in order and stop at the first failure: an empty name, either phone entry not
    /// exactly 11 characters, the two entries differing, and finally an empty inputDress. Example:
    /// two 11-character entries that differ fail only the third check.
    /// </summary>
    private bool ValidationInputInfo()
    {
        if (string.IsNullOrEmpty(inputName.text))
        {
            PopTipInfo("ZhuanPanPanelTipsPanel_01");
            return false;
        }
        // Length is checked before equality, so two matching 10-character entries get the length
        // tip, not the mismatch tip.
        if (inputPhone1.text.Length != 11 || inputPhone2.text.Length != 11)
        {
            PopTipInfo("ZhuanPanPanelTipsPanel_02");
            return false;
        }
        if (!inputPhone1.text.Equals(inputPhone2.text))
        {
            PopTipInfo("ZhuanPanPanelTipsPanel_03");
            return false;
        }
        if (string.IsNullOrEmpty(inputDress.text))
        {
            PopTipInfo("ZhuanPanPanelTipsPanel_04");
            return false;
        }
        return true;
    }

    private void PopTipInfo(string strKey)
    {
        TipsManagerPanel.ShowWarningTipText(strKey);
    }
}
