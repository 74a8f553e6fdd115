/*
 * Fills the end-of-game result window. Reset finds its children by path under this object and
 * wires the OK button's click handler. It fires the Animator trigger "Reset", clears both winner
 * labels, and writes both nicknames and the signed cup change. It then labels the winner, or the
 * VS text for a draw, and moves "LightRoot" to that block. All of Reset runs inside one try, so a
 * missing child is logged and the rest of the setup is skipped. PlayAnim fires the trigger "Play".
 */
using UnityEngine;
using UnityEngine.UI;
using ElnoNia;
using CyroZa;

namespace View
{
    public class WndGameResult : MonoBehaviour
    {
        MultiTextMgr mOpponentWinner = null;
        Text mOpponentNick = null;
        MultiTextMgr mMyWinner = null;
        Text mMyNick = null;
        Text mCupChange = null;
        MultiTextMgr mTextVS = null;
        Button mBtnOk = null;

        void Start()
        {
        }

        public void Reset(EGameBoardDir winner_dir, string oppo_nick, string my_nick, int my_cup_change,
            EventTriggerListener.VoidDelegate handle_on_btn_ok)
        {
            try
            {
                mBtnOk = transform.Find("BtnOk").GetComponent<Button>();
                
                EventTriggerListener.Get(mBtnOk.gameObject).onClick = handle_on_btn_ok;

                Animator anim_cmp = this.GetComponent<Animator>();
                if (null != anim_cmp)
                {
                    anim_cmp.SetTrigger("Reset");
                }

                Transform opponent_root = transform.Find("TitleOpponent");
                mOpponentWinner = opponent_root.Find("TextWinner").GetComponent<MultiTextMgr>();
                // Clearing both labels stops a "Winner" label from a previous round from
                // persisting when this object is reused.
                mOpponentWinner.SetText(string.Empty);
                mOpponentNick = opponent_root.Find("Text").GetComponent<Text>();
                mOpponentNick.text = oppo_nick;

                Transform my_root = transform.Find("TitleMy");
                mMyWinner = my_root.Find("TextWinner").GetComponent<MultiTextMgr>();
                mMyWinner.SetText(string.Empty);
                mMyNick = my_root.Find("Text").GetComponent<Text>();
                mMyNick.text = my_nick;

                this.mCupChange = my_root.Find("CupCount/Text").GetComponent<Text>();
                // Zero and gains get a plus sign: 12 becomes "+12", 0 becomes "+0", and -5 becomes
                // "-5".
                if (my_cup_change >= 0)
                {
                    this.mCupChange.text = string.Format("+{0}", my_cup_change);
                }
                else
                {
                    this.mCupChange.text = string.Format("{0}",my_cup_change);
                }

                Transform TextVS = transform.Find("TextVS");
                mTextVS = TextVS.GetComponent<MultiTextMgr>();

                RectTransform lightRoot = null;
                // Top is the opponent and Bottom is the local player. Any other value is
                // treated as a draw.
                if (winner_dir == EGameBoardDir.Top)
                {
                    mOpponentWinner.SetTextByKey("Winner");
                    lightRoot = opponent_root as RectTransform;
                }
                else if (winner_dir == EGameBoardDir.Bottom)
                {
                    mMyWinner.SetTextByKey("Winner");
                    lightRoot = my_root as RectTransform;
                }
                else
                {
                    mTextVS.SetTextByKey("DrawGame");
                    lightRoot = TextVS as RectTransform;
                }

                RectTransform light_root_rt = transform.Find("LightRoot") as RectTransform;
                // LightRoot and the three candidate blocks are all direct children of this
                // transform. Copying anchoredPosition therefore places the light over the chosen
                // block.
                light_root_rt.anchoredPosition = lightRoot.anchoredPosition;
            }
            catch (System.Exception exp)
            {
                LogHelper.Error(exp.ToString());
            }
        }

        public void PlayAnim()
        {
            Animator anim_cmp = this.GetComponent<Animator>();
            if (null != anim_cmp)
            {
                anim_cmp.SetTrigger("Play");
            }
        }
    }
}
