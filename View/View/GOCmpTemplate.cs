/*
 * A MonoBehaviour whose Dispose and lifecycle hooks all have empty bodies, so adding it to a
 * GameObject does nothing.
 */
using System;
using UnityEngine;

namespace View
{
    public class GOCmpTemplate : MonoBehaviour,IDisposable
    {
        #region life cycle

        public void Dispose()
        {
            
        }

        void Awake() { }

        void OnEnable() { }

        void OnDisable() { }

        void Start () { }
		
		void Update () { }

        #endregion life cycle
    }
}
