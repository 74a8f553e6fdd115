using UnityEngine;

namespace View
{
    /// <summary>
    /// A component that lives once: the first GetInstance puts it on a new object named after the
    /// type, which stays across scene loads.
    /// </summary>
    public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T sInstance;

        public static T GetInstance()
        {
            if (null == sInstance)
            {
                var go = new GameObject(typeof(T).Name);
                Object.DontDestroyOnLoad(go);
                sInstance = go.AddComponent<T>();
            }
            return sInstance;
        }
    }
}
