/*
 * A panel that can only be closed. OnInitUI finds the close button through the bind component and
 * wires it, with a shake animation, to a handler that calls UIMgr.CloseUI for this panel type.
 */
using UnityEngine;
using UnityEngine.UI;
using View;

public class BattleHelpPanel : UIBase
{
    Button btnColoe;

    public override void OnInitUI()
    {
        // Without a bind component the button is never looked up or bound.
        if(null==uiCommonBind)
            return;

        btnColoe = uiCommonBind.Get<Button>("btnColoe");

        BindButton(btnColoe, OnClick_Close, ButtonAniType.shake);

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

    private void OnClick_Close(GameObject go)
    {
        SingletonView<UIMgr>.Instance.CloseUI<BattleHelpPanel>(true);
    }

}
