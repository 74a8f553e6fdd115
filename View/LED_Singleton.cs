/*
 * A lazy singleton base for the LED controllers. Instance returns the cached component, otherwise
 * searches the scene, and otherwise creates a hidden, unsaved GameObject carrying T. Awake keeps
 * the object across scene loads and registers the first instance.
 */
using UnityEngine;

public class LED_Singleton<T> : MonoBehaviour where T : Component
{
    private static T _instance;
    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (T)FindObjectOfType(typeof(T));
                if (_instance == null)
                {
                    GameObject obj = new GameObject();
                    obj.hideFlags = HideFlags.HideAndDontSave;
                    _instance = (T)obj.AddComponent(typeof(T));
                }
            }
            return _instance;
        }
    }

    public virtual void Awake()
    {
        DontDestroyOnLoad(gameObject);
        if (_instance == null)
        {
            _instance = this as T;
        }
    }
}
