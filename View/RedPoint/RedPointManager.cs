/*
 * Builds a tree of red-point nodes, drives it and links it to on-screen markers. Init loads the
 * RedPointDataList asset, creates one node per entry by reflection, links parents to children by
 * flag, and subscribes to UIMgr's panel open and close events. Those events keep rpInsMap, which
 * maps each flag to the GameObject of a RedPointAgent in an open panel, up to date. Action, called
 * per frame, runs Transfer, Update and Action on every node every 30th frame, and each node then
 * finds its marker through GetRPredObj. Init must run before Action, or there are no nodes to
 * drive.
 */
using UnityEngine;
using System.Collections.Generic;
using View;
using System;
using ElnoNia;
using PWClientLogic;
using CyroZa;
using JALNEDOR;
namespace RedPoint
{
    /// <summary>
    /// Marks a GameObject inside a panel as the visible red point for the node whose flag equals
    /// uniqueFlag.
    /// </summary>
    public class RedPointAgent : MonoBehaviour
    {
        [SerializeField]
        public PanelKind panelKind;
        [SerializeField]
        public RedPointKind rpKind;
        [SerializeField]
        public int nIndex;
        [SerializeField]
        public string[] children;

        /// <summary>
        /// Agents left at the empty default all register under the same empty key, which
        /// GetRPredObj never returns.
        /// </summary>
        public string uniqueFlag = string.Empty;
    }

    public class RedPointManager : Singleton<RedPointManager>
    {
        /// <summary>
        /// Resource path passed to ResourceManager.Load for the node list.
        /// </summary>
        private readonly string RP_DATA_PATH = "ClientConfigs/RPData/RPDataList";
        private Dictionary<string, RedPointNode> rpNodeMap = new Dictionary<string, RedPointNode>();
        /// <summary>
        /// Child flags per node, filled and emptied within LoadData.
        /// </summary>
        private Dictionary<string, string[]> rpNodeRelationMap = new Dictionary<string, string[]>();
        private Dictionary<string, GameObject> rpInsMap = new Dictionary<string, GameObject>();

        public RedPointManager()
        {
        }

        public void Init()
        {
            Debug.Log("RedPoint Init");

            LoadData();

            // UnInit removes exactly these two handlers.
            UIMgr.OnPanelOpen.AppendCalls(AddRPredObj);
            UIMgr.OnPanelClose.AppendCalls(DelRPredObj);
        }

        public void UnInit()
        {
            Debug.Log("RedPoint UnInit");

            UIMgr.OnPanelOpen.RemoveCalls(AddRPredObj);
            UIMgr.OnPanelClose.RemoveCalls(DelRPredObj);
        }

        /// <summary>
        /// Returns false, leaving the existing maps untouched, when the asset is missing, of
        /// another type, or has no entries.
        /// </summary>
        private bool LoadData()
        {
            UnityEngine.Object loadedObj = Singleton<ResourceManager>.Instance.Load(RP_DATA_PATH);

            RedPointDataList dataList = loadedObj as RedPointDataList;
            if (null == dataList)
            {
                return false;
            }

            List<RedPointData> datas = dataList.RPDataList;
            if (null == datas || datas.Count <= 0)
            {
                return false;
            }

            rpNodeMap.Clear();
            rpNodeRelationMap.Clear();
            for (int i = 0; i < datas.Count; ++i)
            {
                RedPointData data = datas[i];
                if (null == data)
                    continue;

                // Type.GetType without an assembly name searches the calling assembly and
                // mscorlib, so rpKind must name a class in namespace RedPoint here, e.g.
                // ZhuanPanRPNode; unknown names are logged and skipped.
                Type ot = Type.GetType("RedPoint." + data.rpKind);
                if (null == ot)
                {
                    Debug.LogErrorFormat("Load RedPoint Data is error, class Name : {0}", data.rpKind);
                    continue;
                }

                // If the type does not derive from RedPointNode, the as cast yields null and Init
                // throws, which is logged; the null node is still stored, and every later loop
                // skips it.
                RedPointNode node = Activator.CreateInstance(ot) as RedPointNode;

                try
                {
                    node.Init(data.uniqueFlag);
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Red point node {0} init error, e : {1}", data.rpKind, e);
                }

                // Dictionary.Add throws ArgumentException on a duplicate uniqueFlag; nothing here
                // catches it, so it ends the load.
                rpNodeMap.Add(data.uniqueFlag, node);
                rpNodeRelationMap.Add(data.uniqueFlag, data.children);
            }

            //建立关系
            if (rpNodeMap.Count > 0)
            {
                // Links are made only after every node exists, so a child may be listed before or
                // after its parent; child flags with no node are ignored.
                foreach (KeyValuePair<string, RedPointNode> kvp in rpNodeMap)
                {
                    RedPointNode rp = kvp.Value;
                    if (null == rp)
                    {
                        continue;
                    }

                    string[] childArray = null;
                    if (rpNodeRelationMap.TryGetValue(rp.UniqueFlag, out childArray))
                    {
                        for (int i = 0; i < childArray.Length; ++i)
                        {
                            string childFlag = childArray[i];
                            RedPointNode child = null;
                            if (rpNodeMap.TryGetValue(childFlag, out child))
                            {
                                AddChildNode(rp, child);
                            }
                        }
                    }
                }
            }
            rpNodeRelationMap.Clear();
            return true;
        }

        public void Action()
        {
            if (null == rpNodeMap)
                return;

            if (rpNodeMap.Count == 0)
                return;

            // Runs only on every 30th frame, e.g. twice a second at 60 frames per second. Nodes
            // are visited in dictionary order, so a parent's Update may read a child's ShowRed
            // from the previous pass.
            if (Time.frameCount % 30 == 0)
            {
                foreach (KeyValuePair<string, RedPointNode> kvp in rpNodeMap)
                {
                    if (null != kvp.Value)
                    {
                        kvp.Value.Transfer();

                        kvp.Value.Update();

                        kvp.Value.Action();
                    }
                }
            }
        }

        public void AddChildNode(RedPointNode parent, RedPointNode child)
        {
            if (parent == null || child == null)
                return;
            parent.AddChild(child);
        }

        public void DelChildNode(RedPointNode parent, RedPointNode child)
        {
            if (parent == null || child == null)
                return;
            parent.DelChild(child);
        }

        private void AddRPredObj(params object[] args)
        {
            if (null == args)
                return;

            // args[0] must be the panel name string, which UIMgr.Instance.Get resolves to the
            // panel.
            string uiName = (string)args[0];
            UIBase ui = UIMgr.Instance.Get(uiName);
            if (null == ui)
            {
                return;
            }

            GameObject uiObj = ui.gameObject;
            if (null == rpInsMap)
            {
                rpInsMap = new Dictionary<string, GameObject>();
            }

            // Passing true includes agents on inactive objects, so markers that Action has hidden
            // are still registered. A flag already in the map is overwritten by the agent from the
            // most recently opened panel.
            RedPointAgent[] agents = uiObj.GetComponentsInChildren<RedPointAgent>(true);
            if (null != agents && agents.Length > 0)
            {
                for (int i = 0; i < agents.Length; ++i)
                {
                    RedPointAgent agent = agents[i];
                    if (null == agent)
                        continue;

                    if (rpInsMap.ContainsKey(agent.uniqueFlag))
                    {
                        rpInsMap[agent.uniqueFlag] = agent.gameObject;
                    }
                    else
                    {
                        rpInsMap.Add(agent.uniqueFlag, agent.gameObject);
                    }
                }
            }
        }

        private void DelRPredObj(params object[] args)
        {
            if (null == args || null == rpInsMap)
                return;

            string uiName = (string)args[0];
            UIBase ui = UIMgr.Instance.Get(uiName);
            if (null == ui)
            {
                return;
            }

            GameObject uiObj = ui.gameObject;
            RedPointAgent[] agents = uiObj.GetComponentsInChildren<RedPointAgent>(true);
            if (null != agents && agents.Length > 0)
            {
                for (int i = 0; i < agents.Length; ++i)
                {
                    RedPointAgent agent = agents[i];
                    if (null == agent)
                        continue;

                    // Removal is by flag only, so closing a panel also removes an entry that
                    // another open panel registered under the same flag.
                    rpInsMap.Remove(agent.uniqueFlag);
                }
            }
        }

        public GameObject GetRPredObj(string uniqueFlag)
        {
            // Returns null for an empty flag, or for a flag with no agent in any open panel.
            if (string.IsNullOrEmpty(uniqueFlag) || null == rpInsMap)
                return null;

            GameObject rpObj = null;
            rpInsMap.TryGetValue(uniqueFlag, out rpObj);

            return rpObj;
        }
    }
}
