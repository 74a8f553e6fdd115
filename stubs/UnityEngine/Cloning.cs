// Stand-in for the Unity engine (UnityEngine): Object.Instantiate (copies a hierarchy and its
// components with their serialized field values, references inside the copy remapped) and the
// placeholders that stand for prefabs no file holds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Instantiate here copies a hierarchy by reflection rather than through the engine's
    /// serializer. CopyTree builds each new object and records every original-to-copy pair in one
    /// map. CopyFields then copies each component's serialized fields, swapping references to
    /// objects inside the copied hierarchy for their copies.
    /// </summary>
    internal static class Serialized
    {
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        // Instance fields that Unity serializes: public or [SerializeField], not [NonSerialized], not readonly.
        internal static FieldInfo[] Fields(Type type)
        {
            if (cache.TryGetValue(type, out FieldInfo[] fields)) return fields;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || f.IsLiteral) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            return cache[type] = list.ToArray();
        }
    }

    internal static class Cloner
    {
        static readonly object Skip = new object();

        // Under the parent the copy keeps the original's local values; with a position it is placed there.
        internal static Object Clone(Object original, Transform parent, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot == null)
            {
                // An asset that is not a scene object (ScriptableObject, Material, Sprite...): a shallow copy.
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                // Every instance field is copied here, serialized or not, and the copy shares the
                // original's arrays, lists and class instances. Unity's Instantiate copies only
                // serialized fields and gives the copy its own lists and arrays.
                foreach (FieldInfo f in AllFields(original.GetType())) f.SetValue(copy, f.GetValue(original));
                copy.m_Name = original.m_Name + "(Clone)";
                copy.m_Destroyed = false;
                return copy;
            }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyTree(srcRoot, map);
            root.m_Name = srcRoot.m_Name + "(Clone)";
            foreach (var kv in map)
                if (kv.Key is Component src && !(kv.Key is Transform)) CopyFields(src, kv.Value, src.GetType(), map, 0);

            Transform t = root.m_Transform;
            if (parent != null) t.SetParentRaw(parent);
            if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
            foreach (var kv in map)
                if (kv.Value is GameObject g) g.m_Building = false;
            if (parent == null) Scene.roots.Add(root);
            if (root.IsLive) Lifecycle.Activate(root);
            return map[original];
        }

        static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.m_Name, src.m_Transform is RectTransform, false, true);
            go.m_IsActive = src.m_IsActive;
            go.m_IsPlaceholder = src.m_IsPlaceholder;
            go.m_Tag = src.m_Tag;
            go.hideFlags = src.hideFlags;
            map[src] = go;
            Transform st = src.m_Transform, dt = go.m_Transform;
            CopyFields(st, dt, st.GetType(), map, 0);
            map[st] = dt;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component copy = Component.Create(c.GetType(), go);
                go.m_Components.Add(copy);
                if (copy is MonoBehaviour mb) Lifecycle.Register(mb);
                map[c] = copy;
            }
            foreach (Transform child in st.m_Children)
            {
                if (child.m_Destroyed) continue;
                GameObject cc = CopyTree(child.m_GameObject, map);
                cc.m_Transform.m_Parent = dt;
                dt.m_Children.Add(cc.m_Transform);
            }
            return go;
        }

        internal static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Serialized.Fields(type))
            {
                object v = CopyValue(f.GetValue(src), map, depth);
                if (!ReferenceEquals(v, Skip)) f.SetValue(dst, v);
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null in the copy. Unity's serializer gives a null string, array,
            // list or serializable class field an empty value, so a clone there does not hold null
            // in such a field.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object copy) ? copy : o;
            Type vt = v.GetType();
            if (vt.IsPrimitive || vt.IsEnum || v is string || vt.IsValueType) return v;
            if (depth > 10) return Skip;
            if (v is Array arr)
            {
                Type et = vt.GetElementType();
                Array na = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    object e = CopyValue(arr.GetValue(i), map, depth + 1);
                    if (!ReferenceEquals(e, Skip)) na.SetValue(e, i);
                }
                return na;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(vt);
                foreach (object item in (IList)v)
                {
                    object e = CopyValue(item, map, depth + 1);
                    nl.Add(ReferenceEquals(e, Skip) ? null : e);
                }
                return nl;
            }
            if (vt.IsSerializable && !typeof(Delegate).IsAssignableFrom(vt) && vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object n = Activator.CreateInstance(vt, true);
                CopyFields(v, n, vt, map, depth + 1);
                return n;
            }
            return Skip;
        }
    }

    internal static class Placeholders
    {
        // Data arrays of a placeholder (curves and the like) hold one blank entry; arrays of objects are empty.
        static Array BlankArray(Type et)
        {
            bool blank = !typeof(Object).IsAssignableFrom(et) && et.IsClass && !et.IsAbstract && et != typeof(string)
                && et.GetConstructor(Type.EmptyTypes) != null;
            Array a = Array.CreateInstance(et, blank ? 1 : 0);
            if (blank) a.SetValue(Activator.CreateInstance(et), 0);
            return a;
        }

        [ThreadStatic] static int fillDepth;

        // A blank placeholder prefab (an asset, not in the scene).
        internal static GameObject MakeAsset(string name)
        {
            var go = new GameObject(name, true, true, false);
            go.m_IsPlaceholder = true;
            return go;
        }

        internal static Transform MakeChild(Transform parent, string name)
        {
            var go = new GameObject(name, parent is RectTransform, false, true);
            go.m_IsPlaceholder = true;
            go.m_Transform.SetParentRaw(parent);
            go.m_Building = false;
            if (go.IsLive) Lifecycle.Activate(go);
            return go.m_Transform;
        }

        internal static bool CanAdd(Type t) =>
            typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters;

        static bool IsChild(Type t) => t == typeof(GameObject) || CanAdd(t);

        // The placeholder child of that name, or its component of type t.
        static object Child(Component c, string name, Type t)
        {
            GameObject child = c.transform.Find(name).gameObject;
            return t == typeof(GameObject) ? child : (object)(child.GetComponent(t) ?? child.AddComponent(t));
        }

        // Fills the null serialized Component/GameObject fields of the game's component with placeholder
        // children named after them, and the empty entries of such arrays that the code sized with
        // children named after the field and the index; null lists, strings and serializable classes
        // get empty values, as the engine's serializer gives them, and null arrays a blank one. The
        // stand-in's own widgets are left as they are.
        internal static void FillSerializedFields(Component c)
        {
            if (fillDepth > 4) return;
            fillDepth++;
            try
            {
                foreach (FieldInfo f in Serialized.Fields(c.GetType()))
                {
                    if (f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
                    object v = f.GetValue(c);
                    Type ft = f.FieldType;
                    if (v is Array a && IsChild(ft.GetElementType()))
                    {
                        for (int i = 0; i < a.Length; i++)
                            if (a.GetValue(i) as Object == null) a.SetValue(Child(c, f.Name + "_" + i, ft.GetElementType()), i);
                        continue;
                    }
                    if (v is Object o ? o != null : v != null) continue;
                    if (IsChild(ft))
                        f.SetValue(c, Child(c, f.Name, ft));
                    else if (ft.IsArray)
                        f.SetValue(c, BlankArray(ft.GetElementType()));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                        f.SetValue(c, Activator.CreateInstance(ft));
                    else if (ft == typeof(string))
                        f.SetValue(c, "");
                    else if (ft.IsClass && ft.IsSerializable && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft)
                             && !ft.IsAbstract && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                        f.SetValue(c, Activator.CreateInstance(ft, true));
                }
            }
            finally { fillDepth--; }
        }
    }
}
