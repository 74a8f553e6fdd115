/*
 * Builds one pairing in a match bracket. Set first calls Clear, which locates the "c0", "c1" and
 * "f" anchors and destroys the clones from the previous call. It then instantiates a player-brief
 * prefab for each given row of the "match_node" table and fills it from that row, and finally adds
 * one more clone under "f" that is reset rather than filled.
 */
using System.Collections.Generic;
using CyroZa;
using UnityEngine;
using ElnoNia;
using PWClientLogic;
using JALNEDOR;


namespace View
{
    public class WndMatchNodeGroup : MonoBehaviour
    {
        RectTransform mC0;
        RectTransform mC1;
        RectTransform mF;

        /// <summary>
        /// Child clones created by the last Set; Clear destroys them.
        /// </summary>
        List<RectTransform> mChildList = new List<RectTransform>();
        /// <summary>
        /// The clone under "f"; Clear destroys it and sets it to null.
        /// </summary>
        RectTransform mFather;

        void Start()
        {

        }

        public void Clear()
        {
            // The anchors are looked up on every Clear, so Set works whether or not Start has run.
            mC0 = transform.Find("c0") as RectTransform;
            mC1 = transform.Find("c1") as RectTransform;
            mF = transform.Find("f") as RectTransform;

            for (int i = 0; i < mChildList.Count; i++)
            {
                GameObject.Destroy(mChildList[i].gameObject);
            }
            mChildList.Clear();

            if (null != mFather)
            {
                GameObject.Destroy(mFather.gameObject);
                mFather = null;
            }
        }

        public void Set(DataVessel node_dv, List<int> ri_list)
        {
            Clear();

            GameObject _prefab = Singleton<ResourceManager>.Instance.LoadPrefab("Match/PlayerBriefInMatch", "Prefab/");
            string _suffix = "f";
            
            for (int i = 0; i < ri_list.Count; i++)
            {
                int ri = ri_list[i];

                ulong _match_node_id = node_dv.TableFieldGetULong("match_node", ri, "MatchNodeId");
                GameObject _clone = GameObject.Instantiate(_prefab);
                _clone.name = string.Format("Node-{0}", _match_node_id);
                RectTransform _rectTsf = _clone.transform as RectTransform;
                // Only the first two rows get a parent, under c0 and c1; rows past index 1 are
                // created with no parent set here.
                if (0 == i)
                {
                    _rectTsf.parent = mC0;
                }
                else if (1 == i)
                {
                    _rectTsf.parent = mC1;
                }
                _rectTsf.localRotation = Quaternion.identity;
                _rectTsf.anchoredPosition3D = Vector3.zero;
                _rectTsf.localScale = Vector3.one;

                mChildList.Add(_rectTsf);

                WndPlayerBriefInMatch _wpbim = _clone.GetComponent<WndPlayerBriefInMatch>();
                _wpbim.Set(node_dv, ri);

                // The name for the "f" clone collects the node ids: ids 7 and 9 give "f_7_9", and
                // an empty list leaves just "f".
                _suffix = _suffix + "_" + _match_node_id;
           }

            GameObject _clone2 = GameObject.Instantiate(_prefab);
            _clone2.name = _suffix;
            RectTransform _f = _clone2.transform as RectTransform;
            _f.parent = mF;
            _f.localRotation = Quaternion.identity;
            _f.anchoredPosition3D = Vector3.zero;
            _f.localScale = Vector3.one;

            mFather = _f;

            WndPlayerBriefInMatch _wpbim2 = _clone2.GetComponent<WndPlayerBriefInMatch>();
            // This clone is cleared, not given row data.
            _wpbim2.Clear();
        }
    }    
}
