/*
 * A view that does nothing: it reports itself visible, returns null for its transform and
 * GameObject, and ignores initialization, positioning, refresh and event calls.
 */
using UnityEngine;

namespace View
{
    public class ViewDummy : ElnoNia.IObjView
    {

        public ViewDummy()
        {

        }

        public bool IsVisible()
        {
            return true;
        }



        public void SetVisible(bool visible)
        {

        }
        public void InitView(ElnoNia.LogicObj lo)
        {
            try
            {

            }
            catch (System.Exception ex)
            {

            }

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
        /// <summary>
        /// Returns null, as does GetGameObject, so code reading this view's transform must check
        /// for null.
        /// </summary>
        public Transform GetTransform()
        {
            return null;
        }

        public GameObject GetGameObject()
        { 
            return null;
        }
        public void OnLogicEvent(int event_id,params object[] args)
        {
        }

        public void SetPosByGrid()
        {

        }
    }
}
