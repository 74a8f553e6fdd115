/*
 * Forwards Unity's 2D trigger-enter events to a callback assigned by other code, logging the
 * entering collider's parent name first.
 */
namespace View
{
    using UnityEngine;
    using CyroZa;

    public class GOCmpColliderListener : MonoBehaviour
    {
        public delegate void TriggerEnter2DCallback(Collider2D collision);
        public TriggerEnter2DCallback mTriggerEnter;

        void OnTriggerEnter2D(Collider2D collision)
        {
            LogHelper.InfoFormat("On trigger enter 2d : '{0}'.", collision.transform.parent.gameObject.name);
            if (null != mTriggerEnter)
            {
                mTriggerEnter(collision);
            }
        }
    }
}
