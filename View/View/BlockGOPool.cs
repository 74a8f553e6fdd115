/*
 * Keeps a queue of reusable game objects for each pool type, plus lazily loaded prefabs used when
 * a queue is empty. Init must run first: it creates the four queues, and before that PopGO returns
 * null and PushGO does nothing. PopGO takes a queued object or instantiates the type's prefab at
 * the origin, then resets state specific to the type. PushGO unparents the object and parks it far
 * off-screen instead of deactivating it. The prefab and sprite getters cache their result in
 * static fields and retry loading while the field is still null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JALNEDOR;


namespace View
{
    /// <summary>
    /// View与逻辑通用游戏物体池
    /// </summary>
    public class BlockGOPool
    {
        /// <summary>
        /// Parking position for pooled objects; the V2 value takes the x and y of this Vector3
        /// through Unity's implicit conversion.
        /// </summary>
        static public readonly Vector2 FAR_FAR_AWAY_POS_V2 = new Vector3(999999, 0, 0);
        static public readonly Vector3 FAR_FAR_AWAY_POS = new Vector3(999999, 0, 0);

        static private Dictionary<EPoolType, Queue<GameObject>> mPoolDic = new Dictionary<EPoolType, Queue<GameObject>>();

        static Sprite mIconOnUnitSpriteMend = null;
        static Sprite mIconOnUnitSpriteBomb = null;

        public BlockGOPool()
        {

        }

        static public void Init()
        {
            // Only an empty dictionary is filled, so calling Init again keeps the existing queues
            // and the objects in them.
            if (mPoolDic.Count == 0)
            {
                mPoolDic.Add(EPoolType.BlockUnit, new Queue<GameObject>());
                mPoolDic.Add(EPoolType.HighLightLine, new Queue<GameObject>());
                mPoolDic.Add(EPoolType.BlockUnitOnUI, new Queue<GameObject>());
                mPoolDic.Add(EPoolType.LaunchArrow, new Queue<GameObject>());
            }
        }

        /// <summary>
        /// Returns null for any type Init did not register, and PopGO and PushGO then do nothing.
        /// </summary>
        static private Queue<GameObject> GetPool(EPoolType pt)
        {
            Queue<GameObject> target;
            if (mPoolDic.TryGetValue(pt, out target))
            {
                return target;
            }

            return null;
        }

        
        static GameObject sPrefabModel = null;
        static GameObject sPrefabModelUnit = null;
        static GameObject sPrefabHighLightLine = null;
        static GameObject sPrefabModelOnUI = null;
        static GameObject sPrefabBlockUnitOnUI = null;
        static GameObject sPrefabLaunchArrow = null;
        static GameObject sPrefabLaunchArrowMgr = null;

        static public GameObject GetPrefabModel()
        {
            // The prefab is loaded once and kept; while loading fails, every call logs an error
            // and tries again. The other prefab getters below work the same way.
            if(null == sPrefabModel)
            {
                sPrefabModel = Singleton<ResourceManager>.Instance.Load("Model", rootPath: "Prefab/") as GameObject;
            }

            if(null == sPrefabModel)
            {
                CyroZa.LogHelper.ErrorFormat("Exp83920223 Load prefab model failed !");
            }

            return sPrefabModel;
        }

        static public GameObject GetPrefabModelUnit()
        {
            if (null == sPrefabModelUnit)
            {
                sPrefabModelUnit = Singleton<ResourceManager>.Instance.Load("ModelUnit", rootPath: "Prefab/") as GameObject;
            }

            if (null == sPrefabModelUnit)
            {
                CyroZa.LogHelper.ErrorFormat("Exp83920224 Load prefab model unit failed !");
            }

            return sPrefabModelUnit;
        }

        static private GameObject GetPrefabHighLightLine()
        {
            if (null == sPrefabHighLightLine)
            {
                sPrefabHighLightLine = Singleton<ResourceManager>.Instance.Load("HighLightLine", rootPath: "Prefab/") as GameObject;
            }

            if (null == sPrefabHighLightLine)
            {
                CyroZa.LogHelper.ErrorFormat("Exp83920225 Load prefabfailed !");
            }

            return sPrefabHighLightLine;
        }

        static public GameObject GetPrefabModelOnUI()
        {
            if (null == sPrefabModelOnUI)
            {
                sPrefabModelOnUI = Singleton<ResourceManager>.Instance.Load("ModelOnUI", rootPath: "Prefab/") as GameObject;
            }

            if (null == sPrefabModelOnUI)
            {
                CyroZa.LogHelper.ErrorFormat("Exp83920223 Load prefab model failed !");
            }

            return sPrefabModelOnUI;
        }

        static private GameObject GetPrefabBlockUnitOnUI()
        {
            if (null == sPrefabBlockUnitOnUI)
            {
                sPrefabBlockUnitOnUI = Singleton<ResourceManager>.Instance.Load("ModelUnitOnUI", rootPath: "Prefab/") as GameObject;
            }

            if (null == sPrefabBlockUnitOnUI)
            {
                CyroZa.LogHelper.ErrorFormat("Exp83920227 Load prefabfailed !");
            }

            return sPrefabBlockUnitOnUI;
        }

        static private GameObject GetPrefabLaunchArrow()
        {
            if (null == sPrefabLaunchArrow)
            {
                sPrefabLaunchArrow = Singleton<ResourceManager>.Instance.Load("LaunchArrow", "Prefab/BlockGame/") as GameObject;
            }

            if (null == sPrefabLaunchArrow)
            {
                CyroZa.LogHelper.ErrorFormat("Exp83920282 Load prefab failed !");
            }

            return sPrefabLaunchArrow;
        }

        static public GameObject GetPrefabLaunchArrowMgr()
        {
            if (null == sPrefabLaunchArrowMgr)
            {
                sPrefabLaunchArrowMgr = Singleton<ResourceManager>.Instance.Load("LaunchArrowMgr", "Prefab/BlockGame/") as GameObject;
            }

            if (null == sPrefabLaunchArrowMgr)
            {
                CyroZa.LogHelper.ErrorFormat("Exp83920283 Load prefab failed !");
            }

            return sPrefabLaunchArrowMgr;
        }

        static public GameObject GetPrefabByPoolType(EPoolType pt)
        {
            // Only the four pooled types map to prefabs. Any other type gives null, which makes
            // PopGO return null.
            switch (pt)
            {
                case EPoolType.BlockUnit:
                    return GetPrefabModelUnit();
                case EPoolType.HighLightLine:
                    return GetPrefabHighLightLine();
                case EPoolType.BlockUnitOnUI:
                    return GetPrefabBlockUnitOnUI();
                case EPoolType.LaunchArrow:
                    return GetPrefabLaunchArrow();
                default:
                    return null;
            }
        }

        /// <summary>
        /// For block units this hides the Image on Display/Icon, so a reused unit does not show an
        /// icon from its earlier use; a missing part of that path is skipped. The other types need
        /// no reset.
        /// </summary>
        static private void ResetAfterPop(EPoolType pt,GameObject go)
        {
            switch (pt)
            {
                case EPoolType.BlockUnit:
                case EPoolType.BlockUnitOnUI:
                    // 目前来说这两种类型有公用的结构
                    var objectModelDisplay = go.transform.Find("Display") as RectTransform;
                    if (null != objectModelDisplay)
                    {
                        var iconTransform = objectModelDisplay.Find("Icon") as RectTransform;
                        if (null != iconTransform)
                        {
                            var iconUIImage = iconTransform.GetComponent<UnityEngine.UI.Image>();
                            if (null != iconUIImage)
                            {
                                iconUIImage.enabled = false;
                            }
                        }
                    }
                    break;
                case EPoolType.HighLightLine:
                    break;
                case EPoolType.LaunchArrow:
                    break;
            }
        }

        static public GameObject PopGO(EPoolType pt)
        {
            Queue<GameObject> target = GetPool(pt);
            if (null == target)
            {
                return null;
            }

            GameObject res = null;
            // An empty queue means a new instance with no parent at Vector3.zero. A dequeued
            // object is still parentless at FAR_FAR_AWAY_POS, so callers must parent and place the
            // result themselves.
            if (target.Count == 0)
            {
                GameObject prefab = GetPrefabByPoolType(pt);
                if (null == prefab)
                {
                    return null;
                }

                res = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
            }
            else
            {
                res = target.Dequeue();
            }

            ResetAfterPop(pt, res);

            return res;
        }

        static public void PushGO(EPoolType pt, GameObject go)
        {
            // Unregistered types and null objects are dropped without a log. The object's active
            // state and components are left as they are.
            Queue<GameObject> target = GetPool(pt);
            if (null == target)
            {
                return;
            }

            if (null == go)
            {
                return;
            }

            // Unparenting first makes FAR_FAR_AWAY_POS a world position, which keeps the
            // still-active object out of view while it waits in the queue.
            go.transform.SetParent(null);
            go.transform.position = FAR_FAR_AWAY_POS;
            target.Enqueue(go);
        }


        static private Sprite GetIconOnUnitSpriteMend()
        {
            // Resources.Load returns null when no sprite exists at the path, so the field stays
            // null and the load is retried on the next call. The catch only logs exceptions and
            // still returns the cached field.
            try
            {
                if (null == mIconOnUnitSpriteMend)
                {
                    mIconOnUnitSpriteMend = Resources.Load<Sprite>("Texture/unit_mend");
                }
                
            }
            catch(System.Exception e)
            {
                CyroZa.LogHelper.Error("Exp8907336 " + e.ToString());
            }

            return mIconOnUnitSpriteMend;
        }

        static private Sprite GetIconOnUnitSpriteBomb()
        {
            try
            {
                if (null == mIconOnUnitSpriteBomb)
                {
                    mIconOnUnitSpriteBomb = Resources.Load<Sprite>("Texture/unit_bomb");
                }

            }
            catch (System.Exception e)
            {
                CyroZa.LogHelper.Error("Exp8907336 " + e.ToString());
            }

            return mIconOnUnitSpriteBomb;
        }
    }
}
