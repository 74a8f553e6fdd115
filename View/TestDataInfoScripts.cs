/*
 * A component that mirrors player statistics into public fields. It subscribes to the static
 * UpdateMsgData delegate in Start and unsubscribes in OnDestroy. Each notification copies the
 * message's text list and, when a battle board is passed, the difficulty and an income summary.
 */
using UnityEngine;
using ElnoNia;

public class TestDataInfoScripts : MonoBehaviour {

    /// <summary>
    /// Static, so every instance shares this one delegate and each subscribes its own callback.
    /// </summary>
    public static UserDelegate UpdateMsgData = new UserDelegate();

    public long ExpandBullet;
    public string Dif=string.Empty;
    public string LocalIncomePt=string.Empty;
    /// <summary>
    /// Has 32 slots. Text entries beyond that count are dropped.
    /// </summary>
    public string[] Text = { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                               string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, 
                               string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                               string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                               string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                               string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                               string.Empty, string.Empty};
    void Start()
    {
        UpdateMsgData.AppendCalls(UpdateMsgDtaCallBack);
    }

    void OnDestroy()
    {
        // Removing the callback here stops the shared delegate from calling into a destroyed
        // component.
        UpdateMsgData.RemoveCalls(UpdateMsgDtaCallBack);
    }

    void UpdateMsgDtaCallBack(params object[] args)
    {
        if (args == null)
            return;

        // args[0] is expected to be the statistics message, and args[1] an optional battle board.
        NotifyPlayerStatisticMessage smg = args[0] as NotifyPlayerStatisticMessage;
        for (int i = 0; i < smg.TextList.Count; ++i)
        {
            if (i >= Text.Length)
                break;
            Text[i] = smg.TextList[i];
        }

        CmpGameBoardAirBattle boardBattle = args[1] as CmpGameBoardAirBattle;
        if (boardBattle != null)
        {
            Dif = boardBattle.difficulty.ToString();

            long taolTp = boardBattle.goldIP + boardBattle.couponIP;

            // Gold 10 and coupon 5 give "g 10 + c 5 = 15.", with the sum taken as a long.
            LocalIncomePt = string.Format("g {0} + c {1} = {2}.", boardBattle.goldIP, boardBattle.couponIP, taolTp);

            ExpandBullet = 0;
        }
    }
}
