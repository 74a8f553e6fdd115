/*
 * Implements IObjView with no behaviour: every setter and lifecycle method does nothing, IsVisible
 * always reports true, and GetTransform and GetGameObject return null, so callers must handle
 * null.
 */
using UnityEngine;
using CyroZa;
using ElnoNia;
using IntMath;

namespace View
{ 
    public class ViewBlockModel : IObjView
    {
        GOCmpModelFacade mCmpModelFacade = null;

        public bool IsVisible()
        {
            return true;
        }

        public void SetVisible(bool visible)
        {
        }

        public void InitView(LogicObj logic_obj)
        {
        }

        public void DeInitView()
        {
        }

        public void Refresh()
        {
        }

        public void SetDirection(UnityEngine.Vector3 dir)
        {
        } 
        public void SetPosition(Vector3 pos)
        {
        }

        public Transform GetTransform()
        {
            return null;
        }

        public GameObject GetGameObject()
        {
            return null;
        }

        public void OnLogicEvent(int event_id, params object[] args)
        {
        }
    }
}
