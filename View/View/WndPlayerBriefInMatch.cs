/*
 * Shows one player's medal count and nickname in a match list. It reads row "row" of the
 * "match_node" table from a DataVessel.
 */
using UnityEngine;
using UnityEngine.UI;
using CyroZa;

namespace View
{
    public class WndPlayerBriefInMatch : MonoBehaviour
    {
        Text mCupCount = null;
        Text mTextNick = null;
        Image mResultMedal = null;

        void Start()
        {

        }

        public void Clear()
        {
            mCupCount = transform.Find("CupCount/Text").GetComponent<Text>();
            mTextNick = transform.Find("TextNick").GetComponent<Text>();
            mResultMedal = transform.Find("ResultMedal").GetComponent<Image>();
        }

        public void Set(DataVessel node_dv, int row)
        {
            // Despite its name, Clear only looks up the child Text and Image components again. Set
            // calls it first so those references exist before writing.
            this.Clear();

            int medal = node_dv.TableFieldGetInt("match_node", row, "Medal");
            string nick = node_dv.TableFieldGetStr("match_node", row, "Nick");

            mCupCount.text = medal.ToString();
            mTextNick.text = nick;
        }
    }
}
