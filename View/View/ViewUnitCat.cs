/*
 * Placeholder view for a cat unit. Every IObjView member is empty or returns a constant, so it
 * creates nothing and ignores every event.
 */
using System;
using UnityEngine;
using CyroZa;
using PWClientLogic;
using ElnoNia;

namespace View
{
    public class ViewUnitCat : IObjView
    {
        public ViewUnitCat()
        { }

        #region 实现IObjView接口

        public bool IsVisible() => true;
        public void SetVisible(bool visible) { }

        /// <summary>
        /// The try block is empty, so nothing is created and nothing can be caught.
        /// </summary>
        public void InitView(LogicObj lo)
        {
            try
            {
            }
            catch(Exception)
            {
            }
        }

        public void DeInitView()
        {
        }

        public void Refresh() { }

        public void SetDirection(Vector3 dir)
        { }

        public void SetPosition(Vector3 pos)
        { }

        /// <summary>
        /// No GameObject exists for this view, so callers asking for a transform or object get
        /// null.
        /// </summary>
        public Transform GetTransform() { return null; }
        public GameObject GetGameObject() { return null; }

        public void OnLogicEvent(int event_id, params object[] args)
        { }
        #endregion
        #region 谜之接口

        public void SetPosByGrid()
        {

        }
        #endregion
    }
}
