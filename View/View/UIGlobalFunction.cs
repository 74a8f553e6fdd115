/*
 * Declares an empty MonoBehaviour component with no behaviour of its own.
 */
using CyroZa;
using UnityEngine;


namespace View
{
    public class UIGlobalFunction : MonoBehaviour
    {
        public UIGlobalFunction()
        {

        }
    }
}
