/*
 * Static helpers for building and arranging scene objects. CreateGO loads a prefab through
 * ResourceManager or takes one directly, instantiates it, resets its local transform, points it
 * along a direction, and optionally sets a lifetime and the Display child's state. Named root
 * objects are created on demand and cached in a static dictionary shared by Create, GetRoot and
 * Switch. The other methods handle parenting, destroying, rotating, counting descendants, building
 * name paths and logging pool and factory statistics.
 */
using System;
using System.Collections.Generic;
using CyroZa;
using UnityEngine;
using ElnoNia;
using IntMath;
using PWClientLogic;
using JALNEDOR;

namespace View
{
    public class GameObjectUtil
    {
        private static Dictionary<string, GameObject> mRoots = new Dictionary<string, GameObject>();

        /// <summary>
        /// This overload defaults reset_display_scale to false and passes it on explicitly, so the
        /// prefab overload's default of true applies only to its direct callers.
        /// </summary>
        public static GameObject CreateGO(Transform father, string prefab_path, Vector3 dir,
            bool active_display = true, float max_life_sec = 0f, bool reset_display_scale = false)
        {
            UnityEngine.Object tmp = Singleton<ResourceManager>.Instance.Load(prefab_path);
            GameObject prefab = tmp as GameObject;
            // A failed load, or an asset that is not a GameObject, logs an error and returns null.
            if (null == prefab)
            {
                LogHelper.ErrorFormat("Exp9840332 Load prefab failed ! '{0}'.", prefab_path);
                return null;
            }

            return CreateGO(prefab, father, prefab_path, dir, active_display, max_life_sec, reset_display_scale);
        }

        public static GameObject CreateGO(GameObject prefab, Transform father, string prefab_path, Vector3 dir,
            bool active_display = true, float max_life_sec = 0f, bool reset_display_scale = true)
        {
            if (null == prefab)
            {
                return null;
            }
            // SetParent runs before the local transform reset, so the clone ends up at the
            // parent's origin with unit scale, whatever the prefab's own values are. It is forced
            // active.
            GameObject go = UnityEngine.MonoBehaviour.Instantiate(prefab) as GameObject;
            if (null != father)
            {
                go.transform.SetParent(father);
            }
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            go.SetActive(true);
            // Points the clone's up axis along dir, in the XY plane.
            go.transform.localRotation = Quaternion.LookRotation(Vector3.forward, dir);

            // The lifetime is handed to SetEffectManager only when it is positive and that
            // component exists; otherwise it is ignored.
            if (max_life_sec > 0f)
            {
                SetEffectManager sem = go.GetComponent<SetEffectManager>();
                if (null != sem)
                {
                    sem.mCDSec = max_life_sec;
                }
            }

            // Only the Display child is shown or hidden; the root stays active.
            Transform display = go.transform.Find("Display");
            if (null != display)
            {
                display.gameObject.SetActive(active_display);
                if (reset_display_scale)
                {
                    display.transform.localScale = Vector3.one;
                }
            }

            return go;
        }
        public static void PrintObjStatistic()
        {
            string str;
            str = LogicSingleton<LogicCore>.Inst.ObjFactory.GetStatistic();
            LogHelper.Info("Obj Factory : " + str);

            str = ObjPoolUtil.GetStatisticAll();
            LogHelper.Info("All ObjPool : " + str);

            str = LogicSingleton<ClientLogicCore>.Inst.localArbiter.GetStatistic(); 
            LogHelper.Info("Local arbiter : " + str);
        }

        public static GameObject Create()
        {
            // Makes an unparented object named "<None>".
            return Create("<None>", (GameObject)null);
        }
        public static GameObject Create(string name, string root_name)
        {
            // Places the object under the cached root, creating the root if needed.
            return Create(name, GetRoot(root_name));
        }


        /// <summary>
        /// Roots are created lazily and cached by name for the whole run; a destroyed root is
        /// recreated on the next request.
        /// </summary>
        public static GameObject GetRoot(string root_name)
        {
            GameObject root = null;
            if (!mRoots.TryGetValue(root_name, out root) || root == null)
            {
                root = new UnityEngine.GameObject(root_name);
                mRoots[root_name] = root;
            }
            return root;
        }

        /// <summary>
        /// Counts descendants down to max_depth levels. For a root with 2 children that each have 3
        /// children, max_depth 1 gives 2 and 2 gives 8. A max_depth of 0 still counts the direct
        /// children.
        /// </summary>
        public static int GetChildCountRecursion(Transform tsf, int max_depth)
        {
            int count = 0;
            int depth = 0;
            GetChildCountRecursion(tsf, max_depth, ref depth, ref count);
            return count;
        }

        /// <summary>
        /// Depth is shared through ref and decremented on return, so every branch descends to the
        /// same depth.
        /// </summary>
        static void GetChildCountRecursion(Transform tsf, int max_depth, ref int depth, ref int count)
        {
            depth++;
            for (int i = 0; i < tsf.childCount; i++)
            {
                count++;
                if (depth < max_depth)
                {
                    GetChildCountRecursion(tsf.GetChild(i), max_depth, ref depth, ref count);
                }
            }
            depth--;
        }

        /// <summary>
        /// For a root that did not exist yet, GetRoot creates it active, so the first Switch
        /// deactivates it.
        /// </summary>
        public static void Switch(string root_name)
        {
            GameObject root = GetRoot(root_name);
            root.SetActive(!root.activeSelf);
        }

        /// <summary>
        /// The first branch keeps the world position, as assigning parent already keeps it; the else
        /// branch restores the local position instead.
        /// </summary>
        public static void SetParent(Transform parent, Transform child, bool worldPositionStays)
        {
            if (worldPositionStays)
            {
                child.parent = parent;
            }
            else
            {
                Vector3 pos = child.localPosition;
                child.parent = parent;
                child.localPosition = pos;
            }
        }

        /// <summary>
        /// With a parent, SetParent keeps the new object's world position, which is the world
        /// origin.
        /// </summary>
        public static GameObject Create(string name, GameObject parent = null)
        {
            GameObject game_object = new GameObject(name);
            if (parent != null)
            {
                game_object.transform.SetParent(parent.transform);
            }

            return game_object;
        }

        public static void Destroy(GameObject game_object)
        {
            GameObject.Destroy(game_object);
        }

        public static void SetParentChildren(GameObject parent, params GameObject[] children)
        {
            Transform tf_parent = parent.transform;
            for (int i = 0, size = children.Length; i < size; ++i)
            {
                SetParentChild(tf_parent, children[i].transform);
            }
        }

        public static void SetParentChild(GameObject parent, GameObject child)
        {
            SetParentChild(parent.transform, child.transform);
        }

        /// <summary>
        /// Children are gathered first because detaching changes childCount and indices during a
        /// loop. Detaching empties the parent at once, even though destruction happens later.
        /// </summary>
        public static void CleanChild(Transform parent)
        {
            List<Transform> children = new List<Transform>();
            Transform child;
            for (int i = 0; i < parent.childCount; i++)
            {
                child = parent.GetChild(i);
                children.Add(child);
            }
            for (int i = 0; i < children.Count; i++)
            {
                child = children[i];
                child.parent = null;
                GameObject.DestroyObject(child.gameObject);
            }
        }

        public static void SetParentChild(Transform parent, Transform child)
        {
            child.parent = parent;
        }

        public static void Rotate(GameObject game_object, Vector3 axis, float angle)
        {
            // Multiplying on the left applies the turn about the world-space axis, not the
            // object's local axis.
            game_object.transform.rotation = Quaternion.AngleAxis(angle, axis) * game_object.transform.rotation;
        }



        /// <summary>
        /// Joins ancestor names with "-", up to max_level levels: for A/B/C, GetPath(C) gives
        /// "A-B-C" and GetPath(C, 1) gives "B-C".
        /// </summary>
        public static string GetPath(GameObject go, int max_level = int.MaxValue)
        {
            string name = go.name;
            Transform tsf = go.transform;
            for (int i = 0; i < max_level; i++)
            {
                if (null == tsf.parent)
                {
                    break;
                }

                name = tsf.parent.name + "-" + name;
                tsf = tsf.parent;
            }
            return name;
        }
    }
}
