/*
 * Window listing all known tournaments. OnShow copies the values of ClientLogicCore's match
 * dictionary into a list and passes it to Set, which destroys the previous rows, locates the close
 * button and content node, and instantiates a MatchTreeBrief prefab for each DataVessel under the
 * content.
 */
using CyroZa;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR;

namespace View
{
    public class WndMatchTreeList : UIBase
    {
        Button mBtnClose;
        RectTransform mContent;

        List<RectTransform> mList = new List<RectTransform>();

        public override void OnInitUI()
        {
        }

        public override void OnShow(params System.Object[] args)
        {
            // Row order follows the dictionary's enumeration order; nothing here sorts it.
            var _lstDv = new List<DataVessel>(LogicSingleton<PWClientLogic.ClientLogicCore>.Inst.mMatchDataDic.Values);

            Set(_lstDv);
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
            SingletonView<UIMgr>.Instance.CloseUI<WndMatchTreeList>(bUseAnim: true);
        }

        public void ClearList()
        {
            for (int i = 0; i < mList.Count; i++)
            {
                GameObject.Destroy(mList[i].gameObject);
            }

            mList.Clear();

            // The controls are looked up and the close button bound here, so Set must run
            // ClearList before using mContent.
            mBtnClose = this.transform.Find("BtnClose").gameObject.GetComponent<Button>();
            BindButton(mBtnClose, OnClick_BtnClose);

            mContent = this.transform.Find("WndScrollRect/ViewPort/Content") as RectTransform;
        }

        public void Set(List<DataVessel> bean_list)
        {
            ClearList();

            for (int i = 0; i < bean_list.Count; i++)
            {
                DataVessel dv = bean_list[i];

                // Row 0's tree id names the clone, so id 42 gives "TreeBrief-42".
                ulong _tree_id = dv.TableFieldGetULong("match_tree", 0, "MatchTreeId");

                GameObject _prefab = Singleton<ResourceManager>.Instance.LoadPrefab("Match/MatchTreeBrief", "Prefab/");
                GameObject _clone = GameObject.Instantiate(_prefab);
                _clone.name = string.Format("TreeBrief-{0}", _tree_id);
                RectTransform _rectTsf = _clone.transform as RectTransform;

                mList.Add(_rectTsf);

                // After reparenting, rotation, position and scale are reset so the row sits at its
                // anchor with unit scale.
                _rectTsf.parent = mContent;
                _rectTsf.localRotation = Quaternion.identity;
                _rectTsf.anchoredPosition3D = Vector3.zero;
                _rectTsf.localScale = Vector3.one;

                WndMatchTreeBrief _info = _clone.GetComponent<WndMatchTreeBrief>();
                // A clone without the component stays unfilled.
                if (null != _info)
                {
                    _info.Set(dv);
                }
            }
        }
    }
}
