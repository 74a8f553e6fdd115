using UnityEngine;

/// <summary>
/// Sits on a panel (or an item of one) and hands out its widgets by key: the key is the name of an
/// object anywhere under it, found depth first; Get&lt;GameObject&gt; gives the object, any other type
/// its component of that type.
/// </summary>
public class UICommonBind : MonoBehaviour
{
    public T Get<T>(string key) where T : Object
    {
        Transform t = FindUnder(transform, key);
        if (null == t)
        {
            // Not there: Find by path (a prefab the stand-in makes up answers with a new child).
            t = transform.Find(key);
        }
        if (null == t)
        {
            return null;
        }
        if (typeof(T) == typeof(GameObject))
        {
            return t.gameObject as T;
        }
        return t.GetComponent<T>();
    }

    private static Transform FindUnder(Transform parent, string name)
    {
        for (int i = 0; i < parent.childCount; ++i)
        {
            Transform child = parent.GetChild(i);
            if (child.name == name)
            {
                return child;
            }
            Transform found = FindUnder(child, name);
            if (null != found)
            {
                return found;
            }
        }
        return null;
    }
}
