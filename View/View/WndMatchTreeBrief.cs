/*
 * One row in the tournament list. Set reads row 0 of the "match_tree" table plus the SignupCount
 * variable, fills the title, status, count and time texts, and keeps the tree id. A click opens
 * the node-group window and fills it with this tree's data from ClientLogicCore's match dictionary
 * and this row's title.
 */
using CyroZa;
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR;


namespace View
{
    public class WndMatchTreeBrief : MonoBehaviour
    {
        Text mTextTitle;
        Text mTextStatus;
        Text mTextCount;
        Text mTextTime;

        /// <summary>
        /// Id read in Set and used on click to find the tree's data.
        /// </summary>
        ulong mTreeId;

        void Start()
        {
        }

        /// <summary>
        /// Finds the text children and sets the click handler; Set calls it first. Assigning
        /// onClick replaces any earlier handler instead of adding another one.
        /// </summary>
        void Clear()
        {
            mTextTitle = transform.Find("TextTitle").gameObject.GetComponent<Text>();
            mTextStatus = transform.Find("BgTextStatus/TextStatus").gameObject.GetComponent<Text>();
            mTextCount = transform.Find("BgTextCount/TextCount").gameObject.GetComponent<Text>();
            mTextTime = transform.Find("TextTime").gameObject.GetComponent<Text>();

            EventTriggerListener.Get(gameObject).onClick = OnClick_Me;
         }

        void OnClick_Me(GameObject go)
        {
            // Opens the group list only if UIMgr already has it; if Get returns null, nothing
            // is filled in.
            UIBase _UiMatchNodeGroupList = SingletonView<UIMgr>.Instance.Get<WndMatchNodeGroupList>();
            if (null != _UiMatchNodeGroupList)
            {
                SingletonView<UIMgr>.Instance.ShowUI<WndMatchNodeGroupList>();
            }

            // If the tree id is not in the dictionary, the window is still shown but is not
            // refilled.
            var _dicDB = LogicSingleton<PWClientLogic.ClientLogicCore>.Inst.mMatchDataDic;

            if (null != _UiMatchNodeGroupList && _dicDB.ContainsKey(mTreeId))
            {
                var _dv = _dicDB[mTreeId];

                WndMatchNodeGroupList _WndMatchNodeGroupList = _UiMatchNodeGroupList.GetComponent<WndMatchNodeGroupList>();
                _WndMatchNodeGroupList.Set(mTextTitle.text, _dv);
            }
        }

        public void Set(DataVessel dv)
        {
            Clear();

            int idx = 0;

            // Only row 0 is read, so each DataVessel is treated as holding one tree.
            mTreeId = dv.TableFieldGetULong("match_tree", idx, "MatchTreeId");
            int _type = dv.TableFieldGetInt("match_tree", idx, "MatchType");
            int _num = dv.TableFieldGetInt("match_tree", idx, "MatchNum");
            // The stored integer is cast to EMatchTreeState; a value with no matching member shows
            // as its number.
            EMatchTreeState _state = (EMatchTreeState)dv.TableFieldGetInt("match_tree", idx, "MatchTreeState");
            string _signupTime = dv.TableFieldGetStr("match_tree", idx, "SignupTime");
            string _openTime = dv.TableFieldGetStr("match_tree", idx, "OpenTime");

            int _signupCount = dv.VarGetInt("SignupCount", 0);

            // Type 2 with number 8 gives "Tournament 2 - 8".
            mTextTitle.text = string.Format("Tournament {0} - {1}", _type, _num);
            mTextStatus.text = _state.ToString();
            mTextCount.text = _signupCount.ToString();
            mTextTime.text = _openTime;
        }
    }
}
