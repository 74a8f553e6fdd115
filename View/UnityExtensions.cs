using UnityEngine;

/// <summary>
/// 扩展类
/// </summary>
public static class UnityExtensions
{
    /// <summary>
    /// Adds T only when none is present, so repeated calls never stack duplicate components.
    /// </summary>
    public static T GetOrAddComponent<T>(this GameObject go) where T : Component
    {
        var comp = go.GetComponent<T>();
        if (null == comp)
        {
            return go.AddComponent<T>();
        }

        return comp;
    }

    /// <summary>
    /// 扩展函数
    /// </summary>
    /// <param name="go"></param>
    /// <param name="bValue"></param>
    public static void SetActiveSafe(this GameObject go, bool bValue)
    {
        // Showing checks activeInHierarchy, not activeSelf, so an object hidden by an inactive parent
        // still gets SetActive(true).
        if (bValue)
        {
            if (!go.activeInHierarchy)
            {
                go.SetActive(true);
            }
        }
        else
        {
            if (go.activeSelf)
            {
                go.SetActive(false);
            }
        }
    }
}
