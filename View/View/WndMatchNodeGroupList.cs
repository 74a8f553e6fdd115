/*
 * Window listing the bracket groups of one tournament. Set clears old groups and locates the
 * controls through ClearList, then keeps the "match_node" rows whose NodeDepth equals the maximum
 * MatchUtil returns. It pairs those rows in order, instantiates a NodeGroupInMatch prefab for each
 * pair under the scroll content and passes the row indices to WndMatchNodeGroup.Set. The close
 * button clears the list and closes the window through UIMgr.
 */
using CyroZa;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElnoNia;
using PWClientLogic;
using JALNEDOR;

namespace View
{
    public class WndMatchNodeGroupList : UIBase
    {
        Text mTextTitle;
        Button mBtnClose;

        Button mBtnSignup;
        Button BtnCancelSignup;

        RectTransform mContent;

        List<RectTransform> mGroupList = new List<RectTransform>();
        /// <summary>
        /// Scratch list of the row indices chosen; it is cleared before each fill.
        /// </summary>
        List<int> mTempRowIndexList = new List<int>();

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

        private void Start()
        {
            
        }
        void OnClick_BtnClose(GameObject go)
        {
            ClearList();
            SingletonView<UIMgr>.Instance.CloseUI<WndMatchNodeGroupList>(bUseAnim: true);
        }

        /// <summary>
        /// Besides destroying the old groups, this locates the title, the buttons and the content
        /// node and binds the close button, so Set relies on it running first.
        /// </summary>
        public void ClearList()
        {
            for (int i = 0; i < mGroupList.Count; i++)
            {
                GameObject.Destroy(mGroupList[i].gameObject);
            }
            mGroupList.Clear();

            mTextTitle = this.transform.Find("TextTitle").GetComponent<Text>();
            mBtnClose = this.transform.Find("BtnClose").GetComponent<Button>();
            BindButton(mBtnClose, OnClick_BtnClose);

            mBtnSignup = this.transform.Find("BtnSignup").GetComponent<Button>();
            BtnCancelSignup = this.transform.Find("BtnCancelSignup").GetComponent<Button>();

            mContent = this.transform.Find("WndScrollRect/ViewPort/Content") as RectTransform;
        }

        public void Set(string tnmt_title, DataVessel dv)
        {
            ClearList();

            mTextTitle.text = tnmt_title;

            // Rows are kept only when their depth equals this value: depths 0,1,2,2,2 with a
            // maximum of 2 select rows 2, 3 and 4.
            int _max_value = MatchUtil.GetMaxValue(dv, "match_node", "NodeDepth");
            int _row_count = dv.TableGetRowCount("match_node");

            // With no rows the title is still set, and the list stays empty after clearing.
            if (0 == _row_count)
            {
                return;
            }

            GameObject _prefab = Singleton<ResourceManager>.Instance.LoadPrefab("Match/NodeGroupInMatch", "Prefab/");

            mTempRowIndexList.Clear();

            for (int i = 0; i < _row_count; i++)
            {
                int _node_depth = dv.TableFieldGetInt("match_node", i, "NodeDepth");
                if (_node_depth == _max_value)
                {
                    mTempRowIndexList.Add(i);
                }
            }

            // Reads index i+1 as well when present, so an odd count of deepest nodes leaves the
            // last group with a single node.
            for (int i = 0; i < mTempRowIndexList.Count; i+=2)
            {
                string _node_id_array = string.Empty;

                List<int> _tempList = new List<int>();

                // Five selected rows make the groups (0,1), (2,3) and (4).
                for (int j = 0; j < 2 && i + j < mTempRowIndexList.Count; j++)
                {
                    int _ri = mTempRowIndexList[i + j];
                    ulong _node_id = dv.TableFieldGetULong("match_node", _ri, "MatchNodeId");
                    _tempList.Add(_ri);

                    // The group's name is built from the ids of the nodes it holds.
                    _node_id_array = UtilTools.StringBuilder(_node_id_array, _node_id, "_");
                }


                GameObject _clone = GameObject.Instantiate(_prefab);
                if (null != _clone)
                {
                    _clone.name = UtilTools.StringBuilder("group_", _node_id_array);

                    RectTransform _rectTsf = _clone.transform as RectTransform;

                    mGroupList.Add(_rectTsf);


                    _rectTsf.parent = mContent;
                    _rectTsf.localRotation = Quaternion.identity;
                    _rectTsf.anchoredPosition3D = Vector3.zero;
                    _rectTsf.localScale = Vector3.one;

                    mGroupList.Add(_rectTsf);

                    WndMatchNodeGroup _wp = _clone.GetComponent<WndMatchNodeGroup>();
                    // Row indices into "match_node" are passed, not node ids; the group reads the
                    // ids itself.
                    _wp.Set(dv, _tempList);
                }
            }
        }
    }
}
