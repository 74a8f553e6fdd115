/*
 * Static shortcuts over the ResourceManager singleton; each one fixes the root folder for its kind
 * of asset, so callers pass only the relative name.
 */
using UnityEngine;
using CyroZa;
using JALNEDOR;

namespace View
{
    /// <summary>
    /// 资源操作类。
    /// </summary>
    public static class ResourceUtil
    {
        /// <summary>
        /// 加载文本 
        /// </summary>
        public static TextAsset LoadText(string name)
        {
            return Singleton<ResourceManager>.Instance.LoadText(name, "Text/");
        }

        /// <summary>
        /// 加载配置 
        /// </summary>
        public static TextAsset LoadConfig(string name)
        {
            return Singleton<ResourceManager>.Instance.LoadText(name, "Config/");
        }

        /// <summary>
        /// 加载场景
        /// </summary>
        public static GameObject LoadScene(string name)
        {
            return Singleton<ResourceManager>.Instance.LoadPrefab(name, "Scenes/");
        }

        //-------------------------------------------------------------
        // 加载预设 
        public static GameObject LoadPrefab(string name)
        {
            return Singleton<ResourceManager>.Instance.LoadPrefab (name, "Prefab/");
        }

        //-------------------------------------------------------------
        // 创建预设
        public static GameObject CreatPrefabs(string name, GameObject parent)
        {
            // A missing prefab leaves prefab null, and Instantiate then throws instead of
            // returning null.
            GameObject prefab = Singleton<ResourceManager>.Instance.LoadPrefab (name, "Prefab/");

            GameObject child = GameObject.Instantiate (prefab) as GameObject;

            // Without a parent, the clone stays at the scene root with the prefab's own transform.
            if (child != null && parent != null)
            {
                // SetParent keeps the world placement, so the local transform is reset afterwards
                // to put the child at the parent's origin with unit scale.
                child.transform.SetParent(parent.transform);
                child.transform.localScale = Vector3.one;
                child.transform.localPosition = Vector3.zero;
                child.transform.localRotation = Quaternion.identity;
            }

            return child;
        }
    }
}
