/*
 * One node of the red-point tree, holding whether it should show red and its child nodes. Evaluate
 * only marks the node, and the next Transfer runs OnEvaluate once, so subclasses compute their
 * state there. Update replaces ShowRed with the OR of the children whenever a child list exists.
 * Action finds the marker registered under the node's flag and sets its active state to ShowRed.
 * Subclasses hook in through the protected virtual methods.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using PWClientLogic;
using ElnoNia;

namespace RedPoint
{
    public class RedPointNode
    {
        string uniqueFlag;
        GameObject redObj;
        bool red = false;
        bool bTransfer = false;

        List<RedPointNode> children = null;

        public RedPointNode() { }

        public string UniqueFlag { get { return uniqueFlag; } set { uniqueFlag = value; } }

        public bool ShowRed { get { return red; } set { red = value; } }

        public void Init(string uniqueFlag)
        {
            this.uniqueFlag = uniqueFlag;
            SetListeners();
            OnInit();
            // Evaluate comes last, so the first Transfer after Init runs OnEvaluate.
            Evaluate();
        }

        public void UnInit()
        {
            redObj = null;
            if (null != children)
            {
                for (int i = 0; i < children.Count; ++i)
                {
                    RedPointNode node = children[i];
                    if (null != node)
                    {
                        // Children are uninitialised recursively before the list is dropped.
                        node.UnInit();
                    }
                }
                children.Clear();
            }
            children = null;

            UnsetListeners();
            OnUnInit();
        }

        public void Transfer()
        {
            if (!bTransfer)
                return;
            bTransfer = false;

            OnEvaluate();
        }

        public void AddChild(RedPointNode node)
        {
            if (null == node)
                return;

            if (null == children)
            {
                children = new List<RedPointNode>();
            }

            // Duplicates are ignored, so each child is counted once.
            if (!children.Contains(node))
            {
                children.Add(node);
            }
        }

        public void DelChild(RedPointNode node)
        {
            if (null == node || null == children)
                return;

            if (children.Contains(node))
            {
                children.Remove(node);
            }
        }

        public void Update()
        {
            // Nodes without a child list keep the ShowRed set by OnEvaluate. Once AddChild has
            // created the list, ShowRed is always overwritten: an emptied list gives false, and
            // the loop stops at the first red child.
            if (null == children)
                return;

            bool parmRed = false;
            for (int i = 0; i < children.Count; ++i)
            {
                if (null == children[i])
                    continue;

                parmRed |= children[i].ShowRed;

                if (parmRed)
                    break;
            }
            ShowRed = parmRed;
        }

        public void Action()
        {
            redObj = RedPointManager.Instance.GetRPredObj(uniqueFlag);

            if (null == redObj)
                return;
            // activeInHierarchy is compared rather than activeSelf, so while an ancestor is
            // inactive and ShowRed is true, SetActive(true) is called on every pass. OnAction runs
            // only when a marker is found.
            if (redObj.activeInHierarchy != ShowRed)
                redObj.SetActive(ShowRed);

            OnAction();
        }

        public List<RedPointNode> GetChildren()
        {
            return children;
        }

        protected virtual void OnInit()
        {
            return;
        }

        protected virtual void OnUnInit()
        {
            return;
        }

        public virtual void OnConfirm()
        {
        }

        public virtual void Evaluate()
        {
            bTransfer = true;
        }

        protected virtual void OnEvaluate()
        {
            return;
        }

        protected virtual void SetListeners()
        {
        }

        protected virtual void UnsetListeners()
        {
        }

        protected virtual void OnAction()
        {
            return;
        }
    }
}
