// Stand-in for the Unity engine (UnityEngine.Events): UnityEvent with runtime listeners
// (AddListener, RemoveAllListeners, Invoke).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        /// <summary>
        /// Runtime listeners only; unlike Unity, no persistent listeners set in the Inspector are
        /// kept or invoked.
        /// </summary>
        [NonSerialized] List<UnityAction> m_Listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { if (call != null) (m_Listeners ??= new List<UnityAction>()).Add(call); }
        public void RemoveAllListeners() => m_Listeners?.Clear();
        public void Invoke()
        {
            if (m_Listeners == null) return;
            foreach (UnityAction a in m_Listeners.ToArray()) a();
        }
    }
}
