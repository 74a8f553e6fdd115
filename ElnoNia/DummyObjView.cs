/*
 * A view that does nothing: it reports itself visible, ignores every setter and lifecycle call,
 * and returns null for its Transform and GameObject. LogicObj hands out one shared instance when
 * an object has no real view, and IsObjViewValid treats any instance of this type as no view.
 */
using UnityEngine;

namespace ElnoNia
{
    public class DummyObjView : IObjView
    {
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

        public void SetDirection(Vector3 dir)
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
