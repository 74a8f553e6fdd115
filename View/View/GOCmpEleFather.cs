/*
 * MonoBehaviour whose OnEnable, OnDisable and Start callbacks are empty.
 */
namespace View
{
    using UnityEngine;
    using CyroZa;

    public class GOCmpEleFather : MonoBehaviour
    {
        void OnEnable()
        {

        }

        void OnDisable()
        {

        }

        // Use this for initialization
        void Start()
        {

        }
    }
}
