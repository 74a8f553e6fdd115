/*
 * Serializable pairing of a tab button with the panel it controls, set in the Inspector and
 * exposed read-only.
 */
using System;
using UnityEngine;
namespace View
{
    [Serializable]
    public class TabControlEntry
    {
        [SerializeField]
        private GameObject panel;
        [SerializeField]
        private UnityEngine.UI.Button tab;

        public GameObject Panel { get { return this.panel; } }
        public UnityEngine.UI.Button Tab { get { return this.tab; } }
    }
}
